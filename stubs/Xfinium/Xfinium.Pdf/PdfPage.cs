// Stand-in for Xfinium.Pdf's page: its media box sizes the PDFsharp page; its graphics draw on it.
using PdfSharp.Drawing;
using Xfinium.Pdf.Graphics;

namespace Xfinium.Pdf
{
  public class PdfPage
  {
    readonly PdfFixedDocument m_document;
    PdfStandardRectangle m_mediaBox;
    PdfPageGraphics m_graphics;

    internal PdfPage(PdfFixedDocument document, PdfSharp.Pdf.PdfPage page)
    {
      m_document = document;
      Page = page;
    }

    internal PdfSharp.Pdf.PdfPage Page { get; }

    /// <summary>The page's box in points; set it before drawing starts.</summary>
    public PdfStandardRectangle MediaBox
    {
      get => m_mediaBox;
      set
      {
        m_mediaBox = value;
        Page.Width = XUnit.FromPoint(value.Width);
        Page.Height = XUnit.FromPoint(value.Height);
      }
    }

    /// <summary>The page's drawing surface, opened on first use (top-left origin, y down, in points).</summary>
    public PdfPageGraphics Graphics => m_graphics ?? (m_graphics = new PdfPageGraphics(m_document, this));
  }
}
