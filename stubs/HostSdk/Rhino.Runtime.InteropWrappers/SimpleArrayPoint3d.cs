// Stand-in for the host SDK's native point array: native code would fill it; none runs here, so it stays empty.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayPoint3d : IDisposable
  {
    GCHandle m_handle;

    public SimpleArrayPoint3d() { m_handle = GCHandle.Alloc(this); }

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public Rhino.Geometry.Point3d[] ToArray() => new Rhino.Geometry.Point3d[0];

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
