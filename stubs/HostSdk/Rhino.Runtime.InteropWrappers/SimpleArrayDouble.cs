// Stand-in for the host SDK's native number array: native code would fill it; none runs here, so it stays empty.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayDouble : IDisposable
  {
    GCHandle m_handle;

    public SimpleArrayDouble() { m_handle = GCHandle.Alloc(this); }

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public double[] ToArray() => new double[0];

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
