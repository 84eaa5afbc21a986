// Stand-in for the host SDK's intersections: only closed forms (a line, polyline or arc against a sphere's
// surface) are computed; the rest (mesh-mesh intersection…) is the host kernel's work, so it answers as the
// kernel does when it finds nothing. Its settings are kept in memory.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Rhino.Geometry.Intersect
{
  public static class Intersection
  {
    static readonly Dictionary<int, bool> g_debugOptions = new Dictionary<int, bool>();

    /// <summary>The factor the Auto tolerance of mesh intersections applies to the document tolerance.</summary>
    public static double MeshIntersectionsTolerancesCoefficient { get; set; } = 10;

    public static bool PrintMeshIntersectionErrors { get; set; }

    public static bool MeshMesh(IEnumerable<Mesh> meshes, double tolerance, out Polyline[] intersections, bool overlapsPolylines,
      out Polyline[] overlapsPolylinesResult, bool overlapsMesh, out Mesh overlapsMeshResult, FileIO.TextLog textLog,
      CancellationToken cancel, System.IProgress<double> progress)
    {
      intersections = null;
      overlapsPolylinesResult = null;
      overlapsMeshResult = null;
      return false;
    }

    /// <summary>Reads (<paramref name="get"/>) or sets a numbered debug flag; answers its value.</summary>
    public static bool GetSet_MX_DebugOptions(int number, bool get, bool value)
    {
      if (get)
        return g_debugOptions.TryGetValue(number, out var current) && current;
      g_debugOptions[number] = value;
      return value;
    }

    /// <summary>Points where the curve, within curveDomain, meets the surface; null where the stand-in can't tell.</summary>
    public static CurveIntersections CurveSurface(Curve curve, Interval curveDomain, Surface surface, double tolerance, double overlapTolerance)
    {
      if (curve == null || !(surface is NurbsSurface nurbs) || !nurbs.TryGetSphere(out var sphere))
        return null;
      if (curve is ArcCurve arcCurve)
        return ArcSphere(arcCurve.Arc, curveDomain, sphere, tolerance);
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

    /// <summary>Where an arc meets a sphere: the sphere cuts the arc's plane in a circle, which meets the arc's circle in up to two points.</summary>
    static CurveIntersections ArcSphere(Arc arc, Interval curveDomain, Sphere sphere, double tolerance)
    {
      var events = new List<IntersectionEvent>();
      var plane = arc.Plane;
      var d = (sphere.Center - plane.Origin) * plane.ZAxis;
      if (!arc.IsValid || Math.Abs(d) > sphere.Radius)
        return new CurveIntersections(events);
      var center = sphere.Center - plane.ZAxis * d;
      var radius = Math.Sqrt(sphere.Radius * sphere.Radius - d * d);
      var u = center - plane.Origin;
      var distance = u.Length;
      if (distance == 0 || distance > arc.Radius + radius || distance < Math.Abs(arc.Radius - radius))
        return new CurveIntersections(events);
      u = u / distance;
      var a = (arc.Radius * arc.Radius - radius * radius + distance * distance) / (2 * distance);
      var h = Math.Sqrt(Math.Max(0, arc.Radius * arc.Radius - a * a));
      var across = Vector3d.CrossProduct(plane.ZAxis, u);
      foreach (var point in h == 0 ? new[] { plane.Origin + u * a } : new[] { plane.Origin + u * a + across * h, plane.Origin + u * a - across * h })
      {
        var t = arc.ClosestParameter(point);
        if (arc.PointAt(t).DistanceTo(point) > tolerance || t < curveDomain.Min - tolerance || t > curveDomain.Max + tolerance)
          continue;
        if (!events.Exists(e => Math.Abs(e.ParameterA - t) <= 1e-12))
          events.Add(new IntersectionEvent { ParameterA = t, PointA = point, PointB = point });
      }
      events.Sort((x, y) => x.ParameterA.CompareTo(y.ParameterA));
      return new CurveIntersections(events);
    }
  }
}
