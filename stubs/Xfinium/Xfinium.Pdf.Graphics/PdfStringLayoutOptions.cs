// Stand-in for Xfinium.Pdf's text layout: the anchor point, how the text sits on it, and its rotation in degrees.
namespace Xfinium.Pdf.Graphics
{
  public class PdfStringLayoutOptions
  {
    public double X { get; set; }

    public double Y { get; set; }

    public double Rotation { get; set; }

    public PdfStringHorizontalAlign HorizontalAlign { get; set; }

    public PdfStringVerticalAlign VerticalAlign { get; set; }
  }
}
