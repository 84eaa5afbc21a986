// Stand-in for the host SDK's hatch; nothing in this host makes hatches. Moving its pattern, its boundary curves
// and its pattern lines are kernel work: answered as the kernel does when it fails, with none.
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

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Hatch;

    public Curve[] Get3dCurves(bool outer) => new Curve[0];

    public void CreateDisplayGeometry(DocObjects.HatchPattern pattern, double patternScale, out Curve[] bounds, out Line[] lines, out Brep solidBrep)
    {
      bounds = new Curve[0];
      lines = new Line[0];
      solidBrep = null;
    }
  }
}
