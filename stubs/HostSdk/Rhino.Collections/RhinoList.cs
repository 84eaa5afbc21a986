// Stand-in for the host SDK's list: a plain list.
using System.Collections.Generic;

namespace Rhino.Collections
{
  public class RhinoList<T> : List<T>
  {
    public RhinoList() { }

    public RhinoList(IEnumerable<T> collection) : base(collection) { }

    public RhinoList(int initialCapacity) : base(initialCapacity) { }
  }
}
