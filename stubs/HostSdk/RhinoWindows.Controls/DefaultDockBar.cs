// Stand-in for the host SDK's default dock bars: the main frame's four sides.
namespace RhinoWindows.Controls
{
  public static class DefaultDockBar
  {
    public const DockBarDockLocation Top = DockBarDockLocation.Top;
    public const DockBarDockLocation Left = DockBarDockLocation.Left;
    public const DockBarDockLocation Right = DockBarDockLocation.Right;
    public const DockBarDockLocation Bottom = DockBarDockLocation.Bottom;
  }
}
