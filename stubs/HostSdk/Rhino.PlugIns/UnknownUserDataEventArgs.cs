// Stand-in for the host SDK's unknown-user-data event: the document and the id of the plug-in whose data it holds.
namespace Rhino.PlugIns
{
  public class UnknownUserDataEventArgs : System.EventArgs
  {
    public RhinoDoc Document { get; }

    public System.Guid PlugInId { get; }
  }
}
