// Stand-in for the host SDK's CMYK colour: cyan, magenta, yellow and key, each 0..1.
using System.Drawing;

namespace Rhino.Display
{
  public struct ColorCMYK
  {
    public ColorCMYK(double cyan, double magenta, double yellow, double key)
    {
      C = cyan;
      M = magenta;
      Y = yellow;
      K = key;
    }

    public double C { get; set; }
    public double M { get; set; }
    public double Y { get; set; }
    public double K { get; set; }

    public static explicit operator Color(ColorCMYK cmyk)
      => Color.FromArgb(255, ColorHSV.Channel((1 - cmyk.C) * (1 - cmyk.K)), ColorHSV.Channel((1 - cmyk.M) * (1 - cmyk.K)), ColorHSV.Channel((1 - cmyk.Y) * (1 - cmyk.K)));
  }
}
