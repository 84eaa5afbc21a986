// Stand-in for the host SDK's arguments of a point prompt's dynamic draw (never raised here: no viewport draws).
using System;

namespace Rhino.Input.Custom
{
  public class GetPointDrawEventArgs : EventArgs
  {
    public Display.DisplayPipeline Display { get; }

    public Display.RhinoViewport Viewport { get; }

    public Geometry.Point3d CurrentPoint { get; }

    public RhinoDoc RhinoDoc { get; }
  }
}
