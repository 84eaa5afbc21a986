// Stand-in for the host SDK's ray: a start point and a direction.
namespace Rhino.Geometry
{
  public struct Ray3d
  {
    public Ray3d(Point3d position, Vector3d direction) { Position = position; Direction = direction; }

    public Point3d Position { get; }

    public Vector3d Direction { get; }
  }
}
