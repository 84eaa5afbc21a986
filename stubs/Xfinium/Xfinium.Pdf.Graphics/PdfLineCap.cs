// Stand-in for Xfinium.Pdf's line cap styles.
namespace Xfinium.Pdf.Graphics
{
  public enum PdfLineCap
  {
    Butt,
    Round,
    Square,
  }
}
