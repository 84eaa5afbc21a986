// Stand-in for Xfinium.Pdf's text appearance: font, outline pen and fill brush.
namespace Xfinium.Pdf.Graphics
{
  public class PdfStringAppearanceOptions
  {
    public PdfStringAppearanceOptions(PdfUnicodeTrueTypeFont font, PdfPen pen, PdfBrush brush)
    {
      Font = font;
      Pen = pen;
      Brush = brush;
    }

    public PdfUnicodeTrueTypeFont Font { get; set; }

    public PdfPen Pen { get; set; }

    public PdfBrush Brush { get; set; }
  }
}
