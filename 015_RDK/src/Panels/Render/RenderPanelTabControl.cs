/*
 * Turns the render window side pane's main pages into an Eto tab control that keeps the native
 * side pane told which page is active. It also provides a drawable that shows a bitmap or a
 * checkerboard and lets the user drag out a rectangle. The tab control is filled once on
 * construction. Each selection change refreshes the chosen page and sends active or inactive
 * notices, DisplayData refreshes only the selected page, and DestroyPages asks the side pane to
 * destroy each page and detaches the handler. The drawable records press and drag points, repaints
 * while dragging and raises an event with the normalized rectangle on release.
 */
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Runtime;
using HostUtils = Rhino.Runtime.HostUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using Size = System.Drawing.Size;
using RM = Rhino.Render;

namespace RDK.Panels.Render
{
  /// <summary>
  /// Displays the main side pane pages of the render window side pane as tabs.
  /// </summary>
  internal class RenderPanelTabControl
  {
    readonly RenderViewModel m_view_model;
    PostEffectsPanel.HostedIn m_host;

    public RenderPanelTabControl(PostEffectsPanel.HostedIn host, RenderViewModel vm)
    {
      m_host = host;
      m_view_model = vm;
      InitializeComponents();
    }

    private void InitializeComponents()
    {
      // With no view model or side pane reader, Tabs stays null; the other members check the same
      // reader before touching Tabs.
      RM.RenderWindowSidePaneUI side_pane = m_view_model?.SidePaneUIReader;
      if (null == side_pane)
        return;

      // Icon edge in pixels, 16 on Windows and 20 elsewhere, used both to request the icon and to
      // size the Eto image.
      int dim = HostUtils.RunningOnWindows ? 16 : 20;
      var size = new Size(dim, dim);
      Tabs = new TabControl();
      var session_id = side_pane.Id;
      // Panels are looked up by the rendering's session id when a rendering exists, otherwise by
      // the side pane's own Id.
      if (m_view_model?.RenderingReader != null)
        session_id = m_view_model.RenderingReader.SessionId();

      var tabs = side_pane.MainSidePanePages(m_view_model.CppPointer);

      foreach (var sidePaneTabControl in tabs)
      {
        var tabPage = new TabPage
        {
          Text = sidePaneTabControl.Caption,
          Tag = sidePaneTabControl.Id
        };

        var icon = sidePaneTabControl.Icon(size);
        if (icon != null)
        {
          tabPage.Image = icon.ToEto().WithSize(dim, dim);
        }

        // A managed control registered for this session and page comes first; failing that, a
        // non-zero native window handle is wrapped as an Eto control. Pages with neither are left
        // out, so tab indices need not match the side pane page order.
        var panel = RM.RenderTabs.GetTabControl(session_id, sidePaneTabControl.Id) as Control;
        if (null == panel)
        {
          var h = sidePaneTabControl.WindowHandle;
          if (h != IntPtr.Zero)
          {
            panel = PlatformServiceProvider.Service.ToEtoControl(h);
          }
        }

        if (null != panel)
        {
          tabPage.Content = panel;
          Tabs.Pages.Add(tabPage);
        }
      }

      Tabs.Size = new Eto.Drawing.Size(-1, -1);
      Tabs.SelectedIndexChanged += OnTabSelectedIndexChanged;
      // Called once directly so the initially selected page is refreshed and marked active without
      // waiting for a user change.
      OnTabSelectedIndexChanged(Tabs, EventArgs.Empty);
    }


    /// <summary>
    /// Refreshes and activates the selected page, then deactivates every other page with a Guid
    /// tag; does nothing when no page is selected (index -1) or the tag is not a Guid.
    /// </summary>
    private void OnTabSelectedIndexChanged(object sender, EventArgs e)
    {
      RM.RenderWindowSidePaneUI sidePane = m_view_model?.SidePaneUIReader;
      if (null == sidePane)
        return;

      var index = Tabs.SelectedIndex;
      if (index < 0)
        return;

      var tab = Tabs.Pages[index];

      // Get the selected tab ID.
      if (!(tab.Tag is Guid tab_id)) return;

      // Update the tab's panel and tell the tab that it's active.
      UnsafeNativeMethods.RdkRenderWindowSidePaneUI_RefreshMainSidePaneTab(sidePane.CppPointer, tab_id);
      UnsafeNativeMethods.RdkRenderWindowSidePaneUI_OnTabActivateChange(sidePane.CppPointer, tab_id, true);

      // Loop through the other tabs and tell them that they are not active.
      foreach (var t in Tabs.Pages)
      {
        if (!(t.Tag is Guid id)) continue;

        if (id == tab_id) continue;

        UnsafeNativeMethods.RdkRenderWindowSidePaneUI_OnTabActivateChange(sidePane.CppPointer, id, false);
      }
    }

    public TabControl Tabs { get; private set; }

    public void DestroyPages()
    {
      RM.RenderWindowSidePaneUI sidePane = m_view_model?.SidePaneUIReader;
      if (null == sidePane)
        return;

      List<TabPage> pages = new List<TabPage>();
      foreach (var page in Tabs.Pages)
      {
        pages.Add(page);
      }

      for (int i = 0; i < pages.Count(); i++)
      {
        if (!(pages[i].Tag is Guid tab_id)) continue;

        // Ask each HostUI to destroy its standard tabs.
        UnsafeNativeMethods.RdkRenderWindowSidePaneUI_DestroyMainSidePaneTab(sidePane.CppPointer, tab_id);
      }
      // Detaching the handler stops later selection changes from calling the side pane for
      // destroyed pages.
      Tabs.SelectedIndexChanged -= OnTabSelectedIndexChanged;
    }

    public void DisplayData()
    {
      RM.RenderWindowSidePaneUI sidePane = m_view_model?.SidePaneUIReader;
      if (null == sidePane)
        return;

      var index = Tabs.SelectedIndex;
      if (index < 0)
        return;

      var tab = Tabs.Pages[index];
      // Get the selected tab IDs.
      if (!(tab.Tag is Guid tab_id)) return;

      // Update the tab's panels.
      UnsafeNativeMethods.RdkRenderWindowSidePaneUI_RefreshMainSidePaneTab(sidePane.CppPointer, tab_id);
    }
  }

  public class DrawableImageViewWithRectPicking : Eto.Forms.Drawable
  {
    public DrawableImageViewWithRectPicking()
    {
    }

    /// <summary>
    /// Takes ownership of the bitmap: a different previous image is disposed, passing the current
    /// one again keeps it, and null brings back the checkerboard.
    /// </summary>
    public void SetImage(Eto.Drawing.Bitmap bmp)
    {
      if (m_image != bmp)
      {
        m_image?.Dispose();
        m_image = bmp;
      }

      if (Loaded)
        Invalidate();
    }

    public Eto.Drawing.Bitmap Image() { return m_image; }

    public bool EnableDrawRect { get; set; }
    public bool PointSample { get; set; }

    /// <summary>
    /// Normalizes the drag points for any drag direction; e.g. (50,40) and (10,20) give x 10 to 50
    /// and y 20 to 40, a 40 by 20 rectangle.
    /// </summary>
    public Eto.Drawing.RectangleF DrawRect
    {
      get
      {
        var x1 = Math.Min(m_first_point.X, m_second_point.X);
        var x2 = Math.Max(m_first_point.X, m_second_point.X);
        var y1 = Math.Min(m_first_point.Y, m_second_point.Y);
        var y2 = Math.Max(m_first_point.Y, m_second_point.Y);

        return Eto.Drawing.RectangleF.FromSides(x1, y1, x2, y2);
      }
    }

    public class RectangleEventArgs : EventArgs
    {
      public Eto.Drawing.RectangleF m_rectangle;
    }
    public delegate void RectanglePickedEventHandler(object sender, RectangleEventArgs e);

    public event RectanglePickedEventHandler OnRectanglePickedEvent;

    protected override void OnPaint(Eto.Forms.PaintEventArgs e)
    {
      base.OnPaint(e);
      if (m_image != null)
      {
        // The whole bitmap is stretched to the control, so aspect ratio is not kept; PointSample
        // selects unfiltered scaling.
        var src_rect = new Eto.Drawing.RectangleF(0f, 0f, m_image.Width, m_image.Height);
        var dest_rect = new Eto.Drawing.RectangleF(0f, 0f, Size.Width, Size.Height);
        if (PointSample)
          e.Graphics.ImageInterpolation = Eto.Drawing.ImageInterpolation.None;
        else
          e.Graphics.ImageInterpolation = Eto.Drawing.ImageInterpolation.Default;
        e.Graphics.DrawImage(m_image, src_rect, dest_rect);
      }
      else
      {
        // 10-pixel tiles alternate by column plus row parity; e.g. the tile at (10,0) is column 1,
        // row 0, an odd sum, so dark gray.
        int tile_size = 10;
        for (int x_index = 0; x_index < Width; x_index += tile_size)
        {
          for (int y_index = 0; y_index < Height; y_index += tile_size)
          {
            if ((x_index / tile_size + y_index / tile_size) % 2 == 0)
            {
              e.Graphics.FillRectangle(Eto.Drawing.Colors.White, x_index, y_index, tile_size, tile_size);
            }
            else
            {
              e.Graphics.FillRectangle(Eto.Drawing.Colors.DarkGray, x_index, y_index, tile_size, tile_size);
            }
          }
        }
      }

      // The outline shows only during a drag and only with nonzero extent, so a plain click draws
      // nothing.
      if (EnableDrawRect && m_picking)
      {
        var rect = DrawRect;
        if (!rect.IsEmpty && !rect.IsZero)
          e.Graphics.DrawRectangle(Eto.Drawing.Colors.Black, rect);
      }
    }

    protected override void OnMouseDown(Eto.Forms.MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (EnableDrawRect)
      {
        // Both corners start at the press point, so DrawRect stays empty until the mouse moves.
        m_picking = true;
        m_first_point = e.Location;
        m_second_point = e.Location;
      }
    }

    protected override void OnMouseUp(Eto.Forms.MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (EnableDrawRect && m_picking)
      {
        m_picking = false;

        // A release outside the client area keeps the last in-bounds point as the second corner.
        if (ClientSize.Contains(new Eto.Drawing.Point(e.Location)))
          m_second_point = e.Location;
        // The event is raised on every release, including a zero-size rectangle from a click.
        if (OnRectanglePickedEvent != null)
        {
          var ev_args = new RectangleEventArgs
          {
            m_rectangle = DrawRect
          };
          OnRectanglePickedEvent(this, ev_args);
        }
        Invalidate();
      }
    }

    protected override void OnMouseMove(Eto.Forms.MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (EnableDrawRect && m_picking)
      {
        if (ClientSize.Contains(new Eto.Drawing.Point(e.Location)))
        {
          m_second_point = e.Location;
          Invalidate();
        }
      }
    }

    private Eto.Drawing.Bitmap m_image = null;

    private bool m_picking = false;

    private Eto.Drawing.PointF m_first_point = Eto.Drawing.PointF.Empty;
    private Eto.Drawing.PointF m_second_point = Eto.Drawing.PointF.Empty;
  }
}
