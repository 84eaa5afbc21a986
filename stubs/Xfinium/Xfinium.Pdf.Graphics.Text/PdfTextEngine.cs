// Stand-in for Xfinium.Pdf's text measuring, through PDFsharp's measuring context.
using PdfSharp.Drawing;

namespace Xfinium.Pdf.Graphics.Text
{
  public static class PdfTextEngine
  {
    public static PdfSize MeasureString(string text, PdfUnicodeTrueTypeFont font)
    {
      using (var gfx = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards))
      {
        var size = gfx.MeasureString(text, font.ToXFont());
        return new PdfSize(size.Width, size.Height);
      }
    }
  }
}
