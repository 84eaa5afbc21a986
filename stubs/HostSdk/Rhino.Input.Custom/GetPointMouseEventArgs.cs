// Stand-in for the host SDK's arguments of a point prompt's mouse move (no mouse here: never raised).
using System;

namespace Rhino.Input.Custom
{
  public class GetPointMouseEventArgs : EventArgs
  {
    public Geometry.Point3d Point { get; }

    public Display.RhinoViewport Viewport { get; }

    public RhinoDoc RhinoDoc { get; }
  }
}
