// Stand-in for the host SDK's user interface fonts: the system's message box font.
namespace Rhino.UI
{
  public static class Fonts
  {
    public static System.Drawing.Font NormalFont => System.Drawing.SystemFonts.MessageBoxFont;
  }
}
