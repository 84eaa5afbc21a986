// Stand-in for the host SDK's ContentCollectionIterator: walks a content collection from its first content.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ContentCollectionIterator : IDisposable
  {
    readonly List<RenderContent> m_contents;
    int m_index;

    internal ContentCollectionIterator(List<RenderContent> contents) { m_contents = contents; }

    public RenderContent First()
    {
      m_index = 0;
      return Next();
    }

    public RenderContent Next() => m_index < m_contents.Count ? m_contents[m_index++] : null;

    public void DeleteThis() { }

    public void Dispose() { }
  }
}
