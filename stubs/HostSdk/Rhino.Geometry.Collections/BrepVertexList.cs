// Stand-in for the host SDK's list of a brep's vertices (the stand-in's breps have no topology: empty).
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class BrepVertexList : IEnumerable<BrepVertex>
  {
    readonly List<BrepVertex> m_items = new List<BrepVertex>();

    internal BrepVertexList() { }

    public int Count => m_items.Count;

    public BrepVertex this[int index] => m_items[index];

    public IEnumerator<BrepVertex> GetEnumerator() => m_items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
