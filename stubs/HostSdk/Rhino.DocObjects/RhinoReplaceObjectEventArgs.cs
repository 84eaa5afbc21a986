// Stand-in for the host SDK's replace object event data.
using System;

namespace Rhino.DocObjects
{
  public class RhinoReplaceObjectEventArgs : EventArgs
  {
    internal RhinoReplaceObjectEventArgs(RhinoDoc doc) { Document = doc; }

    public RhinoDoc Document { get; }
  }
}
