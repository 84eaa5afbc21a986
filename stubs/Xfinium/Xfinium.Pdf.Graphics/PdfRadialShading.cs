// Stand-in for Xfinium.Pdf's radial shading between two circles.
namespace Xfinium.Pdf.Graphics
{
  public class PdfRadialShading : PdfShading
  {
    public PdfPoint StartCircleCenter { get; set; }

    public double StartCircleRadius { get; set; }

    public PdfPoint EndCircleCenter { get; set; }

    public double EndCircleRadius { get; set; }

    internal override int ShadingType => 3;

    internal override double[] Coords(double pageHeight) =>
      new[] { StartCircleCenter.X, pageHeight - StartCircleCenter.Y, StartCircleRadius, EndCircleCenter.X, pageHeight - EndCircleCenter.Y, EndCircleRadius };
  }
}
