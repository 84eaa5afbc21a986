// Stand-in for the host SDK's brep edge: breps are kernel work, so no edge is ever made here.
namespace Rhino.Geometry
{
  public class BrepEdge : Curve
  {
    internal BrepEdge() { }

    public override Point3d PointAtStart => Point3d.Unset;

    public override Point3d PointAtEnd => Point3d.Unset;

    public override bool Transform(Transform xform) => false;
  }
}
