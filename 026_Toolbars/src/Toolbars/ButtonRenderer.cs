/*
 * Paints rounded toolbar buttons with GDI+. It picks a start and end color by push state from
 * RhUiColors, fills a button outline and then strokes its edge. The first DrawButton builds the
 * outline itself with ButtonEdgePath at a 3-pixel corner radius and disposes it. The second fills
 * an outline the caller supplies and keeps owning. In both, equal start and end colors produce a
 * solid brush instead of a vertical gradient.
 */
using System.Windows.Forms.VisualStyles;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace Toolbars
{
  static class ButtonRenderer
  {
    public static void DrawButton(Graphics g, Rectangle bounds, PushButtonState state, bool bCascading)
    {
      // A zero width or height leaves nothing to paint, and returning here keeps that rectangle
      // from reaching the gradient brush below.
      if (bounds.Width == 0 || bounds.Height == 0)
        return;

      Color start_color, end_color;

      if (state == PushButtonState.Pressed)
      {
        start_color = RhUiColors.ButtonPressedStartGradient;
        end_color = RhUiColors.ButtonPressedEndGradient;
      }
      else if (state == PushButtonState.Hot)
      {
        start_color = RhUiColors.ButtonHotStartGradient;
        end_color = RhUiColors.ButtonHotEndGradient;
      }
      else
      {
        start_color = RhUiColors.ButtonStartGradient;
        end_color = RhUiColors.ButtonEndGradient;
      }

      // The gradient runs top to bottom across bounds; when the state's two colors match, a plain
      // SolidBrush fills the same way.
      using (Brush background_brush = start_color == end_color ?
        (Brush)new SolidBrush(start_color) : 
        new LinearGradientBrush(bounds, start_color, end_color, LinearGradientMode.Vertical))
      using (GraphicsPath path = ButtonEdgePath(bounds, bCascading))
      {
        g.FillPath(background_brush, path);
        DrawButtonEdge(g, path, state);
      }
    }

    public static void DrawButton(Graphics g, Rectangle bounds, GraphicsPath path, PushButtonState state)
    {
      // Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero, which is a
      // narrower test than the one in the overload above.
      if (bounds.IsEmpty)
        return;

      // Normal-state colors are the default and are overwritten for Pressed or Hot; the path is
      // filled and stroked here but not disposed, so it stays the caller's.
      Color start_color = RhUiColors.ButtonStartGradient;
      Color end_color = RhUiColors.ButtonEndGradient;

      if (state == PushButtonState.Pressed)
      {
        start_color = RhUiColors.ButtonPressedStartGradient;
        end_color = RhUiColors.ButtonPressedEndGradient;
      }
      else if (state == PushButtonState.Hot)
      {
        start_color = RhUiColors.ButtonHotStartGradient;
        end_color = RhUiColors.ButtonHotEndGradient;
      }

      using (Brush background_brush = start_color == end_color ?
        (Brush)new SolidBrush(start_color) : 
        new LinearGradientBrush(bounds, start_color, end_color, LinearGradientMode.Vertical))
      {
        g.FillPath(background_brush, path);
        DrawButtonEdge(g, path, state);
      }
    }

    public static void DrawButtonEdge(Graphics g, GraphicsPath path, PushButtonState state)
    {
      // In the normal state the edge uses ButtonStartGradient, the same color as the top of the
      // normal fill.
      Color c = RhUiColors.ButtonStartGradient;
      if (state == PushButtonState.Pressed)
        c = RhUiColors.ButtonPressedEdge;
      else if (state == PushButtonState.Hot)
        c = RhUiColors.ButtonHotEdge;

      using (Pen p = new Pen(c))
        g.DrawPath(p, path);
    }

    private static GraphicsPath ButtonEdgePath(Rectangle bounds, bool bCascading)
    {
      return ButtonEdgePath(bounds, bCascading, 3);
    }

    /// <summary>
    /// Insets by 1 on the left and top and by 2 on the right and bottom, because Right and Bottom
    /// lie one past the last pixel. For example, bounds (0,0,20,16) with rad 3 give left 1, top 1,
    /// right 18, bottom 14 and 6-pixel arcs. The path runs up the left side and clockwise around.
    /// With bCascading the bottom-right corner stays square: the right side goes straight down to
    /// bottom, and the bottom edge runs back to left + rad.
    /// </summary>
    public static GraphicsPath ButtonEdgePath(Rectangle bounds, bool bCascading, int rad)
    {
      GraphicsPath path = new GraphicsPath();
      int diameter = rad * 2;

      int left = bounds.Left + 1;
      int top = bounds.Top + 1;
      int right = bounds.Right - 2;
      int bottom = bounds.Bottom - 2;

      path.AddLine(left, bottom - rad, left, top + rad);
      path.AddArc(left, top, diameter, diameter, 180, 90);

      path.AddLine(left + rad, top, right - rad, top);
      path.AddArc(right - diameter, top, diameter, diameter, 270, 90);

      if (bCascading)
      {
        path.AddLine(right, top + rad, right, bottom);
        path.AddLine(right, bottom, left + rad, bottom);
      }
      else
      {
        path.AddLine(right, top + rad, right, bottom - rad);
        path.AddArc(right - diameter, bottom - diameter, diameter, diameter, 0, 90);

        path.AddLine(right - rad, bottom, left + rad, bottom);
      }
      path.AddArc(left, bottom - diameter, diameter, diameter, 90, 90);

      return path;
    }
  }
}
