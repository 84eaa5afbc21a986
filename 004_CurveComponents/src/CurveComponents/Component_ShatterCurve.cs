using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace CurveComponents
{
  /// <summary>
  /// Curve shattering shared by the split and trim nodes: cut a curve at parameters, find where it
  /// meets breps, and tell whether a piece lies inside a brep. Lines, polylines and arcs are cut in
  /// closed form; other curves can't be cut here and give no pieces.
  /// </summary>
  public static class Component_ShatterCurve
  {
    /// <summary>Parameters where the curve meets the brep (points and overlap ends), sorted.</summary>
    public static double[] IntersectCurveBrep(Curve crv, Brep brp)
    {
      var ts = new List<double>();
      if (crv == null || brp == null)
        return ts.ToArray();
      if (!Intersection.CurveBrep(crv, brp, GH_Component.DocumentTolerance(), out Curve[] overlaps, out Point3d[] points))
        return ts.ToArray();

      var pts = new List<Point3d>(points ?? new Point3d[0]);
      foreach (var overlap in overlaps ?? new Curve[0])
      {
        pts.Add(overlap.PointAtStart);
        pts.Add(overlap.PointAtEnd);
      }
      foreach (var pt in pts)
        if (crv.ClosestPoint(pt, out double t))
          ts.Add(t);
      ts.Sort();
      return ts.Distinct().ToArray();
    }

    /// <summary>Parameters where the curve meets any of the breps, sorted.</summary>
    public static double[] IntersectCurveBreps(Curve crv, List<Brep> breps, bool usingTasks)
    {
      var ts = new List<double>();
      if (breps == null)
        return ts.ToArray();
      foreach (var brp in breps)
        ts.AddRange(IntersectCurveBrep(crv, brp));
      ts.Sort();
      return ts.Distinct().ToArray();
    }

    /// <summary>A piece is inside a brep when its middle point is.</summary>
    public static bool IsSegmentInBrep(Curve seg, Brep brp)
    {
      if (seg == null || brp == null)
        return false;
      Point3d mid = seg.PointAt(seg.Domain.ParameterAt(0.5));
      return brp.IsPointInside(mid, GH_Component.DocumentTolerance(), false);
    }

    public static bool IsSegmentInBrep(Curve seg, List<Brep> breps)
    {
      return breps != null && breps.Any(b => IsSegmentInBrep(seg, b));
    }

    /// <summary>
    /// The pieces of crv between the parameters (those strictly inside its domain). A closed curve
    /// gives one piece per parameter, the last running across the seam.
    /// </summary>
    public static Curve[] ShatterCurve(Curve crv, double[] ts)
    {
      if (crv == null)
        return new Curve[0];
      Interval dom = crv.Domain;
      double tol = 1e-12 * Math.Max(1.0, dom.Length);
      var cuts = (ts ?? new double[0]).Where(t => t > dom.Min + tol && t < dom.Max - tol).OrderBy(t => t).Distinct().ToList();
      if (cuts.Count == 0)
        return new Curve[] { crv.DuplicateCurve() };

      var pieces = new List<Curve>();
      bool closed = crv.IsClosed;
      if (!closed)
      {
        cuts.Insert(0, dom.Min);
        cuts.Add(dom.Max);
      }
      else
      {
        cuts.Add(cuts[0] + dom.Length);
      }
      for (int i = 0; i < cuts.Count - 1; i++)
      {
        Curve piece = SubCurve(crv, cuts[i], cuts[i + 1]);
        if (piece == null)
          return new Curve[0];
        pieces.Add(piece);
      }
      return pieces.ToArray();
    }

    /// <summary>The part of a line, polyline or arc between a and b (b past the end wraps round a closed curve).</summary>
    static Curve SubCurve(Curve crv, double a, double b)
    {
      Interval dom = crv.Domain;
      if (crv is LineCurve)
        return new LineCurve(crv.PointAt(a), crv.PointAt(b));
      if (crv is ArcCurve arcCurve)
      {
        Arc arc = arcCurve.Arc;
        arc.AngleDomain = new Interval(a, b);
        return new ArcCurve(arc);
      }
      if (crv is PolylineCurve polyline)
      {
        var pts = new List<Point3d> { crv.PointAt(a) };
        int count = polyline.PointCount - 1;
        for (int k = (int)Math.Floor(a) + 1; k < b; k++)
        {
          Point3d p = polyline.Point(k % count);
          if (pts[pts.Count - 1].DistanceTo(p) > 0.0)
            pts.Add(p);
        }
        Point3d end = crv.PointAt(b > dom.Max ? b - dom.Length : b);
        if (pts[pts.Count - 1].DistanceTo(end) > 0.0)
          pts.Add(end);
        return new PolylineCurve(pts);
      }
      return null;
    }
  }
}
