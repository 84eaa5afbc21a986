// Stand-in for the host SDK's iterator over named items: First, then Next until null; DeleteThis frees it.
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class NamedItemIterator
  {
    readonly IList<NamedItem> m_items;
    int m_index;

    public NamedItemIterator(IList<NamedItem> items) { m_items = items; }

    public NamedItem First()
    {
      m_index = 0;
      return Next();
    }

    public NamedItem Next() => m_index < m_items.Count ? m_items[m_index++] : null;

    public void DeleteThis() { }
  }
}
