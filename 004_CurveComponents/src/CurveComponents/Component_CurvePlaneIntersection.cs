using System;

using Rhino.Geometry;

namespace CurveComponents
{
  /// <summary>Seam test shared by the intersection nodes.</summary>
  public static class Component_CurvePlaneIntersection
  {
    /// <summary>
    /// True when the curve is closed and the two parameters sit at opposite ends of its domain, so
    /// they name the same point on the seam.
    /// </summary>
    public static bool AreParametersOnSeam(Curve crv, double t0, double t1)
    {
      if (crv == null || !crv.IsClosed)
        return false;
      Interval dom = crv.Domain;
      double tol = 1e-9 * Math.Max(1.0, dom.Length);
      bool s0 = Math.Abs(t0 - dom.Min) <= tol, e0 = Math.Abs(t0 - dom.Max) <= tol;
      bool s1 = Math.Abs(t1 - dom.Min) <= tol, e1 = Math.Abs(t1 - dom.Max) <= tol;
      return (s0 && e1) || (e0 && s1);
    }
  }
}
