// Stand-in for Xfinium.Pdf's RGB colour (components 0 to 255).
using PdfSharp.Drawing;

namespace Xfinium.Pdf.Graphics
{
  public class PdfRgbColor : PdfColor
  {
    readonly int m_r, m_g, m_b;

    public PdfRgbColor(int r, int g, int b)
    {
      m_r = r;
      m_g = g;
      m_b = b;
    }

    internal override XColor ToXColor(double alpha) => XColor.FromArgb((int)System.Math.Round(alpha * 255), m_r, m_g, m_b);

    internal override double[] Components => new[] { m_r / 255.0, m_g / 255.0, m_b / 255.0 };
  }
}
