/*
 * Gathers the pens, outline paths and fill brush used to paint one tab of a ToolBarGroupControl,
 * choosing gradient colors by whether the tab is active, hot or neither. The constructor prepares
 * everything except the brush, which TabBrush creates on first use and then caches. The gradient
 * rectangle is the parent's client area mapped into the control's coordinates, so the gradient
 * spans the whole parent rather than a single tab. Callers must Dispose the helper to release the
 * brush and both paths; the pens are not disposed here.
 */
using System;
using System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;

namespace Toolbars
{
  internal sealed class PaintHelper : IDisposable
  {
    private readonly ToolBarGroupControl m_control;
    public readonly Pen m_pen_edge;
    public readonly Pen m_pen_highlight;
    private Brush m_brush_tab;
    public Drawing2D.GraphicsPath m_path_edge;
    public Drawing2D.GraphicsPath m_path_highlight;
    private readonly Rectangle m_grad_rec = Rectangle.Empty;
    /// <summary>
    /// Factors passed to RhUiUtils.MutateColor for the start and end gradient colors; both stay 1.0
    /// when the tab is neither active nor hot.
    /// </summary>
    private readonly double m_mutate_start = 1.0;
    private readonly double m_mutate_end = 1.0;
    private readonly bool m_bActiveTab;

    public PaintHelper(ToolBarGroupControl control, Rectangle r, bool bChevron, bool bHot, bool bActiveTab)
    {
      m_bActiveTab = bActiveTab;
      m_control = control;
      m_pen_edge = RhUiPens.TabEdge;
      m_pen_highlight = RhUiPens.TabHighlight;

      m_grad_rec = r;
      if (control != null && control.Parent != null)
      {
        m_grad_rec = control.Parent.RectangleToScreen(control.Parent.ClientRectangle);
        m_grad_rec = control.RectangleToClient(m_grad_rec);
      }

      // The active state wins over hot: an active tab gets 1.1 and 1.0 even when hot, while a hot
      // inactive tab gets 1.7 and 0.7.
      if (bActiveTab)
      {
        m_mutate_start = 1.1;
        m_mutate_end = 1.0;
      }
      else if (bHot)
      {
        m_mutate_start = 1.7;
        m_mutate_end = .7;
      }

      m_path_edge = m_control.TabEdge(r, bChevron);
      // Shrinking by one pixel on each side, e.g. 0,0,100,20 to 1,1,98,18, puts the highlight path
      // just inside the edge path.
      r.Inflate(-1,-1);
      m_path_highlight = m_control.TabEdge(r, bChevron);
    }

    public Brush TabBrush
    {
      get
      {
        return m_brush_tab ?? (m_brush_tab = m_bActiveTab ? ActiveBrush(m_grad_rec, m_control) : NormalBrush(m_grad_rec));
      }
    }

    private Brush NormalBrush(Rectangle gradRec)
    {
      Color start = RhUiUtils.MutateColor(RhUiColors.TabStartGradient, m_mutate_start);
      Color end = RhUiUtils.MutateColor(RhUiColors.TabEndGradient, m_mutate_end);

      if (start == end)
        return new SolidBrush(start);

      // The start color sits on the side named by the tab location: bottom for Bottom, right for
      // Right, left for Left and top otherwise, which is why Bottom and Right swap the color
      // order.
      if (m_control.TabLocation == TabLocationKey.Bottom)
        return new Drawing2D.LinearGradientBrush(gradRec, end, start, Drawing2D.LinearGradientMode.Vertical);
      if (m_control.TabLocation == TabLocationKey.Right)
        return new Drawing2D.LinearGradientBrush(gradRec, end, start, Drawing2D.LinearGradientMode.Horizontal);
      if (m_control.TabLocation == TabLocationKey.Left)
        return new Drawing2D.LinearGradientBrush(gradRec, start, end, Drawing2D.LinearGradientMode.Horizontal);
      return new Drawing2D.LinearGradientBrush(gradRec, start, end, Drawing2D.LinearGradientMode.Vertical);
    }

    public static Brush ActiveBrush(Rectangle gradRec, ToolBarGroupControl parentGroupControl)
    {
      Color start = RhUiColors.TabActiveStartGradient;
      Color end = RhUiColors.TabActiveEndGradient;

      // make the active tab colors solid if colors are illegal or if on the Right or Left toolbar
      if (end == start || parentGroupControl.TabLocation == TabLocationKey.Left || parentGroupControl.TabLocation == TabLocationKey.Right)
        return new SolidBrush(end);

      return new Drawing2D.LinearGradientBrush(gradRec, start, end, Drawing2D.LinearGradientMode.Vertical);
    }
    
    public void Dispose()
    {
      m_brush_tab?.Dispose();
      m_path_edge?.Dispose();
      m_path_highlight?.Dispose();

      m_brush_tab = null;
      m_path_edge = null;
      m_path_highlight = null;
    }
  }
}
