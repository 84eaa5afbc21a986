// Stand-in for the host SDK's native line array: native code would fill it; here it holds what was given.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayLine : IDisposable
  {
    readonly List<Rhino.Geometry.Line> m_items = new List<Rhino.Geometry.Line>();
    GCHandle m_handle;

    public SimpleArrayLine() { m_handle = GCHandle.Alloc(this); }

    public IntPtr ConstPointer() => GCHandle.ToIntPtr(m_handle);

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public Rhino.Geometry.Line[] ToArray() => m_items.ToArray();

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
