// Stand-in for the node editor SDK's capsule renderer: draws capsule boxes, grips and messages with GDI+.
using System.Drawing;

namespace Grasshopper.GUI.Canvas
{
  public class GH_CapsuleRenderEngine
  {
    public static GH_PaletteStyle GetImpliedStyle(GH_Palette palette, bool selected, bool locked, bool hidden)
    {
      if (locked) return GH_Skin.palette_locked_standard;
      if (selected) return GH_Skin.palette_normal_selected;
      switch (palette)
      {
        case GH_Palette.Warning: return GH_Skin.palette_warning_standard;
        case GH_Palette.Error: return GH_Skin.palette_error_standard;
        case GH_Palette.Hidden: return GH_Skin.palette_hidden_standard;
      }
      return hidden ? GH_Skin.palette_hidden_standard : GH_Skin.palette_normal_standard;
    }

    public static void RenderOutputGrip(Graphics graphics, float zoom, PointF point, bool connected) => RenderGrip(graphics, point);

    public static void RenderInputGrip(Graphics graphics, float zoom, PointF point, bool connected) => RenderGrip(graphics, point);

    static void RenderGrip(Graphics graphics, PointF point)
    {
      var rec = new RectangleF(point.X - 3, point.Y - 3, 6, 6);
      graphics.FillEllipse(Brushes.White, rec);
      graphics.DrawEllipse(Pens.Black, rec);
    }

    internal RectangleF Box { get; set; }

    public void RenderMessage(Graphics graphics, string message, GH_PaletteStyle style)
    {
      if (string.IsNullOrEmpty(message)) return;
      var rec = new RectangleF(Box.Left, Box.Bottom, Box.Width, 20);
      using (var brush = new SolidBrush(style.Text))
        graphics.DrawString(message, GH_FontServer.StandardAdjusted, brush, rec, GH_TextRenderingConstants.CenterCenter);
    }
  }
}
