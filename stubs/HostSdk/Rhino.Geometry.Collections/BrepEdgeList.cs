// Stand-in for the host SDK's brep edge list (the stand-in's breps have no topology: empty).
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class BrepEdgeList : IEnumerable<BrepEdge>
  {
    readonly List<BrepEdge> m_edges = new List<BrepEdge>();

    internal BrepEdgeList() { }

    public int Count => m_edges.Count;

    public BrepEdge this[int index] => m_edges[index];

    public IEnumerator<BrepEdge> GetEnumerator() => m_edges.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
