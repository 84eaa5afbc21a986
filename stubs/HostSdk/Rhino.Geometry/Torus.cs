// Stand-in for the host SDK's torus value: a plane (origin at the centre) and its two radii.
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

    public Plane Plane { get; }

    public double MajorRadius { get; }

    public double MinorRadius { get; }
  }
}
