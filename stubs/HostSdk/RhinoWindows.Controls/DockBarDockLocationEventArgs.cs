// Stand-in for the host SDK's dock location change arguments.
using System;

namespace RhinoWindows.Controls
{
  public class DockBarDockLocationEventArgs : EventArgs
  {
    public DockBarDockLocationEventArgs(DockBarDockLocation dockLocation) { DockLocation = dockLocation; }

    public DockBarDockLocation DockLocation { get; }
  }
}
