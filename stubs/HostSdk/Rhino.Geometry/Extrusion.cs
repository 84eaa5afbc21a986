// Stand-in for the host SDK's extrusion surface: making one is kernel work and answers null, as the host does when it fails.
namespace Rhino.Geometry
{
  public class Extrusion : Surface
  {
    /// <summary>Never made here, so never transformed.</summary>
    public override bool Transform(Transform xform) => false;

    public static Extrusion CreateCylinderExtrusion(Cylinder cylinder, bool capBottom, bool capTop) => null;
  }
}
