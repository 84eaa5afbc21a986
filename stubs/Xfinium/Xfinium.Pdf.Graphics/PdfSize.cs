// Stand-in for Xfinium.Pdf's size value, in points.
namespace Xfinium.Pdf.Graphics
{
  public class PdfSize
  {
    public PdfSize(double width, double height)
    {
      Width = width;
      Height = height;
    }

    public double Width { get; }

    public double Height { get; }
  }
}
