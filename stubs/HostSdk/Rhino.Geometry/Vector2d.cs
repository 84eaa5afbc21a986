// Stand-in for the host SDK's two-dimensional vector.
namespace Rhino.Geometry
{
  public struct Vector2d
  {
    public double X, Y;

    public Vector2d(double x, double y) { X = x; Y = y; }
  }
}
