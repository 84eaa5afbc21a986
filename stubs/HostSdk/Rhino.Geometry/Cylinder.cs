// Stand-in for the host SDK's cylinder: a base circle and a height along its plane's z axis.
namespace Rhino.Geometry
{
  public struct Cylinder
  {
    public Cylinder(Circle baseCircle, double height)
    {
      BasePlane = baseCircle.Plane;
      Radius = baseCircle.Radius;
      TotalHeight = height;
    }

    public static Cylinder Unset => new Cylinder { Radius = RhinoMath.UnsetValue };

    public Plane BasePlane { get; set; }

    public double Radius { get; set; }

    public double TotalHeight { get; set; }

    public bool IsValid => BasePlane.IsValid && Radius > 0 && RhinoMath.IsValidDouble(Radius) && TotalHeight != 0;
  }
}
