// Stand-in for the host SDK's named view table: the document's named views as an in-memory list (no host command
// saves one, so it stays empty).
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public class NamedViewTable
  {
    readonly List<ViewInfo> m_views = new List<ViewInfo>();

    internal NamedViewTable() { }

    /// <summary>The index of the view of that name (ignoring case); -1 when there is none.</summary>
    public int FindByName(string name) => m_views.FindIndex(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));

    public ViewInfo this[int index] => m_views[index];
  }
}
