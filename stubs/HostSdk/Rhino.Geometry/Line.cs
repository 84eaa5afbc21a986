// Stand-in for the host SDK's line segment value.
namespace Rhino.Geometry
{
  public struct Line
  {
    public Point3d From, To;

    public Line(Point3d from, Point3d to) { From = from; To = to; }

    public double Length => From.DistanceTo(To);

    /// <summary>NURBS forms are the kernel's (the stand-in NURBS curve holds no control points): null.</summary>
    public NurbsCurve ToNurbsCurve() => null;

    public Vector3d Direction => To - From;

    public Point3d PointAt(double t) => From + (To - From) * t;

    /// <summary>Distance to the closest point of the infinite line, or of the segment when limited.</summary>
    public double DistanceTo(Point3d testPoint, bool limitToFiniteSegment)
    {
      var d = Direction;
      double len2 = d * d;
      double t = len2 == 0 ? 0 : ((testPoint - From) * d) / len2;
      if (limitToFiniteSegment)
        t = System.Math.Max(0, System.Math.Min(1, t));
      return PointAt(t).DistanceTo(testPoint);
    }

    /// <summary>A line from a start point along a direction (to start + direction).</summary>
    public Line(Point3d start, Vector3d span) { From = start; To = start + span; }

    /// <summary>From the start along the direction, for the length.</summary>
    public Line(Point3d start, Vector3d direction, double length)
    {
      var d = direction;
      d.Unitize();
      From = start;
      To = start + length * d;
    }

    /// <summary>The least-squares line through the centroid along the points' greatest spread; false for fewer than two distinct points.</summary>
    public static bool TryFitLineToPoints(System.Collections.Generic.IEnumerable<Point3d> points, out Line fitLine)
    {
      fitLine = Unset;
      var list = new System.Collections.Generic.List<Point3d>(points);
      if (list.Count < 2 || !Plane.PrincipalAxes(list, out var centroid, out var axes, out var spread) || !(spread[0] > 0))
        return false;
      fitLine = new Line(centroid, centroid + axes[0]);
      return true;
    }

    /// <summary>Moves the ends of the (infinite) line to where it enters and leaves box; false when it misses the box.</summary>
    public bool ExtendThroughBox(BoundingBox box)
    {
      var d = Direction;
      if (!box.IsValid || d.IsZero)
        return false;
      double t0 = double.NegativeInfinity, t1 = double.PositiveInfinity;
      var o = new[] { From.X, From.Y, From.Z };
      var v = new[] { d.X, d.Y, d.Z };
      var lo = new[] { box.Min.X, box.Min.Y, box.Min.Z };
      var hi = new[] { box.Max.X, box.Max.Y, box.Max.Z };
      for (int i = 0; i < 3; i++)
      {
        if (v[i] == 0)
        {
          if (o[i] < lo[i] || o[i] > hi[i])
            return false;
          continue;
        }
        double a = (lo[i] - o[i]) / v[i], b = (hi[i] - o[i]) / v[i];
        t0 = System.Math.Max(t0, System.Math.Min(a, b));
        t1 = System.Math.Min(t1, System.Math.Max(a, b));
      }
      if (t0 > t1)
        return false;
      var from = PointAt(t0);
      To = PointAt(t1);
      From = from;
      return true;
    }

    /// <summary>As ExtendThroughBox, then longer by additionalLength at each end.</summary>
    public bool ExtendThroughBox(BoundingBox box, double additionalLength)
    {
      if (!ExtendThroughBox(box))
        return false;
      var d = UnitTangent * additionalLength;
      From -= d;
      To += d;
      return true;
    }

    public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);

    /// <summary>Both ends set and apart.</summary>
    public bool IsValid => From.IsValid && To.IsValid && From != To;

    public Vector3d UnitTangent
    {
      get
      {
        var d = Direction;
        d.Unitize();
        return d;
      }
    }

    public double FromX { get => From.X; set => From.X = value; }
    public double FromY { get => From.Y; set => From.Y = value; }
    public double FromZ { get => From.Z; set => From.Z = value; }
    public double ToX { get => To.X; set => To.X = value; }
    public double ToY { get => To.Y; set => To.Y = value; }
    public double ToZ { get => To.Z; set => To.Z = value; }

    public bool Transform(Transform xform)
    {
      From = xform * From;
      To = xform * To;
      return true;
    }

    public Point3d ClosestPoint(Point3d testPoint, bool limitToFiniteSegment)
    {
      var d = Direction;
      var l2 = d * d;
      var t = l2 > 0 ? ((testPoint - From) * d) / l2 : 0;
      if (limitToFiniteSegment)
        t = System.Math.Max(0, System.Math.Min(1, t));
      return PointAt(t);
    }

    public Line(double x0, double y0, double z0, double x1, double y1, double z1) { From = new Point3d(x0, y0, z0); To = new Point3d(x1, y1, z1); }
  
    public BoundingBox BoundingBox
    {
      get
      {
        var box = BoundingBox.Empty;
        box.Union(From);
        box.Union(To);
        return box;
      }
    }
  
    /// <summary>The parameter (0 at From, 1 at To) of the point on the infinite line nearest testPoint.</summary>
    public double ClosestParameter(Point3d testPoint)
    {
      var d = Direction;
      double dd = d * d;
      return dd == 0 ? 0 : ((testPoint - From) * d) / dd;
    }
  }
}
