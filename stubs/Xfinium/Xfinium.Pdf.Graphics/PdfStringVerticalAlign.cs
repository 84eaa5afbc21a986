// Stand-in for Xfinium.Pdf's vertical text alignment.
namespace Xfinium.Pdf.Graphics
{
  public enum PdfStringVerticalAlign
  {
    Top,
    Middle,
    Bottom,
  }
}
