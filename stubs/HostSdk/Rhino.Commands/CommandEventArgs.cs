// Stand-in for the host SDK's begin/end command event data.
using System;

namespace Rhino.Commands
{
  public class CommandEventArgs : EventArgs
  {
    internal CommandEventArgs(Command command, RhinoDoc doc, Result result)
    {
      DocumentRuntimeSerialNumber = doc?.RuntimeSerialNumber ?? 0;
    }

    public uint DocumentRuntimeSerialNumber { get; }
  }
}
