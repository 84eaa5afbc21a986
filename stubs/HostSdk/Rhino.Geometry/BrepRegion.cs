// Stand-in for the host SDK's brep region: a brep's regions are kernel work that no stand-in computes, so no brep here
// has any (Brep.GetRegions is empty); the members answer as for a region with no boundary.
namespace Rhino.Geometry
{
  public class BrepRegion
  {
    public Brep Brep { get; }

    public bool IsFinite => false;

    public Brep BoundaryBrep() => null;

    public BrepRegionFaceSide[] GetFaceSides() => new BrepRegionFaceSide[0];
  }
}
