// Stand-in for the host SDK's list type.
using System.Collections.Generic;

namespace Rhino.Collections
{
  public class RhinoList<T> : List<T>
  {
    public RhinoList() { }
  }
}
