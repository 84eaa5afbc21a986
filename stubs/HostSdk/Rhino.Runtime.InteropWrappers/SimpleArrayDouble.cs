// Stand-in for the host SDK's native number array: it holds the numbers it was made with; native code would fill
// it, none runs here.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayDouble : IDisposable
  {
    GCHandle m_handle;
    readonly double[] m_values = new double[0];

    public SimpleArrayDouble() { m_handle = GCHandle.Alloc(this); }

    public SimpleArrayDouble(System.Collections.Generic.IEnumerable<double> values) : this() { m_values = System.Linq.Enumerable.ToArray(values); }

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public IntPtr ConstPointer() => NonConstPointer();

    public double[] ToArray() => (double[])m_values.Clone();

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
