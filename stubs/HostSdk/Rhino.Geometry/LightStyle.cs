// Stand-in for the host SDK's kinds of light.
namespace Rhino.Geometry
{
  public enum LightStyle
  {
    None = 0,
    CameraDirectional = 4,
    CameraPoint = 5,
    CameraSpot = 6,
    WorldDirectional = 7,
    WorldPoint = 8,
    WorldSpot = 9,
    Ambient = 10,
    WorldLinear = 15,
    WorldRectangular = 16,
  }
}
