// Stand-in for the host SDK's intersections: only closed forms (a line or polyline against a sphere's
// surface) are computed; the rest is kernel work and answers null.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Geometry.Intersect
{
  public static class Intersection
  {
    /// <summary>Points where the curve, within curveDomain, meets the surface; null where the stand-in can't tell.</summary>
    public static CurveIntersections CurveSurface(Curve curve, Interval curveDomain, Surface surface, double tolerance, double overlapTolerance)
    {
      if (curve == null || !(surface is NurbsSurface nurbs) || !nurbs.TryGetSphere(out var sphere))
        return null;
      Point3d[] vertices;
      if (curve is LineCurve)
        vertices = new[] { curve.PointAtStart, curve.PointAtEnd };
      else if (curve is PolylineCurve polyline)
        vertices = polyline.ToPolyline().ToArray();
      else
        return null;
      var events = new List<IntersectionEvent>();
      var domain = curve.Domain;
      var segments = vertices.Length - 1;
      for (int i = 0; i < segments; i++)
      {
        // |a + s d - c|^2 = r^2 for s in [0, 1]
        var a = vertices[i];
        var d = vertices[i + 1] - a;
        var f = a - sphere.Center;
        double qa = d * d, qb = 2 * (f * d), qc = f * f - sphere.Radius * sphere.Radius;
        var disc = qb * qb - 4 * qa * qc;
        if (qa == 0 || disc < 0)
          continue;
        var root = Math.Sqrt(disc);
        foreach (var s in disc == 0 ? new[] { -qb / (2 * qa) } : new[] { (-qb - root) / (2 * qa), (-qb + root) / (2 * qa) })
        {
          if (s < 0 || s > 1)
            continue;
          var t = curve is LineCurve ? domain.ParameterAt(s) : i + s;
          if (t < curveDomain.Min - tolerance || t > curveDomain.Max + tolerance)
            continue;
          if (events.Exists(e => Math.Abs(e.ParameterA - t) <= 1e-12))
            continue;
          var point = a + d * s;
          events.Add(new IntersectionEvent { ParameterA = t, PointA = point, PointB = point });
        }
      }
      events.Sort((x, y) => x.ParameterA.CompareTo(y.ParameterA));
      return new CurveIntersections(events);
    }
  }
}
