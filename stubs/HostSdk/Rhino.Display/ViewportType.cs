// Stand-in for the host SDK's kinds of viewport.
namespace Rhino.Display
{
  public enum ViewportType
  {
    StandardModelingViewport,
    PageViewMainViewport,
    DetailViewport,
    Nonstandard
  }
}
