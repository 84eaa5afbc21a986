// Stand-in for the host SDK's maelstrom space morph: the deformation is the host kernel's work, so each point answers
// unset and morphing geometry fails, as the host does when it fails.
namespace Rhino.Geometry.Morphs
{
  public class MaelstromSpaceMorph : SpaceMorph
  {
    public MaelstromSpaceMorph(Plane plane, double radius0, double radius1, double angle) { }

    public override Point3d MorphPoint(Point3d point) => Point3d.Unset;
  }
}
