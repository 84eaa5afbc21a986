/*
 * Rounds the sharp corners of a curve, each fillet starting a set distance from its corner.
 * SolveInstance reads a curve and a distance, then sends polylines to FilletPolylineCorners and
 * all other curves to FilletCurveCorners. The polyline path builds an arc at each interior vertex
 * with FilletSegments and links the arcs with straight lines. The curve path first splits the
 * curve at its kinks with AppendCurveSegments. It then shortens each piece near its corners with
 * TrimSegment and bridges the gaps with bi-arcs. Both paths return a new curve and leave the input
 * untouched.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;

namespace CurveComponents
{
  public class Component_FilletCornersDistance : GH_Component, IGH_InitCodeAware
  {
    public Component_FilletCornersDistance()
      : base("Fillet Distance", "Fillet", "Fillet the sharp corners of a curve by distance.", "Curve", "Util")
    {
    }

    /// <summary>
    /// Init code typed on the canvas becomes the value of input 1, the distance.
    /// </summary>
    void IGH_InitCodeAware.SetInitCode(string code)
    {
      AssignInitCodeToInputParameter(1, code);
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to fillet", GH_ParamAccess.item);
      pManager.AddNumberParameter("Distance", "D", "Distance from corner of fillet start", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve with filleted corners", GH_ParamAccess.item);
    }

    protected override string HelpDescription
    {
      get
      {
        string s = base.Description;
        s += " Distance is measured from the tangent discontinuities along the curve. ";
        s += "Since it is highly unlikely that 3D curves have coplanar segments a given distance from the corners, fillet segments will be composed of Bi-Arcs rather than single arcs.";
        return s;
      }
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve c = null;
      double dist = double.NaN;
      if (!DA.GetData(0, ref c)) { return; }
      if (!DA.GetData(1, ref dist)) { return; }

      // An invalid curve sets no output and raises no message.
      if (!c.IsValid) { return; }
      // A distance of zero has nothing to fillet, so the input curve is passed through unchanged.
      if (dist == 0)
      {
        DA.SetData(0, c);
        return;
      }
      else if (dist < 0)
      {
        DA.SetData(0, c);
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Distance must be larger than or equal to zero");
        return;
      }

      Curve fillet = null;
      Polyline polyline;
      if (c.TryGetPolyline(out polyline))
        fillet = FilletPolylineCorners(polyline, dist);
      else
        fillet = FilletCurveCorners(c, dist);

      if (fillet == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fillet operation did not return a valid curve");
        return;
      }

      DA.SetData(0, fillet);
    }

    /// <summary>
    /// The curve counts as closed when its first and last points lie within a thousandth of the
    /// document tolerance. For a closed curve the corner at p[0] is filleted first, using
    /// p[Count-2] as its previous point because p.Last repeats p[0]. Each valid arc is joined to
    /// the end of the curve built so far by a line, unless the gap is within ttol.
    /// </summary>
    public static PolyCurve FilletPolylineCorners(Point3dList p, double distance)
    {
      bool closed = p.First.DistanceTo(p.Last) < 0.001 * DocumentTolerance();

      PolyCurve polyCurve = new PolyCurve();
      if (closed)
      {
        Arc startFillet = FilletSegments(p[p.Count - 2], p[0], p[1], distance);
        if (startFillet.IsValid)
          polyCurve.Append(startFillet);
      }

      double ttol = 0.000000000001;
      for (int i = 1; i < p.Count - 1; i++)
      {
        Arc arc = FilletSegments(p[i - 1], p[i], p[i + 1], distance);
        if (arc.IsValid)
        {
          if (polyCurve.SegmentCount == 0)
          {
            if (p[0].DistanceTo(arc.StartPoint) > ttol)
              polyCurve.Append(new LineCurve(p[0], arc.StartPoint));
            polyCurve.Append(arc);
          }
          else
          {
            if (polyCurve.PointAtEnd.DistanceTo(arc.StartPoint) > ttol)
              polyCurve.Append(new LineCurve(polyCurve.PointAtEnd, arc.StartPoint));
            polyCurve.Append(arc);
          }
        }
      }
      // A closed result is sealed with a line back to its start. An open result is finished with a
      // line to the last point. If no arc was ever made, the whole polyline is appended as it is.
      if (closed)
      {
        if (polyCurve.PointAtEnd.DistanceTo(polyCurve.PointAtStart) > ttol)
          polyCurve.Append(new LineCurve(polyCurve.PointAtEnd, polyCurve.PointAtStart));
      }
      else
      {
        if (polyCurve.SegmentCount == 0)
          polyCurve.Append(new PolylineCurve(p));
        else if (polyCurve.PointAtEnd.DistanceTo(p.Last) > ttol)
          polyCurve.Append(new LineCurve(polyCurve.PointAtEnd, p.Last));
      }
      return polyCurve;
    }
    /// <summary>
    /// A zero-length leg gives Arc.Unset, which callers skip through IsValid. The distance is
    /// clamped to half of each leg, so fillets at the two ends of a leg can never overlap. For
    /// example, legs of 4 and 10 with distance 3 give min(3, 2, 5) = 2, so the arc runs between
    /// points 2 units from B on each leg.
    /// </summary>
    private static Arc FilletSegments(Point3d A, Point3d B, Point3d C, double distance)
    {
      double dA = A.DistanceTo(B);
      double dB = B.DistanceTo(C);
      if (dA == 0 || dB == 0)
        return Arc.Unset;

      Vector3d dir1 = A - B;
      Vector3d dir2 = C - B;
      dir1.Unitize();
      dir2.Unitize();
      distance = Math.Min(distance, dA * 0.5);
      distance = Math.Min(distance, dB * 0.5);

      // get start and end points for new arc
      return Component_PolyArc.ARC_SED(B + dir1 * distance, B + dir2 * distance, B - A);
    }

    /// <summary>
    /// A null or empty segment list gives back a copy of the input. A single segment, such as a
    /// periodic curve, is returned as it is.
    /// </summary>
    public static Curve FilletCurveCorners(Curve c, double distance)
    {
      List<Curve> segs = CreateTrimmedSegments(c, distance);

      if (segs == null)
        return c.DuplicateCurve();
      else if (segs.Count == 0)
        return c.DuplicateCurve();
      else if (segs.Count == 1)
        return segs[0];

      PolyCurve result = new PolyCurve();
      Arc arcA;
      Arc arcB;
      Curve connection;

      // On a closed curve, the bi-arc from the end of the last segment to the start of the first
      // is appended before any segment.
      if (c.IsClosed)
      {
        int last = segs.Count - 1;
        if (BiArc.Solve(segs[last].PointAtEnd, segs[last].TangentAt(segs[last].Domain.Max),
                        segs[0].PointAtStart, segs[0].TangentAt(segs[0].Domain.Min),
                        out arcA, out arcB, out connection))
        {
          result.Append(connection);
        }
      }

      for (int i = 0; i < segs.Count - 1; i++)
      {

        result.Append(segs[i]);
        // If no bi-arc can be solved, a straight line closes any gap larger than 1e-12. A smaller
        // gap is left as it is.
        if (BiArc.Solve(segs[i].PointAtEnd, segs[i].TangentAt(segs[i].Domain.Max),
                        segs[i + 1].PointAtStart, segs[i + 1].TangentAt(segs[i + 1].Domain.Min),
                        out arcA, out arcB, out connection))
        {
          result.Append(connection);
        }
        else if (segs[i].PointAtEnd.DistanceTo(segs[i + 1].PointAtStart) > 0.000000000001)
        {
          result.Append(new LineCurve(segs[i].PointAtEnd, segs[i + 1].PointAtStart));
        }
      }
      result.Append(segs[segs.Count - 1]);
      return result;
    }

    /// <summary>
    /// Segments touching the open ends of an open curve are trimmed only at their inner end,
    /// because there is no corner at the curve's ends.
    /// </summary>
    private static List<Curve> CreateTrimmedSegments(Curve c, double distance)
    {
      List<Curve> segments = new List<Curve>();
      if (c.IsPeriodic)
      {
        segments.Add(c.DuplicateCurve());
        return segments;
      }

      AppendCurveSegments(c, ref segments);

      for (int i = 0; i < segments.Count; i++)
      {
        bool start = true;
        bool end = true;
        if (i == 0 && !c.IsClosed)
          start = false;
        if (i == segments.Count - 1 && !c.IsClosed)
          end = false;
        Curve segment = segments[i];
        // A trim the kernel can't make (null) leaves the segment whole.
        if (TrimSegment(ref segment, distance, start, end) && segment != null)
          segments[i] = segment;
      }
      return segments;
    }

    /// <summary>
    /// Splits the curve recursively. A polycurve is split into its pieces. A polyline curve or a
    /// degree-1 NURBS curve becomes one line per pair of neighbouring points. A line or an arc is
    /// kept whole. Any other curve is cut at its C1 discontinuities.
    /// </summary>
    private static void AppendCurveSegments(Curve c, ref List<Curve> segments)
    {
      PolyCurve pc = c as PolyCurve;
      // Polycurves are split into their own segments, each handled like a separate curve.
      if (pc != null)
      {
        foreach (Curve seg in pc.Explode())
          AppendCurveSegments(seg, ref segments);
        return;
      }
      else
      {
        PolylineCurve plc = c as PolylineCurve;
        if (plc != null)
        {
          for (int i = 0; i < plc.PointCount - 1; i++)
          {
            segments.Add(new LineCurve(plc.Point(i), plc.Point(i + 1)));
          }
          return;
        }
        NurbsCurve nc = c as NurbsCurve;
        Polyline pl;
        if (nc != null && nc.Degree == 1 && nc.TryGetPolyline(out pl))
        {
          PolylineCurve plc1 = new PolylineCurve(pl);
          AppendCurveSegments(plc1, ref segments);
          return;
        }
        LineCurve lc = c as LineCurve;
        if (lc != null)
        {
          segments.Add(c.DuplicateCurve());
          return;
        }
        ArcCurve ac = c as ArcCurve;
        if (ac != null)
        {
          segments.Add(c.DuplicateCurve());
          return;
        }

      }


      var domain = c.Domain;
      var min = domain[0];
      var max = domain[1];
      double param;
      while (c.GetNextDiscontinuity(Continuity.C1_locus_continuous, min, max, out param))
      {
        if (Math.Abs(param - min) > 1e-32)
        {
          Curve trim = c.Trim(new Interval(min, param));
          segments.Add(trim);
        }
        // The walk stops once a reported discontinuity reaches the domain end. Otherwise the next
        // piece starts at that discontinuity.
        if (max - param < 1e-32)
          break;

        min = param;
      }
    }

    /// <summary>
    /// Returns false and leaves c unchanged when the length is invalid or shorter than the
    /// distance. It also returns false when the trim would cover the whole domain, which happens
    /// when both flags are false. Lengths are turned into parameters, so the cut is measured along
    /// the arc: length 10 and distance 2 with both ends set keep the span from 0.2 to 0.8.
    /// </summary>
    private static bool TrimSegment(ref Curve c, double distance, bool start, bool end)
    {
      double trimStart = c.Domain.Min;
      double trimEnd = c.Domain.Max;

      double length = c.GetLength();
      if (!RhinoMath.IsValidDouble(length))
        return false;

      if (distance > length)
        return false;

      double normStart = start ? distance / length : 0.0;
      double normEnd = end ? (length - distance) / length : 1.0;
      c.NormalizedLengthParameter(normStart, out trimStart);
      c.NormalizedLengthParameter(normEnd, out trimEnd);

      // If the two cuts cross, for example length 10 and distance 6 giving 0.6 and 0.4, the piece
      // collapses to a 1e-16 span at the midpoint of the two parameters.
      if (trimStart >= trimEnd)
      {
        trimStart = 0.5 * (trimStart + trimEnd);
        trimEnd = trimStart + 1e-16;
      }

      if (c.Domain.Min == trimStart && c.Domain.Max == trimEnd)
        return false;

      // The trimmed curve goes back to the caller, which puts it in its list.
      c = c.Trim(new Interval(trimStart, trimEnd));
      return true;
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.secondary | GH_Exposure.obscure; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{6FB21315-A032-400e-A80F-248687F5507F}"); }
    }

    protected override Bitmap Icon
    {
      get { return Properties.Resources.FilletDistance_24x24; }
    }
  }
}
