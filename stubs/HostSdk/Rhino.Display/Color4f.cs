// Stand-in for the host SDK's floating point colour: red, green, blue and alpha from 0 to 1.
using System.Drawing;

namespace Rhino.Display
{
  public struct Color4f
  {
    public Color4f(float red, float green, float blue, float alpha)
    {
      R = red;
      G = green;
      B = blue;
      A = alpha;
    }

    public Color4f(Color color)
    {
      R = color.R / 255f;
      G = color.G / 255f;
      B = color.B / 255f;
      A = color.A / 255f;
    }

    public float R { get; }
    public float G { get; }
    public float B { get; }
    public float A { get; }

    public Color AsSystemColor() => Color.FromArgb(Channel(A), Channel(R), Channel(G), Channel(B));

    static int Channel(float value) => (int)System.Math.Round(System.Math.Max(0, System.Math.Min(1, value)) * 255);
  }
}
