// Stand-in for the host SDK's UICommandUpdate: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.UICommands
{
  public class UICommandUpdate : IDisposable
  {
    public bool IsChecked() => default;
    public bool IsEnabled() => default;
    public UICommandUpdate(Rhino.Render.UICommands.UICommandOrigin origin) { }

    public void Dispose() { }
  }
}
