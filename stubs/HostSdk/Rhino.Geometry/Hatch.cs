// Stand-in for the host SDK's hatch; nothing in this host makes hatches, and moving its pattern is kernel work.
namespace Rhino.Geometry
{
  public class Hatch : GeometryBase
  {
    Hatch() { }

    public Point3d BasePoint { get; set; }

    public double PatternRotation { get; set; }

    public Plane Plane { get; set; }

    public void ScalePattern(Transform xform) { }

    public override bool Transform(Transform xform) => false;
  }
}
