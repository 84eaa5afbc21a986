// Stand-in for Xfinium.Pdf's line join styles.
namespace Xfinium.Pdf.Graphics
{
  public enum PdfLineJoin
  {
    Miter,
    Round,
    Bevel,
  }
}
