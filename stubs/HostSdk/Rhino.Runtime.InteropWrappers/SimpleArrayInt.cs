// Stand-in for the host SDK's SimpleArrayInt: a list of integers native calls fill or read.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayInt : IDisposable
  {
    readonly List<int> m_items = new List<int>();

    public SimpleArrayInt() { }
    public SimpleArrayInt(IEnumerable<int> items) { if (items != null) m_items.AddRange(items); }

    public int Count => m_items.Count;
    public int[] ToArray() => m_items.ToArray();
    public void Add(int value) => m_items.Add(value);
    public void Clear() => m_items.Clear();

    public IntPtr ConstPointer() => IntPtr.Zero;
    public IntPtr NonConstPointer() => IntPtr.Zero;
    public void Dispose() { }
  }
}
