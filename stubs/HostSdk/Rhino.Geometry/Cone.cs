// Stand-in for the host SDK's cone value: a plane (apex at the origin, axis along Z), a height and a base radius.
namespace Rhino.Geometry
{
  public struct Cone
  {
    public Cone(Plane plane, double height, double radius)
    {
      Plane = plane;
      Height = height;
      Radius = radius;
    }

    public Plane Plane { get; }

    public double Height { get; }

    public double Radius { get; }
  }
}
