// Stand-in for the host SDK's kinds of rendering background.
namespace Rhino.Display
{
  public enum BackgroundStyle
  {
    SolidColor,
    WallpaperImage,
    Gradient,
    Environment,
  }
}
