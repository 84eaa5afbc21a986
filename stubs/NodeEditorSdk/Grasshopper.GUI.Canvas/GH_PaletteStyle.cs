// Stand-in for the node editor SDK's palette style: fill, edge and text colours.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Grasshopper.GUI.Canvas
{
  public class GH_PaletteStyle
  {
    public GH_PaletteStyle(Color fill, Color edge, Color text)
    {
      Fill = fill;
      Edge = edge;
      Text = text;
    }

    public Color Fill { get; set; }
    public Color Edge { get; set; }
    public Color Text { get; set; }

    public Brush CreateBrush(RectangleF bounds, float zoom)
    {
      if (bounds.Width <= 0 || bounds.Height <= 0)
        return new SolidBrush(Fill);
      return new LinearGradientBrush(bounds, ControlPaint.Light(Fill), Fill, LinearGradientMode.Vertical);
    }

    static class ControlPaint
    {
      public static Color Light(Color c) => Color.FromArgb(c.A, (c.R + 255) / 2, (c.G + 255) / 2, (c.B + 255) / 2);
    }
  }
}
