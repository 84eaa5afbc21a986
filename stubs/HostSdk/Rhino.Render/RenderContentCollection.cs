// Stand-in for the host SDK's RenderContentCollection: an ordered set of render contents (a selection, a list to show),
// with the search pattern and tags a content browser filters by.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Render
{
  public class RenderContentCollection : IEnumerable<RenderContent>, IDisposable
  {
    readonly List<RenderContent> m_contents = new List<RenderContent>();
    int m_tag_index;
    string m_search_pattern = "";
    bool m_forced_varies;

    public RenderContentCollection() { }

    /// <summary>A collection the host's native side holds: there is none here, so it starts empty.</summary>
    public RenderContentCollection(IntPtr pCollection) { }

    public IntPtr CppPointer => IntPtr.Zero;

    public int Count() => m_contents.Count;

    public RenderContent ContentAt(int index) => index >= 0 && index < m_contents.Count ? m_contents[index] : null;

    public void Append(RenderContent content)
    {
      if (content != null && !m_contents.Contains(content))
        m_contents.Add(content);
    }

    public void Add(RenderContentCollection collection)
    {
      foreach (var content in collection)
        Append(content);
    }

    public void Set(RenderContentCollection collection)
    {
      Clear();
      Add(collection);
    }

    public void Clear() => m_contents.Clear();

    public RenderContent Find_Sel(Guid id) => m_contents.FirstOrDefault(c => c.Id == id);

    public ContentCollectionIterator Iterator() => new ContentCollectionIterator(m_contents);

    /// <summary>Whether a list showing the collection shows the content: one of it, or (children included) a child of one.</summary>
    public bool ContentNeedsPreviewThumbnail(RenderContent content, bool includeChildren) =>
      content != null && (content.TopLevel || includeChildren) && m_contents.Contains(content.TopLevelParent);

    public void SetForcedVaries(bool value) => m_forced_varies = value;

    public bool GetForcedVaries() => m_forced_varies;

    public void SetSearchPattern(string pattern) => m_search_pattern = pattern ?? "";

    public string GetSearchPattern() => m_search_pattern;

    public FilterContentByUsage GetFilterContentByUsage() => FilterContentByUsage.no_filter;

    /// <summary>The tags of the collection's contents, each once (whatever its case).</summary>
    public string FirstTag()
    {
      m_tag_index = 0;
      return NextTag();
    }

    public string NextTag() =>
      m_contents.SelectMany(c => (c.Tags ?? "").Split(';')).Where(t => t != "").Distinct(StringComparer.OrdinalIgnoreCase).Skip(m_tag_index++).FirstOrDefault();

    public IEnumerator<RenderContent> GetEnumerator() => m_contents.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Dispose() { }
  }
}
