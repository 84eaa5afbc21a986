// Stand-in for the host SDK's native line array: native code would fill it; none runs here, so it stays empty.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayLine : IDisposable
  {
    GCHandle m_handle;

    public SimpleArrayLine() { m_handle = GCHandle.Alloc(this); }

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public Rhino.Geometry.Line[] ToArray() => new Rhino.Geometry.Line[0];

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
