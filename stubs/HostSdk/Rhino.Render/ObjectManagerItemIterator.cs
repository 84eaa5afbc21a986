// Stand-in for the host SDK's ObjectManagerItemIterator: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ObjectManagerItemIterator
  {
    public void Dispose() { }
    public Rhino.Render.RdkObjectManagerItem Next() => default;
  }
}
