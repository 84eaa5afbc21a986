// Stand-in for the host SDK's native number array: native code would fill it; here it holds what was given.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayDouble : IDisposable
  {
    readonly List<double> m_items = new List<double>();
    GCHandle m_handle;

    public SimpleArrayDouble() { m_handle = GCHandle.Alloc(this); }

    public IntPtr ConstPointer() => GCHandle.ToIntPtr(m_handle);

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public double[] ToArray() => m_items.ToArray();

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
