using System.Collections;
using System.Collections.Generic;

namespace ZooClient
{
  /// <summary>
  /// A list several threads may change at once: every change holds its lock, and enumerating walks
  /// a copy taken under the lock.
  /// </summary>
  class ConcurrentList<T> : IEnumerable<T>
  {
    readonly List<T> m_items = new List<T>();

    public int Count
    {
      get { lock (m_items) return m_items.Count; }
    }

    public void Add(T item)
    {
      lock (m_items) m_items.Add(item);
    }

    public bool Remove(T item)
    {
      lock (m_items) return m_items.Remove(item);
    }

    public void Clear()
    {
      lock (m_items) m_items.Clear();
    }

    public IEnumerator<T> GetEnumerator()
    {
      List<T> copy;
      lock (m_items) copy = new List<T>(m_items);
      return copy.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
