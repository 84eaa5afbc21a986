// Stand-in for Xfinium.Pdf's colour space base: its PDF name.
namespace Xfinium.Pdf.Graphics
{
  public abstract class PdfColorSpace
  {
    internal abstract string Name { get; }
  }
}
