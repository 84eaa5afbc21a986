// Stand-in for the host SDK's SimulatedEnvironment: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class SimulatedEnvironment : IDisposable
  {
    public void Dispose() { }
  }
}
