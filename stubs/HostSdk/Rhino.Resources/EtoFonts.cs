// Stand-in for the host SDK's Eto fonts: the user-interface fonts (Rhino.UI.Fonts) as Eto fonts.
using Rhino.UI;

namespace Rhino.Resources
{
  public static class EtoFonts
  {
    public static Eto.Drawing.Font BoldHeadingFont => Fonts.BoldHeadingFont.ToEto();

    /// <summary>A quarter smaller than the default font.</summary>
    public static Eto.Drawing.Font SmallFont => new Eto.Drawing.Font(Fonts.Default.Name, Fonts.Default.SizeInPoints * 3 / 4);

    public static Eto.Drawing.Font GetUiFont(Fonts.Style style, Fonts.Size size) => Fonts.GetUiFont(style, size).ToEto();
  }
}
