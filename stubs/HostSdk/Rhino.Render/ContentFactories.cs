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
      // A private type is the plug-in's own (no factory offers it); a host type a plug-in registered is listed once.
      m_factories = RenderContent.Registered.Where(t => !((CustomRenderContentAttribute)Attribute.GetCustomAttribute(t, typeof(CustomRenderContentAttribute))).IsPrivate)
        .Select(t => new ContentFactory(t.GUID, t))
        .Concat(typeof(ContentUuids).GetFields().Where(f => f.Name.EndsWith("Type") && f.FieldType == typeof(Guid)).Select(f => (Guid)f.GetValue(null))
          .Where(id => !RenderContent.Registered.Any(t => t.GUID == id)).Select(id => new ContentFactory(id, null)))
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
