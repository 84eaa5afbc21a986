// Stand-in for the host SDK's ClassArrayString: a native list of strings (what native code puts in, the caller reads).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class ClassArrayString : IDisposable
  {
    readonly List<string> m_items = new List<string>();
    GCHandle m_handle;

    public ClassArrayString() { m_handle = GCHandle.Alloc(m_items); }

    public IntPtr ConstPointer() => NonConstPointer();

    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);

    public void Add(string item) => m_items.Add(item);

    public string[] ToArray() => m_items.ToArray();

    public int Count => m_items.Count;

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
