// Stand-in for Xfinium.Pdf's rectangle: left, top, width and height in points.
namespace Xfinium.Pdf.Graphics
{
  public class PdfStandardRectangle
  {
    public PdfStandardRectangle(double left, double top, double width, double height)
    {
      Left = left;
      Top = top;
      Width = width;
      Height = height;
    }

    public double Left { get; }

    public double Top { get; }

    public double Width { get; }

    public double Height { get; }
  }
}
