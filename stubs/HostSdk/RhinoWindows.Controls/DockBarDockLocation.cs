// Stand-in for the host SDK's dock bar locations: a side of the main frame, or floating.
namespace RhinoWindows.Controls
{
  public enum DockBarDockLocation : uint
  {
    Top = 0,
    Left = 1,
    Right = 2,
    Bottom = 3,
    Floating = 4,
    FloatingOnly = 5
  }
}
