using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  /// <summary>
  /// The tiny icons the data source shows on a content's thumbnail (in use, locked, ...): an iterator over those of
  /// one content. The icons come from the host's native data source.
  /// </summary>
  public class TinyIcons
  {
    readonly Dictionary<Guid, List<TinyIcon>> m_icons = new Dictionary<Guid, List<TinyIcon>>();

    public TinyIconIterator NewIterator(Rhino.Render.RenderContent content) =>
      new TinyIconIterator(content != null && m_icons.TryGetValue(content.Id, out var icons) ? icons : new List<TinyIcon>());
  }

  /// <summary>The tiny icons of a content: Next until null.</summary>
  public class TinyIconIterator : IDisposable
  {
    readonly List<TinyIcon> m_icons;
    int m_index;

    public TinyIconIterator(List<TinyIcon> icons) { m_icons = icons; }

    public TinyIcon Next() => m_index < m_icons.Count ? m_icons[m_index++] : null;

    public void Dispose() { }
  }
}
