// Stand-in for the host SDK's unselect-all event data.
using System;

namespace Rhino.DocObjects
{
  public class RhinoDeselectAllObjectsEventArgs : EventArgs
  {
    internal RhinoDeselectAllObjectsEventArgs(RhinoDoc doc, int objectCount)
    {
      Document = doc;
      ObjectCount = objectCount;
    }

    public RhinoDoc Document { get; }

    /// <summary>How many objects were selected.</summary>
    public int ObjectCount { get; }
  }
}
