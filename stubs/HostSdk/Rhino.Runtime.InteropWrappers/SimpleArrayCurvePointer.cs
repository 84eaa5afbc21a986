// Stand-in for the host SDK's native curve array: native code would fill it; here it holds what was given.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayCurvePointer : IDisposable
  {
    readonly List<Rhino.Geometry.Curve> m_items = new List<Rhino.Geometry.Curve>();
    GCHandle m_handle;

    public SimpleArrayCurvePointer() { m_handle = GCHandle.Alloc(this); }

    public SimpleArrayCurvePointer(IEnumerable<Rhino.Geometry.Curve> items) : this() { m_items.AddRange(items); }

    public IntPtr ConstPointer() => GCHandle.ToIntPtr(m_handle);

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public Rhino.Geometry.Curve[] ToNonConstArray() => m_items.ToArray();

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
