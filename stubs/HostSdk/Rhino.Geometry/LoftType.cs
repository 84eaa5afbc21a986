// Stand-in for the host SDK's kinds of lofts (how sections are joined).
namespace Rhino.Geometry
{
  public enum LoftType
  {
    Normal,
    Loose,
    Tight,
    Straight,
    Developable,
    Uniform
  }
}
