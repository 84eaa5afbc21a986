// Stand-in for the host SDK's RenderingGamma: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingGamma : IDisposable
  {
    public float Gamma { get; set; }

    public void Dispose() { }
  }
}
