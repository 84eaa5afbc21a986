// Stand-in for the host SDK's native brep array: native code would fill it; none runs here, so it stays empty.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayBrepPointer : IDisposable
  {
    GCHandle m_handle;

    public SimpleArrayBrepPointer() { m_handle = GCHandle.Alloc(this); }

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public Rhino.Geometry.Brep[] ToNonConstArray() => new Rhino.Geometry.Brep[0];

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
