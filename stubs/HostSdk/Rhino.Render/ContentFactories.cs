// Stand-in for the host SDK's ContentFactories: the host's list of content factories, one for each content type it can
// make (the types plug-ins registered, then the host's own), walked from the first to the last.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Render
{
  public class ContentFactories
  {
    readonly List<ContentFactory> m_factories;
    int m_next;

    internal ContentFactories()
    {
      m_factories = RenderContent.Registered.Select(t => new ContentFactory(t.GUID, t))
        .Concat(typeof(ContentUuids).GetFields().Where(f => f.Name.EndsWith("Type") && f.FieldType == typeof(Guid)).Select(f => new ContentFactory((Guid)f.GetValue(null), null)))
        .Where(f => f.NewContent() != null).ToList();
    }

    public Rhino.Render.ContentFactory FirstFactory()
    {
      m_next = 0;
      return NextFactory();
    }

    public Rhino.Render.ContentFactory NextFactory() => m_next < m_factories.Count ? m_factories[m_next++] : null;
  }
}
