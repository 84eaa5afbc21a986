// Stand-in for the host SDK's native geometry array: native code would fill it; here it holds what was given.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayGeometryPointer : IDisposable
  {
    readonly List<Rhino.Geometry.GeometryBase> m_items = new List<Rhino.Geometry.GeometryBase>();
    GCHandle m_handle;

    public SimpleArrayGeometryPointer() { m_handle = GCHandle.Alloc(this); }

    public SimpleArrayGeometryPointer(IEnumerable<Rhino.Geometry.GeometryBase> items) : this() { m_items.AddRange(items); }

    public IntPtr ConstPointer() => GCHandle.ToIntPtr(m_handle);

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public Rhino.Geometry.GeometryBase[] ToNonConstArray() => m_items.ToArray();

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
