// Stand-in for the host SDK's display modes a preview is drawn in (previews are drawn by the host's display; none here).
namespace Rhino.Display
{
  public enum DisplayMode
  {
    Wireframe,
    Shaded,
    Rendered
  }
}
