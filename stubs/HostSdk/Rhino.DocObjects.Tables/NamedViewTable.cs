// Stand-in for the host SDK's named view table: the document's named views as an in-memory list (the host's NamedView
// command saves and restores them).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public class NamedViewTable : IEnumerable<ViewInfo>
  {
    readonly List<ViewInfo> m_views = new List<ViewInfo>();

    internal NamedViewTable() { }

    /// <summary>The index of the view of that name (ignoring case); -1 when there is none.</summary>
    public int FindByName(string name) => m_views.FindIndex(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));

    public ViewInfo this[int index] => m_views[index];

    /// <summary>Keeps the projection under the name (replacing a view of that name); its index.</summary>
    internal int Add(string name, ViewportInfo viewport)
    {
      var index = FindByName(name);
      if (index >= 0)
      {
        m_views[index] = new ViewInfo(name, viewport);
        return index;
      }
      m_views.Add(new ViewInfo(name, viewport));
      return m_views.Count - 1;
    }

    internal void Delete(int index) => m_views.RemoveAt(index);

    public IEnumerator<ViewInfo> GetEnumerator() => m_views.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
