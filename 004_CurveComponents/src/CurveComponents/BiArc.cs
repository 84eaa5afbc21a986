using System;

using Rhino.Geometry;

namespace CurveComponents
{
  /// <summary>
  /// Bi-arc between two points with tangents: two arcs meeting tangentially at a junction point.
  /// The ratio is the share of the first arc's tangent length in the sum of both (0.5 = equal).
  /// </summary>
  public static class BiArc
  {
    public static bool Solve(Point3d p0, Vector3d t0, Point3d p1, Vector3d t1,
                             out Arc arc0, out Arc arc1, out Curve curve)
    {
      return Solve(p0, t0, p1, t1, 0.5, out arc0, out arc1, out curve);
    }

    public static bool Solve(Point3d p0, Vector3d t0, Point3d p1, Vector3d t1, double ratio,
                             out Arc arc0, out Arc arc1, out Curve curve)
    {
      arc0 = Arc.Unset;
      arc1 = Arc.Unset;
      curve = null;
      if (!(ratio > 0.0 && ratio < 1.0)) return false;
      if (!t0.Unitize() || !t1.Unitize()) return false;

      Vector3d v = p1 - p0;
      double vv = v * v;
      if (vv <= 0.0) return false;

      // Tangent lengths d1 (from p0 along t0) and d2 = k*d1 (back from p1 along t1) such that the
      // two control points are d1 + d2 apart; the junction lies on the line between them.
      double k = (1.0 - ratio) / ratio;
      Vector3d w = t0 + k * t1;
      double vw = v * w;
      double a = 2.0 * k * (t0 * t1 - 1.0);
      double d1;
      if (Math.Abs(a) < 1e-12)
      {
        if (Math.Abs(vw) < 1e-12) return false;
        d1 = vv / (2.0 * vw);
      }
      else
      {
        double disc = vw * vw - a * vv;
        d1 = (vw - Math.Sqrt(disc)) / a;
      }
      double d2 = k * d1;
      if (!(d1 > 0.0) || !(d2 > 0.0)) return false;

      Point3d ca = p0 + d1 * t0;
      Point3d cb = p1 - d2 * t1;
      Point3d j = ca + (d1 / (d1 + d2)) * (cb - ca);
      Vector3d tj = cb - ca;
      if (!tj.Unitize()) return false;

      Arc a0 = new Arc(p0, t0, j);
      Arc a1 = new Arc(j, tj, p1);
      if (!a0.IsValid || !a1.IsValid) return false;

      PolyCurve joined = new PolyCurve();
      joined.Append(a0);
      joined.Append(a1);
      arc0 = a0;
      arc1 = a1;
      curve = joined;
      return true;
    }
  }
}
