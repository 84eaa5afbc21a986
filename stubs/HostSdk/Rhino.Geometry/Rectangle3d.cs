// Stand-in for the host SDK's rectangle value: a plane and two intervals along its axes.
using System;

namespace Rhino.Geometry
{
  public struct Rectangle3d
  {
    public Plane Plane;
    public Interval X, Y;

    public Rectangle3d(Plane plane, Interval width, Interval height)
    {
      Plane = plane; X = width; Y = height;
    }

    public static Rectangle3d Unset => new Rectangle3d(Plane.Unset, Interval.Unset, Interval.Unset);

    public bool IsValid => Plane.IsValid && X.IsValid && Y.IsValid;

    public double Width => Math.Abs(X.Length);

    public double Height => Math.Abs(Y.Length);

    /// <summary>Corners counter-clockwise from (X.T0, Y.T0).</summary>
    public Point3d Corner(int index) =>
      Plane.PointAt(index == 1 || index == 2 ? X.T1 : X.T0, index >= 2 ? Y.T1 : Y.T0);

    public override string ToString() => FormattableString.Invariant($"Rectangle {Corner(0)} to {Corner(2)}");

    public Rectangle3d(Plane plane, double width, double height) : this(plane, new Interval(0, width), new Interval(0, height)) { }

    /// <summary>The rectangle in the plane spanning two corners, each taken at its projection onto the plane.</summary>
    public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerB)
    {
      plane.ClosestParameter(cornerA, out var x0, out var y0);
      plane.ClosestParameter(cornerB, out var x1, out var y1);
      Plane = plane; X = new Interval(x0, x1); Y = new Interval(y0, y1);
    }

    public double Area => Width * Height;

    /// <summary>A rectangle stays one under similarities only (its plane moves, its sizes scale); false otherwise.</summary>
    public bool Transform(Transform xform)
    {
      if (xform.SimilarityType == TransformSimilarityType.NotSimilarity)
        return false;
      var s = (xform * Vector3d.XAxis).Length;
      X = new Interval(X.T0 * s, X.T1 * s); Y = new Interval(Y.T0 * s, Y.T1 * s);
      return Plane.Transform(xform);
    }
  
    public double Circumference => 2 * (Width + Height);

    /// <summary>The rectangle on a closed four-sided polyline: origin at its first corner, X along its first side; its deviation from the polyline is how far the third and fourth corners lie off.</summary>
    public static Rectangle3d CreateFromPolyline(System.Collections.Generic.IEnumerable<Point3d> polyline, out double deviation, out double angleDeviation)
    {
      deviation = angleDeviation = 0;
      var p = new System.Collections.Generic.List<Point3d>(polyline);
      if (p.Count == 5 && p[0].DistanceTo(p[4]) <= RhinoMath.ZeroTolerance)
        p.RemoveAt(4);
      if (p.Count != 4)
        return Unset;
      Vector3d x = p[1] - p[0], y = p[3] - p[0];
      double w = x.Length;
      if (!x.Unitize())
        return Unset;
      y -= x * (y * x);
      double h = y.Length;
      if (!y.Unitize())
        return Unset;
      var plane = new Plane(p[0], x, y);
      var rect = new Rectangle3d(plane, new Interval(0, w), new Interval(0, h));
      deviation = Math.Max(rect.Corner(2).DistanceTo(p[2]), rect.Corner(3).DistanceTo(p[3]));
      angleDeviation = Math.Abs(Vector3d.VectorAngle(p[1] - p[0], p[3] - p[0]) - Math.PI / 2);
      return rect;
    }

    public static Rectangle3d CreateFromPolyline(System.Collections.Generic.IEnumerable<Point3d> polyline) => CreateFromPolyline(polyline, out _, out _);

    public Point3d Center => Plane.PointAt(X.ParameterAt(0.5), Y.ParameterAt(0.5));
  }
}
