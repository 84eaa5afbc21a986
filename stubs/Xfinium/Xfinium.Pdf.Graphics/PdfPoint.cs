// Stand-in for Xfinium.Pdf's point value, in points.
namespace Xfinium.Pdf.Graphics
{
  public struct PdfPoint
  {
    public double X, Y;

    public PdfPoint(double x, double y) { X = x; Y = y; }
  }
}
