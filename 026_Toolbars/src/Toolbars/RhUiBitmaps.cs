/*
 * Static cache of small UI glyphs for the toolbar code. Close-button images come straight from
 * resources. Chevron, cascade, drop-down and submenu arrows are drawn pixel by pixel into 32bpp
 * premultiplied bitmaps. Gear "tools" icons are resized for the DPI scale, and bitmap-editor icons
 * are loaded from embedded .ico resources. Each getter creates its bitmap on first use, and each
 * drawn arrow is repainted whenever its recorded color differs from the current one. Dispose frees
 * the cached bitmaps and clears their fields, so the next getter call builds them again.
 */
using Rhino.UI;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;

namespace Toolbars
{
  static class RhUiBitmaps
  {
    /// <summary>
    /// A value of 0 means the width is not yet computed; Dispose does not reset this field or
    /// g_tools_bitmap_width, so they keep the DPI scale seen first.
    /// </summary>
    static int g_chevron_bitmap_width;
    static Bitmap g_tools_normal;
    static Bitmap g_tools_hot;
    static Bitmap g_tools_pressed;
    static int g_tools_bitmap_width;
    static Bitmap g_chevron_bitmap;
    static Bitmap g_cascade_bitmap;
    static Bitmap g_menu_drop_down_bitmap;
    static Bitmap g_submenu_bitmap;
    /// <summary>
    /// Each of these records the color its glyph was last painted with; a mismatch with the current
    /// color makes the getter clear and repaint the glyph.
    /// </summary>
    static Color g_chevron_color = Color.FromArgb(1, 2, 3, 4);
    static Color g_cascade_color = Color.FromArgb(1, 2, 3, 4);
    static Color g_menu_drop_down_color = Color.FromArgb(1, 2, 3, 4);
    static Color g_submenu_color = Color.FromArgb(1, 2, 3, 4);

    public static void Dispose()
    {
      if (null != g_chevron_bitmap)
        g_chevron_bitmap.Dispose();
      g_chevron_bitmap = null;

      if (null != g_cascade_bitmap)
        g_cascade_bitmap.Dispose();
      g_cascade_bitmap = null;

      if (null != g_menu_drop_down_bitmap)
        g_menu_drop_down_bitmap.Dispose();
      g_menu_drop_down_bitmap = null;

      if (null != g_submenu_bitmap)
        g_submenu_bitmap.Dispose();
      g_submenu_bitmap = null;

      for (int i = 0; i < g_bitmap_editor.Length; i++)
      {
        if (null != g_bitmap_editor[i])
        {
          g_bitmap_editor[i].Dispose();
          g_bitmap_editor[i] = null;
        }
      }

      // At scale one these fields hold the Properties.Resources bitmaps themselves rather than
      // resized copies made here, so only the copies are disposed, while all three fields are
      // cleared either way.
      if (!RhInteropServices.DpiScaleIsOne)
      {
        if (null != g_tools_normal)
          g_tools_normal.Dispose();

        if (null != g_tools_hot)
          g_tools_hot.Dispose();

        if (null != g_tools_pressed)
          g_tools_pressed.Dispose();
      }

      g_tools_normal = null;
      g_tools_hot = null;
      g_tools_pressed = null;
    }

    /// <summary>
    /// These come straight from the resources on every call, are not cached here, and are not
    /// touched by Dispose.
    /// </summary>
    public static Bitmap SmallCloseButtonNormal { get { return Properties.Resources.SmallCloseButton2Normal; } }
    public static Bitmap SmallCloseButtonHot { get { return Properties.Resources.SmallCloseButton2Hot; } }
    public static Bitmap SmallCloseBitmapPressed { get { return Properties.Resources.SmallCloseButton2Pressed; } }

    public static int ChevronButtonWidth
    {
      get
      {
        // For example, DpiScale 1.5 gives a 12-pixel glyph and a 20-pixel button, with 8 pixels
        // added around the glyph.
        if (g_chevron_bitmap_width == 0)
          g_chevron_bitmap_width = (int)(8 * RhInteropServices.DpiScale);
        return g_chevron_bitmap_width + 8;
      }
    }

    public static Bitmap ChevronBitmap
    {
      get
      {
        if (null == g_chevron_bitmap)
          g_chevron_bitmap = new Bitmap(ChevronButtonWidth-8, (int)(5 * RhInteropServices.DpiScale), System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

        if (null != g_chevron_bitmap && RhUiColors.TabText != g_chevron_color)
        {
          g_chevron_color = RhUiColors.TabText;
          using (Graphics g = Graphics.FromImage(g_chevron_bitmap))
          {
            g.Clear(Color.Transparent);
            var b = RhUiBrushes.TabText;

            // Draws two 2-pixel-wide strokes rc apart in each row, moving x right for the first
            // half of the rows and back for the rest. At scale 1, h is 5 and rc is 4, so x runs
            // 0,1,2,1,0 and gives two right-pointing chevrons whose widest row reaches x 8, the
            // bitmap width.
            int h = (int)(5 * RhInteropServices.DpiScale);
            int rc = (int)(4 * RhInteropServices.DpiScale);
            int x = 0;
            for (int i = 0; i < h; i++)
            {
              g.FillRectangle(b, x, i, 2, 1);
              g.FillRectangle(b, x + rc, i, 2, 1);
              x += (i < h/2) ? 1 : -1;
            }
          }
        }

        return g_chevron_bitmap;
      }
    }

    public static Bitmap CascadeBitmap
    {
      get
      {
        if (null == g_cascade_bitmap)
          g_cascade_bitmap = new Bitmap(7, 4, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

        if (null != g_cascade_bitmap && RhUiColors.TabText != g_cascade_color)
        {
          g_cascade_color = RhUiColors.TabText;
          using (Graphics g = Graphics.FromImage(g_cascade_bitmap))
          {
            g.Clear(Color.Transparent);
            var b = RhUiBrushes.TabText;

            for (int i = 0; i < 4; i++)
            {
              // Each row starts one pixel further in and is two pixels narrower, at widths 7, 5, 3
              // and 1, so the glyph is a downward-pointing triangle.
              g.FillRectangle(b, i, i, 7 - i * 2, 1);
            }
          }
        }

        return g_cascade_bitmap;
      }
    }

    public static Bitmap MenuDropDownBitmap
    {
      get
      {
        if (null == g_menu_drop_down_bitmap)
          g_menu_drop_down_bitmap = new Bitmap(7, 4, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

        // Follows the system menu text color rather than the tab text color that the two glyphs
        // above use.
        if (null != g_menu_drop_down_bitmap && SystemColors.MenuText != g_menu_drop_down_color)
        {
          g_menu_drop_down_color = SystemColors.MenuText;   
          using (Graphics g = Graphics.FromImage(g_menu_drop_down_bitmap))
          {
            g.Clear(Color.Transparent);
            var b = SystemBrushes.MenuText;

            for (int i = 0; i < 4; i++)
            {
              g.FillRectangle(b, i, i, 7 - i * 2, 1);
            }
          }
        }

        return g_menu_drop_down_bitmap;
      }
    }

    public static Bitmap SubmenuBitmap
    {
      get
      {
        if (null == g_submenu_bitmap)
          g_submenu_bitmap = new Bitmap(4, 7, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

        if (null != g_submenu_bitmap && SystemColors.MenuText != g_submenu_color)
        {
          g_submenu_color = SystemColors.MenuText;
          using (Graphics g = Graphics.FromImage(g_submenu_bitmap))
          {
            g.Clear(Color.Transparent);
            var b = SystemBrushes.MenuText;

            for (int i = 0; i < 4; i++)
            {
              // Same steps as the drop-down arrow but by column, with heights 7, 5, 3 and 1, so
              // the glyph is a right-pointing triangle in a 4x7 bitmap.
              g.FillRectangle(b, i, i, 1, 7 - i * 2);
            }
          }
        }

        return g_submenu_bitmap;
      }
    }

    public static Bitmap ToolsBitmapNormal
    {
      get
      {
        if (null == g_tools_normal)
        {
          if (RhInteropServices.DpiScaleIsOne)
            g_tools_normal = Properties.Resources.gear2_16x16;
          else
          {
            // The Bitmap(Image, Size) constructor makes a resized copy at the DPI-scaled size;
            // this copy is the one that Dispose frees.
            var size = RhInteropServices.ScaleSizeForDpi(Properties.Resources.gear2_16x16.Size);
            g_tools_normal = new Bitmap(Properties.Resources.gear2_16x16, size);
          }
        }
        return g_tools_normal;
      }
    }

    public static Bitmap ToolsBitmapHot
    {
      get
      {
        if (null == g_tools_hot)
        {
          if (RhInteropServices.DpiScaleIsOne)
            g_tools_hot = Properties.Resources.gear2_mouse_over_16x16;
          else
          {
            var size = RhInteropServices.ScaleSizeForDpi(Properties.Resources.gear2_mouse_over_16x16.Size);
            g_tools_hot = new Bitmap(Properties.Resources.gear2_mouse_over_16x16, size);
          }
        }
        return g_tools_hot;
      }
    }

    public static Bitmap ToolsBitmapPressed
    {
      get
      {
      if (null == g_tools_pressed)
        {
          // The pressed image comes from a resource named differently from the normal and hot
          // images.
          if (RhInteropServices.DpiScaleIsOne)
            g_tools_pressed = Properties.Resources.Gear3MouseDown;
          else
          {
            var size = RhInteropServices.ScaleSizeForDpi(Properties.Resources.Gear3MouseDown.Size);
            g_tools_pressed = new Bitmap(Properties.Resources.Gear3MouseDown, size);
          }
        }
        return g_tools_pressed;
      }
    }

    public static int ToolsWidth 
    { 
      get 
      {
        // For example, DpiScale 1.5 gives (int)22.5 = 22.
        if (0 == g_tools_bitmap_width)
          g_tools_bitmap_width = (int)(15 * RhInteropServices.DpiScale);

        return g_tools_bitmap_width;
      } 
    }

    #region Bitmap editor

    /// <summary>
    /// Each value indexes g_bitmap_editor, and Invalid equals the count of the other values, 8,
    /// which sets the array length.
    /// </summary>
    public enum BitmapEditor
    {
      Dropper = 0,
      Pencil,
      Fill,
      Rectangle,
      Ellipse,
      Line,
      LeftMouse,
      RightMouse,
      Invalid
    }

    static Bitmap[] g_bitmap_editor = new Bitmap[(int)BitmapEditor.Invalid];

    /// <summary>
    /// Fills each slot on first request. Invalid or any other unlisted value matches no case and
    /// returns null. A failed load stores null, so the next call tries the load again.
    /// </summary>
    public static Bitmap GetBitmapEditorBitmap(BitmapEditor index)
    {
      Bitmap bitmap = null;
      var i = (int)index;
      switch (index)
      {
        case BitmapEditor.Dropper:
          bitmap = g_bitmap_editor[i] ?? (g_bitmap_editor[i] = BitmapFromIconResource("eyedropper.ico", 24));
          break;

        case BitmapEditor.Pencil:
          bitmap = g_bitmap_editor[i] ?? (g_bitmap_editor[i] = BitmapFromIconResource("pencileditor.ico", 24));
          break;

        case BitmapEditor.Fill:
          bitmap = g_bitmap_editor[i] ?? (g_bitmap_editor[i] = BitmapFromIconResource("fill-paint.ico", 24));
          break;

        case BitmapEditor.Rectangle:
          bitmap = g_bitmap_editor[i] ?? (g_bitmap_editor[i] = BitmapFromIconResource("rectangle.ico", 24));
          break;

        case BitmapEditor.Ellipse:
          bitmap = g_bitmap_editor[i] ?? (g_bitmap_editor[i] = BitmapFromIconResource("ellipse.ico", 24));
          break;

        case BitmapEditor.Line:
          bitmap = g_bitmap_editor[i] ?? (g_bitmap_editor[i] = BitmapFromIconResource("line.ico", 24));
          break;

        case BitmapEditor.LeftMouse:
          // The two mouse icons are requested at 12 logical pixels, the rest at 24.
          bitmap = g_bitmap_editor[i] ?? (g_bitmap_editor[i] = BitmapFromIconResource("left-click.ico", 12));
          break;

        case BitmapEditor.RightMouse:
          bitmap = g_bitmap_editor[i] ?? (g_bitmap_editor[i] = BitmapFromIconResource("right-click.ico", 12));
          break;
      }

      return bitmap;
    }

    /// <summary>
    /// Scales the requested square size by the DPI and passes only its width to the loader. Any
    /// exception ends in null.
    /// </summary>
    internal static Bitmap BitmapFromIconResource(string resourceItem, int size)
    {
      try
      {
        var assembly = typeof(RhUiBitmaps).Assembly;
        var name = "Toolbars.Resources." + resourceItem;
        var size2x = RhInteropServices.ScaleSizeForDpi(new Size(size, size));
        return DrawingUtilities.LoadBitmapWithScaleDown(name, size2x.Width, assembly);
      }
      catch { }
      return null;
    }

    #endregion
  } // class
} // namespace
