// Stand-in for the host SDK's RhinoDocUndoRecord: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino
{
  public class RhinoDocUndoRecord : IDisposable
  {
    public RhinoDocUndoRecord(Rhino.RhinoDoc doc, string arg1) { }

    public RhinoDocUndoRecord(object runtimeSerialNumber, string arg1) { }

    public RhinoDocUndoRecord(uint documentId, string arg1) { }

    public void Dispose() { }
  }
}
