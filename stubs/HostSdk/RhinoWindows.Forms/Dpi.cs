// Stand-in for the host SDK's screen scale: this host has no screen, so it reports the unscaled 100 percent.
namespace RhinoWindows.Forms
{
  public static class Dpi
  {
    public static int DpiScale() => 100;

    /// <summary>A length in pixels at the screen's scale.</summary>
    public static int ScaleInt(int value) => value * DpiScale() / 100;
  }
}
