// Stand-in for the host SDK's mesh topology vertices: the mesh vertices that sit at one location count as one
// topology vertex, numbered in the order their first mesh vertex comes.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class MeshTopologyVertexList
  {
    readonly int[] m_topologyIndex;
    readonly List<List<int>> m_vertices = new List<List<int>>();
    readonly List<Point3f> m_locations = new List<Point3f>();

    internal MeshTopologyVertexList(Mesh mesh)
    {
      m_topologyIndex = new int[mesh.Vertices.Count];
      var byLocation = new Dictionary<(float, float, float), int>();
      for (int i = 0; i < mesh.Vertices.Count; i++)
      {
        var v = mesh.Vertices[i];
        if (!byLocation.TryGetValue((v.X, v.Y, v.Z), out var t))
        {
          byLocation[(v.X, v.Y, v.Z)] = t = m_vertices.Count;
          m_vertices.Add(new List<int>());
          m_locations.Add(v);
        }
        m_vertices[t].Add(i);
        m_topologyIndex[i] = t;
      }
    }

    public int Count => m_vertices.Count;

    public Point3f this[int topologyVertexIndex] => m_locations[topologyVertexIndex];

    public int TopologyVertexIndex(int vertexIndex) => m_topologyIndex[vertexIndex];

    public int[] MeshVertexIndices(int topologyVertexIndex) => m_vertices[topologyVertexIndex].ToArray();
  }
}
