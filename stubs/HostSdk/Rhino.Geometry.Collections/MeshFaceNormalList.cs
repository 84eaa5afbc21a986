// Stand-in for the host SDK's mesh face normals: one unit normal per face, computed from its corners.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class MeshFaceNormalList : List<Vector3f>
  {
    readonly Mesh m_mesh;

    internal MeshFaceNormalList(Mesh mesh) { m_mesh = mesh; }

    public bool ComputeFaceNormals()
    {
      Clear();
      foreach (var f in m_mesh.Faces)
      {
        var n = m_mesh.FaceNormal(f);
        Add(new Vector3f((float)n.X, (float)n.Y, (float)n.Z));
      }
      return Count == m_mesh.Faces.Count;
    }
  }
}
