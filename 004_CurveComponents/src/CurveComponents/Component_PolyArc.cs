using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace CurveComponents
{
  /// <summary>
  /// Grasshopper component that builds a tangent-continuous chain of arcs and lines through points,
  /// with an optional start tangent and an optional closing blend.
  /// </summary>
  public class Component_PolyArc : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_PolyArc class.
    /// </summary>
    public Component_PolyArc()
      : base("PolyArc", "PArc",
          "Create a polycurve consisting of arc and line segments.",
          "Curve", "Spline")
    { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Vertices", "V", "Polyarc vertex coordinates", GH_ParamAccess.list);
      pManager.AddVectorParameter("Tangent", "T", "Optional tangent vector at start.", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Closed", "C", "Close the polyarc curve.", GH_ParamAccess.item, false);
      pManager[1].Optional = true;
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("PolyArc", "Crv", "Resulting polyarc curve", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      bool closed = false;
      Vector3d dir = Vector3d.Unset;

      var pts = new List<GH_Point>();
      if (!DA.GetDataList(0, pts))
        return;

      if (!DA.GetData(2, ref closed))
        return;

      // The tangent input is optional, so its result is ignored. If nothing is supplied, dir stays
      // Unset.
      DA.GetData(1, ref dir);

      pts = DA.Util_RemoveNullRefs(pts);
      if (pts.Count < 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Insufficient points for a polyarc.");
        return;
      }

      // With two points, no tangent gives a straight line. A tangent gives an arc from the first
      // point to the second.
      if (pts.Count == 2)
      {
        if (!dir.IsValid)
        {
          if (closed)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Closed, linear polyarc between two points is not possible.");

          DA.SetData(0, new Line(pts[0].Value, pts[1].Value));
        }
        else
        {
          var arc = Curve_SED(pts[0].Value, pts[1].Value, dir);
          if (arc is null)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Polyarc input is invalid");
            return;
          }

          // A closed two-point arc becomes the full circle through that arc. A line stays open,
          // with no warning in that case.
          if (closed && arc.IsArc())
          {
            var arcCrv = (ArcCurve)arc;
            arc = new ArcCurve(new Circle(arcCrv.Arc));
          }

          DA.SetData(0, arc);
        }

        return;
      }

      PolyCurve plCrv = new PolyCurve();
      Curve crv = null;
      int indx = 0;

      // Without a start tangent, the first segment runs through the first three points.
      if (!dir.IsValid)
      {
        crv = Curve3Pt(pts[0].Value, pts[1].Value, pts[2].Value);
        indx = 3;
      }
      else
      {
        crv = Curve_SED(pts[0].Value, pts[1].Value, dir);
        indx = 2;
      }
      if (crv is null)
        return;
      plCrv.Append(crv);

      for (int i = indx; i < pts.Count; i++)
      {
        // Each segment starts at the previous end point and uses the previous end tangent, which
        // keeps the chain G1-continuous.
        crv = Curve_SED(pts[i - 1].Value, pts[i].Value, crv.TangentAt(crv.Domain.Max));
        if (crv is null)
          return;
        plCrv.Append(crv);
      }

      if (closed)
      {
        var ival = plCrv.Domain;
        var arc0 = Arc.Unset;
        var arc1 = Arc.Unset;
        Curve lCrv = null;
        // When closing, the result of BiArc.Solve is ignored and only lCrv is appended, if it is
        // not null. The blend runs from the end point and tangent back to the start point and
        // tangent.
        BiArc.Solve
        (
          plCrv.PointAtEnd,
          plCrv.TangentAt(ival.Max),
          plCrv.PointAtStart,
          plCrv.TangentAt(ival.Min),
          out arc0,
          out arc1,
          out lCrv
        );

        if (!(lCrv is null))
          plCrv.Append(lCrv);
      }

      DA.SetData(0, plCrv);
    }

    /// <summary>
    /// Returns null when A and C coincide. Returns a line when B lies on the ray from A toward C.
    /// Otherwise returns the arc through all three points.
    /// </summary>
    public static Curve Curve3Pt(Point3d A, Point3d B, Point3d C)
    {
      Vector3d v0 = B - A;
      Vector3d v1 = C - A;
      if (v1.Length == 0.0) return null;

      v0.Unitize();
      v1.Unitize();
      // The vector equality is exact, so points that are only nearly collinear still produce an
      // arc.
      if (v0 == v1)
      {
        Line line = new Line(A, C);
        return new LineCurve(line);
      }

      Arc arc = new Arc(A, B, C);
      return new ArcCurve(arc);
    }

    /// <summary>
    /// Curve from Start, End, and Direction.
    /// </summary>
    /// <param name="S"></param>
    /// <param name="E"></param>
    /// <param name="D"></param>
    /// <returns></returns>
    public static Curve Curve_SED(Point3d S, Point3d E, Vector3d D)
    {
      // cache some numbers
      Vector3d v0 = E - S;
      // Zero-length segments return null, and callers treat that as a stop.
      if (v0.Length == 0.0) return null;

      v0.Unitize();
      D.Unitize();

      // parallel directions give a straight segment
      if (v0.IsParallelTo(D, RhinoMath.ToRadians(1.0)) != 0)
      {
        Line line = new Line(S, E);
        return new LineCurve(line);
      }

      // build
      var arc = ARC_SED(S, E, D);
      return new ArcCurve(arc);
    }

    /// <summary>
    /// Arc from Start, End, and Direction.
    /// </summary>
    /// <param name="S"></param>
    /// <param name="E"></param>
    /// <param name="D"></param>
    /// <returns></returns>
    public static Arc ARC_SED(Point3d S, Point3d E, Vector3d D)
    {
      // Builds the arc that leaves S tangent to D and ends at E.
      Vector3d dir = D;
      Vector3d v = E - S;
      if (v.Length.Equals(0))
        return Arc.Unset;

      v.Unitize();
      dir.Unitize();

      // calculate interior point on the arc
      Vector3d v0 = v + dir;
      v0.Unitize();
      v0 *= 0.5 * S.DistanceTo(E) / (v0 * dir);
      Point3d M = S + v0;

      // build arc
      return new Arc(S, M, E);
    }
    /// <summary>
    /// Gets the exposure of this component in the ribbon.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{7159EF59-E4EF-44b8-8CB2-91231E278292}");

    /// <summary>
    /// Gets the icon for this component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.Polyarc_24x24;
  }
}
