// Stand-in for the node editor SDK's drawing helpers (plain GDI+).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.GUI
{
  public static class GH_GraphicsUtil
  {
    public static float UiScale => 1f;

    /// <summary>The colour with its red, green and blue scaled by factor (clamped to 0..255), alpha kept.</summary>
    public static Color ScaleColour(Color colour, double factor)
    {
      int Scale(int c) => Math.Max(0, Math.Min(255, (int)Math.Round(c * factor)));
      return Color.FromArgb(colour.A, Scale(colour.R), Scale(colour.G), Scale(colour.B));
    }

    /// <summary>Blends from a to b as t goes from t0 to t1 (clamped).</summary>
    public static int BlendInteger(double t0, double t1, int a, int b, double t)
    {
      if (t <= t0) return a;
      if (t >= t1) return b;
      return (int)Math.Round(a + (b - a) * (t - t0) / (t1 - t0));
    }

    /// <summary>Appends the circular arc from start, leaving it along startTangent, to end (a line where they are in line).</summary>
    public static void AppendArc(PointF start, PointF end, SizeF startTangent, GraphicsPath path)
    {
      double tl = Math.Sqrt(startTangent.Width * startTangent.Width + startTangent.Height * startTangent.Height);
      double tx = startTangent.Width / tl, ty = startTangent.Height / tl, dx = end.X - start.X, dy = end.Y - start.Y;
      // The centre lies square to the tangent, on the side of the end.
      double nx = -ty, ny = tx, along = nx * dx + ny * dy;
      if (along < 0)
      {
        nx = -nx; ny = -ny; along = -along;
      }
      if (tl == 0 || along <= 1e-6)
      {
        path.AddLine(start, end);
        return;
      }
      double r = (dx * dx + dy * dy) / (2 * along), cx = start.X + nx * r, cy = start.Y + ny * r;
      double a0 = Math.Atan2(start.Y - cy, start.X - cx) * 180 / Math.PI, a1 = Math.Atan2(end.Y - cy, end.X - cx) * 180 / Math.PI;
      // Angles grow clockwise on screen (y down); the tangent tells which way the arc turns.
      var clockwise = (start.X - cx) * ty - (start.Y - cy) * tx > 0;
      var sweep = clockwise ? a1 - a0 : a0 - a1;
      while (sweep <= 0)
        sweep += 360;
      path.AddArc((float)(cx - r), (float)(cy - r), (float)(2 * r), (float)(2 * r), (float)a0, (float)(clockwise ? sweep : -sweep));
    }

    public static PointF BoxClosestPoint(PointF point, RectangleF box)
      => new PointF(Math.Max(box.Left, Math.Min(box.Right, point.X)), Math.Max(box.Top, Math.Min(box.Bottom, point.Y)));

    public static double Distance(PointF a, PointF b)
    {
      double dx = a.X - b.X, dy = a.Y - b.Y;
      return Math.Sqrt(dx * dx + dy * dy);
    }

    public static void RenderCenteredText(Graphics graphics, string text, Font font, Color colour, PointF location)
    {
      using (var brush = new SolidBrush(colour))
        graphics.DrawString(text, font, brush, location, GH_TextRenderingConstants.CenterCenter);
    }

    public static void ShadowRectangle(Graphics graphics, Rectangle rec, int radius, int alpha) => ShadowRectangle(graphics, rec, radius, Color.FromArgb(Clamp(alpha), Color.Black));

    public static void ShadowRectangle(Graphics graphics, Rectangle rec, int radius, Color colour)
    {
      for (int i = radius; i > 0; i--)
        using (var pen = new Pen(Color.FromArgb(Clamp(colour.A * (radius - i + 1) / (radius + 1)), colour)))
          graphics.DrawRectangle(pen, Rectangle.Inflate(rec, i, i));
    }

    public static void ShadowHorizontal(Graphics graphics, float left, float right, float y, float depth, bool up, int alpha)
    {
      if (right <= left || depth <= 0) return;
      var rec = up ? new RectangleF(left, y - depth, right - left, depth) : new RectangleF(left, y, right - left, depth);
      using (var brush = new LinearGradientBrush(rec, Color.FromArgb(Clamp(alpha), Color.Black), Color.Transparent, up ? 270f : 90f))
        graphics.FillRectangle(brush, rec);
    }

    public static void ShadowVertical(Graphics graphics, float x, float top, float bottom, float depth, bool left, int alpha)
    {
      if (bottom <= top || depth <= 0) return;
      var rec = left ? new RectangleF(x - depth, top, depth, bottom - top) : new RectangleF(x, top, depth, bottom - top);
      using (var brush = new LinearGradientBrush(rec, Color.FromArgb(Clamp(alpha), Color.Black), Color.Transparent, left ? 180f : 0f))
        graphics.FillRectangle(brush, rec);
    }

    /// <summary>Draws the icon centred in the box.</summary>
    public static void RenderIcon(Graphics graphics, RectangleF box, Image icon)
    {
      if (icon == null) return;
      graphics.DrawImage(icon, box.X + (box.Width - icon.Width) / 2f, box.Y + (box.Height - icon.Height) / 2f, icon.Width, icon.Height);
    }

    /// <summary>A translucent highlight around the box.</summary>
    public static void RenderHighlightBox(Graphics graphics, Rectangle box, int radius)
    {
      using (var brush = new SolidBrush(Color.FromArgb(60, Color.White)))
        graphics.FillRectangle(brush, Rectangle.Inflate(box, radius, radius));
    }

    static int Clamp(int v) => Math.Max(0, Math.Min(255, v));
  }
}
