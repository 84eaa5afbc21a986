// Stand-in for the host SDK's user-interface fonts (Mono's GDI+ fonts).
using System.Drawing;

namespace Rhino.UI
{
  public static class Fonts
  {
    public enum Style
    {
      Regular,
      Bold
    }

    public enum Size
    {
      Normal,
      Medium
    }

    public static Font Default => SystemFonts.DefaultFont;

    /// <summary>The user-interface font of that style and size (medium: a third larger).</summary>
    public static Font GetUiFont(Style style, Size size) =>
      new Font(Default.FontFamily, size == Size.Medium ? Default.Size * 4 / 3 : Default.Size, style == Style.Bold ? FontStyle.Bold : FontStyle.Regular);

    public static Font Bold => new Font(Default, FontStyle.Bold);

    public static Font HeadingFont => new Font(Default.FontFamily, Default.Size * 1.5f);

    /// <summary>The regular user-interface font.</summary>
    public static Font BoldHeadingFont => new Font(Default.FontFamily, Default.Size * 1.5f, FontStyle.Bold);

    public static Font NormalFont => Default;
  }
}
