// Stand-in for the host SDK's native point array: native code would fill it; here it holds what was given.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayPoint3d : IDisposable
  {
    readonly List<Rhino.Geometry.Point3d> m_items = new List<Rhino.Geometry.Point3d>();
    GCHandle m_handle;

    public SimpleArrayPoint3d() { m_handle = GCHandle.Alloc(this); }

    public IntPtr ConstPointer() => GCHandle.ToIntPtr(m_handle);

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public Rhino.Geometry.Point3d[] ToArray() => m_items.ToArray();

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
