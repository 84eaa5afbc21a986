// Stand-in for the host SDK's document event data.
using System;

namespace Rhino
{
  public class DocumentEventArgs : EventArgs
  {
    internal DocumentEventArgs(RhinoDoc doc)
    {
      Document = doc;
      DocumentSerialNumber = doc?.RuntimeSerialNumber ?? 0;
    }

    public RhinoDoc Document { get; }

    public uint DocumentSerialNumber { get; }
  }
}
