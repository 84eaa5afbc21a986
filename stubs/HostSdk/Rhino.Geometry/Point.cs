// Stand-in for the host SDK's point object.
namespace Rhino.Geometry
{
  public class Point : GeometryBase
  {
    public Point(Point3d location) { Location = location; }

    public Point3d Location { get; set; }

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Point;

    /// <summary>The box of the point alone.</summary>
    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Location, Location);

    public override bool Transform(Transform xform)
    {
      Location = xform * Location;
      return true;
    }
  }
}
