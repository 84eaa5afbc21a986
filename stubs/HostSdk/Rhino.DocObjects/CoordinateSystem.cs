// Stand-in for the host SDK's viewport coordinate systems.
namespace Rhino.DocObjects
{
  public enum CoordinateSystem
  {
    World,
    Camera,
    Clip,
    Screen,
  }
}
