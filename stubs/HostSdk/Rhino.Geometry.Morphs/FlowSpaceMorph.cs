// Stand-in for the host SDK's flow-along-curve space morph: the deformation is the host kernel's work, so each point answers
// unset and morphing geometry fails, as the host does when it fails.
namespace Rhino.Geometry.Morphs
{
  public class FlowSpaceMorph : SpaceMorph
  {
    public FlowSpaceMorph(Curve curve0, Curve curve1, bool reverseCurve0, bool reverseCurve1, bool preventStretching) { }

    public override Point3d MorphPoint(Point3d point) => Point3d.Unset;
  }
}
