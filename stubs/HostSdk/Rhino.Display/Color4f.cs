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

    public Color4f(Color4f color) : this(color.R, color.G, color.B, color.A) { }

    public static Color4f Black => new Color4f(0f, 0f, 0f, 1f);

    public static Color4f White => new Color4f(1f, 1f, 1f, 1f);

    public float R { get; set; }
    public float G { get; set; }
    public float B { get; set; }
    public float A { get; set; }

    /// <summary>The luminance of the colour (Rec. 709 weights).</summary>
    public float L => 0.2126f * R + 0.7152f * G + 0.0722f * B;

    /// <summary>This colour moved towards another by a fraction t (0 gives this one, 1 the other).</summary>
    public Color4f BlendTo(float t, Color4f color) =>
      new Color4f(R + (color.R - R) * t, G + (color.G - G) * t, B + (color.B - B) * t, A + (color.A - A) * t);

    public Color AsSystemColor() => Color.FromArgb(Channel(A), Channel(R), Channel(G), Channel(B));

    static int Channel(float value) => (int)System.Math.Round(System.Math.Max(0, System.Math.Min(1, value)) * 255);
  }
}
