// Stand-in for Xfinium.Pdf's horizontal text alignment.
namespace Xfinium.Pdf.Graphics
{
  public enum PdfStringHorizontalAlign
  {
    Left,
    Center,
    Right,
  }
}
