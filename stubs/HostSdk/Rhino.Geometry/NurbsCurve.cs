// Stand-in for the host SDK's NURBS curve: the stand-in makes none (converting curves to NURBS is kernel work), so
// it is only a type the callers name.
namespace Rhino.Geometry
{
  public class NurbsCurve : Curve
  {
    NurbsCurve() { }

    public Collections.NurbsCurvePointList Points { get; } = new Collections.NurbsCurvePointList();

    public override Point3d PointAtStart => Point3d.Unset;

    public override Point3d PointAtEnd => Point3d.Unset;

    public override bool Transform(Transform xform) => false;
  }
}
