// Stand-in for the host SDK's kinds of loft end conditions.
namespace Rhino.Geometry
{
  public enum LoftEnds
  {
  }
}
