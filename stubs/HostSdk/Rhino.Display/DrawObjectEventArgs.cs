// Stand-in for the host SDK's arguments of the object draw events.
namespace Rhino.Display
{
  public class DrawObjectEventArgs : DrawEventArgs
  {
    internal DrawObjectEventArgs(DisplayPipeline display, DocObjects.RhinoObject rhinoObject, RhinoDoc doc) : base(display, doc)
    {
      RhinoObject = rhinoObject;
    }

    public DocObjects.RhinoObject RhinoObject { get; }

    /// <summary>Set false, the object is not drawn (a handler draws something in its place).</summary>
    public bool DrawObject { get; set; } = true;
  }
}
