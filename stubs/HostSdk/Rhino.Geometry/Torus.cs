// Stand-in for the host SDK's torus: a base plane, the radius of its centre circle and of its tube.
namespace Rhino.Geometry
{
  public struct Torus
  {
    public Torus(Plane basePlane, double majorRadius, double minorRadius)
    {
      Plane = basePlane;
      MajorRadius = majorRadius;
      MinorRadius = minorRadius;
    }

    public static Torus Unset => new Torus(Plane.Unset, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

    public Plane Plane { get; set; }

    public double MajorRadius { get; set; }

    public double MinorRadius { get; set; }
  }
}
