// Stand-in for Xfinium.Pdf's JPEG image.
using System.IO;

namespace Xfinium.Pdf.Graphics
{
  public class PdfJpegImage : PdfImage
  {
    public PdfJpegImage(Stream stream) : base(stream) { }
  }
}
