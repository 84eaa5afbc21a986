// Stand-in for Xfinium.Pdf's PNG image.
using System.IO;

namespace Xfinium.Pdf.Graphics
{
  public class PdfPngImage : PdfImage
  {
    public PdfPngImage(Stream stream) : base(stream) { }
  }
}
