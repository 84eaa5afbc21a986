// Stand-in for Xfinium.Pdf's grey colour (0 black to 1 white).
using PdfSharp.Drawing;

namespace Xfinium.Pdf.Graphics
{
  public class PdfGrayColor : PdfColor
  {
    readonly double m_gray;

    public PdfGrayColor(double gray) { m_gray = gray; }

    internal override XColor ToXColor(double alpha)
    {
      var level = (int)System.Math.Round(m_gray * 255);
      return XColor.FromArgb((int)System.Math.Round(alpha * 255), level, level, level);
    }

    internal override double[] Components => new[] { m_gray };
  }
}
