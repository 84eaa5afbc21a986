// Stand-in for the host SDK's replace object event data.
using System;

namespace Rhino.DocObjects
{
  public class RhinoReplaceObjectEventArgs : EventArgs
  {
    internal RhinoReplaceObjectEventArgs(RhinoDoc doc, RhinoObject obj)
    {
      Document = doc;
      ObjectId = obj?.Id ?? Guid.Empty;
    }

    public RhinoDoc Document { get; }

    public Guid ObjectId { get; }
  }
}
