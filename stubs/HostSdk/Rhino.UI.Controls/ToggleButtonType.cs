// Stand-in for the host SDK's kinds of toggle-button glyphs.
namespace Rhino.UI.Controls
{
  public enum ToggleButtonType
  {
    AlignLeft,
    AlignCenter,
    AlignRight,
    AlignTop,
    AlignMiddle,
    AlignBottom,
    BoldSquare,
    LeaderBelow,
    LeaderRight,
    LeaderLeft,
  }
}
