// Stand-in for the host SDK's list of a brep's surfaces (the stand-in's breps have no topology: empty).
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class BrepSurfaceList : IEnumerable<Surface>
  {
    readonly List<Surface> m_items = new List<Surface>();

    internal BrepSurfaceList() { }

    public int Count => m_items.Count;

    public Surface this[int index] => m_items[index];

    public IEnumerator<Surface> GetEnumerator() => m_items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
