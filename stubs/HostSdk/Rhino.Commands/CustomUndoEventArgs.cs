// Stand-in for the host SDK's arguments of a custom undo: the document and whether the redo made it.
using System;

namespace Rhino.Commands
{
  public class CustomUndoEventArgs : EventArgs
  {
    internal CustomUndoEventArgs(RhinoDoc doc, string description, bool createdByRedo, object tag)
    {
      Document = doc;
      ActionDescription = description;
      CreatedByRedo = createdByRedo;
      Tag = tag;
    }

    public RhinoDoc Document { get; }

    public string ActionDescription { get; }

    public bool CreatedByRedo { get; }

    public object Tag { get; }
  }
}
