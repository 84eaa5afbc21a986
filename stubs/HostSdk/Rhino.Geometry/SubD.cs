// Stand-in for the host SDK's SubD: making one from a mesh is kernel work, which answers null as the host does
// when it fails.
namespace Rhino.Geometry
{
  public class SubD : GeometryBase
  {
    public static SubD CreateFromMesh(Mesh mesh) => null;

    /// <summary>The SubD's face, edge or vertex at the index; kernel work here: none.</summary>
    public SubDComponent ComponentFromComponentIndex(ComponentIndex componentIndex) => null;

    public static SubD CreateFromMesh(Mesh mesh, SubDCreationOptions options) => null;

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.SubD;

    public override bool Transform(Transform xform) => false;

    /// <summary>The control net's vertices, edges and faces (empty: no SubD is made here).</summary>
    public Collections.SubDVertexList Vertices { get; } = new Collections.SubDVertexList();

    public Collections.SubDEdgeList Edges { get; } = new Collections.SubDEdgeList();

    public Collections.SubDFaceList Faces { get; } = new Collections.SubDFaceList();
  
    /// <summary>A brep of a SubD is the kernel's work: answers as a failed call.</summary>
    public Brep ToBrep() => null;

    public Brep ToBrep(SubDToBrepOptions options) => null;

    /// <summary>Making a SubD is kernel work: null, as the host answers when it fails.</summary>
    public static SubD CreateFromCylinder(Cylinder cylinder, uint circumferenceFaceCount, uint heightFaceCount, SubDEndCapStyle endCapStyle,
      SubDEdgeTag endCapEdgeTag, SubDComponentLocation radiusLocation) => null;
  }
}
