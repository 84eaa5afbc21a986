// Stand-in for the host SDK's arguments of a conduit's draw passes (never raised here: no viewport draws).
using System;

namespace Rhino.Display
{
  public class DrawEventArgs : EventArgs
  {
    internal DrawEventArgs() { }

    internal DrawEventArgs(DisplayPipeline display, RhinoDoc doc)
    {
      Display = display;
      Viewport = display?.Viewport;
      RhinoDoc = doc;
    }

    public DisplayPipeline Display { get; }

    public RhinoViewport Viewport { get; }

    public RhinoDoc RhinoDoc { get; }
  }
}
