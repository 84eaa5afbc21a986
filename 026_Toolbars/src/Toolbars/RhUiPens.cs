/*
 * Shared pens for drawing tabs, created in the static constructor from RhUiColors. The edge and
 * highlight pens are rebuilt whenever their color no longer matches the current one. TabText
 * returns its pen as first built and never refreshes it, and after Dispose it returns null, while
 * the other two getters make new pens.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Toolbars
{
  static class RhUiPens
  {
    private static Pen g_tab_text_pen;
    private static Pen g_tab_edge_pen;
    private static Pen g_tab_highlight_pen;

    public static void Dispose()
    {
      if (null != g_tab_text_pen)
        g_tab_text_pen.Dispose();
      g_tab_text_pen = null;

      if (null != g_tab_edge_pen)
        g_tab_edge_pen.Dispose();
      g_tab_edge_pen = null;

      if (null != g_tab_highlight_pen)
        g_tab_highlight_pen.Dispose();
      g_tab_highlight_pen = null;
    }

    static RhUiPens()
    {
      g_tab_text_pen = new Pen(RhUiColors.TabText);
      g_tab_edge_pen = new Pen(RhUiColors.TabEdge);
      g_tab_highlight_pen = new Pen(RhUiColors.TabHighlight);
    }

    #region Pen getters

    public static Pen TabText { get { return g_tab_text_pen; } }

    public static Pen TabEdge
    {
      get
      {
        // A stale pen is disposed before the replacement is made, so callers should fetch the pen
        // each time rather than keep it.
        if (null != g_tab_edge_pen && RhUiColors.TabEdge != g_tab_edge_pen.Color)
        {
          g_tab_edge_pen.Dispose();
          g_tab_edge_pen = null;
        }
        return g_tab_edge_pen ?? (g_tab_edge_pen = new Pen(RhUiColors.TabEdge));
      }
    }

    public static Pen TabHighlight
    {
      get
      {
        if (null != g_tab_highlight_pen && RhUiColors.TabHighlight != g_tab_highlight_pen.Color)
        {
          g_tab_highlight_pen.Dispose();
          g_tab_highlight_pen = null;
        }
        return g_tab_highlight_pen ?? (g_tab_highlight_pen = new Pen(RhUiColors.TabHighlight));
      }
    }

    #endregion
  } // class
} // namespace
