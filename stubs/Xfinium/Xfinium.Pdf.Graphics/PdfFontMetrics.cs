// Stand-in for Xfinium.Pdf's font metrics: the face's PostScript name, read from the font file.
namespace Xfinium.Pdf.Graphics
{
  public class PdfFontMetrics
  {
    internal PdfFontMetrics(string name) { Name = name; }

    public string Name { get; }
  }
}
