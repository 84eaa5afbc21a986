// Stand-in for Xfinium.Pdf's solid brush.
namespace Xfinium.Pdf.Graphics
{
  public class PdfBrush
  {
    public PdfBrush(PdfColor color) { Color = color; }

    public PdfColor Color { get; set; }
  }
}
