// Stand-in for the host SDK's arguments of the view events.
using System;

namespace Rhino.Display
{
  public class ViewEventArgs : EventArgs
  {
    internal ViewEventArgs(RhinoView view) { View = view; }

    public RhinoView View { get; }
  }
}
