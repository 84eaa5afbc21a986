// Stand-in for the host SDK's point object.
namespace Rhino.Geometry
{
  public class Point : GeometryBase
  {
    public Point(Point3d location) { Location = location; }

    public Point3d Location { get; set; }

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Point;

    public override bool Transform(Transform xform)
    {
      Location = xform * Location;
      return true;
    }
  }
}
