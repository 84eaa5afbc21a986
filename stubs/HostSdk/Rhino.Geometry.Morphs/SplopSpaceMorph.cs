// Stand-in for the host SDK's splop space morph: the deformation is the host kernel's work, so each point answers
// unset and morphing geometry fails, as the host does when it fails.
namespace Rhino.Geometry.Morphs
{
  public class SplopSpaceMorph : SpaceMorph
  {
    public SplopSpaceMorph(Plane plane, Surface surface, Point2d surfaceParam, double scale, double angle) { }

    public override Point3d MorphPoint(Point3d point) => Point3d.Unset;
  }
}
