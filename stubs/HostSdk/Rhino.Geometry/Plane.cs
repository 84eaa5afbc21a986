// Stand-in for the host SDK's plane: origin and axes.
namespace Rhino.Geometry
{
  public struct Plane
  {
    public Point3d Origin;
    public Vector3d XAxis, YAxis, ZAxis;

    public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.XAxis, YAxis = Vector3d.YAxis, ZAxis = Vector3d.ZAxis };

    public Vector3d Normal => ZAxis;
  }
}
