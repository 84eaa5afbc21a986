/*
 * Shared solid brushes for drawing tabs, cached in static fields. Each tab brush is rebuilt when
 * the color it was made with no longer matches the current setting. Returned brushes remain owned
 * by this class, and Dispose frees the tab brushes.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Toolbars
{
  static class RhUiBrushes
  {
    #region Brush getters

    static SolidBrush g_active_caption_brush;
    static SolidBrush g_tab_background_brush;
    static SolidBrush g_tab_background_brush_floating;
    static SolidBrush g_tab_text_brush;

    /// <summary>
    /// The ActiveCaption brush is not freed here.
    /// </summary>
    public static void Dispose()
    {
      if (null != g_tab_text_brush)
        g_tab_text_brush.Dispose();
      g_tab_text_brush = null;

      if (null != g_tab_background_brush)
        g_tab_background_brush.Dispose();
      g_tab_background_brush = null;

      if (null != g_tab_background_brush_floating)
        g_tab_background_brush_floating.Dispose();
      g_tab_background_brush_floating = null;
    }

    public static Brush TabText
    {
      get {
        // A brush whose color no longer matches RhUiColors.TabText is disposed and replaced, so
        // any caller still holding the old one holds a disposed brush.
        if (null != g_tab_text_brush && RhUiColors.TabText != g_tab_text_brush.Color)
        {
          g_tab_text_brush.Dispose();
          g_tab_text_brush = null;
        }
        return g_tab_text_brush ?? (g_tab_text_brush = new SolidBrush(RhUiColors.TabText)); 
      }
    }

    public static Brush TabBackground(bool floating)
    {
      if (floating)
      {
        // Floating tabs follow the viewport background color, and docked tabs follow
        // RhUiColors.TabBackground, each with its own cached brush.
        var color = Rhino.ApplicationSettings.AppearanceSettings.ViewportBackgroundColor;
        if (null != g_tab_background_brush_floating && g_tab_background_brush_floating.Color != color)
        {
          g_tab_background_brush_floating.Dispose();
          g_tab_background_brush_floating = null;
        }
        return g_tab_background_brush_floating ?? (g_tab_background_brush_floating = new SolidBrush(color));
      }

      // docked tabs
      if (null != g_tab_background_brush && RhUiColors.TabBackground != g_tab_background_brush.Color)
      {
        g_tab_background_brush.Dispose();
        g_tab_background_brush = null;
      }
      return g_tab_background_brush ?? (g_tab_background_brush = new SolidBrush(RhUiColors.TabBackground));
    }

    public static Brush ActiveCaption 
    {
      get
      {
        // Made once from the active viewport title color and never rebuilt, so later changes to
        // that setting are not picked up.
        return g_active_caption_brush ??
          (g_active_caption_brush = new SolidBrush(Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.ActiveViewportTitle))); 
      }
    }

    #endregion
  } // class
} // namespace
