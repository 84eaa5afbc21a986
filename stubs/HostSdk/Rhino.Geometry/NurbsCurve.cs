// Stand-in for the host SDK's NURBS curve: NURBS evaluation is kernel work, so nothing here makes one.
namespace Rhino.Geometry
{
  public class NurbsCurve : Curve
  {
    NurbsCurve() { }

    public override Point3d PointAtStart => Point3d.Unset;

    public override Point3d PointAtEnd => Point3d.Unset;

    public override bool Transform(Transform xform) => false;
  }
}
