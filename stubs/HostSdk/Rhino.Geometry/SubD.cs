// Stand-in for the host SDK's SubD: making one from a mesh is kernel work, which answers null as the host does
// when it fails.
namespace Rhino.Geometry
{
  public class SubD : GeometryBase
  {
    public static SubD CreateFromMesh(Mesh mesh) => null;

    public static SubD CreateFromMesh(Mesh mesh, SubDCreationOptions options) => null;

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.SubD;

    public override bool Transform(Transform xform) => false;
  
    /// <summary>A brep of a SubD is the kernel's work: answers as a failed call.</summary>
    public Brep ToBrep() => null;
  }
}
