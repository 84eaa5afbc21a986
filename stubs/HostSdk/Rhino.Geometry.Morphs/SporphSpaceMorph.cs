// Stand-in for the host SDK's sporph (surface to surface) space morph: the deformation is the host kernel's work, so each point answers
// unset and morphing geometry fails, as the host does when it fails.
namespace Rhino.Geometry.Morphs
{
  public class SporphSpaceMorph : SpaceMorph
  {
    public SporphSpaceMorph(Surface surface0, Surface surface1, Point2d surface0Param, Point2d surface1Param) { }

    public override Point3d MorphPoint(Point3d point) => Point3d.Unset;
  }
}
