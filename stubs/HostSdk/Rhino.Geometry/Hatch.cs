// Stand-in for the host SDK's hatch. Its boundary curves and pattern lines come from the kernel, which this host
// does not have: it answers as the kernel does when it fails, with none.
namespace Rhino.Geometry
{
  public class Hatch : GeometryBase
  {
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
