// Stand-in for the host SDK's select/deselect event data: the objects whose selection changed.
using System;

namespace Rhino.DocObjects
{
  public class RhinoObjectSelectionEventArgs : EventArgs
  {
    internal RhinoObjectSelectionEventArgs(RhinoDoc doc, bool selected, RhinoObject[] objects)
    {
      Document = doc;
      Selected = selected;
      RhinoObjects = objects;
    }

    public RhinoDoc Document { get; }

    /// <summary>True when the objects were selected, false when unselected.</summary>
    public bool Selected { get; }

    public RhinoObject[] RhinoObjects { get; }
  }
}
