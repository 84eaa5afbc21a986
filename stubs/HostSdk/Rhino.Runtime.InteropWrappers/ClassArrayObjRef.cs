// Stand-in for the host SDK's native object-reference array: native code would read it; here it holds what was given.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rhino.DocObjects;

namespace Rhino.Runtime.InteropWrappers
{
  public class ClassArrayObjRef : IDisposable
  {
    readonly List<ObjRef> m_items = new List<ObjRef>();
    GCHandle m_handle;

    public ClassArrayObjRef(IEnumerable<ObjRef> objrefs)
    {
      m_handle = GCHandle.Alloc(this);
      m_items.AddRange(objrefs);
    }

    public int Count => m_items.Count;

    public IntPtr ConstPointer() => GCHandle.ToIntPtr(m_handle);

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
