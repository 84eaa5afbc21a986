// Stand-in for the host SDK's ways a SubD cylinder's ends are capped.
namespace Rhino.Geometry
{
  public enum SubDEndCapStyle
  {
    Unset,
    None,
    Triangles,
    Quads,
    Ngon
  }
}
