// Stand-in for the node editor SDK's font server: the fonts the canvas draws with (Mono's GDI+ fonts).
using System.Drawing;

namespace Grasshopper.GUI.Canvas
{
  public static class GH_FontServer
  {
    public static Font Standard { get; } = new Font(FontFamily.GenericSansSerif, 8f);
    public static Font StandardAdjusted => Standard;
    public static Font Console { get; } = new Font(FontFamily.GenericMonospace, 8f);
    public static Font ConsoleAdjusted => Console;
    public static Font ConsoleSmall { get; } = new Font(FontFamily.GenericMonospace, 6f);
    public static Font ConsoleSmallAdjusted => ConsoleSmall;

    public static Font NewFont(FontFamily family, float size) => new Font(family, size);
    public static Font NewFont(Font font, FontStyle style) => new Font(font, style);

    public static int StringWidth(string text, Font font)
    {
      using (var bmp = new Bitmap(1, 1))
      using (var g = Graphics.FromImage(bmp))
        return (int)System.Math.Ceiling(g.MeasureString(text ?? "", font).Width);
    }
  }
}
