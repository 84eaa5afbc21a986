// Stand-in for the host SDK's InternalRhinoObjectArray: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime
{
  public class InternalRhinoObjectArray : IDisposable
  {
    public void Dispose() { }
    public IntPtr NonConstPointer() => default;
    public InternalRhinoObjectArray(List<Rhino.DocObjects.RhinoObject> roa) { }

    public InternalRhinoObjectArray(Rhino.DocObjects.RhinoObject[] rh_objects) { }
  }
}
