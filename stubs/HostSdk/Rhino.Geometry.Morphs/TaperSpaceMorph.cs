// Stand-in for the host SDK's taper space morph: the deformation is the host kernel's work, so each point answers
// unset and morphing geometry fails, as the host does when it fails.
namespace Rhino.Geometry.Morphs
{
  public class TaperSpaceMorph : SpaceMorph
  {
    public TaperSpaceMorph(Point3d start, Point3d end, double startRadius, double endRadius, bool bFlat, bool infiniteTaper) { }

    public override Point3d MorphPoint(Point3d point) => Point3d.Unset;
  }
}
