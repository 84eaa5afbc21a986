// Stand-in for Xfinium.Pdf's colour base: a colour as PDFsharp takes it.
using PdfSharp.Drawing;

namespace Xfinium.Pdf.Graphics
{
  public abstract class PdfColor
  {
    internal abstract XColor ToXColor(double alpha);

    /// <summary>The colour's components as a PDF function or shading takes them.</summary>
    internal abstract double[] Components { get; }
  }
}
