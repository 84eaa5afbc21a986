using System;
using Rhino;
using Rhino.Display;
using Rhino.UI;
using Eto.Drawing;

namespace Commands.Commands.Layouts
{
  /// <summary>
  /// ViewModel for Layouts panel <para/>
  /// ILayout encapsulates a Rhino PageView and is the ViewModel <para/>
  /// for the GridView Layouts panel listbox.<para/>
  /// </summary>
  public class Layout: ViewModel
  {
    #region static members

    static Image g_icon = null;
    static Image g_thumbnail = null;
    static int g_thumbnail_size = 256;

    #endregion

    #region constructors

    public Layout(RhinoPageView pageView)
    {
      // The icon and the static thumbnail are created once and shared by all instances.
      if (g_icon == null)
      {
        g_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.LayoutPng);
      }
      this.Icon = g_icon;

      if (g_thumbnail == null)
      {
        CreateStaticThumbnail();
      }

      // A null page view leaves the serial numbers at zero, so PageView resolves to null and
      // PageName to null.
      if(pageView != null)
      {
        // Stores runtime serial numbers rather than the view objects, so a closed page view or
        // document resolves to null instead of a dangling reference.
        this.DocumentSerialNumber = pageView.Document.RuntimeSerialNumber;
        this.PageViewSerialNumber = pageView.RuntimeSerialNumber;
        this.Text = pageView.PageName;
      }
    }

    #endregion

    public bool Update(RhinoPageView pageView)
    {
      var rc = false;
      // Ignores views other than the one this layout was built for, and returns true only when the
      // caption actually changed.
      if((pageView != null) && (pageView.RuntimeSerialNumber == this.PageViewSerialNumber) )
      {
        if(!string.Equals(this.Text, pageView.PageName, StringComparison.Ordinal))
        {
          this.Text = pageView.PageName;
          rc = true;
        }
      }
      return rc;
    }

    #region properties

    private Image m_thumbnail;
    private Image m_active_thumbnail;

    private bool m_dirty_thumbnail = true;


    public Image Icon
    {
      get;
    }

    public Image Thumbnail
    {
      get { return this.m_active_thumbnail ?? g_thumbnail; }
    }

    /// <summary>
    /// While a layout is being updated set it's <b>Thumbnail</b> to <b>IsThumbnailDirty</b> so that it does not paint unnecessarily. <para/>
    /// When the <b>LayoutsViewModel.ResetLayout</b> is finished <b>Thumbnail</b> gets updated and this flag is reset. 
    /// </summary>
    public bool IsThumbnailDirty 
    {
      get { return this.m_thumbnail == null || this.m_dirty_thumbnail; }
    }

    /// <summary>
    /// A black box strokes the edge of a white rectangle.<para/>
    /// Used to paint the PageViewPanel when this ILayout is selected but still stale. 
    /// </summary>
    bool CreateStaticThumbnail()
    {
      // Uses a 4:3 frame, 256 x 192 pixels, shared by every layout that has no preview yet.
      var size = new Size(g_thumbnail_size, g_thumbnail_size * 3 / 4);
      var rect = new Rectangle(size);

      Bitmap thumbnail = new Bitmap(size, PixelFormat.Format24bppRgb);
      using (var g = new Eto.Drawing.Graphics(thumbnail))
      {
        g.FillRectangle(Colors.White, rect);
        // Insets the border by 4 pixels on each side so the black stroke is not clipped at the
        // bitmap edge.
        rect.Inflate(-4, -4);
        g.DrawRectangle(Colors.Black, rect);
      }

      g_thumbnail = thumbnail;
      return true;
    }

    /// <summary>
    /// Calls IRhinoPageView.GetPreviewImage to grab thumbnail of current state. <para/>
    /// Sets <b>Thumbnail</b> property to the result. <para/>
    /// Called only on ILayout being created or on <b>LayoutsViewModel.ResetLayout</b>. 
    /// </summary>
    public bool CreateThumbnail(int width)
    {
      var rc = false;

      try
      {
        var page_view = RhinoView.FromRuntimeSerialNumber(this.PageViewSerialNumber) as RhinoPageView;
        if (page_view != null)
        {
          // Requests a square 256 x 256 box; the bitmap returned may keep the page's own
          // proportions, which UpdateThumbnail then follows.
          var bitmap = page_view.GetPreviewImage(new System.Drawing.Size(g_thumbnail_size, g_thumbnail_size), false);
          if (bitmap != null)
          {
            m_thumbnail = bitmap.ToEto();
            // Clears the dirty flag only after a real preview exists, so IsThumbnailDirty stays
            // true while m_thumbnail is null.
            m_dirty_thumbnail = false;

            UpdateThumbnail(width);

            rc = true;
          }
        }
      }
      catch
      {
      }

      return rc;
    }

    /// <summary>
    /// Creates a copy of the layout page preview image (or the static thumbnail) scaled to the given width and assigns it to Thumbnail
    /// </summary>
    public void UpdateThumbnail(int width)
    {
      // Limits the width to the range 24 to 256 so a thumbnail is never upscaled past the preview
      // size and never shrinks to nothing.
      width = RhinoMath.Clamp(width, 24, g_thumbnail_size);

      Image preview = this.m_thumbnail ?? g_thumbnail;
      // Falls back to the shared static frame until a page preview has been captured, so a stale
      // layout still scales and paints something.
      if (preview != null)
      {
        // Keeps the preview's aspect ratio. For example, the 256 x 192 static frame scaled to
        // width 128 gives height 96.
        int height = preview.Height * width / preview.Width;

        Bitmap thumbnail = new Bitmap(preview, width, height, ImageInterpolation.Default);

        if (thumbnail != null)
        {
          this.m_active_thumbnail = thumbnail;

          RaisePropertyChanged(() => this.Thumbnail);
        }
      }
    }

    public uint DocumentSerialNumber
    {
      get; private set;
    }
    /// <summary>
    /// Active RhinoDoc for this ILayout
    /// </summary>
    public RhinoDoc Document
    {
      get { return RhinoDoc.FromRuntimeSerialNumber(this.DocumentSerialNumber); }
    }

    public uint PageViewSerialNumber
    {
      get; private set;
    }
    public RhinoPageView PageView
    {
      get
      {
        var rc = RhinoView.FromRuntimeSerialNumber(this.PageViewSerialNumber);
        return rc as RhinoPageView;
      }
    }
    public string PageName
    {
      get { return this.PageView?.PageName; }
    }

    /// <summary>
    /// Caption of PageView panel in Layouts panel ListView
    /// </summary>
    public string Text
    {
      get; set;
    }

    public string PageSize
    {
      get
      {
        double width = 0.0;
        double height = 0.0;
        // Shown when the page view or document is gone: the result then reads "0.0 x 0.0 mm".
        string unit_system_name = "mm";

        var page_view = this.PageView;
        if (page_view != null)
        {
          var doc = page_view.Document;
          if (doc != null)
          {
            unit_system_name = Rhino.UI.Localization.UnitSystemName(doc.PageUnitSystem, false, false, true);
            width = page_view.PageWidth;
            height = page_view.PageHeight;
          }
        }

        return string.Format("{0:F1} x {1:F1} {2}", width, height, unit_system_name);
      }
    }
    public int PageNumber
    {
      get
      {
        var pv = this.PageView;
        // Returns -1 when the page view no longer exists, which sorts such layouts first in
        // ComparePageNumbers.
        if (pv == null) return -1;
        return pv.PageNumber;
      }
    }

    public bool IsActiveLayout
    {
      get
      {
        var rc = false;
        var page_view = this.PageView;
        if (page_view != null)
        {
          var doc = page_view.Document;
          if (doc != null)
          {
            var view = doc.Views.ActiveView;
            if (view != null)
            {
              rc = (view.RuntimeSerialNumber == page_view.RuntimeSerialNumber);
            }
          }
        }

        return rc;
      }
    }

    #endregion

    #region overrides

    public override string ToString()
    {
      return this.PageName;
    }

    #endregion

    #region static methods

    /// <summary>
    /// IComparer compares ILayout.PageNumber 
    /// </summary>
    /// <returns>Result of int.CompareTo</returns>
    public static int ComparePageNumbers(Layout a, Layout b)
    {
      return a.PageNumber.CompareTo(b.PageNumber);
    }

    /// <summary>
    /// IComparer compares ILayout.PageName 
    /// </summary>
    /// <returns>Result of string.Compare</returns>
    public static int ComparePageNames(Layout a, Layout b)
    {
      // PageName may be null; string.Compare orders null before any string.
      return string.Compare(a.PageName, b.PageName, StringComparison.OrdinalIgnoreCase);
    }


    #endregion

  }
}
