// Stand-in for the host SDK's Eto fonts: the user-interface fonts (Rhino.UI.Fonts) as Eto fonts.
using Rhino.UI;

namespace Rhino.Resources
{
  public static class EtoFonts
  {
    public static Eto.Drawing.Font NormalFont => Fonts.Default.ToEto();

    public static Eto.Drawing.Font HeadingFont => Fonts.HeadingFont.ToEto();

    public static Eto.Drawing.Font BoldHeadingFont => Fonts.BoldHeadingFont.ToEto();
  }
}
