// Stand-in for the host SDK's attribute change event data.
using System;

namespace Rhino.DocObjects
{
  public class RhinoModifyObjectAttributesEventArgs : EventArgs
  {
    internal RhinoModifyObjectAttributesEventArgs(RhinoDoc doc, RhinoObject obj)
    {
      Document = doc;
      RhinoObject = obj;
    }

    public RhinoDoc Document { get; }

    public RhinoObject RhinoObject { get; }
  }
}
