// Stand-in for the node editor SDK's skin: the palette styles in use.
using System.Drawing;

namespace Grasshopper.GUI.Canvas
{
  public static class GH_Skin
  {
    public static GH_PaletteStyle palette_normal_standard = new GH_PaletteStyle(Color.FromArgb(200, 200, 200), Color.Black, Color.Black);
    public static GH_PaletteStyle palette_normal_selected = new GH_PaletteStyle(Color.FromArgb(150, 210, 50), Color.FromArgb(0, 60, 0), Color.Black);
    /// <summary>
    /// This style is internal here, whereas the SDK's skin makes it public.
    /// </summary>
    internal static GH_PaletteStyle palette_warning_standard = new GH_PaletteStyle(Color.FromArgb(255, 140, 20), Color.FromArgb(80, 10, 0), Color.Black);
    internal static GH_PaletteStyle palette_error_standard = new GH_PaletteStyle(Color.FromArgb(200, 0, 0), Color.FromArgb(60, 0, 0), Color.White);
    public static GH_PaletteStyle palette_hidden_standard = new GH_PaletteStyle(Color.FromArgb(140, 140, 140), Color.Black, Color.Black);
    public static GH_PaletteStyle palette_hidden_selected = new GH_PaletteStyle(Color.FromArgb(150, 210, 50), Color.FromArgb(0, 60, 0), Color.Black);
    public static GH_PaletteStyle palette_locked_standard = new GH_PaletteStyle(Color.FromArgb(100, 100, 100), Color.FromArgb(60, 60, 60), Color.FromArgb(60, 60, 60));
    public static GH_PaletteStyle palette_locked_selected = new GH_PaletteStyle(Color.FromArgb(100, 140, 50), Color.FromArgb(40, 60, 20), Color.FromArgb(40, 60, 20));
  }
}
