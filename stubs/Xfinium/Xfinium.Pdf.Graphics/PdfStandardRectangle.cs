// Stand-in for Xfinium.Pdf's rectangle, in points; a page's media box starts at 0, 0, so only its size is kept.
namespace Xfinium.Pdf.Graphics
{
  public class PdfStandardRectangle
  {
    public PdfStandardRectangle(double left, double top, double width, double height)
    {
      Width = width;
      Height = height;
    }

    public double Width { get; }

    public double Height { get; }
  }
}
