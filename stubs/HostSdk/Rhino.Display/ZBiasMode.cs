// Stand-in for the host SDK's depth bias of drawing.
namespace Rhino.Display
{
  public enum ZBiasMode
  {
    Off,
    TowardsCamera,
    AwayFromCamera
  }
}
