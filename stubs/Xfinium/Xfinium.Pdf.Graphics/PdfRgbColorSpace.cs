// Stand-in for Xfinium.Pdf's RGB colour space.
namespace Xfinium.Pdf.Graphics
{
  public class PdfRgbColorSpace : PdfColorSpace
  {
    internal override string Name => "/DeviceRGB";
  }
}
