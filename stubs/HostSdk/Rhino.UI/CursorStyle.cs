// Stand-in for the host SDK's CursorStyle: the mouse cursors a prompt may show (this host has no mouse).
namespace Rhino.UI
{
  public enum CursorStyle
  {
    System,
  }
}
