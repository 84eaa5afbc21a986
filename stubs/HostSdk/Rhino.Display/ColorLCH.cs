// Stand-in for the host SDK's CIE LCH colour: alpha, L, C, H each 0..1 (L* = 100 L, C* = 100 C, hue = 360° H), via L*a*b* to sRGB.
using System;
using System.Drawing;

namespace Rhino.Display
{
  public struct ColorLCH
  {
    public ColorLCH(double alpha, double luminance, double chroma, double hue)
    {
      A = alpha;
      L = luminance;
      C = chroma;
      H = hue;
    }

    public double A { get; set; }
    public double L { get; set; }
    public double C { get; set; }
    public double H { get; set; }

    public static explicit operator Color(ColorLCH lch)
    {
      double angle = lch.H * 2 * Math.PI;
      return (Color)ColorLAB.ToXyz(lch.A, 100 * lch.L, 100 * lch.C * Math.Cos(angle), 100 * lch.C * Math.Sin(angle));
    }
  }
}
