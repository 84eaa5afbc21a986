// Stand-in for Xfinium.Pdf's pen; a pen with no colour strokes nothing.
namespace Xfinium.Pdf.Graphics
{
  public class PdfPen
  {
    public PdfPen(PdfColor color, double width)
    {
      Color = color;
      Width = width;
    }

    public PdfColor Color { get; set; }

    public double Width { get; set; }

    public PdfLineCap LineCap { get; set; }

    public PdfLineJoin LineJoin { get; set; }

    public double[] DashPattern { get; set; }
  }
}
