// Stand-in for the host SDK's FileNameCollection: a list of file names handed to the host (to open, insert, ...),
// walked with GetFirst/GetNext.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class FileNameCollection : IDisposable, IEnumerable<string>
  {
    readonly List<string> m_names = new List<string>();
    int m_next;

    public void Add(string fullPath) => m_names.Add(fullPath);

    public int Count => m_names.Count;

    /// <summary>The first name; false when there is none.</summary>
    public bool GetFirst(ref string name)
    {
      m_next = 0;
      return GetNext(ref name);
    }

    /// <summary>The name after the last one given; false at the end.</summary>
    public bool GetNext(ref string name)
    {
      if (m_next >= m_names.Count)
        return false;
      name = m_names[m_next++];
      return true;
    }

    public IEnumerator<string> GetEnumerator() => m_names.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Dispose() { }
  }
}
