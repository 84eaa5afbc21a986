// Stand-in for the host SDK's dock styles: where a dock bar may dock.
namespace RhinoWindows.Controls
{
  public enum DockBarDockStyle
  {
    Any,
    All
  }
}
