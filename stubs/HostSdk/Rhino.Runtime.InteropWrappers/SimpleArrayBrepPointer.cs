// Stand-in for the host SDK's native brep array: native code would fill it; here it holds what was given.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayBrepPointer : IDisposable
  {
    readonly List<Rhino.Geometry.Brep> m_items = new List<Rhino.Geometry.Brep>();
    GCHandle m_handle;

    public SimpleArrayBrepPointer() { m_handle = GCHandle.Alloc(this); }

    public IntPtr ConstPointer() => GCHandle.ToIntPtr(m_handle);

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public Rhino.Geometry.Brep[] ToNonConstArray() => m_items.ToArray();

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
