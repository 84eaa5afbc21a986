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
      NewRhinoObject = obj;
    }

    public RhinoDoc Document { get; }

    public Guid ObjectId { get; }

    /// <summary>The object after the replace.</summary>
    public RhinoObject NewRhinoObject { get; }

    /// <summary>The object before the replace: this host replaces the geometry of the same object, so it is that object.</summary>
    public RhinoObject OldRhinoObject => NewRhinoObject;
  }
}
