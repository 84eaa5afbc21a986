// Stand-in for Xfinium.Pdf's grey colour space.
namespace Xfinium.Pdf.Graphics
{
  public class PdfGrayColorSpace : PdfColorSpace
  {
    internal override string Name => "/DeviceGray";
  }
}
