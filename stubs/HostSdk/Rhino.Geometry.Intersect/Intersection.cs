// Stand-in for the host SDK's intersections: only closed forms (a line, polyline or arc against a sphere's
// surface, lines, polylines and arcs against each other, a line against a plane, two planes, a segment against a
// mesh's faces) are computed; the rest (mesh-mesh intersection…) is the host kernel's work, so it answers as
// the kernel does when it finds nothing. Its settings are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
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

    /// <summary>Points where the curve meets the surface, over its whole domain.</summary>
    public static CurveIntersections CurveSurface(Curve curve, Surface surface, double tolerance, double overlapTolerance) =>
      CurveSurface(curve, curve?.Domain ?? Interval.Unset, surface, tolerance, overlapTolerance);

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

    /// <summary>As LineLine, the parameters limited to the segments when finiteSegments; false when parallel or when the points lie further apart than tolerance (0: when they do not meet).</summary>
    public static bool LineLine(Line lineA, Line lineB, out double a, out double b, double tolerance, bool finiteSegments)
    {
      if (!LineLine(lineA, lineB, out a, out b))
        return false;
      if (finiteSegments)
      {
        a = Math.Max(0, Math.Min(1, a));
        b = lineB.ClosestParameter(lineA.PointAt(a));
        b = Math.Max(0, Math.Min(1, b));
        a = Math.Max(0, Math.Min(1, lineA.ClosestParameter(lineB.PointAt(b))));
      }
      return lineA.PointAt(a).DistanceTo(lineB.PointAt(b)) <= Math.Max(tolerance, RhinoMath.SqrtEpsilon);
    }

    /// <summary>The parameters of the closest points of two infinite lines; false (both parameters unset) when they are parallel.</summary>
    public static bool LineLine(Line lineA, Line lineB, out double a, out double b)
    {
      a = b = RhinoMath.UnsetValue;
      Vector3d u = lineA.Direction, v = lineB.Direction, w = lineA.From - lineB.From;
      double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w;
      var d = uu * vv - uv * uv;
      if (uu == 0 || vv == 0 || Math.Abs(d) <= 1e-12 * uu * vv)
        return false;
      a = (uv * vw - vv * uw) / d;
      b = (uu * vw - uv * uw) / d;
      return true;
    }

    /// <summary>Where the (infinite) line meets the sphere: two points, one where it touches (both the same), or none (both unset).</summary>
    public static LineSphereIntersection LineSphere(Line line, Sphere sphere, out Point3d intersectionPoint1, out Point3d intersectionPoint2)
    {
      intersectionPoint1 = intersectionPoint2 = Point3d.Unset;
      var d = line.Direction;
      var foot = line.PointAt(line.ClosestParameter(sphere.Center));
      var h2 = sphere.Radius * sphere.Radius - foot.DistanceTo(sphere.Center) * foot.DistanceTo(sphere.Center);
      if (!sphere.IsValid || !d.Unitize() || h2 < -RhinoMath.ZeroTolerance)
        return LineSphereIntersection.None;
      var h = Math.Sqrt(Math.Max(0, h2));
      intersectionPoint1 = foot - d * h;
      intersectionPoint2 = foot + d * h;
      return h <= RhinoMath.ZeroTolerance ? LineSphereIntersection.Single : LineSphereIntersection.Multiple;
    }

    /// <summary>The parameter on the (infinite) line where it meets the plane; false when parallel.</summary>
    public static bool LinePlane(Line line, Plane plane, out double lineParameter)
    {
      lineParameter = RhinoMath.UnsetValue;
      var d = line.Direction;
      var denominator = d * plane.ZAxis;
      if (!plane.IsValid || Math.Abs(denominator) <= RhinoMath.ZeroTolerance * Math.Max(1.0, d.Length))
        return false;
      lineParameter = ((plane.Origin - line.From) * plane.ZAxis) / denominator;
      return true;
    }

    /// <summary>The line where two planes meet (through the point nearest planeA's origin); false when parallel.</summary>
    public static bool PlanePlane(Plane planeA, Plane planeB, out Line intersectionLine)
    {
      intersectionLine = new Line(Point3d.Unset, Point3d.Unset);
      var direction = Vector3d.CrossProduct(planeA.ZAxis, planeB.ZAxis);
      if (!planeA.IsValid || !planeB.IsValid || direction.Length <= RhinoMath.SqrtEpsilon)
        return false;
      direction.Unitize();
      // The direction in planeA square to the line, then where it reaches planeB.
      var across = Vector3d.CrossProduct(direction, planeA.ZAxis);
      double t;
      if (!LinePlane(new Line(planeA.Origin, planeA.Origin + across), planeB, out t))
        return false;
      var point = planeA.Origin + across * t;
      intersectionLine = new Line(point, point + direction);
      return true;
    }

    /// <summary>
    /// Where two line, polyline or arc curves meet (within tolerance), in order along curveA; null for
    /// other curves (kernel work).
    /// </summary>
    public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
    {
      var a = Segments(curveA);
      var b = Segments(curveB);
      if (a == null || b == null)
        return ArcCurve(curveA, curveB, tolerance);
      var events = new List<IntersectionEvent>();
      for (int i = 0; i < a.Count; i++)
      {
        for (int j = 0; j < b.Count; j++)
        {
          double s, t;
          if (!ClosestParameters(a[i], b[j], out s, out t))
            continue;
          Point3d pa = a[i].PointAt(s), pb = b[j].PointAt(t);
          if (pa.DistanceTo(pb) > tolerance)
            continue;
          double ta = curveA is LineCurve ? curveA.Domain.ParameterAt(s) : i + s;
          double tb = curveB is LineCurve ? curveB.Domain.ParameterAt(t) : j + t;
          if (events.Exists(e => e.PointA.DistanceTo(pa) <= tolerance))
            continue;
          events.Add(new IntersectionEvent { ParameterA = ta, ParameterB = tb, PointA = pa, PointB = pb });
        }
      }
      events.Sort((x, y) => x.ParameterA.CompareTo(y.ParameterA));
      return new CurveIntersections(events);
    }

    /// <summary>
    /// Where an arc meets a line, polyline or arc: the points where each piece's line or circle meets the other's
    /// (the line where two arcs' planes meet stands for the tilted one), kept where both curves come within
    /// tolerance; null for other curves.
    /// </summary>
    static CurveIntersections ArcCurve(Curve curveA, Curve curveB, double tolerance)
    {
      List<object> Pieces(Curve curve) => curve is ArcCurve arc && arc.Arc.IsValid ? new List<object> { arc.Arc } : Segments(curve)?.Cast<object>().ToList();
      var a = Pieces(curveA);
      var b = Pieces(curveB);
      if (a == null || b == null)
        return null;
      var candidates = new List<Point3d>();
      foreach (var pa in a)
        foreach (var pb in b)
        {
          if (pa is Arc arcA && pb is Arc arcB)
          {
            var d = (arcB.Center - arcA.Center) * arcA.Plane.ZAxis;
            if (Vector3d.CrossProduct(arcA.Plane.ZAxis, arcB.Plane.ZAxis).Length > RhinoMath.SqrtEpsilon)
            {
              if (PlanePlane(arcA.Plane, arcB.Plane, out var meet))
                candidates.AddRange(LineCircle(meet, arcA, tolerance));
            }
            else if (Math.Abs(d) <= tolerance)
              candidates.AddRange(CircleCircle(arcA, arcB, tolerance));
          }
          else if (pa is Arc arc)
            candidates.AddRange(LineCircle((Line)pb, arc, tolerance));
          else
            candidates.AddRange(LineCircle((Line)pa, (Arc)pb, tolerance));
        }
      var events = new List<IntersectionEvent>();
      foreach (var point in candidates)
      {
        if (!curveA.ClosestPoint(point, out var ta) || !curveB.ClosestPoint(point, out var tb))
          continue;
        Point3d pa = curveA.PointAt(ta), pb = curveB.PointAt(tb);
        if (pa.DistanceTo(point) > tolerance || pb.DistanceTo(point) > tolerance || events.Exists(e => e.PointA.DistanceTo(pa) <= tolerance))
          continue;
        events.Add(new IntersectionEvent { ParameterA = ta, ParameterB = tb, PointA = pa, PointB = pb });
      }
      events.Sort((x, y) => x.ParameterA.CompareTo(y.ParameterA));
      return new CurveIntersections(events);
    }

    /// <summary>Where the (infinite) line meets the arc's circle: where it crosses the circle's plane, or in the plane its one or two points on the circle.</summary>
    static IEnumerable<Point3d> LineCircle(Line line, Arc arc, double tolerance)
    {
      var n = arc.Plane.ZAxis;
      var d = line.Direction;
      if (Math.Abs(d * n) > RhinoMath.SqrtEpsilon * d.Length)
        return new[] { line.PointAt(((arc.Center - line.From) * n) / (d * n)) };
      if (d.Length == 0 || Math.Abs((line.From - arc.Center) * n) > tolerance)
        return new Point3d[0];
      var foot = line.PointAt(((arc.Center - line.From) * d) / (d * d));
      var h = foot.DistanceTo(arc.Center);
      if (h > arc.Radius + tolerance)
        return new Point3d[0];
      var half = d * (Math.Sqrt(Math.Max(0, arc.Radius * arc.Radius - h * h)) / d.Length);
      return half.Length <= tolerance / 2 ? new[] { foot } : new[] { foot - half, foot + half };
    }

    /// <summary>Where two circles in one plane meet: one or two points, none when they are apart, nested or share their centre.</summary>
    static IEnumerable<Point3d> CircleCircle(Arc a, Arc b, double tolerance)
    {
      var plane = a.Plane;
      var u = b.Center - a.Center;
      u -= plane.ZAxis * (u * plane.ZAxis);
      var distance = u.Length;
      if (distance <= tolerance || distance > a.Radius + b.Radius + tolerance || distance < Math.Abs(a.Radius - b.Radius) - tolerance)
        return new Point3d[0];
      u /= distance;
      var along = (a.Radius * a.Radius - b.Radius * b.Radius + distance * distance) / (2 * distance);
      var h = Math.Sqrt(Math.Max(0, a.Radius * a.Radius - along * along));
      var across = Vector3d.CrossProduct(plane.ZAxis, u);
      var foot = a.Center + u * along;
      return h <= tolerance / 2 ? new[] { foot } : new[] { foot + across * h, foot - across * h };
    }

    /// <summary>Self-intersections: none for lines and arcs; for polylines, kernel work here (null, as a failed call).</summary>
    public static CurveIntersections CurveSelf(Curve curve, double tolerance) =>
      curve is LineCurve || curve is ArcCurve ? new CurveIntersections(new List<IntersectionEvent>()) : null;

    /// <summary>Where a plane cuts a sphere: the circle (in a plane parallel to it, centred on the sphere's foot), a touching point (a circle of radius 0) or none.</summary>
    public static PlaneSphereIntersection PlaneSphere(Plane plane, Sphere sphere, out Circle intersectionCircle)
    {
      intersectionCircle = Circle.Unset;
      if (!plane.IsValid || !sphere.IsValid)
        return PlaneSphereIntersection.None;
      var foot = plane.ClosestPoint(sphere.Center);
      var d = foot.DistanceTo(sphere.Center);
      if (d > sphere.Radius + RhinoMath.ZeroTolerance)
        return PlaneSphereIntersection.None;
      var moved = plane;
      moved.Origin = foot;
      var r = Math.Sqrt(Math.Max(0, sphere.Radius * sphere.Radius - d * d));
      intersectionCircle = new Circle(moved, r);
      return r <= RhinoMath.ZeroTolerance ? PlaneSphereIntersection.Point : PlaneSphereIntersection.Circle;
    }

    private static List<Line> Segments(Curve curve)
    {
      if (curve is LineCurve line)
        return new List<Line> { line.Line };
      if (curve is PolylineCurve polyline)
      {
        var points = polyline.ToPolyline();
        var rc = new List<Line>();
        for (int i = 1; i < points.Count; i++)
          rc.Add(new Line(points[i - 1], points[i]));
        return rc;
      }
      return null;
    }

    /// <summary>The parameters (0 to 1) of the nearest points of two segments; false when parallel.</summary>
    private static bool ClosestParameters(Line a, Line b, out double s, out double t)
    {
      s = t = 0;
      Vector3d u = a.Direction, v = b.Direction, w = a.From - b.From;
      double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w;
      double d = uu * vv - uv * uv;
      if (uu == 0 || vv == 0 || d <= 1e-12 * uu * vv)
        return false;
      s = Math.Max(0, Math.Min(1, (uv * vw - vv * uw) / d));
      t = Math.Max(0, Math.Min(1, (uv * s + vw) / vv));
      s = Math.Max(0, Math.Min(1, (uv * t - uw) / uu));
      return true;
    }

    /// <summary>Where the segment passes through the mesh's faces (quads as two triangles), in order along the line.</summary>
    public static Point3d[] MeshLine(Mesh mesh, Line line, out int[] faceIds)
    {
      var hits = new List<KeyValuePair<double, int>>();
      for (int f = 0; f < mesh.Faces.Count; f++)
      {
        var face = mesh.Faces[f];
        var corners = face.IsQuad ? new[] { face.A, face.B, face.C, face.A, face.C, face.D } : new[] { face.A, face.B, face.C };
        for (int k = 0; k < corners.Length; k += 3)
        {
          double t;
          if (LineTriangle(line, mesh.Vertices[corners[k]], mesh.Vertices[corners[k + 1]], mesh.Vertices[corners[k + 2]], out t))
          {
            hits.Add(new KeyValuePair<double, int>(t, f));
            break;
          }
        }
      }
      hits.Sort((x, y) => x.Key.CompareTo(y.Key));
      faceIds = hits.Select(h => h.Value).ToArray();
      return hits.Select(h => line.PointAt(h.Key)).ToArray();
    }

    /// <summary>Möller–Trumbore: the segment parameter (0 to 1) where it crosses the triangle.</summary>
    private static bool LineTriangle(Line line, Point3d p0, Point3d p1, Point3d p2, out double t)
    {
      t = 0;
      Vector3d d = line.Direction, e1 = p1 - p0, e2 = p2 - p0;
      var h = Vector3d.CrossProduct(d, e2);
      double a = e1 * h;
      if (Math.Abs(a) <= 1e-14)
        return false;
      Vector3d s = line.From - p0;
      double u = (s * h) / a;
      if (u < 0 || u > 1)
        return false;
      var q = Vector3d.CrossProduct(s, e1);
      double v = (d * q) / a;
      if (v < 0 || u + v > 1)
        return false;
      t = (e2 * q) / a;
      return t >= 0 && t <= 1;
    }

    /// <summary>A curve against a brep is the modelling kernel's work: answers as a failed call.</summary>
    public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints)
    {
      overlapCurves = null;
      intersectionPoints = null;
      return false;
    }
  
    /// <summary>A brep against a plane is the kernel's work: answers as a failed call.</summary>
    public static bool BrepPlane(Brep brep, Plane plane, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
    {
      intersectionCurves = null;
      intersectionPoints = null;
      return false;
    }

    /// <summary>The ray parameter (in lengths of its direction) of the nearest face it hits (quads as two triangles); negative when it hits none.</summary>
    public static double MeshRay(Mesh mesh, Ray3d ray)
    {
      double best = -1;
      Vector3d d = ray.Direction;
      for (int f = 0; mesh != null && f < mesh.Faces.Count; f++)
      {
        var face = mesh.Faces[f];
        var corners = face.IsQuad ? new[] { face.A, face.B, face.C, face.A, face.C, face.D } : new[] { face.A, face.B, face.C };
        for (int k = 0; k < corners.Length; k += 3)
        {
          Point3d p0 = mesh.Vertices[corners[k]];
          Vector3d e1 = (Point3d)mesh.Vertices[corners[k + 1]] - p0, e2 = (Point3d)mesh.Vertices[corners[k + 2]] - p0;
          var h = Vector3d.CrossProduct(d, e2);
          double a = e1 * h;
          if (Math.Abs(a) <= 1e-14)
            continue;
          Vector3d s = ray.Position - p0;
          double u = (s * h) / a;
          var q = Vector3d.CrossProduct(s, e1);
          double v = (d * q) / a, t = (e2 * q) / a;
          if (u >= 0 && v >= 0 && u + v <= 1 && t >= 0 && (best < 0 || t < best))
            best = t;
        }
      }
      return best;
    }

    /// <summary>
    /// The mesh's section by the plane: each face (a convex triangle or quad) that the plane crosses gives a
    /// segment, and segments sharing an edge crossing or a vertex are chained into polylines (closed ones repeat
    /// their first point). Faces lying in the plane give nothing. Null when the plane misses the mesh.
    /// </summary>
    public static Polyline[] MeshPlane(Mesh mesh, Plane plane)
    {
      if (mesh == null || !plane.IsValid)
        return null;
      var distance = mesh.Vertices.Select(v => plane.DistanceTo(v)).ToArray();
      var points = new Dictionary<string, Point3d>();
      var segments = new List<string[]>();
      string Crossing(int i, int j)
      {
        if (distance[i] == 0)
          return Vertex(i);
        int a = Math.Min(i, j), b = Math.Max(i, j);
        var key = $"e{a},{b}";
        if (!points.ContainsKey(key))
        {
          Point3d pa = mesh.Vertices[a], pb = mesh.Vertices[b];
          points[key] = pa + (pb - pa) * (distance[a] / (distance[a] - distance[b]));
        }
        return key;
      }
      string Vertex(int i)
      {
        points[$"v{i}"] = mesh.Vertices[i];
        return $"v{i}";
      }
      foreach (var face in mesh.Faces)
      {
        var corners = face.IsQuad ? new[] { face.A, face.B, face.C, face.D } : new[] { face.A, face.B, face.C };
        var cut = new List<string>();
        for (int k = 0; k < corners.Length; k++)
        {
          int i = corners[k], j = corners[(k + 1) % corners.Length];
          if (distance[i] == 0)
            cut.Add(Vertex(i));
          else if (distance[i] * distance[j] < 0)
            cut.Add(Crossing(i, j));
        }
        cut = cut.Distinct().ToList();
        if (cut.Count == 2)
          segments.Add(cut.ToArray());
      }
      var used = new bool[segments.Count];
      var ends = new Dictionary<string, List<int>>();
      for (int s = 0; s < segments.Count; s++)
        foreach (var key in segments[s])
        {
          if (!ends.TryGetValue(key, out var list))
            ends[key] = list = new List<int>();
          list.Add(s);
        }
      var result = new List<Polyline>();
      // Open chains start at an end only one segment touches; what is left are closed loops.
      var starts = Enumerable.Range(0, segments.Count).OrderBy(s => segments[s].Any(k => ends[k].Count == 1) ? 0 : 1).ToList();
      foreach (var first in starts)
      {
        if (used[first])
          continue;
        used[first] = true;
        var from = ends[segments[first][0]].Count == 1 ? segments[first][0] : segments[first][1];
        var chain = new List<string> { from == segments[first][0] ? segments[first][0] : segments[first][1] };
        var next = from == segments[first][0] ? segments[first][1] : segments[first][0];
        chain.Add(next);
        while (true)
        {
          int s = ends[next].FirstOrDefault(o => !used[o]);
          if (ends[next].All(o => used[o]))
            break;
          used[s] = true;
          next = segments[s][0] == next ? segments[s][1] : segments[s][0];
          chain.Add(next);
        }
        result.Add(new Polyline(chain.Select(k => points[k])));
      }
      return result.Count == 0 ? null : result.ToArray();
    }

    /// <summary>
    /// Where a line, polyline or arc curve meets the plane (points within tolerance of it count), in curve
    /// parameter order; null on other curves (kernel work).
    /// </summary>
    public static CurveIntersections CurvePlane(Curve curve, Plane plane, double tolerance)
    {
      var parameters = new List<double>();
      if (curve is ArcCurve arcCurve && arcCurve.Arc.IsValid)
      {
        var arc = arcCurve.Arc;
        double c = plane.DistanceTo(arc.Center), a = arc.Radius * (arc.Plane.XAxis * plane.ZAxis), b = arc.Radius * (arc.Plane.YAxis * plane.ZAxis);
        double r = Math.Sqrt(a * a + b * b);
        if (r <= RhinoMath.ZeroTolerance || Math.Abs(c) > r + tolerance)
          return new CurveIntersections(new List<IntersectionEvent>());
        double phi = Math.Atan2(b, a), spread = Math.Acos(Math.Max(-1, Math.Min(1, -c / r)));
        foreach (var t0 in new[] { phi - spread, phi + spread })
          for (int turn = -2; turn <= 2; turn++)
          {
            double t = t0 + turn * 2 * Math.PI;
            if (t >= -1e-12 && t <= arc.Angle + 1e-12 && !parameters.Any(p => Math.Abs(p - t) < 1e-9 || Math.Abs(Math.Abs(p - t) - 2 * Math.PI) < 1e-9))
              parameters.Add(Math.Max(0, Math.Min(arc.Angle, t)));
          }
      }
      else if (curve.TryGetPolyline(out var points))
      {
        var domain = curve.Domain;
        for (int i = 0; i + 1 < points.Count; i++)
        {
          double d0 = plane.DistanceTo(points[i]), d1 = plane.DistanceTo(points[i + 1]);
          var local = new List<double>();
          if (Math.Abs(d0) <= tolerance)
            local.Add(0);
          if (Math.Abs(d1) <= tolerance)
            local.Add(1);
          if (local.Count == 0 && d0 * d1 < 0)
            local.Add(d0 / (d0 - d1));
          foreach (var s in local)
          {
            double t = curve is LineCurve ? domain.T0 + s * (domain.T1 - domain.T0) : i + s;
            if (!parameters.Any(p => Math.Abs(p - t) < 1e-12))
              parameters.Add(t);
          }
        }
      }
      else
        return null;
      parameters.Sort();
      return new CurveIntersections(parameters.Select(t => new IntersectionEvent { PointA = curve.PointAt(t), PointB = curve.PointAt(t), ParameterA = t }).ToList());
    }
  }
}
