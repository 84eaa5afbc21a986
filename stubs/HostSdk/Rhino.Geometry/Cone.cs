// Stand-in for the host SDK's cone value: a plane (apex at the origin, axis along Z), a height and a base radius.
// Its brep is kernel work: null, as the host answers when it fails.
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

    public static Cone Unset => new Cone(Plane.Unset, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

    public Plane Plane { get; }

    public double Height { get; }

    public double Radius { get; }

    public bool IsValid => Plane.IsValid && Height != 0 && RhinoMath.IsValidDouble(Height) && Radius > 0 && RhinoMath.IsValidDouble(Radius);

    public Brep ToBrep(bool capBottom) => null;
  }
}
