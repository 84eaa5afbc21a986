// Stand-in for the host SDK's mesh topology edges: each side of a face between two different topology
// vertices, once per vertex pair, numbered in the order the faces first meet it, with the faces along it.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Collections
{
  public class MeshTopologyEdgeList
  {
    readonly MeshTopologyVertexList m_vertices;
    readonly List<IndexPair> m_ends = new List<IndexPair>();
    readonly List<List<int>> m_faces = new List<List<int>>();
    readonly List<int[]> m_faceEdges = new List<int[]>();
    readonly Dictionary<(int, int), int> m_index = new Dictionary<(int, int), int>();

    internal MeshTopologyEdgeList(Mesh mesh, MeshTopologyVertexList vertices)
    {
      m_vertices = vertices;
      for (int f = 0; f < mesh.Faces.Count; f++)
      {
        var edges = new List<int>();
        var corners = mesh.Faces.GetTopologicalVertices(f, vertices);
        var n = mesh.Faces[f].IsQuad ? 4 : 3;
        for (int i = 0; i < n; i++)
        {
          int a = corners[i], b = corners[(i + 1) % n];
          if (a == b)
            continue;
          var key = a < b ? (a, b) : (b, a);
          if (!m_index.TryGetValue(key, out var e))
          {
            m_index[key] = e = m_ends.Count;
            m_ends.Add(new IndexPair(key.Item1, key.Item2));
            m_faces.Add(new List<int>());
          }
          if (!m_faces[e].Contains(f))
            m_faces[e].Add(f);
          edges.Add(e);
        }
        m_faceEdges.Add(edges.ToArray());
      }
    }

    public int Count => m_ends.Count;

    public IndexPair GetTopologyVertices(int topologyEdgeIndex) => m_ends[topologyEdgeIndex];

    public Line EdgeLine(int topologyEdgeIndex)
    {
      var ends = m_ends[topologyEdgeIndex];
      return new Line(m_vertices[ends.I], m_vertices[ends.J]);
    }

    public int[] GetConnectedFaces(int topologyEdgeIndex) => m_faces[topologyEdgeIndex].ToArray();

    public int[] GetEdgesForFace(int faceIndex) => m_faceEdges[faceIndex].ToArray();

    /// <summary>The edge between two topology vertices, or -1 where none joins them.</summary>
    public int GetEdgeIndex(int topologyVertex1, int topologyVertex2) =>
      m_index.TryGetValue(topologyVertex1 < topologyVertex2 ? (topologyVertex1, topologyVertex2) : (topologyVertex2, topologyVertex1), out var e) ? e : -1;

    /// <summary>The faces on each edge, as the face list's searches walk them.</summary>
    internal IEnumerable<int> FacesAcross(int faceIndex) => m_faceEdges[faceIndex].SelectMany(e => m_faces[e]).Where(f => f != faceIndex);
  }
}
