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

    /// <summary>A font as text: family;size;style.</summary>
    public static string FontToString(Font font) => font == null ? string.Empty : $"{font.FontFamily.Name};{font.Size.ToString(System.Globalization.CultureInfo.InvariantCulture)};{font.Style}";

    public static Font StringToFont(string text)
    {
      var parts = (text ?? string.Empty).Split(';');
      if (parts.Length != 3 || !float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float size)
        || !System.Enum.TryParse(parts[2], out FontStyle style))
        return null;
      return new Font(parts[0], size, style);
    }

    public static int StringWidth(string text, Font font)
    {
      using (var bmp = new Bitmap(1, 1))
      using (var g = Graphics.FromImage(bmp))
        return (int)System.Math.Ceiling(g.MeasureString(text ?? "", font).Width);
    }
  }
}
