// Stand-in for the host SDK's plane surface: what the parts do with one (rebuilding it) is kernel work.
namespace Rhino.Geometry
{
  public class PlaneSurface : Surface
  {
    public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents) { }

    public override bool Transform(Transform xform) => false;
  }
}
