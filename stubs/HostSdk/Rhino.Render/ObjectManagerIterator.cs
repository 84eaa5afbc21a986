// Stand-in for the host SDK's ObjectManagerIterator: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ObjectManagerIterator : IDisposable
  {
    public Rhino.Render.RdkObjectManagerClient Next() => default;

    public void Dispose() { }
  }
}
