// Stand-in for the host SDK's native mesh array: native code would fill it; none runs here, so it stays empty.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayMeshPointer : IDisposable
  {
    GCHandle m_handle;

    public SimpleArrayMeshPointer() { m_handle = GCHandle.Alloc(this); }

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public Rhino.Geometry.Mesh[] ToNonConstArray() => new Rhino.Geometry.Mesh[0];

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
