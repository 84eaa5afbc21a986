// Stand-in for Xfinium.Pdf's image base: the encoded image as PDFsharp reads it.
using System.IO;
using PdfSharp.Drawing;

namespace Xfinium.Pdf.Graphics
{
  public abstract class PdfImage
  {
    /// <summary>Copies the stream from its current position: the caller may close it before the image is drawn.</summary>
    protected PdfImage(Stream stream)
    {
      var copy = new MemoryStream();
      stream.CopyTo(copy);
      copy.Position = 0;
      Image = XImage.FromStream(copy);
    }

    internal XImage Image { get; }
  }
}
