// Stand-in for the host SDK's InternalRhinoObjectArray: an array of objects handed to native calls by pointer.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime
{
  public class InternalRhinoObjectArray : IDisposable
  {
    readonly List<Rhino.DocObjects.RhinoObject> m_objects;
    System.Runtime.InteropServices.GCHandle m_handle;

    public InternalRhinoObjectArray(List<Rhino.DocObjects.RhinoObject> roa) { m_objects = new List<Rhino.DocObjects.RhinoObject>(roa ?? new List<Rhino.DocObjects.RhinoObject>()); }

    public InternalRhinoObjectArray(Rhino.DocObjects.RhinoObject[] rh_objects) : this(rh_objects == null ? null : new List<Rhino.DocObjects.RhinoObject>(rh_objects)) { }

    /// <summary>The array's pointer: a handle to its objects, which the native stand-ins read (UnsafeNativeMethods.ObjectsOf).</summary>
    public IntPtr NonConstPointer()
    {
      if (!m_handle.IsAllocated)
        m_handle = System.Runtime.InteropServices.GCHandle.Alloc(m_objects);
      return System.Runtime.InteropServices.GCHandle.ToIntPtr(m_handle);
    }

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
