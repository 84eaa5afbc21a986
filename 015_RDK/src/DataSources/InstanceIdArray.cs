using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RDK.DataSources
{
  /// <summary>
  /// A list of render content instance ids that a task origin carries (the contents a menu task works on).
  /// </summary>
  internal class InstanceIdArray : IDisposable
  {
    readonly List<Guid> m_ids = new List<Guid>();

    /// <summary>The array's native twin, handed to native calls: the host reads the ids through it.</summary>
    public IntPtr CppPointer => GCHandle.ToIntPtr(m_handle.IsAllocated ? m_handle : (m_handle = GCHandle.Alloc(m_ids)));

    GCHandle m_handle;

    public void Append(Guid id) => m_ids.Add(id);

    public Guid At(int i) => i >= 0 && i < m_ids.Count ? m_ids[i] : Guid.Empty;

    public int Count() => m_ids.Count;

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }
  }
}
