// Stand-in for the host SDK's list: a plain list.
using System.Collections.Generic;

namespace Rhino.Collections
{
  public class RhinoList<T> : List<T>
  {
  }
}
