// Stand-in for the host SDK's UICommandOrigin: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.UICommands
{
  public class UICommandOrigin : IDisposable
  {
    public IntPtr ParentWindow { get; set; }
    public Rhino.Render.RenderContentCollection GetContent() => default;

    public void Dispose() { }
  }
}
