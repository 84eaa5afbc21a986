// Stand-in for the host SDK's boundary representation (surfaces joined at their edges): kernel work this host does not do.
namespace Rhino.Geometry
{
  public class Brep : GeometryBase
  {
    public override bool Transform(Transform xform) => false;

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Brep;
  }
}
