// Stand-in for Xfinium.Pdf's extended graphics state: the opacity of later fills and strokes.
namespace Xfinium.Pdf.Graphics
{
  public class PdfExtendedGraphicState
  {
    public double FillAlpha { get; set; } = 1;

    public double StrokeAlpha { get; set; } = 1;
  }
}
