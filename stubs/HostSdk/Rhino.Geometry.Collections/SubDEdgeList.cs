// Stand-in for the host SDK's SubD edge list.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class SubDEdgeList : IEnumerable<SubDEdge>
  {
    internal readonly List<SubDEdge> m_edges = new List<SubDEdge>();

    public int Count => m_edges.Count;

    /// <summary>Tags the edges with these ids; how many were found.</summary>
    public int SetEdgeTags(IEnumerable<int> edgeIds, SubDEdgeTag edgeTag)
    {
      int count = 0;
      foreach (var id in edgeIds)
        foreach (var edge in m_edges)
          if (edge.Id == id)
          {
            edge.Tag = edgeTag;
            count++;
          }
      return count;
    }

    public IEnumerator<SubDEdge> GetEnumerator() => m_edges.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
