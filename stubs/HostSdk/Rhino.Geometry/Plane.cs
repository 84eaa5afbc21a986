// Stand-in for the host SDK's plane: origin and axes.
namespace Rhino.Geometry
{
  public struct Plane
  {
    public Point3d Origin;
    public Vector3d XAxis, YAxis, ZAxis;

    /// <summary>A plane through origin; the X axis along xDirection, the Y axis in the plane of both directions.</summary>
    public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
    {
      Origin = origin;
      XAxis = xDirection;
      XAxis.Unitize();
      YAxis = yDirection - XAxis * (yDirection * XAxis);
      YAxis.Unitize();
      ZAxis = Vector3d.CrossProduct(XAxis, YAxis);
      ZAxis.Unitize();
    }

    public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.XAxis, YAxis = Vector3d.YAxis, ZAxis = Vector3d.ZAxis };

    public Vector3d Normal => ZAxis;

    public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;

    /// <summary>Moves the origin and turns the axes (kept unit length) with the transform.</summary>
    public bool Transform(Transform xform)
    {
      var x = Origin + XAxis;
      var y = Origin + YAxis;
      var z = Origin + ZAxis;
      Origin = xform * Origin;
      XAxis = xform * x - Origin;
      YAxis = xform * y - Origin;
      ZAxis = xform * z - Origin;
      return XAxis.Unitize() && YAxis.Unitize() && ZAxis.Unitize();
    }
  }
}
