// Stand-in for the host SDK's list of a brep's trims (the stand-in's breps have no topology: empty).
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class BrepTrimList : IEnumerable<BrepTrim>
  {
    readonly List<BrepTrim> m_items = new List<BrepTrim>();

    internal BrepTrimList() { }

    public int Count => m_items.Count;

    public BrepTrim this[int index] => m_items[index];

    public IEnumerator<BrepTrim> GetEnumerator() => m_items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
