/*
 * Holds two helpers for the render panel: a drawable that shows an image letterboxed to an aspect
 * ratio with a movable, resizable selection rectangle, and a controller over the RDK rendering
 * data sources. The drawable keeps the selection both as fractions of the allowed image area and
 * as pixels. InitializeBoundsAndAreas rebuilds the pixels from the fractions whenever size, ratio
 * or fraction change, the mouse handlers edit the pixels, and OnAreaChangedEvent fires when a drag
 * ends. The controller pairs read and write accessors over GetData and turns DataChanged
 * notifications into typed events. It detaches its own handler while each notification is
 * dispatched and while splitter settings are edited.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls;
using RDK.DragDrop;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Rhino;

namespace RDK.Panels.Render
{
  using Rendering = Rhino.Render.DataSources.Rendering;
  using DragDrop = RDK.DragDrop.DragDrop;
  /// <summary>
  /// Control that allows the user a picture, choose and area of it and then return
  /// the appropriate data.
  /// </summary>
  class AreaControl : Drawable
  {
    /// <summary>
    /// Reports a hit test result.
    /// </summary>
    public enum HitTestResult : int
    {
      /// <summary>Nothing was hit.</summary>
      None = 0,
      /// <summary>Inner rectangle was hit.</summary>
      InRect = 1,
      /// <summary>In between the inner and outer rectangles vertically.</summary>
      OnRectVertical = 2,
      /// <summary>In between the inner and outer rectangles horizontally.</summary>
      OnRectHorizontal = 3
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public AreaControl()
    {
      // If the control has no size yet this returns false and leaves the areas empty; OnPaint
      // redoes the layout when it finds m_allowed_area still empty.
      InitializeBoundsAndAreas();
    }
    /// <summary>
    /// Unsigned integer that gets or sets the thickness of the area
    /// selection rectangle.
    /// </summary>
    static readonly uint m_rect_thickness = 2;
    /// <summary>
    /// Unsigned integer that gets or sets the minimum size of the area
    /// selection rectangle.
    /// </summary>
    static readonly uint m_min_size = 5;

    /// <summary>
    /// Gets ro sets the area used to select the drawable area of the picture.
    /// Coordinates are normalized within the range [0.0] - [1.0].
    /// </summary>
    public RectangleF AreaAsFraction
    {
      // Recomputed from the pixel selection rather than returning the stored fraction, so
      // minimum-size widening and drags show up here. Example: an allowed area at top 50 sized
      // 400x200 and a selection from (100,100) to (300,200) is shifted to (100,50)-(300,150) and
      // divided, giving 0.25, 0.25, 0.75, 0.75. An empty allowed area makes these divisions by
      // zero, which OnSizeChanged avoids by checking IsValidRect first.
      get 
      {
        RectangleF selected = m_selected_area;
        selected.Offset(-m_allowed_area.TopLeft);

        RectangleF ret = new RectangleF()
        { 
          Left   = selected.Left   / m_allowed_area.Width,
          Top    = selected.Top    / m_allowed_area.Height,
          Right  = selected.Right  / m_allowed_area.Width,
          Bottom = selected.Bottom / m_allowed_area.Height 
        };

        return ret;
      }

      // Stores the fraction and rebuilds the pixel selection for the current size; the repaint
      // happens only once the control is loaded.
      set
      {
        m_selected_area_as_fraction = value;
        InitializeBoundsAndAreas();
        SafeInvalidate();
      }
    }

    /// <summary>
    /// Gets or sets the image that is to be represented by this instance. 
    /// </summary>
    public Image Image
    {
      get { return m_image; }
      set { m_image = value; SafeInvalidate(); }
    }

    /// <summary>
    /// Gets or sets the aspect ratio to use when editing areas.
    /// </summary>
    public float AspectRation
    {
      get { return m_aspect_ratio; }
      // Width divided by height; the default of 2 makes the allowed area twice as wide as tall. A
      // change relays out the bands and rebuilds the selection from the stored fraction, so drags
      // made since the last AreaAsFraction assignment are replaced.
      set
      {
        if (value != m_aspect_ratio)
        {
          m_aspect_ratio = value;
          InitializeBoundsAndAreas();
          SafeInvalidate();
        }
      }
    }

    /// <summary>
    /// Treats an empty or zero rectangle as absent; used for the letterbox bands, which stay empty
    /// when the aspects match, and for the allowed area before the first layout.
    /// </summary>
    private bool IsValidRect(RectangleF rc)
    {
      if (rc.IsEmpty || rc.IsZero)
        return false;
      return true;
    }

    /// <summary>
    /// The area strictly inside the border: Inflate with a negative amount shrinks every side, so
    /// with a thickness of 2 a 100x50 selection becomes 96x46.
    /// </summary>
    private     RectangleF InnerRect()
    {
      RectangleF inset_rect = m_selected_area;
      inset_rect.Inflate(-(int)m_rect_thickness, -(int)m_rect_thickness);

      return inset_rect;
    }

    private RectangleF OuterRect()
    {
      return m_selected_area;
    }

    /// <summary>
    /// Splits the control into the allowed image area plus two bands that letterbox it to the
    /// required aspect, then maps the stored fraction into pixels. Example: a 400x300 control with
    /// ratio 2 has aspect 1.33, so the allowed height is 300*(1.33/2)=200 and each band is 50 high,
    /// leaving rows 50 to 250 for the image. A 600x200 control has aspect 3, giving an allowed
    /// width of 400 with a 100-wide band at each side.
    /// </summary>
    private bool InitializeBoundsAndAreas()
    {
      // Returns before touching any field when there is no size, which also keeps the division by
      // Height below away from zero.
      if (Size.IsEmpty || Size.IsZero) return false;

      m_allowed_area = new RectangleF((SizeF)Size);
      m_top_or_left_bounds = RectangleF.Empty;
      m_bottom_or_right_bounds = RectangleF.Empty;

      float window_aspect = (float)Width / (float)Height;
      float required_aspect = AspectRation;
      // When the aspects are equal the bands stay empty and the allowed area is the whole control.
      if (window_aspect != required_aspect)
      {
        if (window_aspect < required_aspect)
        {
          float allowed_height = Height * (window_aspect/required_aspect);
          float extra_height = (Height - allowed_height) * 0.5f;

          // top
          m_top_or_left_bounds.Top = 0;
          m_top_or_left_bounds.Left = 0;
          m_top_or_left_bounds.Right = Width;
          m_top_or_left_bounds.Bottom = extra_height;
          // bottom
          m_bottom_or_right_bounds.Top = Height - extra_height;
          m_bottom_or_right_bounds.Left = 0;
          m_bottom_or_right_bounds.Right = Width;
          m_bottom_or_right_bounds.Bottom = Height;
          // the allowed area
          m_allowed_area = RectangleF.Empty;
          m_allowed_area.Top = m_top_or_left_bounds.Bottom;
          m_allowed_area.Left = 0;
          m_allowed_area.Right = Width;
          m_allowed_area.Bottom = m_bottom_or_right_bounds.Top;
        }
        else
        {
          float allowed_width = Width/(window_aspect/required_aspect);
          float extra_width = (Width - allowed_width) * 0.5f;

          // top
          m_top_or_left_bounds.Top = 0;
          m_top_or_left_bounds.Left = 0;
          m_top_or_left_bounds.Right = extra_width;
          m_top_or_left_bounds.Bottom = Height;
          // bottom
          m_bottom_or_right_bounds.Top = 0;
          m_bottom_or_right_bounds.Left = Width - extra_width;
          m_bottom_or_right_bounds.Right = Width;
          m_bottom_or_right_bounds.Bottom = Height;
          // the allowed area
          m_allowed_area = RectangleF.Empty;
          m_allowed_area.Top = 0;
          m_allowed_area.Left = m_top_or_left_bounds.Right;
          m_allowed_area.Right = m_bottom_or_right_bounds.Left;
          m_allowed_area.Bottom = Height;
        }
      }

      // Fraction to pixels relative to the allowed area's own origin; the Offset below moves the
      // result into control coordinates.
      m_selected_area = new RectangleF()
      {
        Left = m_selected_area_as_fraction.Left * m_allowed_area.Width,
        Top = m_selected_area_as_fraction.Top * m_allowed_area.Height,
        Right = m_selected_area_as_fraction.Right * m_allowed_area.Width,
        Bottom = m_selected_area_as_fraction.Bottom * m_allowed_area.Height
      };
      // A selection narrower or shorter than m_min_size pixels is widened to that size, so it can
      // never collapse to nothing.
      if (m_selected_area.Width < m_min_size)
        m_selected_area.Width = m_min_size;
      if (m_selected_area.Height < m_min_size)
        m_selected_area.Height = m_min_size;

      m_selected_area.Offset(m_allowed_area.TopLeft);
      return true;
    }

    /// <summary>
    /// Skips the repaint before the control is loaded, so properties can be set early while their
    /// state still updates.
    /// </summary>
    private void SafeInvalidate()
    {
      if (Loaded)
        Invalidate();
    }

    /// <summary>
    /// Classifies a point against the selection: inside the inset rectangle means move, inside the
    /// border ring means an edge, anything else is a miss.
    /// </summary>
    private HitTestResult HitTest(PointF pt)
    {
      RectangleF innner_rect = InnerRect();
      RectangleF outer_rect = OuterRect();

      RectangleF vert = RectangleF.FromSides(outer_rect.Left, innner_rect.Top, innner_rect.Left, innner_rect.Bottom);
      RectangleF horizontal = RectangleF.FromSides(innner_rect.Right, innner_rect.Top, outer_rect.Right, innner_rect.Bottom);

      if (innner_rect.Contains(pt))
        return HitTestResult.InRect;
 
      if (outer_rect.Contains(pt))
      {
        // Ring points to the left or right of the inner rectangle, corners included, count as a
        // side edge (OnRectHorizontal); the remaining ring points lie above or below it and count
        // as a top or bottom edge (OnRectVertical).
        if (pt.X < innner_rect.Left || pt.X > innner_rect.Right || vert.Contains(pt) || horizontal.Contains(pt))
          return HitTestResult.OnRectHorizontal;
        else
          return HitTestResult.OnRectVertical;
      }

      return HitTestResult.None;
    }

    /// <summary>
    /// Clears all drag state; called before every press and after every completed drag so a stale
    /// drag never carries over.
    /// </summary>
    private void ResetDragging()
    {
      m_dragging = false;
      m_drag_kind = HitTestResult.None;
      m_drag_start = PointF.Empty;
      m_drag_rect = RectangleF.Empty;
    }

    private void ChangeCursor(PointF pos)
    {
      HitTestResult hit = HitTest(pos);

      // A top or bottom edge gets the horizontal split cursor and a side edge the vertical split
      // cursor, matching the direction in which that edge moves.
      if (HitTestResult.InRect == hit)
        Cursor = Cursors.Move;
      else if (HitTestResult.OnRectVertical == hit)
        Cursor = Cursors.HorizontalSplit;
      else if (HitTestResult.OnRectHorizontal == hit)
        Cursor = Cursors.VerticalSplit;
      else
        Cursor = Cursors.Default;
    }

    /// <summary>
    /// Event that is raised when the area managed by the control changes.
    /// </summary>
    public event AreaChangedEventHandler OnAreaChangedEvent;
    /// <summary>
    /// Delegate to handle <see cref="OnAreaChangedEvent"/> events.
    /// </summary>
    /// <param name="sender">Object that sent this event.</param>
    /// <param name="e">Information about this event.</param>
    public delegate void AreaChangedEventHandler(Object sender, EventArgs e);

    ///<inheritdoc cref="Drawable.OnMouseMove"/>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      if (m_dragging)
      {
        // find the deltas
        PointF delta = e.Location - m_drag_start;

        // Each move applies the total delta since the press to the rectangle captured at the
        // press, not to the current selection, so rejected intermediate positions do not
        // accumulate.
        RectangleF new_selected_area = m_drag_rect;

        if (HitTestResult.InRect == m_drag_kind)
        {
          new_selected_area.Offset(delta);
        }
        else if (HitTestResult.OnRectVertical == m_drag_kind)
        {
          // If the rectangle's centre is below the press point, the press was on the upper half
          // and the top edge follows the mouse; otherwise the bottom edge does. The side-edge
          // branch picks left or right the same way.
          bool in_top_rect = m_drag_rect.Center.Y > m_drag_start.Y;
          if (in_top_rect)
            new_selected_area.Top += delta.Y;
          else
            new_selected_area.Bottom += delta.Y;
        }
        else if (HitTestResult.OnRectHorizontal == m_drag_kind)
        {
          bool in_left_rect = m_drag_rect.Center.X > m_drag_start.X;
          if (in_left_rect)
            new_selected_area.Left += delta.X;
          else
            new_selected_area.Right += delta.X;
        }

        // A result is accepted only if it stays inside the allowed area and remains strictly
        // larger than m_min_size on both axes; a resize that fails this is ignored, and the
        // selection keeps its last accepted shape.
        if (m_allowed_area.Contains(new_selected_area) && new_selected_area.Width > m_min_size && new_selected_area.Height > m_min_size)
        {
          m_selected_area = new_selected_area;
          Invalidate();
        }
        else if(HitTestResult.InRect == m_drag_kind)
        {
          // we are allowed only so much movement so that the selection rect stays in view
          // ok, try to make it fit as much as possible
          PointF new_pos = new_selected_area.Location;
          // A move that would leave the allowed area is pushed back by the overshoot on each side
          // instead. Example: with the allowed top at 50 and a proposed top of 40, Y is decreased
          // by 40-50, that is raised by 10, and lands on 50.
          if (m_allowed_area.Left > new_selected_area.Left)
            new_pos.X += m_allowed_area.Left - new_selected_area.Left;

          if (m_allowed_area.Right < new_selected_area.Right)
            new_pos.X -= new_selected_area.Right - m_allowed_area.Right;

          if (m_allowed_area.Top > new_selected_area.Top)
            new_pos.Y -= new_selected_area.Top - m_allowed_area.Top;

          if (m_allowed_area.Bottom < new_selected_area.Bottom)
            new_pos.Y += m_allowed_area.Bottom - new_selected_area.Bottom;

          new_selected_area.Location = new_pos;

          m_selected_area = new_selected_area;
          Invalidate();
        }
      }
      else
        ChangeCursor(e.Location);
    }

    ///<inheritdoc cref="Drawable.OnMouseDown"/>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      // A press outside the selection leaves m_dragging false, so later moves only update the
      // cursor.
      ResetDragging();

      HitTestResult hit = HitTest(e.Location);
      if (HitTestResult.None == hit)
        return;

      m_dragging = true;
      m_drag_kind = hit;
      m_drag_start = e.Location;
      // Snapshot of the selection at the press, used as the base for every delta in OnMouseMove.
      m_drag_rect = m_selected_area;
    }

    ///<inheritdoc cref="Drawable.OnMouseUp"/>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);

      if (m_dragging)
      {
        ResetDragging();

        // Listeners hear of a change only on release, never during the drag; the mouse arguments
        // are passed on as the EventArgs.
        OnAreaChangedEvent?.Invoke(this, e);
      }
    }

    ///<inheritdoc cref="Control.OnSizeChanged"/>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      if (false == Loaded)
        return;

      // At this point m_allowed_area and m_selected_area still describe the old size, so the
      // getter yields the current selection as fractions. Reassigning them rebuilds the layout for
      // the new size and keeps the selection proportional. Before any valid layout exists, the
      // stored fraction is used instead.
      RectangleF area = IsValidRect(m_allowed_area) ? AreaAsFraction : m_selected_area_as_fraction;
      AreaAsFraction = area;
    }

    ///<inheritdoc cref="Control.OnEnabledChanged"/>
    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      if (Enabled)
        BackgroundColor = SystemColors.ControlBackground;
      else
        BackgroundColor = SystemColors.DisabledText;
    }

    ///<inheritdoc cref="Drawable.OnPaint(PaintEventArgs)"/>
    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      // Lays out on the first paint if no setter or resize has done so yet.
      if (m_allowed_area.IsEmpty)
        InitializeBoundsAndAreas();

      g.Clear(Brushes.White);

      // The image is stretched into the allowed area and is not drawn while the control is
      // disabled.
      if (Enabled && Image != null)
        g.DrawImage(Image, m_allowed_area);

      Color c = Enabled ? Colors.Black : SystemColors.DisabledText;
      Pen p = new Pen(c, m_rect_thickness);

      // offset it so that we always go within the bounds set
      RectangleF rc = m_selected_area;
      // The pen straddles its path, so the rectangle is inset by half the thickness (1 pixel for a
      // thickness of 2) to keep the whole stroke inside the selection.
      rc.Inflate(
        -(int)(m_rect_thickness / 2),
        -(int)(m_rect_thickness / 2));

      g.DrawRectangle(p, rc);

      // Scaling by 0.1 and rotating by -45 degrees turns the repeating 50-unit vertical gradient
      // into fine diagonal stripes for the letterbox bands.
      IMatrix m = Matrix.Create();

      m.Scale(0.1f, 0.1f);
      m.Rotate(-45);


      LinearGradientBrush b = new LinearGradientBrush(
        Colors.LightGrey, Colors.DarkGray,
        PointF.Empty,
        new PointF(0f, 50f)
        )
      {
        Wrap = GradientWrapMode.Repeat,
        Transform = m
      };

      // Bands are filled only when they are non-empty, which happens only when the aspects differ.
      if(IsValidRect(m_top_or_left_bounds))
        g.FillRectangle(b, m_top_or_left_bounds);
      if(IsValidRect(m_bottom_or_right_bounds))
        g.FillRectangle(b, m_bottom_or_right_bounds);
      b.Dispose();
    }

    private Image m_image;
    /// <summary>
    /// Defaults to the whole allowed area: origin 0,0 with width and height 1.
    /// </summary>
    private RectangleF m_selected_area_as_fraction = new RectangleF(0f, 0f, 1f, 1f);
    private RectangleF m_selected_area = RectangleF.Empty;
    private RectangleF m_allowed_area = RectangleF.Empty;
    private RectangleF m_top_or_left_bounds = RectangleF.Empty;
    private RectangleF m_bottom_or_right_bounds = RectangleF.Empty;

    // dragging area selection box
    private bool m_dragging;
    /// <summary>
    /// The drag fields below are meaningful only while m_dragging is true; ResetDragging clears
    /// them.
    /// </summary>
    private PointF m_drag_start = Point.Empty;
    private HitTestResult m_drag_kind;
    private RectangleF m_drag_rect = RectangleF.Empty;

    private float m_aspect_ratio = 2.0F;
  }

  /// <summary>
  /// Controller over the RDK data sources used by the render panel. Read accessors call GetData
  /// with false, false and write accessors with true, true; each returns null when the source is
  /// missing or of another type. Writes are finished with Commit or Discard on the same provider
  /// id, as SaveSplitterPosition does.
  /// </summary>
  class RenderViewModel : GenericController, INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;
    public event PropertyChangedEventHandler PostEffectsChanged;
    public event PropertyChangedEventHandler PostEffectsProgressChanged;
    public event PropertyChangedEventHandler RenderingHistogramChanged;
    public event PropertyChangedEventHandler PostEffectsDocumentChanged;
    public event PropertyChangedEventHandler GammaChanged;
    public event PropertyChangedEventHandler ToneMappingChanged;
    public RenderViewModel()
    {
      // Starts unhooked; nothing here subscribes until RegisterControlEvents is called.
      TempForceSupportsRenderingWorkAround = false;
      m_hook = false;
      // Ticks every 0.1 seconds once started; its handler stops it, so each start yields at most
      // one tick.
      m_timer_lazy_update = new UITimer()
      {
        Interval = 0.1
      };
      m_timer_lazy_update.Elapsed += OnTimerLazyUpdate;
    }

    public Rendering RenderingReader
    {
      get
      {
        var data = GetData(DataSource.ProviderIds.RdkRendering, false, false);
        if (null != data)
          return data as Rendering;

        return null;
      }
    }

    public Rendering RenderingWriter
    {
      get
      {
        var data = GetData(DataSource.ProviderIds.RdkRendering, true, true);
        if (null != data)
          return data as Rendering;

        return null;
      }
    }
    
    public RenderingGamma GammaReader
    {
      get { return GetData(DataSource.ProviderIds.RdkRenderingGamma, false, false) as RenderingGamma; }
    }

    public RenderingGamma GammaWriter
    {
      get { return GetData(DataSource.ProviderIds.RdkRenderingGamma, true, true) as RenderingGamma; }
    }

    public RenderingToneMapping ToneMappingReader
    {
      get { return GetData(DataSource.ProviderIds.RdkRenderingToneMapping, false, false) as RenderingToneMapping; }
    }

    public RenderingToneMapping ToneMappingWriter
    {
      get { return GetData(DataSource.ProviderIds.RdkRenderingToneMapping, true, true) as RenderingToneMapping; }
    }

    public RenderWindowSidePaneUI SidePaneUIReader
    {
      get
      {
        var data = GetData(DataSource.ProviderIds.RdkRenderWindowSidePaneUI, false, false);
        if(null != data)
          return data as RenderWindowSidePaneUI;
        return null;
      }
    }

    public RenderingProgress ProgressReader
    {
      get
      {
        var data = GetData(DataSource.ProviderIds.RdkRenderingProgress, false, false);
        if (null != data)
          return data as RenderingProgress;

        return null;
      }
    }

    public RenderingProgress ProgressWriter
    {
      get
      {
        var data = GetData(DataSource.ProviderIds.RdkRenderingProgress, true, true);
        if (null != data)
          return data as RenderingProgress;

        return null;
      }
    }

    public RenderingPostEffects PostEffectsReader
    {
      get
      {
        var data = GetData(DataSource.ProviderIds.RdkRenderingPostEffects, false, false);
        if (null != data)
          return data as RenderingPostEffects;

        return null;
      }
    }

    public RenderingPostEffects PostEffectsWriter
    {
      get
      {
        var data = GetData(DataSource.ProviderIds.RdkRenderingPostEffects, true, true);
        if (null != data)
          return data as RenderingPostEffects;

        return null;
      }
    }

    public RenderingPostEffectsProgress PostEffectsProgressReader
    {
      get
      {
        var data = GetData(DataSource.ProviderIds.RdkRenderingPostEffectProgress, false, false);
        if (null != data)
          return data as RenderingPostEffectsProgress;
        return null;
      }
    }

    public RenderingPostEffectsProgress PostEffectsProgressWriter
    {
      get
      {
        var data = GetData(DataSource.ProviderIds.RdkRenderingPostEffectProgress, true, true);
        if (null != data)
          return data as RenderingPostEffectsProgress;

        return null;
      }
    }

    public RenderingHistogram RenderingHistogramReader
    {
      get
      {
        var data = GetData(DataSource.ProviderIds.RdkRenderingHistogram, false, false);
        if (null != data)
          return data as RenderingHistogram;
        return null;
      }
    }

    /// <summary>
    /// Uses the post-effects drag-drop source with flags false, true and returns its current drag
    /// collection, or null when that source is absent.
    /// </summary>
    public DragDropDataCollection DragDropDataCollection
    {
      get
      {
        DragDrop dd = GetData(DataSource.ProviderIds.DragDropPostEffects, false, true) as DragDrop;
        if (null == dd)
          return null;

        DragDropDataCollection collection = dd.GetDragDataCollection();

        return collection;
      }
    }

    /// <summary>
    /// Returns false when the drag-drop source is absent; otherwise it passes the dropped
    /// collection, insertion point and operation to SetDragDataCollection and returns the result.
    /// The current collection's first element is read beforehand, which expects that collection to
    /// be non-empty.
    /// </summary>
    public bool DropContents(DragDropDataCollection collection, IntPtr ptrBeforeItem, DragDrop.DragOperation dragOperation)
    {
      bool bRet = false;

      DragDrop dd = GetData(DataSource.ProviderIds.DragDropPostEffects, false, true) as DragDrop;
      if (null == dd)
        return bRet;

      DragDropDataCollection collection2 = dd.GetDragDataCollection();
      var d = collection2.At(0);
      var s = d.BufferSize();
      bRet = dd.SetDragDataCollection(collection, ptrBeforeItem, dragOperation);
      return bRet;
    }

    /// <summary>
    /// Lists every provider read by the accessors in this class, plus Undo.
    /// </summary>
    public override void RequiredDataSources(ref Rhino.Runtime.InteropWrappers.SimpleArrayGuid array)
    {
      array.Append(DataSource.ProviderIds.DragDropPostEffects);
      array.Append(DataSource.ProviderIds.RdkRendering);
      array.Append(DataSource.ProviderIds.RdkRenderingProgress);
      array.Append(DataSource.ProviderIds.RdkRenderingPostEffects);
      array.Append(DataSource.ProviderIds.RdkRenderingPostEffectProgress);
      array.Append(DataSource.ProviderIds.RdkRenderingHistogram);
      array.Append(DataSource.ProviderIds.RdkRenderWindowSidePaneUI);
      array.Append(DataSource.ProviderIds.RdkRenderingGamma);
      array.Append(DataSource.ProviderIds.RdkRenderingToneMapping);
      array.Append(DataSource.ProviderIds.Undo);
    }


    /// <summary>
    /// CallerMemberName fills in the calling method, so a call from OnDataChanged raises
    /// PropertyChanged with the name OnDataChanged.
    /// </summary>
    private void OnRenderingChanged([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    private void OnPostEffectsChanged([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      PostEffectsChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    private void OnPostEffectsDocumentChanged([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      PostEffectsDocumentChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
    /// <summary>
    /// The progress value of the post effect might not be updated yet,
    /// so the notification is posted to the UI thread after a short delay.
    /// </summary>
    private void OnPostEffectProgressChangedTask([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      // Reached from the thread-pool continuation of Task.Delay in OnDataChanged, so the event is
      // marshalled back onto the UI thread with AsyncInvoke, using a fixed member name.
      Application.Instance.AsyncInvoke(new Action(() => {
        OnPostEffectProgressChanged("OnPostEffectProgressChangedTask");

      }));

    }
    private void OnPostEffectProgressChanged([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      PostEffectsProgressChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
    private void OnRenderingHistogramChanged([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      RenderingHistogramChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
    /// <summary>
    ///  Checks for possible post-effects events, returns true only when post effects document has changed.
    /// </summary>
    private bool HandleRenderingPostEffectsDataChangedEventInfo(DataSource.EventInfoArgs args)
    {
      // Returns true only for a post-effect document load, after raising
      // PostEffectsDocumentChanged. For a null argument or any other event type it returns false,
      // and the caller raises the generic PostEffectsChanged instead. The event info wrapper is
      // disposed when done.
      if (null == args)
        return false;

      using (RenderingPostEffectEventInfo info = new RenderingPostEffectEventInfo(args.EventInfoPtr))
      {
        if ((int)RenderingPostEffectEventInfo.EventInfoType.PostEffectDocumentLoaded == (int)info.Type)
        {
          OnPostEffectsDocumentChanged();

          return true;
        }
      }

      return false;
    }
    private void OnDataChanged(object sender, DataSource.EventInfoArgs args)
    {
      // Notifications arriving off the UI thread are dropped rather than marshalled.
      if (RhinoApp.InvokeRequired)
        return;

      // Each branch detaches OnDataChanged while its event is raised, so data changes made by
      // handlers in that window are not seen here, then reattaches it.
      if (args.DataType == DataSource.ProviderIds.RdkRendering)
      {
        UnRegisterControlEvents();
        OnRenderingChanged();
        RegisterControlEvents();
      }
      if (args.DataType == DataSource.ProviderIds.RdkRenderingPostEffects)
      {
        UnRegisterControlEvents();
        if (!HandleRenderingPostEffectsDataChangedEventInfo(args))
          OnPostEffectsChanged();

        RegisterControlEvents();
      }
      if (args.DataType == DataSource.ProviderIds.RdkRenderingPostEffectProgress)
      {
        UnRegisterControlEvents();
        // The progress event is raised about 10 ms later on the UI thread, after
        // RegisterControlEvents has already run, so it falls outside the detached window.
        Task.Delay(TimeSpan.FromMilliseconds(10)).ContinueWith(task => OnPostEffectProgressChangedTask());
        RegisterControlEvents();
      }
      if (args.DataType == DataSource.ProviderIds.RdkRenderingHistogram)
      {
        UnRegisterControlEvents();
        OnRenderingHistogramChanged();
        RegisterControlEvents();
      }
      if (args.DataType == DataSource.ProviderIds.RdkRenderingGamma)
      {
        UnRegisterControlEvents();
        GammaChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GammaChanged)));
        RegisterControlEvents();
      }
      if (args.DataType == DataSource.ProviderIds.RdkRenderingToneMapping)
      {
        UnRegisterControlEvents();
        ToneMappingChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ToneMappingChanged)));
        RegisterControlEvents();
      }
    }

    public void RegisterControlEvents()
    {
      // m_hook keeps the subscription single: repeated calls attach the handler only once, and
      // repeated UnRegisterControlEvents calls have no further effect.
      if (false == m_hook)
      {
        DataChanged += OnDataChanged;
        m_hook = true;
      }
    }

    public void UnRegisterControlEvents()
    {
      if (m_hook)
      {
        DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    private void OnTimerLazyUpdate(object sender, EventArgs e)
    {
      m_timer_lazy_update.Stop();
    }

    public bool TempForceSupportsRenderingWorkAround { get; set; }
    /// <summary>
    /// True when the rendering source exists, or when TempForceSupportsRenderingWorkAround is set
    /// even though it does not.
    /// </summary>
    public bool SupportsRendering
    {
      get
      {
        var data = GetData(DataSource.ProviderIds.RdkRendering, false, false);
        if (null == data)
        {
          if (TempForceSupportsRenderingWorkAround)
            return true;

          return false;
        }

        return true;
      }
    }

    /// <summary>
    /// Records the prior hook state so a controller that was not listening stays unhooked
    /// afterwards. The writer is committed only when SetSplitterPosition reports the value was set
    /// and is discarded otherwise; nothing is written when no post-effects writer is available.
    /// </summary>
    public void SaveSplitterPosition(
        Guid splitter_id,
        int relative_position)
    {
      // we need this here, since we edit the settings... and we have to turn off events
      bool was_hooked = m_hook;
      UnRegisterControlEvents();

      var settings = PostEffectsWriter;

      if (null != settings)
      {
        bool setting_set = settings.SetSplitterPosition(splitter_id, relative_position);

        if (setting_set)
        {
          // tell everyone they can also update
          Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
        else
        {
          Discard(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
      }

      // start looking again
      if (was_hooked)
        RegisterControlEvents();
    }

    /// <summary>
    /// The stored position is read as a percentage, so 35 gives a relative position of 0.35.
    /// Without settings the splitter gets 0.5, and a stored value of 0 or below leaves the splitter
    /// where it is. Hook state is restored as in SaveSplitterPosition.
    /// </summary>
    public void RestoreSplitterPosition(Splitter splitter, Guid splitter_id)
    {
      // we need this here, since we edit the settings... and we have to turn off events
      bool was_hooked = m_hook;
      UnRegisterControlEvents();

      double splitter_position = 0.5;
      var settings = PostEffectsReader;

      if (null != settings)
      {
        int position = settings.GetSplitterPosition(splitter_id);
        splitter_position = position / 100.0;
      }

      if (splitter_position > 0.0)
        splitter.RelativePosition = splitter_position;

      // start looking again
      if (was_hooked)
        RegisterControlEvents();
    }

    UITimer     m_timer_lazy_update;
    /// <summary>
    /// True while OnDataChanged is attached to DataChanged.
    /// </summary>
    bool        m_hook;
  }
}
