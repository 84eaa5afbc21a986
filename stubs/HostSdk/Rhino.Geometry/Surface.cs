// Stand-in for the host SDK's surface base.
namespace Rhino.Geometry
{
  public abstract class Surface : GeometryBase
  {
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Surface;
  }
}
