// Stand-in for the host SDK's mesh vertex normals: computed from the faces around each vertex.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class MeshVertexNormalList : List<Vector3f>
  {
    readonly Mesh m_mesh;

    internal MeshVertexNormalList(Mesh mesh) { m_mesh = mesh; }

    public bool ComputeNormals()
    {
      var sums = new Vector3d[m_mesh.Vertices.Count];
      foreach (var f in m_mesh.Faces)
      {
        Point3d a = m_mesh.Vertices[f.A], b = m_mesh.Vertices[f.B], c = m_mesh.Vertices[f.C], d = m_mesh.Vertices[f.D];
        // The cross product of the diagonals is the face normal for triangles and quads alike.
        var n = Vector3d.CrossProduct(c - a, f.IsQuad ? d - b : c - b);
        foreach (var i in f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C })
          sums[i] += n;
      }
      Clear();
      foreach (var n in sums)
      {
        var u = n;
        u.Unitize();
        Add(new Vector3f((float)u.X, (float)u.Y, (float)u.Z));
      }
      return Count > 0;
    }
  }
}
