/*
 * A drawable graph control for editing custom curves. It passes user actions (selecting, dragging
 * points, panning, zooming, adding, deleting and resetting) to a view model, and paints draw lists
 * it copies from the view model's curve data. InitializeViewModel creates and registers the view
 * model, and HookListeners then subscribes to its DataChanged event, so custom-curve notifications
 * call DisplayData. DisplayData refreshes the cached grid, points, segments, ruler numbers and
 * rectangles, then invalidates, and OnPaint draws those caches in layers. The mouse handlers share
 * a few state flags that carry rubber-band selection, point moving and panning across down, move
 * and up events.
 */
using static Rhino.UI.Controls.DataSource;
using Rhino.UI.Controls;
namespace RDK.Controls
{
  using EventArgs = System.EventArgs;
  using System;
  using Eto.Drawing;
  using Eto.Forms;
  using System.Runtime.CompilerServices;
  using static Rhino.UI.Controls.DataSource;
  using Rhino.Resources;
  using Utilities;
  using DataSources;
  using System.ComponentModel;

  internal class CustomCurveControl : Drawable, INotifyPropertyChanged
  {
    /// <summary>
    /// Raised from OnDataChanged after each custom-curve redraw, with that method's name as the
    /// property name.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #region Members

    /// <summary>
    /// Null until InitializeViewModel runs. HookListeners, UnHookListeners, SetGraphXML and
    /// DisplayData tolerate null, but the other public and mouse methods use it directly, so they
    /// need InitializeViewModel first.
    /// </summary>
    CustomCurveViewModel ViewModel;

    // composite components
    Color GraphColor = Colors.LightGrey;

    // Drawing data
    DrawGridLinesArray m_draw_grid_lines = null;
    /// <summary>
    /// DisplayData refreshes these draw lists together and DrawGraph only reads them. Enabled and
    /// disabled curves are kept apart so the disabled ones can be painted underneath.
    /// </summary>
    DrawPointsArray m_draw_points_enabled = null;
    DrawSegmentsArray m_draw_segments_enabled = null;
    DrawPointsArray m_draw_points_disabled = null;
    DrawSegmentsArray m_draw_segments_disabled = null;
    DrawRulerNumbersArray m_draw_ruler_numbers = null;

    // Drawing members
    Rectangle m_inner_rect;
    Rectangle m_min_max_pixel_rect;    // holds the pixel extents of the points

    /// <summary>
    /// OnSizeChanged ignores a resize when both width and height are within 2 pixels of the last
    /// handled size: 300x200 to 302x199 is ignored, but 303x200 is processed.
    /// </summary>
    const int SIZE_CHANGE_THRESHOLD = 2;
    /// <summary>
    /// Graph size taken from the curve data. DrawGraph fills the background from the origin to this
    /// size, not to ClientSize.
    /// </summary>
    Size m_size;  // cached
    /// <summary>
    /// Last control size sent to the view model. It starts at 0x0, so a first size above 2 pixels
    /// in either dimension passes the threshold check.
    /// </summary>
    Size m_last_control_size;  //cached     
    /// <summary>
    /// Reference point for alternate-button panning. Pan sends the difference from it and then
    /// moves it to the new position, so each move pans only by its own step.
    /// </summary>
    Point m_ptPan;
    /// <summary>
    /// Lets MoveSelectedPoints call BeginMoveSelectedPoints only once per drag. OnMouseUp clears
    /// it.
    /// </summary>
    bool m_bMovingPoints = false;

    /// <summary>
    /// Set when a primary click hits no point. While it is set, primary drags grow a rubber band
    /// that OnMouseUp uses for selection, and m_drag_rectangle is null whenever no band is shown.
    /// </summary>
    bool m_bDragRect = false;
    Rectangle? m_drag_rectangle;
    /// <summary>
    /// Band anchor and moving corner in control pixels. getRectangle orders them, so dragging up or
    /// left still gives a positive width and height.
    /// </summary>
    Point startPos;
    Point currentPos;
    /// <summary>
    /// Tracks whether the pointer cursor is showing, so a new Cursor is created only when the hit
    /// state changes, not on every move.
    /// </summary>
    bool m_bHandCursor = false;
    /// <summary>
    /// While set, OnMouseMove shows a crosshair and skips the point hit test for the cursor.
    /// </summary>
    bool m_bOnAddButton = false;

    /// <summary>
    /// Keeps DataChanged from being subscribed twice or unsubscribed when it was never subscribed.
    /// </summary>
    bool m_hook = false;

    #endregion Members

    #region Constructors

    public CustomCurveControl()
    {
      InitializeComponent();
    }

    #endregion Constructors

    #region Interface          

    /// <summary>
    /// Does nothing before InitializeViewModel, and calling it again while hooked is harmless.
    /// </summary>
    public void HookListeners()
    {
      if (ViewModel  != null && !m_hook)
      {
        ViewModel.DataChanged += OnDataChanged;
        m_hook = true;
      }
    }

    public void UnHookListeners()
    {
      if (ViewModel  != null && m_hook)
      {
        ViewModel.DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// Redraws right after loading the XML, so the graph updates even when no listener is hooked.
    /// </summary>
    public void SetGraphXML(string xml)
    {
      ViewModel?.SetGraphXML(xml);

      DisplayData();
    }

    /// <summary>
    /// Needs the view model. If no curve data exists, xml is left unchanged.
    /// </summary>
    public void GetGraphXML(ref string xml)
    {
      ViewModel.GetGraphXML(ref xml);
    }

    /// <summary>
    /// Zooms by 1.2 about the client center: a 400x300 client zooms about (200,150). ZoomOut uses
    /// 0.8, which is not the inverse of 1.2, so zooming in and then out leaves a scale of 0.96.
    /// </summary>
    public void ZoomIn()
    {
      Size s = ClientSize;
      Point p = new Point(s.Width / 2, s.Height / 2);
      ViewModel.Zoom(1.2, new Point((PointF)p));
    }

    public void ZoomOut()
    {
      Size s = ClientSize;
      Point p = new Point(s.Width / 2, s.Height / 2);
      ViewModel.Zoom(0.8, new Point((PointF)p));
    }

    public bool CanDeleteSelectedPoints()
    {
        return ViewModel.CanDeleteSelectedPoints();
    }
    public void DeleteSelectedPoints()
    {
      ViewModel.DeleteSelectedPoints();
      DisplayData();
    }

    public bool CanAddPointToActiveCurves()
    {
      return ViewModel.CanAddPointToActiveCurves();
    }

    /// <summary>
    /// Leaving add mode restores the arrow here; the crosshair for add mode is set on the next
    /// mouse move.
    /// </summary>
    public void OnAddButton(bool bOnAddButton)
    {
      m_bOnAddButton = bOnAddButton;
      if (!m_bOnAddButton)
        Cursor = new Cursor(CursorType.Arrow);
    }

    /// <summary>
    /// Unlike DeleteSelectedPoints, this does not call DisplayData, so any redraw depends on the
    /// view model's change notification.
    /// </summary>
    public void AddPointToActiveCurves(Point p)
    {
        ViewModel.AddPointToActiveCurves(p);
    }

    public bool CanSelectAllPoints()
    {
      return ViewModel.CanSelectAllPoints();
    }

    public void SelectAllPoints(bool bSelect)
    {
        ViewModel.SelectAllPoints(bSelect);
    }

    public bool CanResetGraph()
    {
      return ViewModel.CanResetActiveCurves();
    }

    public void ResetGraph()
    {
        ViewModel.ResetGraph();
    }

    public void ResetDisplay()
    {
        ViewModel.ResetDisplay();
    }

    public void SetCurveEnabled(int handle, bool bEnable)
    {
        ViewModel.SetCurveEnabled(handle, bEnable);
    }

    public bool IsCurveEnabled(int handle)
    {
      return ViewModel.IsCurveEnabled(handle);
    }

    public bool DrawBoldName(int handle)
    {
      return ViewModel.DrawBoldName(handle);
    }

    public Color SegmentColor(int handle)
    {
      return ViewModel.SegmentColor(handle);
    }

    #endregion Interface



    #region Implementation Details

    private void InitializeComponent()
    {

    }

    //Default controller intilized can't be changed 
    public void InitializeViewModel()
    {
        // Each call builds a new view model and registers its native pointer with Rhino as the
        // custom-curve data source. Initilalize then gives the data a starting size before any
        // real resize arrives.
        ViewModel = new CustomCurveViewModel();

        // Register our data provider with Rhino
        UnsafeNativeMethods.AddCustomCurveDataSource(
            ViewModel.CppPointer
        );
        ViewModel.Initilalize();
    }

    private void OnDataChanged(object sender, EventInfoArgs args)
    {
      // Notifications from other providers are ignored; only custom-curve changes redraw and raise
      // PropertyChanged.
      if (args.DataType == ProviderIds.CustomCurve)
      {
        DisplayData();
        OnPropertyChanged(nameof(OnDataChanged));
      }
    }

    /// <summary>
    /// Gets the object in shared memory, and draws what we need to use it
    /// </summary>
    private void DisplayData()
    {
      if (this.ViewModel == null)
        return;

      // Reads through the reader accessor, so nothing is committed. When no curve data is present,
      // the old caches stay and no repaint is requested.
      CustomCurve curve = this.ViewModel.CustomCurveReader;
      if (curve != null)
      {
        m_draw_grid_lines = curve.GetDrawGridLines(GraphColor);
        m_draw_points_enabled = curve.GetDrawPoints(CustomCurve.CurveState.Enabled);
        m_draw_segments_enabled = curve.GetDrawSegments(CustomCurve.CurveState.Enabled);
        m_draw_points_disabled = curve.GetDrawPoints(CustomCurve.CurveState.Disabled);
        m_draw_segments_disabled = curve.GetDrawSegments(CustomCurve.CurveState.Disabled);
        m_draw_ruler_numbers = curve.GetDrawRulerNumbers(GraphColor, GraphColor, new Size(16, 16));

        m_inner_rect = curve.GetInnerRect();

        m_min_max_pixel_rect = curve.GetMinMaxPixelRect();  // holds the pixel extents of the points

        m_size = curve.GetSize();
        // Only schedules a repaint; OnPaint then draws from the caches just filled.
        Invalidate();
      }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      // Skips zero or negative sizes, so the curve data never gets an empty size.
      if (this.Width <= 0 || this.Height <= 0)
        return;

      if ((Math.Abs(m_last_control_size.Width - this.Width) <= SIZE_CHANGE_THRESHOLD) && (Math.Abs(m_last_control_size.Height - this.Height) <= SIZE_CHANGE_THRESHOLD))
        return;

      m_last_control_size = new Size(this.Width, this.Height);

      if (this.ViewModel != null)
      {
        this.ViewModel.SetSize(new Size(this.Width, this.Height));
        // The redraw is queued with AsyncInvoke, so it runs after this resize handler returns
        // rather than inside it.
        Application.Instance.AsyncInvoke(() => DisplayData());
      }

    }
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawGraph(e.Graphics);
    }

    internal void DrawGraph(Graphics g)
    {
      // The background extends to the curve data's size, which can lag behind ClientSize until a
      // resize has been handled.
      Rectangle rect = new Rectangle() { BottomRight = new Point(m_size.Width, m_size.Height) };

      g.FillRectangle(GraphColor, rect);

      // If the plot area is under 32 pixels in either dimension, only the background is drawn,
      // with no grid, curves, labels or drag band.
      if (m_inner_rect.Width < 32 || m_inner_rect.Height < 32)
        return;
      else
        g.FillRectangle(GraphColor, m_inner_rect);

      // grid lines
      if (m_draw_grid_lines != null)
      {
        for (int i = 0; i < m_draw_grid_lines.Count(); i++)
        {
          DrawGridLine dgl = m_draw_grid_lines.At(i);
          g.DrawLine(dgl.Color, dgl.PointFrom.X, dgl.PointFrom.Y, dgl.PointTo.X, dgl.PointTo.Y);
        }
      }

      // Disabled segments
      if (m_draw_segments_disabled != null)
      {
        // Disabled curves are drawn before enabled ones, so enabled segments and points paint over
        // them where they overlap.
        for (int i = 0; i < m_draw_segments_disabled.Count(); i++)
        {
          DrawSegment ds = m_draw_segments_disabled.At(i);
          // A new Pen is made per segment, and its thickness is truncated to whole pixels, so 1.9
          // becomes 1.
          Pen pen = new Pen(ds.Color, (int)ds.Thickness);
          g.DrawLine(pen, ds.PointFrom.X, ds.PointFrom.Y, ds.PointTo.X, ds.PointTo.Y);
        }
      }

      // Disabled points
      if (m_draw_points_disabled != null)
      {
        for (int i = 0; i < m_draw_points_disabled.Count(); i++)
        {
          var font = EtoFonts.SmallFont;
          DrawPoint dp = m_draw_points_disabled.At(i);
          Rectangle pt_rect = dp.PixelRect;
          string str = dp.Text;
          // Unlike the enabled-point loop, an empty label is still measured and drawn here.
          if (str != null)
          {
            SizeF size = RdkUtilities.MeasureString(str, font);
            int w = (int)size.Width;
            int h = (int)size.Height;

            // Centers the label over the point with a 2-pixel gap: for a point centered at
            // (100,50) and a 20x12 label, the text starts at (90,36).
            g.DrawText(font, dp.ColorText, pt_rect.Center.X - w / 2, pt_rect.Center.Y - h - 2, str);
          }

          g.DrawRectangle(dp.ColorOutline, pt_rect);
          g.FillRectangle(dp.ColorBody, pt_rect);
        }
      }

      // segments
      if (m_draw_segments_enabled != null)
      {
        for (int i = 0; i < m_draw_segments_enabled.Count(); i++)
        {
          DrawSegment ds = m_draw_segments_enabled.At(i);
          Pen pen = new Pen(ds.Color, (int)ds.Thickness);
          g.DrawLine(pen, ds.PointFrom.X, ds.PointFrom.Y, ds.PointTo.X, ds.PointTo.Y);
        }
      }

      // Enabled Points
      if (m_draw_points_enabled != null)
      {
        for (int i = 0; i < m_draw_points_enabled.Count(); i++)
        {
          var font = EtoFonts.SmallFont;
          DrawPoint dp = m_draw_points_enabled.At(i);
          Rectangle pt_rect = dp.PixelRect;
          string str = dp.Text;
          if (str != null && !str.Equals(string.Empty))
          {
            SizeF size = RdkUtilities.MeasureString(str, font);
            int w = (int)size.Width;
            int h = (int)size.Height;

            g.DrawText(font, dp.ColorText, pt_rect.Center.X - w / 2, pt_rect.Center.Y - h - 2, str);
          }

          g.DrawRectangle(dp.ColorOutline, pt_rect);
          g.FillRectangle(dp.ColorBody, pt_rect);
        }
      }

      // Draw Ruler numbers
      if (m_draw_ruler_numbers != null)
      {
        for (int i = 0; i < m_draw_ruler_numbers.Count(); i++)
        {
          var font = EtoFonts.SmallFont;
          DrawRulerNumber drn = m_draw_ruler_numbers.At(i);
          Rectangle pt_rect = drn.TextRect;
          string str = drn.Text;
          // Ruler text is placed at the top-left corner of its text rectangle, not centered.
          g.DrawText(font, drn.Color, pt_rect.Left, pt_rect.Top, str);
        }
      }

      // dragging rectangle
      if (m_drag_rectangle != null)
      {
        Rectangle dragrect = (Rectangle)m_drag_rectangle;
        g.DrawRectangle(Colors.Black, dragrect);
      }
    }

    private void Pan(Point point)
    {
      // With the last position at (50,40) and the mouse now at (55,38), this pans by (5,-2) and
      // then makes (55,38) the new reference.
      Point delta = point - m_ptPan;
      Size s = new Size(delta.X, delta.Y);
      ViewModel.Pan(s);
      m_ptPan = point;
    }

    private void MoveSelectedPoints(Point point)
    {
      // The first move of a drag passes the start position to BeginMoveSelectedPoints; later moves
      // pass only the new position.
      if (!m_bMovingPoints)
      {
        ViewModel.BeginMoveSelectedPoints(point);
        m_bMovingPoints = true;
      }

      ViewModel.MoveSelectedPoints(point);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {

      PointF p = e.Location;

      if (e.Buttons == MouseButtons.Primary)
      {
        CustomCurve.SelectModes select = CustomCurve.SelectModes.Select;

        // Ctrl or the Application modifier switches a click from replacing the selection to
        // toggling it. Modifiers is compared for equality, so adding another modifier such as
        // Shift falls back to plain Select.
        if (e.Modifiers == Keys.Control || e.Modifiers == Keys.Application)
          select = CustomCurve.SelectModes.Toggle;

        // A hit changes the selection through the view model. A miss starts a rubber band at this
        // point with an empty rectangle.
        bool bSelected = ViewModel.SelectPoints(p, select);
        if (!bSelected)
        {
          m_bDragRect = true;
          currentPos = startPos = new Point(e.Location);
          m_drag_rectangle = new Rectangle();
        }

      }

      if (e.Buttons == MouseButtons.Alternate)
      {
        // The alternate button only records the pan anchor here; panning happens in OnMouseMove.
        m_ptPan = new Point(p);
        e.Handled = true;
      }

      base.OnMouseDown(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      PointF p = e.Location;

      if (!m_bOnAddButton)
      {
        if (ViewModel.IsPointHit(new Point(p)))
        {
          if (!m_bHandCursor)
          {
            this.Cursor = new Cursor(CursorType.Pointer);
            m_bHandCursor = true;
          }
        }
        else
        {
          if (m_bHandCursor)
          {
            this.Cursor = new Cursor(CursorType.Arrow);
            m_bHandCursor = false;
          }
        }
      }
      else
      {
        this.Cursor = new Cursor(CursorType.Crosshair);
      }

      // A primary drag grows the band if the press began on empty space, and otherwise moves the
      // selected points.
      if (e.Buttons == MouseButtons.Primary)
      {
        if (this.m_bDragRect)
        {
          this.DrawDragRect(p);
        }
        else
        {
          MoveSelectedPoints(new Point(p));
        }
      }

      if (e.Buttons == MouseButtons.Alternate)
      {
        Pan(new Point(p));
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);

      if (m_bDragRect)
      {
        CustomCurve.SelectModes select = CustomCurve.SelectModes.Select;

        if (e.Modifiers == Keys.Control || e.Modifiers == Keys.Application)
          select = CustomCurve.SelectModes.Toggle;

        Rectangle rect = (Rectangle)m_drag_rectangle;
        // A click without a drag gives a 0x0 band and selects nothing more, because the click
        // already ran SelectPoints at mouse down. A band with only one nonzero side still selects.
        if (rect.Width != 0 || rect.Height != 0)
          ViewModel.SelectPoints(rect, select);
        m_bDragRect = false;
        m_drag_rectangle = null;
        Invalidate();
        // Returning here skips EndMoveSelectedPoints, because a band drag never starts a point
        // move.
        return;
      }

      // Runs for every mouse-up that did not end a band, whichever button was released and whether
      // or not points moved.
      m_bMovingPoints = false;
      ViewModel.EndMoveSelectedPoints();
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);

      PointF p = e.Location;
      Size s = ClientSize;
      Rectangle r = new Rectangle(s);
      // Wheel events outside the client area are ignored and left unhandled.
      if (!r.Contains(new Point(p)))
        return;

      double delta = e.Delta.Height;
      // Each wheel event zooms by exactly 1.2 or 1/1.2 (about 0.833), whatever its magnitude, so
      // one step in and one step out return to the same scale. A zero delta counts as zooming out.
      double delta2 = delta > 0 ? 1.2 : 1 / 1.2;

      ViewModel.Zoom(delta2, new Point(p));

      e.Handled = true;
    }

    private void DrawDragRect(PointF p)
    {
      currentPos = new Point(p);
      m_drag_rectangle = getRectangle();
      Invalidate();
    }

    private Rectangle getRectangle()
    {
      // Orders the two corners: start (80,60) and current (50,90) give a 30x30 rectangle at
      // (50,60).
      return new Rectangle(Math.Min(startPos.X, currentPos.X),
                           Math.Min(startPos.Y, currentPos.Y),
                           Math.Abs(startPos.X - currentPos.X),
                           Math.Abs(startPos.Y - currentPos.Y));
    }
    /// <summary>
    /// Without an explicit name, the calling member's name is used as the property name.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    #endregion Implementation Details
  }
}
