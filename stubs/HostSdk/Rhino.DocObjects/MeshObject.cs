// Stand-in for the host SDK's mesh object: a document object whose geometry is a mesh.
namespace Rhino.DocObjects
{
  public class MeshObject : RhinoObject
  {
    internal MeshObject(Geometry.Mesh mesh, ObjectAttributes attributes) : base(mesh, attributes) { }

    public Geometry.Mesh MeshGeometry => Geometry as Geometry.Mesh;
  }
}
