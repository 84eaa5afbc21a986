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
  }
}
