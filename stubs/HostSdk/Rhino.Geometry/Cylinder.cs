// Stand-in for the host SDK's cylinder value: a base circle and two heights along the circle's normal.
namespace Rhino.Geometry
{
  public struct Cylinder
  {
    /// <summary>From the circle's plane up to height.</summary>
    public Cylinder(Circle baseCircle, double height)
    {
      BaseCircle = baseCircle;
      Height1 = 0;
      Height2 = height;
    }

    public Circle BaseCircle { get; }

    public double Height1 { get; set; }

    public double Height2 { get; set; }
  }
}
