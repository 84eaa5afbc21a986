// Stand-in for the host SDK's list of content UIs: the editors' content user interfaces (those the host made).
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class ContentUIArray
  {
    readonly List<ContentUI> m_uis = new List<ContentUI>();

    public ContentUIArray() { }

    internal ContentUIArray(IEnumerable<ContentUI> uis) { m_uis.AddRange(uis); }

    public ContentUI At(int i) => i >= 0 && i < m_uis.Count ? m_uis[i] : null;

    public int Count() => m_uis.Count;
  }
}
