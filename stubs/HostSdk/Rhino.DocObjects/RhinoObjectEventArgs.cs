// Stand-in for the host SDK's add/delete object event data.
using System;

namespace Rhino.DocObjects
{
  public class RhinoObjectEventArgs : EventArgs
  {
    internal RhinoObjectEventArgs(RhinoObject obj) { TheObject = obj; }

    public RhinoObject TheObject { get; }

    public Guid ObjectId => TheObject?.Id ?? Guid.Empty;
  }
}
