// Stand-in for the host SDK's boundary representation; its work is the kernel's, which answers as a failed call.
namespace Rhino.Geometry
{
  public class Brep : GeometryBase
  {
    Brep() { }

    public bool IsSolid => false;

    public Brep CapPlanarHoles(double tolerance) => null;

    public void Flip() { }

    public override bool Transform(Transform xform) => false;
  }
}
