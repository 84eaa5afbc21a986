// Stand-in for the host SDK's colour of four floats (0 to 1).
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

    public float R { get; }

    public float G { get; }

    public float B { get; }

    public float A { get; }
  }
}
