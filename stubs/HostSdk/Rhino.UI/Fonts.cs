// Stand-in for the host SDK's user-interface fonts (Mono's GDI+ fonts).
using System.Drawing;

namespace Rhino.UI
{
  public static class Fonts
  {
    public static Font Default => SystemFonts.DefaultFont;

    public static Font Bold => new Font(Default, FontStyle.Bold);

    public static Font HeadingFont => new Font(Default.FontFamily, Default.Size * 1.5f);

    public static Font BoldHeadingFont => new Font(Default.FontFamily, Default.Size * 1.5f, FontStyle.Bold);

    public static Font NormalFont => Default;
  }
}
