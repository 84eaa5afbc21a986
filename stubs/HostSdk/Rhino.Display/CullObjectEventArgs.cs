// Stand-in for the host SDK's arguments of a conduit's object culling (never raised here: no viewport draws).
namespace Rhino.Display
{
  public class CullObjectEventArgs : DrawEventArgs
  {
    internal CullObjectEventArgs(DocObjects.RhinoObject rhinoObject) { RhinoObject = rhinoObject; }

    public DocObjects.RhinoObject RhinoObject { get; }

    public bool CullObject { get; set; }
  }
}
