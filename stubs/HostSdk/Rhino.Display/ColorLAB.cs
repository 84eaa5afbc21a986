// Stand-in for the host SDK's CIE L*a*b* colour: alpha, L, A, B each 0..1 (L* = 100 L, a* and b* = 255 A - 128), via XYZ (D65) to sRGB.
using System;
using System.Drawing;

namespace Rhino.Display
{
  public struct ColorLAB
  {
    public ColorLAB(double alpha, double luminance, double a, double b)
    {
      Alpha = alpha;
      L = luminance;
      A = a;
      B = b;
    }

    public double Alpha { get; set; }
    public double L { get; set; }
    public double A { get; set; }
    public double B { get; set; }

    public static explicit operator Color(ColorLAB lab) => (Color)ToXyz(lab.Alpha, 100 * lab.L, 255 * lab.A - 128, 255 * lab.B - 128);

    internal static ColorXYZ ToXyz(double alpha, double l, double a, double b)
    {
      double fy = (l + 16) / 116, fx = fy + a / 500, fz = fy - b / 200;
      return new ColorXYZ(alpha, 0.95047 * F(fx), 1.0 * F(fy), 1.08883 * F(fz));
    }

    static double F(double t) => t > 6.0 / 29 ? t * t * t : 3 * (6.0 / 29) * (6.0 / 29) * (t - 4.0 / 29);
  }
}
