// Stand-in for the host SDK's twist space morph: the deformation is the host kernel's work, so each point answers
// unset and morphing geometry fails, as the host does when it fails.
namespace Rhino.Geometry.Morphs
{
  public class TwistSpaceMorph : SpaceMorph
  {
    public Line TwistAxis { get; set; }

    public double TwistAngleRadians { get; set; }

    public bool InfiniteTwist { get; set; }

    public override Point3d MorphPoint(Point3d point) => Point3d.Unset;
  }
}
