// Stand-in for the host SDK's curve base: what closed forms can answer; kernel work answers as a failed call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public abstract class Curve : GeometryBase
  {
    public abstract Point3d PointAtStart { get; }

    public abstract Point3d PointAtEnd { get; }

    /// <summary>The curve's NURBS form: lines, polylines and arcs have an exact one; other curves' is kernel work: null, as a failed call.</summary>
    public virtual NurbsCurve ToNurbsCurve() => null;

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Curve;

    /// <summary>The parameter range; a curve the stand-in cannot evaluate has an unset domain.</summary>
    public virtual Interval Domain { get => Interval.Unset; set { } }

    public virtual bool IsValid => Domain.IsValid;

    public virtual bool IsClosed => Domain.IsValid && PointAtStart.DistanceTo(PointAtEnd) <= RhinoMath.ZeroTolerance;

    public virtual Point3d PointAt(double t) => Point3d.Unset;

    /// <summary>The unit tangent; the zero vector where it can't be found.</summary>
    public virtual Vector3d TangentAt(double t) => Vector3d.Zero;

    public Vector3d TangentAtStart => TangentAt(Domain.T0);

    public Vector3d TangentAtEnd => TangentAt(Domain.T1);

    /// <summary>The curvature frame (X along the tangent, Y towards the centre of curvature); false where the curvature is zero or unknown.</summary>
    public virtual bool FrameAt(double t, out Plane plane)
    {
      plane = Plane.Unset;
      return false;
    }

    public double GetLength() => GetLength(Domain);

    /// <summary>The length of the part of the curve over subdomain; 0 where it can't be found.</summary>
    public virtual double GetLength(Interval subdomain) => 0;

    /// <summary>The parameter at a length from the start of the curve.</summary>
    public virtual bool LengthParameter(double segmentLength, out double t)
    {
      t = RhinoMath.UnsetValue;
      return false;
    }

    /// <summary>The next parameter in (t0, t1) where the curve's continuity breaks.</summary>
    public virtual bool GetNextDiscontinuity(Continuity continuityType, double t0, double t1, out double t)
    {
      t = RhinoMath.UnsetValue;
      return false;
    }

    /// <summary>The parameter of the curve point closest to testPoint.</summary>
    public virtual bool ClosestPoint(Point3d testPoint, out double t)
    {
      t = RhinoMath.UnsetValue;
      return false;
    }

    public Curve DuplicateCurve() => (Curve)Duplicate();

    public double[] DivideByCount(int segmentCount, bool includeEnds) => DivideByCount(segmentCount, includeEnds, out _);

    /// <summary>
    /// Parameters (and points) that cut the curve into segmentCount pieces of equal length; the end of a closed
    /// curve is its start and is given once. Null when the count is below 1 or the curve can't be measured.
    /// </summary>
    public double[] DivideByCount(int segmentCount, bool includeEnds, out Point3d[] points)
    {
      points = null;
      var length = GetLength();
      if (segmentCount < 1 || !(length > 0))
        return null;
      var closed = IsClosed;
      var first = includeEnds ? 0 : 1;
      var last = includeEnds && !closed ? segmentCount : segmentCount - 1;
      var t = new List<double>();
      for (int i = first; i <= last; i++)
      {
        double ti = i == 0 ? Domain.T0 : i == segmentCount ? Domain.T1 : 0;
        if (i > 0 && i < segmentCount && !LengthParameter(length * i / segmentCount, out ti))
          return null;
        t.Add(ti);
      }
      points = t.ConvertAll(PointAt).ToArray();
      return t.ToArray();
    }

    /// <summary>Parameters at every segmentLength along the curve (the end only where a whole step reaches it); null when no step fits.</summary>
    public double[] DivideByLength(double segmentLength, bool includeEnds)
    {
      var length = GetLength();
      if (!(segmentLength > 0) || !(length > 0) || segmentLength > length)
        return null;
      var t = new List<double>();
      if (includeEnds)
        t.Add(Domain.T0);
      var count = (int)Math.Floor(length / segmentLength * (1 + 1e-12));
      for (int i = 1; i <= count; i++)
      {
        var s = segmentLength * i;
        if (Math.Abs(s - length) <= length * 1e-12)
        {
          if (includeEnds && !IsClosed)
            t.Add(Domain.T1);
          break;
        }
        if (!LengthParameter(s, out var ti))
          return null;
        t.Add(ti);
      }
      return t.ToArray();
    }

    /// <summary>Deviation between two curves: kernel work, so it answers as a failed call.</summary>
    public static bool GetDistancesBetweenCurves(Curve curveA, Curve curveB, double tolerance, out double maxDistance, out double maxDistanceParameterA, out double maxDistanceParameterB, out double minDistance, out double minDistanceParameterA, out double minDistanceParameterB)
    {
      maxDistance = maxDistanceParameterA = maxDistanceParameterB = minDistance = minDistanceParameterA = minDistanceParameterB = RhinoMath.UnsetValue;
      return false;
    }

    /// <summary>The turning sense of a closed planar curve; Undefined where the stand-in can't tell.</summary>
    public virtual CurveOrientation ClosedCurveOrientation() => CurveOrientation.Undefined;

    /// <summary>Reverses the curve's direction; false where the stand-in can't.</summary>
    public virtual bool Reverse() => false;

    /// <summary>Answered by the curve kinds that have a closed form.</summary>
    public virtual bool IsLinear(double tolerance) => false;
  
    /// <summary>The points of a line or polyline curve (or a NURBS curve's line or polyline form); false on other curves.</summary>
    public bool TryGetPolyline(out Polyline polyline)
    {
      if (this is NurbsCurve nurbs && nurbs.Form is Curve form)
        return form.TryGetPolyline(out polyline);
      if (this is LineCurve line)
        polyline = new Polyline(new[] { line.Line.From, line.Line.To });
      else if (this is PolylineCurve poly)
        polyline = poly.ToPolyline();
      else
        polyline = null;
      return polyline != null;
    }

    /// <summary>
    /// An arc's own plane; for a line (or points on one line) the plane through it nearest to world XY (world X
    /// where it is vertical); for a polyline the plane through its points (normal by Newell's sum, so a closed one
    /// keeps its winding) when every point lies within tolerance of it; false on other curves.
    /// </summary>
    public bool TryGetPlane(out Plane plane, double tolerance)
    {
      plane = Plane.Unset;
      if (this is ArcCurve arc)
      {
        plane = arc.Arc.Plane;
        return arc.Arc.IsValid;
      }
      var along = PointAtEnd - PointAtStart;
      if (along.Length > RhinoMath.ZeroTolerance && IsLinear(RhinoMath.ZeroTolerance))
      {
        var across = Vector3d.CrossProduct(Vector3d.ZAxis, along);
        if (across.Length <= RhinoMath.ZeroTolerance * along.Length)
          across = Vector3d.CrossProduct(Vector3d.XAxis, along);
        plane = new Plane(PointAtStart, along, across);
        return true;
      }
      if (!TryGetPolyline(out var points) || points.Count < 3)
        return false;
      var centre = new Point3d(points.Average(p => p.X), points.Average(p => p.Y), points.Average(p => p.Z));
      var normal = Vector3d.Zero;
      for (int i = 0; i < points.Count; i++)
      {
        Vector3d a = points[i] - centre, b = points[(i + 1) % points.Count] - centre;
        normal += Vector3d.CrossProduct(a, b);
      }
      if (normal.Length <= RhinoMath.ZeroTolerance)
        return false;
      var candidate = new Plane(centre, normal);
      if (points.Any(p => Math.Abs(candidate.DistanceTo(p)) > tolerance))
        return false;
      plane = candidate;
      return true;
    }

    /// <summary>The box of a line, polyline or arc (an arc's includes its extremes on each axis); empty on other curves.</summary>
    public override BoundingBox GetBoundingBox(bool accurate)
    {
      var box = BoundingBox.Empty;
      if (TryGetPolyline(out var points))
        foreach (var p in points)
          box.Union(p);
      else if (this is ArcCurve curve && curve.Arc.IsValid)
      {
        var arc = curve.Arc;
        box.Union(arc.StartPoint);
        box.Union(arc.EndPoint);
        var axes = new[] { new Vector3d(1, 0, 0), new Vector3d(0, 1, 0), new Vector3d(0, 0, 1) };
        foreach (var axis in axes)
        {
          double t = Math.Atan2(arc.Plane.YAxis * axis, arc.Plane.XAxis * axis);
          foreach (var extreme in new[] { t, t + Math.PI, t + 2 * Math.PI, t - Math.PI })
            if (extreme >= 0 && extreme <= arc.Angle)
              box.Union(arc.PointAt(extreme));
        }
      }
      return box;
    }

    /// <summary>Joins as the overload below does, turning curves round where that joins them.</summary>
    public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance) => JoinCurves(inputCurves, joinTolerance, false);

    /// <summary>Boolean differences of planar closed curves are kernel work: none, as when the kernel fails.</summary>
    public static Curve[] CreateBooleanDifference(Curve curveA, Curve curveB, double tolerance) => new Curve[0];
  
    /// <summary>Perpendicular frames and trims are kernel work here: they answer as failed calls.</summary>
    public virtual bool PerpendicularFrameAt(double t, out Plane plane)
    {
      plane = Plane.Unset;
      return false;
    }

    public Curve Trim(Interval subdomain) => null;

    /// <summary>The parameter of the closest point when it lies within maximumDistance (0: any distance).</summary>
    public bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance) =>
      ClosestPoint(testPoint, out t) && (maximumDistance <= 0 || PointAt(t).DistanceTo(testPoint) <= maximumDistance);

    /// <summary>Closest points between a curve and other geometry are kernel work: false, as a failed call.</summary>
    public bool ClosestPoints(IEnumerable<GeometryBase> geometry, out Point3d pointOnCurve, out Point3d pointOnObject, out int whichGeometry)
    {
      pointOnCurve = pointOnObject = Point3d.Unset;
      whichGeometry = -1;
      return false;
    }

    /// <summary>Approximating a curve by a polyline within tolerances is kernel work: null, as a failed call.</summary>
    public PolylineCurve ToPolyline(int mainSegmentCount, int subSegmentCount, double maxAngleRadians, double maxChordLengthRatio, double maxAspectRatio, double tolerance, double minimumLength, double maximumLength, bool keepStartPoint) => null;

    public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, RhinoMath.ZeroTolerance);

    /// <summary>Trims, extensions and fillets between curves are kernel work: they answer as failed calls.</summary>
    public Curve Trim(double t0, double t1) => Trim(new Interval(t0, t1));

    public Curve Extend(CurveEnd side, double length, CurveExtensionStyle style) => null;

    public static bool GetFilletPoints(Curve curve0, Curve curve1, double radius, double t0Base, double t1Base, out double t0, out double t1, out Plane filletPlane)
    {
      t0 = t1 = RhinoMath.UnsetValue;
      filletPlane = Plane.Unset;
      return false;
    }

    /// <summary>Interpolating through points is NURBS work: null, as a failed call.</summary>
    public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree, CurveKnotStyle knots) => null;

    public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree, CurveKnotStyle knots, Vector3d startTangent, Vector3d endTangent) => null;

    /// <summary>A curve through two control points is the line between them; more make a NURBS curve, which is kernel work (null).</summary>
    public static Curve CreateControlPointCurve(IEnumerable<Point3d> points)
    {
      var list = points?.ToList();
      return list?.Count == 2 ? new LineCurve(list[0], list[1]) : null;
    }

    /// <summary>A ribbon offset (an offset with blended corners) is kernel work: null, as a failed call.</summary>
    public Curve RibbonOffset(double distance, double blendRadius, Point3d directionPoint, Vector3d pointOnCurveTangentOrNormal, double tolerance) => null;

    /// <summary>The same with the cross-section parameters on both curves: null and no parameters, as a failed call.</summary>
    public Curve RibbonOffset(double distance, double blendRadius, Point3d directionPoint, Vector3d pointOnCurveTangentOrNormal, double tolerance,
      out double[] outputCurveParameters, out double[] inputCurveParameters)
    {
      outputCurveParameters = inputCurveParameters = new double[0];
      return null;
    }

    /// <summary>Splitting at parameters is kernel work here: no pieces, as a failed call.</summary>
    public Curve[] Split(IEnumerable<double> t) => new Curve[0];

    /// <summary>Lines, arcs and polylines in a plane (or along a line) are planar; other curves answer false.</summary>

    /// <summary>Arc curves are arcs; other curves answer false.</summary>
    public bool IsArc() => this is ArcCurve;
    public bool IsPlanar() => IsPlanar(RhinoMath.ZeroTolerance);

    public bool IsPlanar(double tolerance) => this is LineCurve || this is ArcCurve || IsLinear(tolerance) || TryGetPlane(out _, tolerance);

    /// <summary>
    /// Whether a closed polyline or a circle, seen in plane, holds testPoint (even-odd rule on the polygon);
    /// Unset on open curves and curves the stand-in has no closed form for.
    /// </summary>
    public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
    {
      if (!IsClosed || !plane.IsValid)
        return PointContainment.Unset;
      plane.ClosestParameter(testPoint, out var u, out var v);
      if (this is ArcCurve arc && arc.Arc.IsValid)
      {
        plane.ClosestParameter(arc.Arc.Center, out var cu, out var cv);
        var d = Math.Sqrt((u - cu) * (u - cu) + (v - cv) * (v - cv));
        return Math.Abs(d - arc.Arc.Radius) <= tolerance ? PointContainment.Coincident : d < arc.Arc.Radius ? PointContainment.Inside : PointContainment.Outside;
      }
      if (!TryGetPolyline(out var points))
        return PointContainment.Unset;
      var inside = false;
      for (int i = 0; i + 1 < points.Count; i++)
      {
        plane.ClosestParameter(points[i], out var ax, out var ay);
        plane.ClosestParameter(points[i + 1], out var bx, out var by);
        var segment = new Line(new Point3d(ax, ay, 0), new Point3d(bx, by, 0));
        if (segment.DistanceTo(new Point3d(u, v, 0), true) <= tolerance)
          return PointContainment.Coincident;
        if ((ay > v) != (by > v) && u < ax + (v - ay) * (bx - ax) / (by - ay))
          inside = !inside;
      }
      return inside ? PointContainment.Inside : PointContainment.Outside;
    }

    /// <summary>The point at a fraction s (0 to 1) of the curve's length; unset where the length can't be found.</summary>
    public Point3d PointAtNormalizedLength(double s) => NormalizedLengthParameter(s, out var t) ? PointAt(t) : Point3d.Unset;

    /// <summary>The point (as a vector) and its first derivativeCount derivatives; null where the stand-in has no closed form.</summary>
    public virtual Vector3d[] DerivativeAt(double t, int derivativeCount) => null;

    /// <summary>As DerivativeAt; at a kink the side tells which piece the derivatives are taken from.</summary>
    public virtual Vector3d[] DerivativeAt(double t, int derivativeCount, CurveEvaluationSide side) => DerivativeAt(t, derivativeCount);

    /// <summary>The curvature vector (towards the centre, length 1/radius) from the first two derivatives; unset where they can't be found.</summary>
    public Vector3d CurvatureAt(double t)
    {
      var d = DerivativeAt(t, 2);
      if (d == null || d[1].IsZero)
        return Vector3d.Unset;
      var d1 = d[1];
      var l2 = d1 * d1;
      return (d[2] - d1 * ((d1 * d[2]) / l2)) / l2;
    }

    /// <summary>No curve with a closed form here is periodic in the NURBS sense.</summary>
    public virtual bool IsPeriodic => false;

    /// <summary>Lines and arcs are one span; polylines one per segment.</summary>
    public virtual int SpanCount => 1;

    /// <summary>The polynomial degree: 1 for lines and polylines, 2 for arcs; 0 where unknown.</summary>
    public virtual int Degree => 0;

    /// <summary>Rebuilding, fitting and simplifying are kernel work: null, as failed calls.</summary>
    public NurbsCurve Rebuild(int pointCount, int degree, bool preserveTangents) => null;

    public Curve Fit(int degree, double fitTolerance, double angleTolerance) => null;

    public Curve Simplify(CurveSimplifyOptions options, double distanceTolerance, double angleToleranceRadians) => null;

    /// <summary>Closest points between two free curves are kernel work: false, as a failed call.</summary>
    public bool ClosestPoints(Curve otherCurve, out Point3d pointOnThisCurve, out Point3d pointOnOtherCurve)
    {
      pointOnThisCurve = pointOnOtherCurve = Point3d.Unset;
      return false;
    }

    /// <summary>
    /// Joins lines and polylines whose ends meet within tolerance into polylines (turning them round when
    /// preserveDirection is off); other curves are kernel work and come back as they were, unjoined.
    /// </summary>
    public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance, bool preserveDirection)
    {
      var result = new List<Curve>();
      var chains = new List<List<Point3d>>();
      foreach (var curve in inputCurves)
      {
        if (curve == null)
          continue;
        if (curve.TryGetPolyline(out var points))
          chains.Add(new List<Point3d>(points));
        else
          result.Add(curve.DuplicateCurve());
      }
      bool joined = true;
      while (joined)
      {
        joined = false;
        for (int i = 0; i < chains.Count && !joined; i++)
          for (int j = 0; j < chains.Count && !joined; j++)
          {
            if (i == j)
              continue;
            List<Point3d> a = chains[i], b = chains[j];
            if (a[0].DistanceTo(a[a.Count - 1]) <= joinTolerance && a.Count > 2)
              break;
            var flip = false;
            if (a[a.Count - 1].DistanceTo(b[0]) <= joinTolerance) { }
            else if (!preserveDirection && a[a.Count - 1].DistanceTo(b[b.Count - 1]) <= joinTolerance)
              flip = true;
            else if (!preserveDirection && a[0].DistanceTo(b[0]) <= joinTolerance)
              a.Reverse();
            else
              continue;
            if (flip)
              b.Reverse();
            a.AddRange(b.Skip(1));
            chains.RemoveAt(j);
            joined = true;
          }
      }
      result.InsertRange(0, chains.Select(c => (Curve)new PolylineCurve(c)));
      return result.ToArray();
    }

    /// <summary>The parameter at a fraction s (0 to 1) of the curve's length.</summary>
    public bool NormalizedLengthParameter(double s, out double t) => LengthParameter(s * GetLength(), out t);

    /// <summary>Rotation-minimizing frames are kernel work: null, as the host answers when it fails.</summary>
    public Plane[] GetPerpendicularFrames(System.Collections.Generic.IEnumerable<double> parameters) => null;

    public void MakeClosed(double arg0) { }
  }
}
