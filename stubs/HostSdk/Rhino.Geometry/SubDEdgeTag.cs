// Stand-in for the host SDK's SubD edge tags.
namespace Rhino.Geometry
{
  public enum SubDEdgeTag { Unset, Smooth, Crease }
}
