// Stand-in for the host SDK's render content tables: a document's top-level contents of one kind, in order.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderContentTable : IEnumerable<RenderContent>
  {
    readonly List<RenderContent> m_contents = new List<RenderContent>();
    readonly RhinoDoc m_doc;

    internal RenderContentTable(RhinoDoc doc) { m_doc = doc; }

    /// <summary>Raised after a content is added to or removed from a document's table.</summary>
    public static event EventHandler<RenderContentEventArgs> ContentTableChanged;

    public int Count => m_contents.Count;

    public RenderContent this[int index] => m_contents[index];

    public bool Add(RenderContent content) => Insert(m_contents.Count, content);

    public bool Insert(int index, RenderContent content)
    {
      if (content == null || m_contents.Contains(content))
        return false;
      m_contents.Insert(Math.Min(index, m_contents.Count), content);
      content.DocumentAssoc = m_doc;
      ContentTableChanged?.Invoke(this, new RenderContentEventArgs(m_doc, content));
      return true;
    }

    public bool Remove(RenderContent content)
    {
      if (!m_contents.Remove(content))
        return false;
      content.DocumentAssoc = null;
      ContentTableChanged?.Invoke(this, new RenderContentEventArgs(m_doc, content));
      return true;
    }

    public int IndexOf(RenderContent content) => m_contents.IndexOf(content);

    public IEnumerator<RenderContent> GetEnumerator() => m_contents.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
