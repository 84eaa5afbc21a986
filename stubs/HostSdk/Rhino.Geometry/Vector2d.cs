// Stand-in for the host SDK's 2-D vector value.
namespace Rhino.Geometry
{
  public struct Vector2d
  {
    public double X, Y;

    public Vector2d(double x, double y) { X = x; Y = y; }

    public double Length => System.Math.Sqrt(X * X + Y * Y);

    /// <summary>Scales the vector to length 1; false (and unchanged) for the zero vector.</summary>
    public bool Unitize()
    {
      var length = Length;
      if (length == 0)
        return false;
      X /= length;
      Y /= length;
      return true;
    }

    public static Vector2d operator *(Vector2d v, double t) => new Vector2d(v.X * t, v.Y * t);
  }
}
