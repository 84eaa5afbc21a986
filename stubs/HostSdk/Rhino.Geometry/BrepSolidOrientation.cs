// Stand-in for the host SDK's brep solid orientation.
namespace Rhino.Geometry
{
  public enum BrepSolidOrientation
  {
    Unknown = -1,
    None = 0,
    Outward = 1,
    Inward = 2
  }
}
