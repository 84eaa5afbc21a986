// Stand-in for the host SDK's native array of ids: the ids appended, handed to native calls by a pointer nothing reads here.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayGuid : IDisposable
  {
    readonly List<Guid> m_ids = new List<Guid>();

    public int Count => m_ids.Count;

    public void Append(Guid uuid) => m_ids.Add(uuid);

    public Guid this[int index] => m_ids[index];

    public Guid[] ToArray() => m_ids.ToArray();

    public IntPtr ConstPointer() => IntPtr.Zero;

    public IntPtr NonConstPointer() => IntPtr.Zero;

    public void Dispose() { }
  }
}
