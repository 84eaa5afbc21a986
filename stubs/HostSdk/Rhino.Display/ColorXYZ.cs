// Stand-in for the host SDK's CIE XYZ colour: alpha and the X, Y, Z stimuli (white D65 at Y = 1), converted to sRGB.
using System;
using System.Drawing;

namespace Rhino.Display
{
  public struct ColorXYZ
  {
    public ColorXYZ(double alpha, double x, double y, double z)
    {
      A = alpha;
      X = x;
      Y = y;
      Z = z;
    }

    public double A { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }

    public static explicit operator Color(ColorXYZ xyz)
    {
      double r = 3.2406 * xyz.X - 1.5372 * xyz.Y - 0.4986 * xyz.Z;
      double g = -0.9689 * xyz.X + 1.8758 * xyz.Y + 0.0415 * xyz.Z;
      double b = 0.0557 * xyz.X - 0.2040 * xyz.Y + 1.0570 * xyz.Z;
      return Color.FromArgb(ColorHSV.Channel(xyz.A), ColorHSV.Channel(Gamma(r)), ColorHSV.Channel(Gamma(g)), ColorHSV.Channel(Gamma(b)));
    }

    static double Gamma(double linear) => linear <= 0.0031308 ? 12.92 * linear : 1.055 * Math.Pow(linear, 1 / 2.4) - 0.055;
  }
}
