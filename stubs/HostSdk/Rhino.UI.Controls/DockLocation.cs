// Stand-in for the host SDK's dock bar locations.
namespace Rhino.UI.Controls
{
  public enum DockLocation
  {
    Left,
    Top,
    Right,
    Bottom,
    Floating,
  }
}
