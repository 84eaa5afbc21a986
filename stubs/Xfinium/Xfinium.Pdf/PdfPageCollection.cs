// Stand-in for Xfinium.Pdf's page list.
using System.Collections;
using System.Collections.Generic;

namespace Xfinium.Pdf
{
  public class PdfPageCollection : IEnumerable<PdfPage>
  {
    readonly PdfFixedDocument m_document;
    readonly List<PdfPage> m_pages = new List<PdfPage>();

    internal PdfPageCollection(PdfFixedDocument document) { m_document = document; }

    public int Count => m_pages.Count;

    public PdfPage this[int index] => m_pages[index];

    public PdfPage Add()
    {
      var page = new PdfPage(m_document, m_document.Document.AddPage());
      m_pages.Add(page);
      return page;
    }

    public IEnumerator<PdfPage> GetEnumerator() => m_pages.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
