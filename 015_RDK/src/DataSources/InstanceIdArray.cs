using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  /// <summary>
  /// A list of render content instance ids that a task origin carries (the contents a menu task works on).
  /// </summary>
  internal class InstanceIdArray : IDisposable
  {
    readonly List<Guid> m_ids = new List<Guid>();

    /// <summary>The array's native twin, handed to native calls: the host makes none here.</summary>
    public IntPtr CppPointer => IntPtr.Zero;

    public void Append(Guid id) => m_ids.Add(id);

    public Guid At(int i) => i >= 0 && i < m_ids.Count ? m_ids[i] : Guid.Empty;

    public int Count() => m_ids.Count;

    public void Dispose() { }
  }
}
