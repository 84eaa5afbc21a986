// Stand-in for Xfinium.Pdf's fixed document: a PDFsharp document; layers (optional content) are written into its
// catalogue when it is saved.
using System.IO;
using PdfSharp.Pdf;
using Xfinium.Pdf.Graphics.OptionalContent;

namespace Xfinium.Pdf
{
  public class PdfFixedDocument
  {
    internal readonly PdfDocument Document = new PdfDocument();

    public PdfFixedDocument()
    {
      Pages = new PdfPageCollection(this);
    }

    public PdfPageCollection Pages { get; }

    public PdfOptionalContentProperties OptionalContentProperties { get; set; }

    public void Save(string fileName)
    {
      Finish();
      Document.Save(fileName);
    }

    public void Save(Stream stream)
    {
      Finish();
      Document.Save(stream, false);
    }

    /// <summary>Closes each page's drawing and writes the layer list into the catalogue.</summary>
    void Finish()
    {
      foreach (var page in Pages)
        page.Graphics.Close();
      OptionalContentProperties?.WriteTo(this);
    }
  }
}
