// Stand-in for the host SDK's appearance settings: the host runs in English (United States, LCID 1033); object colours
// are the host's defaults, kept for the session; the interface paints with the system's colours; the sidebar shows.
using System.Drawing;

namespace Rhino.ApplicationSettings
{
  public static class AppearanceSettings
  {
    public static int LanguageIdentifier => 1033;

    public static bool ShowSideBar { get; set; } = true;

    public static Color ViewportBackgroundColor { get; set; } = Color.FromArgb(160, 160, 160);

    /// <summary>The colour the interface paints a part with: the system colour for that use.</summary>
    public static Color GetPaintColor(PaintColor whichColor)
    {
      switch (whichColor)
      {
        case PaintColor.HotStart:
        case PaintColor.CommandButtonHot:
        case PaintColor.MouseOverControlStart:
        case PaintColor.MouseOverControlEnd:
          return SystemColors.ControlLight;
        case PaintColor.MouseOverControlBorder:
          return SystemColors.Highlight;
        case PaintColor.PressedStart:
        case PaintColor.PressedEnd:
        case PaintColor.GridLines:
          return SystemColors.ControlDark;
        case PaintColor.NormalBorder:
        case PaintColor.CommandButtonOutline:
        case PaintColor.DockBarOutlineLeft:
        case PaintColor.PressedBorder:
          return SystemColors.ControlDarkDark;
        case PaintColor.ActiveViewportTitle:
          return SystemColors.ActiveCaption;
        case PaintColor.TextEnabled:
        case PaintColor.ControlText:
        case PaintColor.SelectableTextNormal:
          return SystemColors.ControlText;
        case PaintColor.TextDisabled:
        case PaintColor.DisabledText:
        case PaintColor.SelectableTextDisabled:
          return SystemColors.GrayText;
        case PaintColor.WindowBackground:
        case PaintColor.EditBoxBackground:
          return SystemColors.Window;
        default:
          return SystemColors.Control;
      }
    }

    public static System.Drawing.Color SelectedObjectColor { get; set; } = System.Drawing.Color.Yellow;

    public static System.Drawing.Color DefaultObjectColor { get; set; } = System.Drawing.Color.Black;

    /// <summary>The colour new layers get.</summary>
    public static System.Drawing.Color DefaultLayerColor { get; set; } = System.Drawing.Color.Black;

    public static System.Drawing.Color FeedbackColor { get; set; } = System.Drawing.Color.Black;

    public static System.Drawing.Color TrackingColor { get; set; } = System.Drawing.Color.White;
  }
}
