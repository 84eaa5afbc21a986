// Stand-in for the host SDK's box value: a plane and three intervals along its axes.
using System;

namespace Rhino.Geometry
{
  public struct Box
  {
    public Plane Plane;
    public Interval X, Y, Z;

    public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize)
    {
      Plane = basePlane; X = xSize; Y = ySize; Z = zSize;
    }

    /// <summary>The world-aligned box of a bounding box.</summary>
    public Box(BoundingBox bbox)
      : this(Plane.WorldXY, new Interval(bbox.Min.X, bbox.Max.X), new Interval(bbox.Min.Y, bbox.Max.Y), new Interval(bbox.Min.Z, bbox.Max.Z))
    {
      if (!bbox.IsValid)
        Plane = default(Plane);
    }

    public bool IsValid => Plane.IsValid && X.IsValid && Y.IsValid && Z.IsValid;

    public double Volume => Math.Abs(X.Length * Y.Length * Z.Length);

    /// <summary>The point at normalized parameters (0 to 1 along each interval).</summary>
    public Point3d PointAt(double x, double y, double z) =>
      Plane.Origin + Plane.XAxis * X.ParameterAt(x) + Plane.YAxis * Y.ParameterAt(y) + Plane.ZAxis * Z.ParameterAt(z);

    public void Inflate(double amount) => Inflate(amount, amount, amount);

    public void Inflate(double xAmount, double yAmount, double zAmount)
    {
      X = new Interval(X.Min - xAmount, X.Max + xAmount);
      Y = new Interval(Y.Min - yAmount, Y.Max + yAmount);
      Z = new Interval(Z.Min - zAmount, Z.Max + zAmount);
    }

    public override string ToString() => FormattableString.Invariant($"Box {PointAt(0, 0, 0)} to {PointAt(1, 1, 1)}");

    public static Box Unset => new Box(Plane.Unset, Interval.Unset, Interval.Unset, Interval.Unset);

    /// <summary>The bottom corners counter-clockwise, then the top ones.</summary>
    public Point3d[] GetCorners() => new[]
    {
      PointAt(0, 0, 0), PointAt(1, 0, 0), PointAt(1, 1, 0), PointAt(0, 1, 0),
      PointAt(0, 0, 1), PointAt(1, 0, 1), PointAt(1, 1, 1), PointAt(0, 1, 1),
    };

    /// <summary>A box stays a box under similarities only (its plane moves, its sizes scale); false otherwise.</summary>
    public bool Transform(Transform xform)
    {
      if (xform.SimilarityType == TransformSimilarityType.NotSimilarity)
        return false;
      var s = (xform * Vector3d.XAxis).Length;
      X = new Interval(X.T0 * s, X.T1 * s); Y = new Interval(Y.T0 * s, Y.T1 * s); Z = new Interval(Z.T0 * s, Z.T1 * s);
      return Plane.Transform(xform);
    }

    public Point3d Center => PointAt(0.5, 0.5, 0.5);
  }
}
