// Stand-in for the host SDK's arguments of the object draw events.
using System;

namespace Rhino.Display
{
  public class DrawObjectEventArgs : EventArgs
  {
    internal DrawObjectEventArgs(DisplayPipeline display, DocObjects.RhinoObject rhinoObject, RhinoDoc doc)
    {
      Display = display;
      RhinoObject = rhinoObject;
      RhinoDoc = doc;
    }

    public DisplayPipeline Display { get; }

    public DocObjects.RhinoObject RhinoObject { get; }

    public RhinoDoc RhinoDoc { get; }
  }
}
