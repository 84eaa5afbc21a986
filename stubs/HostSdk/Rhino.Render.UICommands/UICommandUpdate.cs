// Stand-in for the host SDK's UICommandUpdate: what a task tells its menu item at an origin (enabled, checked).
using System;
using System.Collections.Generic;

namespace Rhino.Render.UICommands
{
  public class UICommandUpdate : IDisposable
  {
    public bool IsChecked() => false;
    public bool IsEnabled() => Enabled;
    public UICommandUpdate(Rhino.Render.UICommands.UICommandOrigin origin) { Origin = origin; }

    internal UICommandOrigin Origin { get; }

    internal bool Enabled { get; set; }

    public void Dispose() { }
  }
}
