// Stand-in for Xfinium.Pdf's radial shading from a point (a circle of radius 0) out to a circle.
namespace Xfinium.Pdf.Graphics
{
  public class PdfRadialShading : PdfShading
  {
    public PdfPoint StartCircleCenter { get; set; }

    public PdfPoint EndCircleCenter { get; set; }

    public double EndCircleRadius { get; set; }

    internal override int ShadingType => 3;

    internal override double[] Coords(double pageHeight) =>
      new[] { StartCircleCenter.X, pageHeight - StartCircleCenter.Y, 0, EndCircleCenter.X, pageHeight - EndCircleCenter.Y, EndCircleRadius };
  }
}
