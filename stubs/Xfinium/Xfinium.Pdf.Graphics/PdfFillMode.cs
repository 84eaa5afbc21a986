// Stand-in for Xfinium.Pdf's fill rules.
namespace Xfinium.Pdf.Graphics
{
  public enum PdfFillMode
  {
    Alternate,
    WindingNumber,
  }
}
