// Stand-in for the host SDK's dock bar caption buttons.
namespace RhinoWindows.Controls
{
  public enum DockBarCaptionButton
  {
    Pushpin
  }
}
