// Stand-in for the host SDK's brep region face side: the face of a region's side (no region is computed here).
namespace Rhino.Geometry
{
  public class BrepRegionFaceSide
  {
    public BrepFace Face { get; }
  }
}
