// Stand-in for the host SDK's list of content UIs: the editors' content user interfaces (filled by the host's
// native side: none here).
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class ContentUIArray
  {
    readonly List<ContentUI> m_uis = new List<ContentUI>();

    public ContentUI At(int i) => i >= 0 && i < m_uis.Count ? m_uis[i] : null;

    public int Count() => m_uis.Count;
  }
}
