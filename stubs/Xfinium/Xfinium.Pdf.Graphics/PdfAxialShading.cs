// Stand-in for Xfinium.Pdf's axial (linear) shading between two points.
namespace Xfinium.Pdf.Graphics
{
  public class PdfAxialShading : PdfShading
  {
    public PdfPoint StartPoint { get; set; }

    public PdfPoint EndPoint { get; set; }

    internal override int ShadingType => 2;

    internal override double[] Coords(double pageHeight) => new[] { StartPoint.X, pageHeight - StartPoint.Y, EndPoint.X, pageHeight - EndPoint.Y };
  }
}
