// Stand-in for the host SDK's options for making a SubD from a mesh.
namespace Rhino.Geometry
{
  public class SubDCreationOptions
  {
    public bool InterpolateMeshVertices { get; set; }

    public enum InteriorCreaseOption { None, AtMeshDoubleEdge }

    public enum ConvexCornerOption { None, AtMeshCorner }

    public InteriorCreaseOption InteriorCreaseTest { get; set; }

    public ConvexCornerOption ConvexCornerTest { get; set; }
  }
}
