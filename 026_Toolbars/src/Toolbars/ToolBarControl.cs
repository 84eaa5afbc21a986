/*
 * Draws one toolbar's items as a custom-painted control and turns mouse input on them into macro
 * runs, cascaded linked toolbars, button edits and drag operations. EmbeddedToolBar subscribes to
 * the toolbar's change events, and each of those handlers calls RecalcLayout. RecalcLayout fills
 * m_ItemRects and m_rChevron through CalculateItemRectangles, and painting, hit testing, tooltips
 * and drops all read those cached rectangles. A press records the pressed item and a MouseDownMode
 * built from the button and the Shift and Control keys. A move then either drags or tracks the hot
 * item, and a release either drops the item or runs its macro before clearing the shared press
 * state. Two timers delay tooltips and cascades, and each reads fields that are set just before it
 * starts.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Controls.Internal;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Rhino;
using VisualStyles = System.Windows.Forms.VisualStyles;

namespace Toolbars
{
  /// <summary>
  /// The rectangle index that ItemIndexFromPoint returns is passed straight to ToolBar.ItemFrom and
  /// the indexer as an item index, so the flow layout adds rectangles in item order. It stops at
  /// the first item that does not fit, so the rectangles cover a leading run of items and the
  /// overflow is reached through the chevron.
  /// </summary>
  sealed class ToolBarControl : UserControl
  {
    #region constructors
    public ToolBarControl()
    {
      // UserPaint, AllPaintingInWmPaint and OptimizedDoubleBuffer together make OnPaint draw
      // everything into an off-screen buffer. OnPaint fills the whole background on every pass, so
      // there is no separate erase step to flicker. ResizeRedraw invalidates the whole client area
      // on resize, which the layout needs because it depends on the control's size.
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.ResizeRedraw, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);


      // Both timers are created with m_Components as their container, so disposing the container
      // in Dispose also disposes the tooltip timer and the cascade timer.
      m_Components = new Container();
      m_ToolTipTimer = new Timer(m_Components);
      m_CascadeTimer = new Timer(m_Components);

      AllowDrop = false;
    }
    #endregion

    #region overrides

    /// <summary>
    /// Input handlers and timer setup are attached only when running inside the host application.
    /// Elsewhere the control still paints but ignores the mouse and keyboard. This is also the only
    /// place where Tick handlers are attached.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      if (Rhino.Runtime.HostUtils.RunningInRhino) // don't bother unless we're in Rhino
      {
        // No refresh is requested here because ResizeRedraw already invalidates the control after
        // a size change.
        this.SizeChanged += (object sender, System.EventArgs sizeEvent) =>
        {
          RecalcLayout(false);
        };
        MouseMove += ToolBarControl_MouseMove;
        MouseEnter += ToolBarControl_MouseEnter;
        MouseLeave += ToolBarControl_MouseLeave;
        MouseDown += ToolBarControl_MouseDown;
        MouseUp += ToolBarControl_MouseUp;

        KeyDown += ToolBarControl_KeyUpDown;
        KeyUp += ToolBarControl_KeyUpDown;

        m_ToolTipTimer.Enabled = false;
        // A delay of zero or less leaves the timer at its default interval. ShowToolTip starts
        // this timer only when the delay is positive, so with such a setting the timer does not
        // run.
        if (RuiSettings.ToolTipDelay > 0)
          m_ToolTipTimer.Interval = RuiSettings.ToolTipDelay;
        m_ToolTipTimer.Tick += ToolTipTimer_Tick;

        m_CascadeTimer.Enabled = false;
        // Timer.Interval rejects values below 1, so a zero or negative cascade delay is clamped to
        // 1 ms here. Cascade bypasses the timer entirely when the delay is below 1.
        m_CascadeTimer.Interval = Math.Max(1, RuiSettings.CascadeDelay);
        m_CascadeTimer.Tick += CascadeTimer_Tick;
      }
      base.OnLoad(e);
    }

    /// <summary>
    /// The keyboard hook is installed on MouseEnter and calls back into this control. It is
    /// released when the window handle goes away, so the callback does not outlive the handle.
    /// </summary>
    protected override void DestroyHandle()
    {
      UnhookKeyboard();
      base.DestroyHandle();
    }

    protected override void Dispose(bool disposing)
    {
      // ClearMouseDownFlags disposes any floating drag image window and its bitmap, so that window
      // is torn down before the base control is disposed.
      ClearMouseDownFlags();
      UnhookKeyboard();
      if (disposing && (m_Components != null))
      {
        m_Components.Dispose();
      }

      // Setting the field directly skips the EmbeddedToolBar setter, so no layout work runs during
      // disposal. The toolbar events are unhooked here instead; a disposed toolbar has no
      // collection or file left to unhook from.
      if (disposing && null != m_ToolBar && !m_ToolBar.IsDisposed)
      {
        m_ToolBar.Collection.ItemDeleted -= Collection_ItemDeleted;
        m_ToolBar.ItemDeleted -= ToolBar_ItemDeleted;
        m_ToolBar.ItemAdded -= ToolBar_ItemAdded;
        m_ToolBar.ItemMovedToIndex -= ToolBar_ItemMovedToIndex;
        m_ToolBar.ItemModified -= ToolBar_ItemModified;
        m_ToolBar.File.ToolBars.ItemModified -= ToolBar_ToolBarModified;
      }
      m_ToolBar = null;

      // m_GraphicsPath and m_TriBitmap are per-instance scratch objects shared by the drawing and
      // hit-test helpers, so they are owned and disposed here.
      if (null != m_GraphicsPath)
      {
        m_GraphicsPath.Dispose();
        m_GraphicsPath = null;
      }

      if (null != m_TriBitmap)
      {
        m_TriBitmap.Dispose();
        m_TriBitmap = null;
      }

      if (null != m_ToolTip)
      {
        m_ToolTip.Dispose();
        m_ToolTip = null;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// In the designer, placeholder buttons are drawn over the 28-pixel grid that
    /// CalculateItemRectangles produces in design mode. At run time the whole client area is first
    /// filled with the same brush DrawItem uses for single-item redraws, so full and partial
    /// repaints match. Items are then drawn with a null brush because the background is already
    /// painted.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      if (Utilities.InDesignMode)
      {
        if (null != m_ItemRects)
        {
          foreach (var rect in m_ItemRects)
            System.Windows.Forms.ButtonRenderer.DrawButton(e.Graphics, rect, VisualStyles.PushButtonState.Normal);
        }
      }
      else
      {
        System.Drawing.Graphics g = e.Graphics;
        using (Brush bkBrush = CreateDrawItemBackgroundBrush())
          g.FillRectangle(bkBrush, ClientRectangle);

        if (null != EmbeddedToolBar && null != EmbeddedToolBar.File)
        {
          // These quality settings match those in DrawItem(int) and StartDragDrop, so an item
          // looks the same whether it is painted here, redrawn alone or captured as a drag image.
          g.SmoothingMode = SmoothingMode.AntiAlias;
          g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
          g.InterpolationMode = InterpolationMode.HighQualityBicubic;
          g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

          if (null != m_ItemRects && m_ItemRects.Count > 0)
          {
            for (int i = 0; i < m_ItemRects.Count; i++)
              DrawItem(g, i, m_ItemRects[i], null);
          }
          // The chevron is drawn in its normal look here. Its hot look is drawn only through
          // DrawItem(ChevronItemIndex) while the pointer is inside the control. DrawChevron does
          // nothing for an empty rectangle, so no chevron appears when all items fit.
          DrawChevron(g, m_rChevron, false, null);

          // An empty most recently used sidebar explains itself
          if (EmbeddedToolBar.Count < 1 && null != GroupControl && GroupControl.IsMRUSideBar)
          {
            // The message rectangle is inset 4 pixels on each side so centred, ellipsis-trimmed
            // text does not touch the control's edges.
            Rectangle rText = ClientRectangle;
            rText.Inflate(-4, -4);
            using (StringFormat sf = new StringFormat())
            {
              sf.Alignment = StringAlignment.Center;
              sf.LineAlignment = StringAlignment.Center;
              sf.Trimming = StringTrimming.EllipsisCharacter;
              g.DrawString(Localization.LocalizeString("The most recently used toolbar buttons will be added to this sidebar automatically.", 367), Fonts.NormalFont, RhUiBrushes.TabText, rText, sf);
            }
          }
        }
      }
    }
    #endregion

    #region public members

    // PerformMouseDown properties
    int m_OnPopUpGroupWithMouseDown = 0;
    MouseButtons m_OnPopUpGroupWithMouseDownButton = MouseButtons.None;

    /// <summary>
    /// Simulates a press at the current cursor position for the given mouse key. Keys other than
    /// LButton, RButton and MButton leave the button at None and do nothing. The tick count
    /// recorded here lets MouseDown, MouseMove and MouseUp ignore cascades and the release for up
    /// to CascadeDelay milliseconds afterwards. This keeps the press that opened a popup from also
    /// triggering an action inside it.
    /// </summary>
    public void OnPopUpGroupWithMouseDown(Keys key)
    {
      m_OnPopUpGroupWithMouseDownButton = MouseButtons.None;
      if (Keys.LButton == key)
        m_OnPopUpGroupWithMouseDownButton = MouseButtons.Left;
      else 
        if (Keys.RButton == key)
          m_OnPopUpGroupWithMouseDownButton = MouseButtons.Right;
      else 
        if (Keys.MButton == key)
          m_OnPopUpGroupWithMouseDownButton = MouseButtons.Middle;
      if (MouseButtons.None != m_OnPopUpGroupWithMouseDownButton)
      {
        // The cursor is converted from screen to client coordinates because MouseDown hit-tests
        // e.Location against the client-space item rectangles.
        Point pt = this.PointToClient(System.Windows.Forms.Cursor.Position);
        var mea = new MouseEventArgs(m_OnPopUpGroupWithMouseDownButton, 1, pt.X, pt.Y, 0);
        // The timestamp is stored before OnMouseDown so the handler it triggers already sees the
        // synthesized press.
        m_OnPopUpGroupWithMouseDown = Environment.TickCount;
        OnMouseDown(mea);
      }
    }

    /// <summary>
    /// ToolBarItemClicked fires for macro clicks when the control is not inside a form.
    /// ToolBarItemClickedInForm fires for clicks inside a form and also when EditItem opens the
    /// button editor.
    /// </summary>
    public delegate void ToolBarItemClickedEvent(ToolBarControl sender, ToolBarItem item, MouseButtons button);
    public event ToolBarItemClickedEvent ToolBarItemClicked;
    public event ToolBarItemClickedEvent ToolBarItemClickedInForm;

    /// <summary>
    /// Negative sentinels returned by ItemIndexFromPoint. Zero and above are indexes into
    /// m_ItemRects and, through those, into the toolbar's items.
    /// </summary>
    public const int InvalidItemIndex = -1;
    public const int ChevronItemIndex = -2;

    public int ItemIndexFromPoint(Point clientPoint)
    {
      // The chevron is tested first so it wins even if an item rectangle still overlapped it.
      // CalculateItemRectangles removes trailing rectangles that intersect the chevron.
      if (!m_rChevron.IsEmpty && m_rChevron.Contains(clientPoint))
        return ChevronItemIndex;

      // m_ItemRects is null before the first layout, for an empty toolbar and when nothing fits,
      // and then every point maps to InvalidItemIndex.
      if (null != m_ItemRects)
      {
        for (int i = 0; i < m_ItemRects.Count; i++)
        {
          if (m_ItemRects[i].Contains(clientPoint))
            return i;
        }
      }
      return InvalidItemIndex;
    }

    /// <summary>
    /// Computes a preferred content size for the toolbar by placing its non-separator items in a
    /// grid. An empty or missing toolbar reports the bitmap size instead. With fitCurrentShape, the
    /// column count comes from how many items fit in the current width, or in fitWidth when that is
    /// positive. Without it, the column count comes from a near-square grid.
    /// </summary>
    public Size CalculateSizeToContent(bool fitCurrentShape, int fitWidth = -1)
    {
      ToolBar tb = EmbeddedToolBar;
      if (null == tb || tb.Count < 1)
        return RuiSettings.ToolBarBitmapSize(true);

      // The first non-separator item sets size to the standard button size, which then serves as
      // the minimum width of every item. If every item is a separator, size stays empty and
      // imposes no minimum.
      Size size = Size.Empty;
      for (int i = 0; i < tb.Count; i++)
      {
        var tbi = tb.ItemFrom(i);
        if (null != tbi && !tbi.IsSeparator && size.IsEmpty)
        {
          size = RuiSettings.ToolBarButtonSize(true);
          break;
        }
      }

      int bitmap_count = 0;
      for (int i = 0; i < tb.Count; i++)
      {
        if (!tb[i].IsSeparator)
          bitmap_count++;
      }
      // The row count is the square root rounded to even, then widened by dropping a row when
      // fewer than 6 columns result. Example: 10 buttons give sqrt 3.16, so 3 rows and 4 columns.
      // Because 4 is below 6 this becomes 2 rows of 5. With 36 buttons it stays 6 by 6.
      int nrows = Math.Max(1, (int)Math.Round(Math.Sqrt(bitmap_count), MidpointRounding.ToEven));
      int ncols = (int)Math.Ceiling((double)bitmap_count / (double)nrows);
      if (ncols < 6 && nrows > 1)
      {
        nrows--;
        ncols = (int)Math.Ceiling((double)bitmap_count / (double)nrows);
      }

      if (fitCurrentShape)
      {
        // Items are counted left to right until their summed widths pass the target width.
        // Example: a width of 100 and 32-pixel buttons gives 32, 64 and 96, then 128 > 100, so 3
        // columns. At least one column is kept even when the first item is already too wide.
        int width = ClientSize.Width;
        if (fitWidth > 0)
          width = fitWidth;
        int n = 0;
        int w = 0;
        for (int i = 0; i < tb.Count; i++)
        {
          var tbi = tb[i];
          if (!tbi.IsSeparator)
          {
            var item_size = ToolBarItemSize(tbi, true);
            if (item_size.Width < size.Width)
              item_size.Width = size.Width;
            w += item_size.Width;
            if (w > width)
              break;
            n++;
          }
        }
        if (n < 1)
          n = 1;
        ncols = n;
        nrows = (int)Math.Ceiling((double)bitmap_count / (double)ncols);
      }
      // Fewer than 4 buttons are laid out as a single row when not fitting a shape. This overrides
      // the grid computed above.
      if (bitmap_count < 4 && !fitCurrentShape)
      {
        // A few items will probably be ideally laid out
        // horizontally, so put them in a straight line.
        nrows = 1;
        ncols = bitmap_count;
      }

      // Rows are built by summing item widths until ncols items have been placed. Each finished
      // row adds its tallest height to the content height and widens the content to the widest row
      // so far.
      Size content = Size.Empty;
      int rowItemCount = 0;
      Size rowSize = Size.Empty;
      for(int i = 0; i < tb.Count; i++)
      {
        var tbi = tb[i];
        if (tbi.IsSeparator)
        {
          // Separators add 6 pixels only when fitting a shape, and only in a single column (as
          // height) or a single row (as width). Otherwise they take no space in the estimate.
          if (fitCurrentShape)
          {
            if (1 == ncols)
              content.Height += 6;
            else if (1 == nrows)
              rowSize.Width += 6;
          }
        }
        else
        {
          var item_size = ToolBarItemSize(tbi, true);
          if (item_size.Width < size.Width)
            item_size.Width = size.Width;
          rowSize.Width += item_size.Width;
          rowSize.Height = Math.Max(rowSize.Height, item_size.Height);

          rowItemCount++;
          // A row also closes when the current item is the toolbar's last item, so a short final
          // row is counted without waiting for ncols items.
          if (rowItemCount == ncols || i == tb.Count - 1)
          {
            content.Width = Math.Max(content.Width, rowSize.Width);
            content.Height += rowSize.Height;
            rowSize = Size.Empty;
            rowItemCount = 0;
          }
        }        
      }
      // A partly filled final row followed only by separators is still counted.
      if (rowItemCount > 0)
      {
        content.Width = Math.Max(content.Width, rowSize.Width);
        content.Height += rowSize.Height;
      }

      return content;
    }

    /// <summary>
    /// The tooltip is hidden first because ToolTipTimer_Tick indexes ItemRectangles with a stored
    /// index that the new layout may invalidate. While DelayRecalc is set or the control is hidden,
    /// the control is only marked dirty. OnVisibleChanged then recomputes the layout when the
    /// control becomes visible.
    /// </summary>
    public void RecalcLayout(bool refresh)
    {
      HideToolTip();
      if (DelayRecalc || !Visible)
      {
        m_bNeedsRecalc = true;
      }
      else
      {
        m_ItemRects = CalculateItemRectangles();
        if (refresh)
          Utilities.RefreshControl(this);
      }
    }

    ToolBar m_ToolBar;
    public ToolBar EmbeddedToolBar
    {
      get
      {
        // A disposed toolbar is detached through the setter, so callers see null and the layout is
        // recomputed.
        if (null != m_ToolBar && m_ToolBar.IsDisposed)
          EmbeddedToolBar = null;
        return m_ToolBar;
      }
      set
      {
        // Assigning the toolbar that is already embedded does nothing, not even a re-layout. Old
        // handlers are removed before new ones are added, so one toolbar never holds two copies of
        // these handlers.
        if (m_ToolBar != value)
        {
          if (null != m_ToolBar)
          {
            // detach from old event sources
            m_ToolBar.Collection.ItemDeleted -= Collection_ItemDeleted;
            m_ToolBar.ItemDeleted -= ToolBar_ItemDeleted;
            m_ToolBar.ItemAdded -= ToolBar_ItemAdded;
            m_ToolBar.ItemMovedToIndex -= ToolBar_ItemMovedToIndex;
            m_ToolBar.ItemModified -= ToolBar_ItemModified;
            m_ToolBar.File.ToolBars.ItemModified -= ToolBar_ToolBarModified;
          }

          m_ToolBar = value;

          if (null != m_ToolBar)
          {
            // attach to new event sources
            m_ToolBar.Collection.ItemDeleted += Collection_ItemDeleted;
            m_ToolBar.ItemDeleted += ToolBar_ItemDeleted;
            m_ToolBar.ItemAdded += ToolBar_ItemAdded;
            m_ToolBar.ItemMovedToIndex += ToolBar_ItemMovedToIndex;
            m_ToolBar.ItemModified += ToolBar_ItemModified;
            // Besides the toolbar's own item events, this listens to modifications of any toolbar
            // in the same file. ToolBar_ToolBarModified re-lays out only when the display style
            // changes.
            m_ToolBar.File.ToolBars.ItemModified += ToolBar_ToolBarModified;
          }
          // The control is refreshed only when visible. When hidden, RecalcLayout just marks it
          // dirty.
          RecalcLayout(Visible);
        }
      }
    }
    
    /// <summary>
    /// Empty whenever every item fits, or in design mode, because CalculateItemRectangles resets it
    /// before each layout.
    /// </summary>
    public Rectangle ChevronRectangle
    {
      get
      {
        return m_rChevron;
      }
    }

    #region m_ItemRects
    /// <summary>
    /// May be null, as described for m_ItemRects. Its indexes match toolbar item indexes for the
    /// items that fit.
    /// </summary>
    public List<Rectangle> ItemRectangles
	  {
      get
      {
        return m_ItemRects;
      }
	  }
    #endregion

    public bool IsVertical { get; set; }

    /// <summary>
    /// While true, RecalcLayout only sets m_bNeedsRecalc. Nothing here recomputes the layout when
    /// this is cleared, so a later RecalcLayout or visibility change is needed.
    /// </summary>
    public bool DelayRecalc { get; set; }

    internal ToolBarGroupControl GroupControl { get; set; }

    /// <summary>
    /// When set, Shift and Control cursors, Edit mode and drops are suppressed. Macro presses on
    /// drop-down items cascade regardless of the modifier mode.
    /// </summary>
    public bool InMouseOverTabMode { get; set; }

    public bool MenuShown
    {
      get { return m_bMenuShown; }
      set
      {
        // Closing the menu resets every item that is still hot or pressed to Normal. The control
        // repaints only if some item actually changed. Opening the menu just records the flag,
        // which MouseLeave reads to keep the pressed look while the menu is up.
        bool bRefresh = false;
        if (!value && null != EmbeddedToolBar)
        {
          foreach (ToolBarItem tbi in EmbeddedToolBar)
          {
            if (System.Windows.Forms.VisualStyles.PushButtonState.Normal != tbi.State)
            {
              bRefresh = true;
              tbi.State = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
            }
          }
        }
        m_bMenuShown = value;
        if (bRefresh)
          Utilities.RefreshControl(this);
      }
    }

    private bool m_bMenuShown = false;
    #endregion

    #region private members
    Container m_Components;
    /// <summary>
    /// Rectangles in client coordinates, one per laid-out item, in item order. Rebuilt only by
    /// CalculateItemRectangles.
    /// </summary>
    List<Rectangle> m_ItemRects;
    int m_HotItem = InvalidItemIndex; // index of hot item or -1 if no item is hot
    int m_MouseDownOnItem = InvalidItemIndex; // index of the item that received MouseDown or -1 if none.
    MouseDownMode m_MouseDownMode = MouseDownMode.Invalid; // state of the mouse
    /// <summary>
    /// Starts true so the first time the control becomes visible, OnVisibleChanged computes the
    /// layout.
    /// </summary>
    bool m_bNeedsRecalc = true;
    Rectangle m_rChevron = Rectangle.Empty;
    /// <summary>
    /// Scratch bitmap for DrawHotTriangle. It is reallocated whenever the configured toolbar bitmap
    /// size changes.
    /// </summary>
    Bitmap m_TriBitmap;
    /// <summary>
    /// Static, so the StringFormat built by DrawTextStringFormat is shared by every instance of
    /// this control.
    /// </summary>
    static StringFormat m_string_format;
    /// <summary>
    /// Standard WinForms tooltip used only for the chevron's text. Button tooltips go through
    /// ButtonToolTip.
    /// </summary>
    ToolTip m_ToolTip = new ToolTip();
    /// <summary>
    /// Shared scratch path for the drop-down triangle. InitLinkedGraphicsPath rebuilds it for each
    /// draw and each hit test, so it is valid only until the next such call.
    /// </summary>
    GraphicsPath m_GraphicsPath = new GraphicsPath();
    /// <summary>
    /// Set by MouseEnter and cleared by MouseLeave. DrawItem uses it to decide whether the chevron
    /// under the cursor is drawn hot.
    /// </summary>
    bool m_bMouseEnter = false;

    #region tool tip variables
    /// <summary>
    /// Whether the pointer was over the hot item's drop-down triangle at the last move. A change
    /// redraws that item and rebuilds its tooltip.
    /// </summary>
    bool m_bDropDownArrowIsHot = false;
    string m_sLToolTip = string.Empty; // pending tool tip
    string m_sRToolTip = string.Empty; // pending tool tip
    int m_ToolTipIndex = InvalidItemIndex; // item index tool tip was shown for
    /// <summary>
    /// Delays showing a button tooltip. Its Tick handler reads m_sLToolTip, m_sRToolTip and
    /// m_ToolTipIndex, which ShowToolTip sets before starting it.
    /// </summary>
    Timer m_ToolTipTimer;
    #endregion

    /// <summary>
    /// True between StartDragDrop and the next ClearMouseDownFlags. MouseMove and MouseUp branch on
    /// it to treat pointer moves and the release as a drag and drop.
    /// </summary>
    bool m_MouseDownIsDragging = false;

    #region cascade variables
    /// <summary>
    /// Delays opening a linked toolbar. CascadeTimer_Tick uses m_CascadeIndex and m_CascadeToolBar,
    /// which Cascade sets just before starting it.
    /// </summary>
    Timer m_CascadeTimer;
    int m_CascadeIndex = InvalidItemIndex; // item index to cascade
    ToolBar m_CascadeToolBar; // tool bar to cascade
    #endregion

    /// <summary>
    /// Floating window showing a snapshot of the dragged item. Created in StartDragDrop,
    /// repositioned in MouseMove and disposed in ClearMouseDownFlags.
    /// </summary>
    ToolBarControlDragItemImage m_MouseDownDragImage;

    internal int m_iCascadeToolBarPoppedUp = InvalidItemIndex; // for showing popped up cascaded toolbar button as pressed

    /// <summary>
    /// Chosen by CalculateItemRectanglesFlowLayout. Separators receive a drawn size only in the two
    /// single-line modes; in FlowNoSeparators they keep zero width.
    /// </summary>
    enum FillMode { SingleRowWithSeparators, SingleColumnWithSeparators, FlowNoSeparators };

    /// <summary>
    /// Invalid means no press is pending. MouseMove, MouseUp and KeyUpDownSetCursor test for it.
    /// Move, Copy and Link are the drag modes, and Edit opens the button editor.
    /// </summary>
    internal enum MouseDownMode
    {
      LeftMacro = 1,
      RightMacro = 2,
      Edit = 3,
      Move = 4,
      Copy = 5,
      Link = 6,
      Invalid = 100
    }
    #endregion

    #region private functions

    /// <summary>
    /// Gets the mode selected by the pressed mouse button and the Shift and Control keys.
    /// </summary>
    internal static MouseDownMode GetMouseDownMode(MouseEventArgs e)
    {
      // Shift and Control are read from the live keyboard state rather than from the event, and
      // the middle button counts as left. Plain left or right press runs a macro; Shift+left
      // moves; Control+left copies; Control+right links; Shift+Control+left or Shift+right edits.
      // Example: Shift+Control+right matches no test and returns Invalid.
      bool bShift = RhInteropServices.GetKeyState(Keys.ShiftKey).IsPressed;
      bool bControl = RhInteropServices.GetKeyState(Keys.ControlKey).IsPressed;
      bool bLeft = MouseButtons.Left == e.Button || MouseButtons.Middle == e.Button; // b/c GenericMouseEventArgs.SubstituteMiddleLeft
      bool bRight = MouseButtons.Right == e.Button;

      // Shift + Control + Left && !Right || Shift + Right && !Left && !Control 
      if (bShift && bControl && bLeft && !bRight || bRight && bShift && !bLeft && !bControl)
        return MouseDownMode.Edit;
      // Shift + Left && !Right && !Control
      if (bShift && bLeft && !bControl && !bRight)
        return MouseDownMode.Move;

      // Control + Left && !Right && !Shift
      if (bControl && bLeft && !bShift && !bRight)
        return MouseDownMode.Copy;

      // Control + Right && !Left && !Shift
      if (bControl && bRight && !bShift && !bLeft)
        return MouseDownMode.Link;

      // Left && !Right && !Shift && !Control
      if (bLeft && !bRight && !bShift && !bControl)
        return MouseDownMode.LeftMacro;

      // Right && !Left && !Shift && !Control
      if (bRight && !bLeft && !bShift && !bControl)
        return MouseDownMode.RightMacro;

      // Any button or modifier combination outside the table above gives Invalid, which MouseUp
      // treats as no pending action.
      return MouseDownMode.Invalid;
    }

    void EditItem(int index)
    {
      // The keyboard hook is released before the editor opens so modifier handling does not keep
      // running for this control meanwhile.
      UnhookKeyboard();
      var group_control = GroupControl;
      // Buttons on the most recently used sidebar are not editable. For those the method only
      // refreshes.
      bool bMRU = null != group_control && group_control.IsMRUSideBar;
      var tb = EmbeddedToolBar;
      if (null != tb && !bMRU)
      {
        var tbi = tb.ItemFrom(index);
        if (null != tbi && !tbi.IsSeparator)
        {
          // Setting this makes the button appear pressed
          m_iCascadeToolBarPoppedUp = index;
          // m_iCascadeToolBarPoppedUp is set just before this, so MouseLeave, which skips the
          // state reset while it is set, does not clear this pressed look while the editor is up.
          tbi.State = VisualStyles.PushButtonState.Pressed;
          DrawItem(index);
          if (null != ToolBarItemClickedInForm)
          {
            ToolBarItemClickedInForm(this, tbi, MouseButtons.Left);
          }

          // The pressed state and the popped-up index are reset and the item is redrawn only after
          // ButtonEditor.Edit returns.
          ButtonEditor.Edit(null, tbi);
          m_iCascadeToolBarPoppedUp = InvalidItemIndex;

          tbi.State = VisualStyles.PushButtonState.Normal;
          DrawItem(index);
        }
      }
      Refresh();
    }
    #region cascade stuff

    void Cascade(int item, ToolBar cascadeToolBar)
    {
      StopCascadeTimer();
      // A negative index or null toolbar only cancels any pending cascade. A delay below 1
      // cascades immediately without the timer.
      if (item >= 0 && null != cascadeToolBar)
      {
        if (RuiSettings.CascadeDelay < 1)
        {
          CascadeNow(item, cascadeToolBar);
        }
        else
        {
          // If storing the target or starting the timer throws, the cascade happens at once
          // instead, so the linked toolbar still opens.
          try
          {
            m_CascadeIndex = item;
            m_CascadeToolBar = cascadeToolBar;
            m_CascadeTimer.Interval = Math.Max(1, RuiSettings.CascadeDelay);
            m_CascadeTimer.Start();
          }
          catch (Exception)
          {
            CascadeNow(item, cascadeToolBar);
          }
        }
      }
    }

    void CascadeTimer_Tick(object sender, EventArgs e)
    {
      // The delayed cascade happens only while a mouse button is still held. A tick after the
      // button is released opens nothing.
      if (MouseButtons.None != Control.MouseButtons)
      {
        CascadeNow(m_CascadeIndex, m_CascadeToolBar);
      }
    }

    public event ShowCascadeOrChevronMenuEvent ShowCascadeOrChevronMenu;
    public delegate void ShowCascadeOrChevronMenuEvent(ToolBarControl sender, object menu, bool bShowing, ToolBar cascadeToolBar);

    /// <summary>
    /// Relays a menu's show or hide to ShowCascadeOrChevronMenu, with this control as sender and
    /// the menu object as the second argument.
    /// </summary>
    internal void FireShowCascadeOrChevronMenuEvent(object sender, bool bShowing, ToolBar cascadeToolBar)
    {
      if (null != ShowCascadeOrChevronMenu)
        ShowCascadeOrChevronMenu(this, sender, bShowing, cascadeToolBar);

      // If the menu that raised this event is closing, Rhino needs
      // help making sure keyboard shortcuts work.

      if (false == bShowing)
        RhinoApp.SetFocusToMainWindow();
    }

    void CascadeNow(int item, ToolBar cascadeToolBar)
    {
      try
      {
        // The timer is stopped first so a delayed cascade cannot fire a second time after this
        // immediate one.
        StopCascadeTimer();

        // The cascade is skipped inside a form, when the target item is no longer hot (the pointer
        // moved off before a delayed cascade), or with no toolbar to show.
        if (null == ParentForm && item == m_HotItem && null != cascadeToolBar) // otherwise timer event could occur after mouse has moved off button
        {
          var tb = EmbeddedToolBar;
          // A toolbar cannot cascade into itself, so linking to the containing toolbar only shows
          // a warning.
          if (null != tb && tb.ID == cascadeToolBar.ID)
          {
            MessageBox.Show(this,
                            Localization.LocalizeString("Can not link toolbar item to the toolbar it is located in", 209),
                            MessageBoxCaption,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
          }
          else
          {
            // Without rectangles the item's screen position is unknown, so nothing is shown.
            if (null != EmbeddedToolBar && null != ItemRectangles)
            {

              // Clear pending button down item to avoid mouse down +
              // drag and drop start _After_ cascaded toolbar appears
              m_MouseDownOnItem = InvalidItemIndex;
              m_MouseDownMode = ToolBarControl.MouseDownMode.Invalid;
              HideToolTip();

              var tbi = EmbeddedToolBar.ItemFrom(item);
              // In menu mode the clicked item is passed only when its link style is Normal. Other
              // link styles show the linked toolbar's menu without a source item.
              if (RuiSettings.CascadeToolBarAsMenu)
              {
                ToolBarAndGroupMenu.MainMenu.DisplayToolBarControlMenu(true, null, this, cascadeToolBar, null != tbi && tbi.LinkStyle == ToolbarItemLinkStyle.Normal ? tbi : null, ItemRectangles[item], 0);
              }
              else
              {
                if (null != tbi)
                {
                  var tb_linked = tbi.LinkedToolBar;
                  if (null != tb_linked)
                  {
                    // The popup anchor starts at the button's bottom-left in screen coordinates.
                    // Docked left, it moves to the top-right corner; docked right, to the top-left
                    // with TopRight justification so it opens leftward; docked bottom, to the
                    // top-left with BottomLeft justification so it opens upward. Example: button
                    // (10,20,32,32) gives (10,52) by default and (42,20) when docked left.
                    Rectangle r = RectangleToScreen(ItemRectangles[item]);
                    ToolBar.PopUpToolBarJustification pjust = ToolBar.PopUpToolBarJustification.TopLeft;
                    var parent_rotated_docked_toolbar = DockBar;
                    var pt_pop = new Point(r.Left, r.Bottom);
                    if (null != parent_rotated_docked_toolbar)
                    {
                      if (parent_rotated_docked_toolbar.IsDockedLeft)
                      {
                        pt_pop.X = r.Right;
                        pt_pop.Y = r.Top;
                        pjust = ToolBar.PopUpToolBarJustification.TopLeft;
                      }
                      else
                        if (parent_rotated_docked_toolbar.IsDockedRight)
                        {
                          pt_pop.X = r.Left;
                          pt_pop.Y = r.Top;
                          pjust = ToolBar.PopUpToolBarJustification.TopRight;
                        }
                        else
                          if (parent_rotated_docked_toolbar.IsDockedTop)
                          {
                            pjust = ToolBar.PopUpToolBarJustification.TopLeft;
                          }
                          else
                            if (parent_rotated_docked_toolbar.IsDockedBottom)
                            {
                              pt_pop.Y = r.Top;
                              pjust = ToolBar.PopUpToolBarJustification.BottomLeft;
                            }
                    }
                    // The index is recorded only when PopUpToolBar reports success. It keeps the
                    // item drawn pressed and makes MouseUp skip returning focus to the main
                    // window.
                    m_iCascadeToolBarPoppedUp = tb_linked.PopUpToolBar(pjust, pt_pop, this, tbi.LinkStyle == ToolbarItemLinkStyle.Normal ? tbi : null) ? item : InvalidItemIndex;
                    if (InvalidItemIndex != m_iCascadeToolBarPoppedUp)
                    {
                      tbi = EmbeddedToolBar.ItemFrom(m_iCascadeToolBarPoppedUp);
                      if (null != tbi)
                        tbi.State = VisualStyles.PushButtonState.Pressed; // Where cascading toolbar is displayed 
                    }
                  }
                }
              }
              Utilities.RefreshControl(this);
            }
          }
        }
      }
      catch (Exception exception)
      {
        HostUtils.ExceptionReport(exception);
      }
    }

    /// <summary>
    /// Get parent ToolBarGroupDockBar, if any.
    /// </summary>
    ToolBarGroupDockBar DockBar
    {
      // Walks up the parent chain to the nearest ToolBarGroupDockBarControl and returns its dock
      // bar, or null when the control is not docked. MouseDown treats the middle button as zoom
      // mode only when this is null.
      get
      {
        ToolBarGroupDockBarControl tbgdbc = null;
        // Find parent ToolBarGroupDockBarControl, if this is in one
        for (Control parent = this.Parent; null == tbgdbc && null != parent; parent = parent.Parent)
        {
          tbgdbc = parent as ToolBarGroupDockBarControl;
        }
        if (null != tbgdbc)
        {
          return tbgdbc.DockBar;
        }

        return null;
      }
    }

    /// <summary>
    /// Prefers an enclosing ToolBarPopUpUserControl and falls back to an enclosing group popup.
    /// Returns null when the control is in neither. MouseDown ignores presses while such a popup
    /// exists but is hidden.
    /// </summary>
    Control ControlPopUp
    {
      get
      {
        var popup = ToolBarPopUp as Control;
        if (null == popup)
          popup = ToolBarGroupPopUp;
        return popup;
      }
    }

    /// <summary>
    /// Nearest ToolBarPopUpUserControl ancestor, or null. MouseUp uses its FloatToTop item, and
    /// MouseDown uses its drop-down to close non-auto-closing popups.
    /// </summary>
    ToolBarPopUpUserControl ToolBarPopUp
    {
      get
      {
        ToolBarPopUpUserControl popup = null;
        for (Control parent = Parent; null == popup && null != parent; parent = parent.Parent)
        {
          popup = parent as ToolBarPopUpUserControl;          
        }
        return popup;
      }
    }

    ToolBarGroupPopUpUserControl ToolBarGroupPopUp
    {
      get
      {
        ToolBarGroupPopUpUserControl popup = null;
        for (Control parent = Parent; null == popup && null != parent; parent = parent.Parent)
        {
          popup = parent as ToolBarGroupPopUpUserControl;
        }
        return popup;
      }
    }
    /// <summary>
    /// Clearing the captured index and toolbar along with stopping means no stale target remains
    /// for a later Cascade.
    /// </summary>
    void StopCascadeTimer()
    {
      m_CascadeTimer.Stop();
      m_CascadeIndex = InvalidItemIndex;
      m_CascadeToolBar = null;
    }
    #endregion

    #region tool tip stuff
    /// <summary>
    /// Builds the tooltip text for the current hot item. Over a linked button's drop-down triangle
    /// it names the linked toolbar. Otherwise it uses the left and right macros' tooltip strings.
    /// If a button tooltip is already showing, the new one appears at once, so moving between
    /// buttons does not wait again. Otherwise the delay timer starts. Empty text hides any tooltip.
    /// </summary>
    void ShowToolTip()
    {
      try
      {
        var tbi = (null == EmbeddedToolBar) ? null : EmbeddedToolBar.ItemFrom(m_HotItem);
        if (null == tbi || tbi.IsSeparator)
          return;
        // StopToolTipTimer also clears the pending strings and index, so it has to run before the
        // new strings are set, not after.
        StopToolTipTimer();
        m_sLToolTip = string.Empty;
        m_sRToolTip = string.Empty;
        m_ToolTipIndex = InvalidItemIndex;
        bool bStopIt = true;
        // The index check keeps ItemRectangles[m_HotItem] in range. A chevron or invalid hot item
        // never reaches here because ItemFrom returned an item.
        if (ToolbarItemButtonType.Button == tbi.ButtonType && ToolbarItemLinkStyle.Unlinked != tbi.LinkStyle && null != tbi.LinkedToolBar
          && m_HotItem < ItemRectangles.Count && IsMouseOverDropDownArrow(tbi, this.ItemRectangles[m_HotItem], PointToClient(System.Windows.Forms.Cursor.Position)))
        {
          m_sLToolTip = (Localization.LocalizeString("Cascade \"", 210) + tbi.LinkedToolBar.TextString + '"');
        }
        else
        {
          var macro = tbi.LeftMacro;
          if (null != macro)
          {
            m_sLToolTip = macro.ToolTipString;
          }
          macro = tbi.RightMacro;
          if (null != macro)
          {
            m_sRToolTip = macro.ToolTipString;
          }
        }
        // m_ToolTipIndex records which item this text belongs to, so ToolTipTimer_Tick can drop it
        // if the pointer has moved on.
        if (!string.IsNullOrEmpty(m_sLToolTip) || !string.IsNullOrEmpty(m_sRToolTip))
        {
          m_ToolTipIndex = m_HotItem;
          bStopIt = false;
          // Calling the Tick handler directly shows the new text without delay and clears the
          // pending state just like a real tick.
          if (ButtonToolTip.IsToolTipVisible)
          {
            ToolTipTimer_Tick(this, EventArgs.Empty);
          }
          else
            if (RuiSettings.ToolTipDelay > 0)
            {
              m_ToolTipTimer.Interval = RuiSettings.ToolTipDelay;
              m_ToolTipTimer.Start();
              m_ToolTipTimer.Enabled = true;
            }
        }
        if (bStopIt)
        {
          HideToolTip();
        }
      }
      catch (Exception exception)
      {
        HostUtils.ExceptionReport(exception);
        m_sLToolTip = string.Empty;
        m_sRToolTip = string.Empty;
        m_ToolTipIndex = InvalidItemIndex;
      }
    }

    /// <summary>
    /// Stops any pending tooltip, discarding its text, and hides a visible button tooltip.
    /// </summary>
    void HideToolTip()
    {
      StopToolTipTimer();
      ButtonToolTip.HideToolTip();
    }

    /// <summary>
    /// Stops the timer so each start shows at most one tooltip. The text is shown only if the hot
    /// item is still the one it was built for. The pending state is cleared either way.
    /// </summary>
    void ToolTipTimer_Tick(object sender, EventArgs e)
    {
      m_ToolTipTimer.Enabled = false;
      m_ToolTipTimer.Stop();
      // in case the mouse moved off the item before the timer fired
      if (m_HotItem == m_ToolTipIndex)
        ButtonToolTip.ShowToolTip(m_sLToolTip, m_sRToolTip, this, ItemRectangles[m_ToolTipIndex]);
      m_sLToolTip = string.Empty;
      m_sRToolTip = string.Empty;
      m_ToolTipIndex = InvalidItemIndex;
    }

    /// <summary>
    /// Clears the pending text and index along with stopping, so a tick that is already queued
    /// finds nothing to show.
    /// </summary>
    void StopToolTipTimer()
    {
      m_ToolTipTimer.Stop();
      m_sLToolTip = string.Empty;
      m_sRToolTip = string.Empty;
      m_ToolTipIndex = InvalidItemIndex;
    }

    #endregion

    /// <summary>
    /// The hook lets Shift and Control presses update the cursor through KeyUpDownSetCursor even
    /// when this control lacks keyboard focus. KeyDown and KeyUp fire only with focus.
    /// </summary>
    void ToolBarControl_MouseEnter(object sender, EventArgs e)
    {
      m_bMouseEnter = true;
      RhInteropServices.SetKeyboardHook(new Action(KeyUpDownSetCursor));
    }

    /// <summary>
    /// Passes null to SetKeyboardHook in place of the MouseEnter callback. Called before any action
    /// that moves focus or starts a drag.
    /// </summary>
    void UnhookKeyboard()
    {
      RhInteropServices.SetKeyboardHook(null);
    }

    #region OnMouse
    /// <summary>
    /// The hot item is reset to Normal unless a menu or cascaded popup is open, so a button that
    /// opened one stays drawn pressed. Then hot tracking, the tooltip and any pending cascade are
    /// cleared.
    /// </summary>
    void ToolBarControl_MouseLeave(object sender, EventArgs e)
    {
      m_bMouseEnter = false;
      UnhookKeyboard();
      DrawItem(m_HotItem);
      var tbi = m_bMenuShown || InvalidItemIndex != m_iCascadeToolBarPoppedUp || null == EmbeddedToolBar ? null : EmbeddedToolBar.ItemFrom(m_HotItem);
      if (null != tbi)
      {
        tbi.State = VisualStyles.PushButtonState.Normal;
        DrawItem(m_HotItem);
      }
      m_HotItem = InvalidItemIndex;
      HideToolTip();
      StopCascadeTimer();
    }

    void DrawErrorBitmap(System.Drawing.Graphics g, System.Drawing.Rectangle r)
    {
      // The medium error image is the default. The small or large image is chosen to match the
      // toolbar bitmap size setting, and it is drawn unscaled at the rectangle's top-left.
      Image errorImage = Toolbars.Properties.Resources.error_normal;
      if (RuiSettings.ToolBar == BitmapCollections.CollectionImageSize.Small)
      {
        errorImage = Toolbars.Properties.Resources.error_small;
      }
      else
      {
        if (RuiSettings.ToolBar == BitmapCollections.CollectionImageSize.Large)
        {
          errorImage = Toolbars.Properties.Resources.error_large;
        }
      }
      g.DrawImage(errorImage, r.Location);
    }

    /// <summary>
    /// True only when at least two rectangles exist and all share the first one's left edge.
    /// DrawItem then left-aligns text-only buttons instead of centring them.
    /// </summary>
    private bool IsSingleColumn
    {
      get
      {
        if (m_ItemRects == null || m_ItemRects.Count < 2)
          return false;
        var s = m_ItemRects[0].Left;
        return m_ItemRects.All(ir => ir.Left == s);
      }
    }

    /// <summary>
    /// Repaints one item immediately outside of OnPaint, using CreateGraphics. The chevron index
    /// uses m_rChevron. An out-of-range index leaves an empty rectangle, which the inner DrawItem
    /// rejects. Unlike OnPaint, a background brush is passed so the item's old look is erased
    /// first.
    /// </summary>
    private void DrawItem(int index)
    {
      using (System.Drawing.Graphics g = CreateGraphics())
      {
        Rectangle r = Rectangle.Empty;

        if (ChevronItemIndex == index)
        {
          r = m_rChevron;
        }
        else
          if (null != m_ItemRects && index >= 0 && index < m_ItemRects.Count)
        {
          r = m_ItemRects[index];
        }

        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

        using(Brush bkBrush = CreateDrawItemBackgroundBrush())
          DrawItem(g, index, r, bkBrush);
      }
    }

    /// <summary>
    /// Draws one item in rectangle r. r_border, one pixel larger, is used for erasing and the
    /// button frame, and r_tight, one pixel smaller, bounds the drop-down triangle. Any state other
    /// than Normal counts as hot. Drop-down buttons split into a body and a lower-right triangle
    /// that are drawn hot or pressed separately, depending on whether the pointer is over the
    /// triangle.
    /// </summary>
    void DrawItem(System.Drawing.Graphics g, int index, Rectangle r, Brush backgroundBrush)
    {
      // Zero-size rectangles come from out-of-range indexes in DrawItem(int) and from zero-width
      // separators in flow mode, and draw nothing.
      if (null == g || r.Width < 1 || r.Height < 1)
        return;

      if (ChevronItemIndex == index)
      {
        DrawChevron(g, r, m_bMouseEnter && r.Contains(PointToClient(Cursor.Position)), backgroundBrush);
        return;
      }
      // Inflate(1, 1) grows the rectangle by one pixel on each side. Example: (10,10,32,32)
      // becomes (9,9,34,34), and r_tight becomes (11,11,30,30).
      Rectangle r_border = r;
      r_border.Inflate(1, 1);
      Rectangle r_tight = r;
      r_tight.Inflate(-1, -1);
      if (null != backgroundBrush)
        g.FillRectangle(backgroundBrush, r_border);
      ToolBarItem tbi = null;
      if (null != EmbeddedToolBar && index >= 0 && index < EmbeddedToolBar.Count)
        tbi = EmbeddedToolBar[index];
      if (null == tbi)
        return;
      bool bHot = (VisualStyles.PushButtonState.Normal != tbi.State);
      bool bMouseOverDropDownArrow = false;
      if (bHot && tbi.WillDisplayDropDown)
        bMouseOverDropDownArrow = IsMouseOverDropDownArrow(tbi, r, PointToClient(Cursor.Position));
      bool bLinkedStyleForSure = false;
      bool bMouseOverGraphicsPath = false;
      if (tbi.IsButton)
      {
        // Only hot or pressed buttons get a frame. Normal buttons show just the bitmap, the text
        // and the drop-down decoration.
        if (VisualStyles.PushButtonState.Normal != tbi.State)
        {
          // Draw the button background
          if (!tbi.WillDisplayDropDown)
            ButtonRenderer.DrawButton(g, r_border, tbi.State, false);
          else
            if (bMouseOverDropDownArrow)
          {
            // Pointer on the triangle: the body is drawn normal and the triangle path in the
            // item's state, and bLinkedStyleForSure makes the bitmap pass redraw that triangle
            // over the bitmap.
            ButtonRenderer.DrawButton(g, r_border, VisualStyles.PushButtonState.Normal, true);
            if (InitLinkedGraphicsPath(r_tight, bHot, true))
            {
              bLinkedStyleForSure = true;
              ButtonRenderer.DrawButton(g, r_border, m_GraphicsPath, tbi.State);
            }
          }
          else
          {
            // Pointer on the body: the body is drawn in the item's state with the triangle
            // outlined as hot. The outline is drawn again after the bitmap so the bitmap does not
            // cover it.
            ButtonRenderer.DrawButton(g, r_border, tbi.State, true);
            if (InitLinkedGraphicsPath(r_tight, bHot, true))
            {
              bMouseOverGraphicsPath = true;
              ButtonRenderer.DrawButtonEdge(g, m_GraphicsPath, VisualStyles.PushButtonState.Hot);
            }
          }
        }
      }
      if (tbi.IsSeparator)
      {
        Point pt0 = new Point(r.Left, r.Top);
        // The gradient runs from transparent at the top-left corner to the text colour at the
        // centre. TileFlipXY mirrors it past the centre, so the line fades out at both ends.
        Point pt1 = new Point(r.Left + (r.Width / 2), r.Top + (r.Height / 2));
        using (LinearGradientBrush brush = new LinearGradientBrush(pt0, pt1, Color.Transparent, Color.FromArgb(200, RhUiColors.TabText)))
        {
          brush.WrapMode = WrapMode.TileFlipXY;
          // A separator wider than tall gets a horizontal line through its middle, otherwise a
          // vertical one. Example: (0,0,40,6) gives a 0.8-pixel-thick bar starting at x = 2, y =
          // 2.5, 38 pixels long.
          if (r.Height < r.Width)
          {
            float y = r.Y + (r.Height / 2f);
            RectangleF rl = new RectangleF(r.Left + 2, y - 0.5f, r.Width - 2, 0.8f);
            g.FillRectangle(brush, rl);
          }
          else
          {
            float x = r.X + (r.Width / 2f);
            RectangleF rl = new RectangleF(x - 0.5f, r.Top + 2, 0.8f, r.Height - 2);
            g.FillRectangle(brush, rl);
          }
        }
      }
      else
      {
        if (tbi.IsButton)
        {
          // Bitmap and collection ids come back through out parameters. An empty collection id
          // means the bitmap belongs to the toolbar's own file.
          Guid idCollection, idBitmap;
          tbi.GetBitmapMacroId(out idCollection, out idBitmap);
          // The content area shrinks by the configured button borders on each side, so the bitmap
          // and text sit inside the frame.
          r.Inflate(-1 * RuiSettings.ToolBarButtonBorders(true).Width, -1 * RuiSettings.ToolBarButtonBorders(true).Height);
          if (ToolBarItemDisplayStyle(tbi) != RuiSettings.ItemDisplayStyle.Text)
          {
            // With no bitmap assigned, the error image appears only if the button has a macro. A
            // button with neither a bitmap nor a macro draws nothing here.
            if (Guid.Empty == idBitmap)
            {
              // Define it, but like Rhino, show nothing
              if (Guid.Empty != tbi.LeftMacroId || Guid.Empty != tbi.RightMacroId)
              {
                DrawErrorBitmap(g, r);
              }
            }
            else
            {
              // The bitmap may live in another RUI file. That file is looked up by collection id,
              // and a failed lookup or failed draw shows the error image.
              RuiFile file = (idCollection == Guid.Empty || idCollection == EmbeddedToolBar.File.ID) ? EmbeddedToolBar.File : RuiEnvironment.GetRuiFile(idCollection);
              if (null == file || !file.Bitmaps.DrawBitmap(idBitmap, g, r))
              {
                DrawErrorBitmap(g, r);
              }
              else
                if (bLinkedStyleForSure) // Must shave off arrow part of button
              {
                // The triangle is drawn again over the bitmap so the drop-down area stays visible
                // while the pointer is on it.
                ButtonRenderer.DrawButton(g, r_border, m_GraphicsPath, tbi.State);
                // Draw "DarkerOut" hot bitmap
                DrawHotTriangle(tbi, g, r.Location, idBitmap);
              }
            }
          }

          if (bMouseOverGraphicsPath)
            ButtonRenderer.DrawButtonEdge(g, m_GraphicsPath, VisualStyles.PushButtonState.Hot);

          // Text-bearing styles are BitmapAndText and Text. In BitmapAndText the text starts after
          // the bitmap width plus 2 pixels. In Text the rectangle grows back out by the border
          // width on both sides.
          if (ItemWillDisplayText(tbi))
          {
            string s = tbi.ButtonTextString;
            if (!string.IsNullOrEmpty(s))
            {
              Rectangle rText = r;
              // DrawTextStringFormat is one static instance shared by every control, so its
              // alignment is saved here and restored after drawing.
              var savedAlignment = DrawTextStringFormat.Alignment;
              if (ToolBarItemDisplayStyle(tbi) == RuiSettings.ItemDisplayStyle.BitmapAndText)
              {
                rText.X += RuiSettings.ToolBarBitmapSize(true).Width + 2;
                rText.Width -= RuiSettings.ToolBarBitmapSize(true).Width + 2;
              }
              else
              {
                // When there is only text, expand outwards for more room
                rText.X -= RuiSettings.ToolBarButtonBorders(true).Width;
                rText.Width += RuiSettings.ToolBarButtonBorders(true).Width * 2;
                DrawTextStringFormat.Alignment = IsSingleColumn ? StringAlignment.Near : StringAlignment.Center; // Center for "JitterFix", but left if only 1 column
              }
              g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
              g.DrawString(s, Fonts.NormalFont, RhUiBrushes.TabText, rText, DrawTextStringFormat);
              DrawTextStringFormat.Alignment = savedAlignment;
            }
          }

          // Decorates the drop-down corner of buttons that are not hot. DrawLinkedStyleDecoration
          // returns immediately for hot items, which got their triangle above.
          DrawLinkedStyleDecoration(g, tbi, r, bHot, bMouseOverDropDownArrow);

          // A disabled control dims each button with a half-transparent wash in the control's
          // start gradient colour.
          if (!Enabled)
          {
            using (Brush dull = new SolidBrush(Color.FromArgb(128, RhUiColors.ControlCollectionStartGradient)))
            {
              g.FillRectangle(dull, r);
            }
          }
        }
      }
    }
    #region draw hot triangle glyph
    /// <summary>
    /// Draws the button's bitmap faded into the triangle area only. The bitmap is rendered at 60%
    /// alpha into the scratch bitmap, then drawn clipped to m_GraphicsPath, and finally the
    /// triangle's edge is drawn in the item's state. The caller has to have built m_GraphicsPath
    /// for this button already. Failures are reported rather than thrown so one bad bitmap does not
    /// stop painting.
    /// </summary>
    void DrawHotTriangle(ToolBarItem item, System.Drawing.Graphics g, Point pt, Guid idBitmap)
    {
      try
      {
        var szBitmap = RuiSettings.ToolBarBitmapSize(true);
        // The scratch bitmap is kept between calls and replaced only when the configured bitmap
        // size changes.
        if (null != m_TriBitmap && m_TriBitmap.Size != szBitmap)
        {
          m_TriBitmap.Dispose();
          m_TriBitmap = null;
        }
        if (null == m_TriBitmap)
        {
          m_TriBitmap = new Bitmap(szBitmap.Width, szBitmap.Height, PixelFormat.Format32bppPArgb);
        }
        // The source bitmap comes from the toolbar's own file and is looked up by the configured
        // size and bitmap id. A null result skips the triangle.
        if (null != m_TriBitmap)
        {
          // NOTE: extracted bitmaps are cached 
          // so this isn't as deadly as it looks.
          var bmp = EmbeddedToolBar.File.Bitmaps.CachedExtractedBitmap(RuiSettings.ToolBar, idBitmap);
          if (null != bmp)
          {
            using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(m_TriBitmap))
            {
              // Start with all-transparent background no matter what 
              // is drawn otherwise. This creates a clean slate for 
              // drawing to happen.
              gr.Clear(Color.FromArgb(0, SystemColors.Control));

              using (ImageAttributes ia = new ImageAttributes())
              {
                ColorMatrix cm = new ColorMatrix();
                // Matrix33 scales the alpha channel, so every pixel keeps its colour at 0.6 of its
                // original opacity.
                cm.Matrix33 = 0.6f;
                gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
                ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                gr.DrawImage(bmp, new Rectangle(0, 0, szBitmap.Width, szBitmap.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, ia);

                // The caller's clip is restored after the triangle is drawn, so later drawing in
                // the same Graphics is not clipped to the triangle.
                var saveClip = g.Clip;
                using (var region = new Region(m_GraphicsPath))
                {
                  g.Clip = region;
                  g.DrawImageUnscaled(m_TriBitmap, pt);
                  g.Clip = saveClip;
                }
              }
              ButtonRenderer.DrawButtonEdge(g, m_GraphicsPath, (null == item ? VisualStyles.PushButtonState.Hot : item.State));
            }
          }
        }
      }
      catch (Exception exception)
      {
        HostUtils.ExceptionReport(exception);
      }
    }
    #endregion

    /// <summary>
    /// Hot draws a button frame, otherwise the brush (if any) erases the area. The chevron image is
    /// centred on the m_rChevron field rather than on r. In the calls shown both are the same
    /// rectangle.
    /// </summary>
    void DrawChevron(Graphics g, Rectangle r, bool bHot, Brush brush)
    {
      if (null != g && !r.IsEmpty)
      {
        if (bHot)
        {
          System.Windows.Forms.ButtonRenderer.DrawButton(g, r, VisualStyles.PushButtonState.Hot);
        }
        else
          if (null != brush)
        {
          g.FillRectangle(brush, r);
        }
        RhUiUtils.DrawImageCentered(g, RhUiBitmaps.ChevronBitmap, m_rChevron);
      }
    }

    /// <summary>
    /// Clears the previous press, ignores presses inside a hidden popup, and records the pressed
    /// item and mode. It then opens the chevron menu, opens the button editor, shows a cascade, or
    /// starts a drag, depending on where and how the press happened.
    /// </summary>
    void ToolBarControl_MouseDown(object sender, MouseEventArgs e)
    {
      UnhookKeyboard();

      ClearMouseDownFlags();
      m_bMenuShown = false;
      Control popup = ControlPopUp;
      if (null != popup && !popup.Visible)
        return;

      // The middle button is used only when not docked, in zoom mode, which blocks editing and
      // dragging. Otherwise only left and right presses are handled.
      bool bMouseDownMode_IsZoomMode = MouseButtons.Middle == e.Button && null == DockBar;

      if (false == bMouseDownMode_IsZoomMode && MouseButtons.Left != e.Button && MouseButtons.Right != e.Button)
        return;

      // Only set the current hot item when LeftButton was pressed 
      int hotItem = m_HotItem;
      // The pressed item also becomes the hot item. The previously hot item, if different, is
      // reset to Normal so two items are not drawn hot.
      m_HotItem = m_MouseDownOnItem = ItemIndexFromPoint(e.Location);
      if (hotItem != m_HotItem)
      {
        var tbi = (null == EmbeddedToolBar) ? null : EmbeddedToolBar.ItemFrom(hotItem);
        if (null != tbi)
        {
          tbi.State = VisualStyles.PushButtonState.Normal;
        }
      }
      m_MouseDownMode = GetMouseDownMode(e);
      if (m_MouseDownOnItem == ChevronItemIndex)
      {
        if (null != ItemRectangles)
        {
          ClearMouseDownFlags();
          // The chevron menu gets the number of laid-out rectangles along with the toolbar and
          // chevron rectangle.
          ToolBarAndGroupMenu.MainMenu.DisplayToolBarControlMenu(false, null, this, EmbeddedToolBar, null, m_rChevron, ItemRectangles.Count);
          Refresh();
        }
      }
      else
        if (m_MouseDownOnItem >= 0)
      {
        MouseDownMode m = GetMouseDownMode(e);
        if (MouseDownMode.Edit == m && !InMouseOverTabMode && !bMouseDownMode_IsZoomMode)
        {
          // NOTE (again) EditItem causes Refresh to happen too
          int iEditOn = m_MouseDownOnItem;
          // The index is copied first because ClearMouseDownFlags resets m_MouseDownOnItem, and
          // EditItem needs it.
          ClearMouseDownFlags();
          EditItem(iEditOn);
        }
        else
        {
          var tbi = (null == EmbeddedToolBar) ? null : EmbeddedToolBar.ItemFrom(m_MouseDownOnItem);
          if (null != tbi)
          {
            tbi.State = VisualStyles.PushButtonState.Pressed;
          }
          DrawItem(m_MouseDownOnItem); // draw in pressed state
          // Macro presses, and any press in tab mode, open a drop-down item's linked toolbar.
          // Non-drop-down items are left pressed until MouseUp runs their macro.
          if (InMouseOverTabMode || MouseDownMode.LeftMacro == m || MouseDownMode.RightMacro == m)
          {
            if (null != tbi && tbi.WillDisplayDropDown)
            {
              var tb_linked = tbi.LinkedToolBar;
              if (null != tb_linked)
              {
                string macro = string.Empty;
                var r = m_ItemRects[m_MouseDownOnItem];
                // On the triangle the macro is left null, so the linked toolbar opens at once. On
                // the body the left or right macro is used, matching the mode.
                var button_macro = IsMouseOverDropDownArrow(tbi, r, e.Location) ? null : MouseDownMode.LeftMacro == m ? tbi.LeftMacro : tbi.RightMacro;
                if (null != button_macro)
                {
                  macro = button_macro.Script;
                }

                // Ignore pop up initiated collapsed with MouseDown event
                if (!(m_OnPopUpGroupWithMouseDownButton == e.Button && m_OnPopUpGroupWithMouseDown > 0 && Environment.TickCount - m_OnPopUpGroupWithMouseDown < RuiSettings.CascadeDelay))
                {
                  // With no macro the linked toolbar opens immediately. With a macro it opens only
                  // after the cascade delay and only if the button is still held, so a quick click
                  // runs the macro instead.
                  if (string.IsNullOrEmpty(macro))
                  { // show linked toolbar
                    CascadeNow(m_HotItem, tb_linked);
                  }
                  else
                  { // show linked toolbar after delay
                    Cascade(m_HotItem, tb_linked);
                  }
                }
              }
            }
          }
          else
          {
            // Drag modes begin a drag, except in middle-button zoom mode. Any other press, such as
            // Edit in tab mode, is discarded.
            if (MouseDownModeIsDragMode && !bMouseDownMode_IsZoomMode)
            {
              StartDragDrop(e);
            }
            else
            {
              ClearMouseDownFlags();
            }
          }
        }
      }
      else
      {
        // A right-click on empty space opens the group's context menu, but only in a group that is
        // neither a sidebar nor the most recently used sidebar.
        if (InvalidItemIndex == m_MouseDownOnItem && MouseButtons.Right == e.Button && ClientRectangle.Contains(e.Location))
        {
          var tbgc = GroupControl;
          if (null != tbgc)
          {
            if (null != tbgc.EmbeddedToolBarGroup)
            {
              if (false == tbgc.IsMRUSideBar)
              {
                if (false == tbgc.IsSideBar)
                {
                  var guidActive = tbgc.EmbeddedToolBarGroup.ActiveGroupItem;
                  var cm = new ToolbarContextMenu(tbgc, guidActive);
                  Rectangle r = new Rectangle(PointToScreen(e.Location), new Size(1, 1));
                  tbgc.ShowContextMenu(cm, r, true);
                }
              }
            }
          }
        }
        else
          if (null != ToolBarPopUp && null != ToolBarPopUp.ToolStripDropDown && ToolBarPopUp.ToolStripDropDown.AutoClose == false)
        {
          // In a popup that does not auto-close, a click on empty space closes it.
          ToolBarPopUp.ToolStripDropDown.Close();
        }
      }
    }

    void ToolBarControl_MouseUp(object sender, MouseEventArgs e)
    {
      // The release of the synthesized press is ignored for CascadeDelay milliseconds, so the
      // press that opened a popup does not also click a button in it.
      if (m_OnPopUpGroupWithMouseDownButton == e.Button
        && m_OnPopUpGroupWithMouseDown > 0
        && Environment.TickCount - m_OnPopUpGroupWithMouseDown < RuiSettings.CascadeDelay)
        return;

      UnhookKeyboard();

      // Resets any drag or modifier cursor left from the press or drag.
      Cursor = System.Windows.Forms.Cursors.Default;

      // The press state is copied before ClearMouseDownFlags wipes it, because the drop and click
      // logic below still need it.
      int iCascadeToolBarPoppedUp = m_iCascadeToolBarPoppedUp;
      MouseDownMode mouseDownMode = m_MouseDownMode;
      int mouseDownOnItem = m_MouseDownOnItem;
      bool bMouseDownIsDragging = m_MouseDownIsDragging;

      ClearMouseDownFlags();

      // The release position is hit-tested fresh. A click counts only if it matches the pressed
      // item.
      m_HotItem = ItemIndexFromPoint(e.Location);

      // The synthesized-press timestamp is consumed here so it affects only one release.
      int nOnPopUpGroupWithMouseDown = m_OnPopUpGroupWithMouseDown;
      m_OnPopUpGroupWithMouseDown = 0;
      // After a synthesized press, releasing over any item selects that item even though the press
      // happened elsewhere.
      if (nOnPopUpGroupWithMouseDown > 0 || MouseButtons.None != m_OnPopUpGroupWithMouseDownButton)
      {
        if (m_HotItem >= 0)
          mouseDownOnItem = m_HotItem;
      }
      m_OnPopUpGroupWithMouseDownButton = MouseButtons.None;
      bool bParentForm = null != ParentForm;

      // A drag ends in a drop that matches the press mode. No drop happens in tab mode.
      if (bMouseDownIsDragging)
      {
        if (!InMouseOverTabMode)
        {
          // handle drop
          if (mouseDownMode == MouseDownMode.Copy)
            DropCopyItem(mouseDownOnItem, e);
          else if (mouseDownMode == MouseDownMode.Link)
            DropLinkItem(mouseDownOnItem, e);
          else if (mouseDownMode == MouseDownMode.Move)
            DropMoveItem(mouseDownOnItem, e);
        }
      }
      else
      {
        var tbi = (null == EmbeddedToolBar) ? null : EmbeddedToolBar.ItemFrom(mouseDownOnItem);
        if (null != tbi)
        {
          tbi.State = VisualStyles.PushButtonState.Normal;
        }
        // A click requires the release to land on the item that was pressed. Releasing elsewhere
        // only restores its Normal state.
        if ( null != tbi && mouseDownOnItem == m_HotItem )
        {
          // Left releases may run macros. A middle release may run one only after a synthesized
          // popup press.
          bool bAllowRunMacro =
            MouseButtons.Left == e.Button || nOnPopUpGroupWithMouseDown > 0 && MouseButtons.Middle == e.Button;

          // CascadeNow resets the recorded mode to Invalid. Unless this item's own cascade popped
          // up, the release's buttons and modifiers then supply the mode.
          if (mouseDownMode == MouseDownMode.Invalid && iCascadeToolBarPoppedUp != mouseDownOnItem)
          {
            mouseDownMode = GetMouseDownMode(e); // Simulates showing linked style toolbar menu with a Left/Middle/Right click
          }

          // Because && binds tighter than ||, this reads as (allowed and LeftMacro) or (right
          // button and RightMacro).
          if (bAllowRunMacro && MouseDownMode.LeftMacro == mouseDownMode || MouseButtons.Right == e.Button && MouseDownMode.RightMacro == mouseDownMode)
          {
            // Prevent double click to count as two button clicks in the toolbar
            m_HotItem = InvalidItemIndex;
            // Inside a form, a click only raises ToolBarItemClickedInForm. It runs no macro and
            // does not update the most recently used list.
            if (bParentForm)
            {
              if (null != ToolBarItemClickedInForm)
                ToolBarItemClickedInForm(this, tbi, e.Button);
            }
            else
            {
              if (!tbi.IsSeparator)
              {
                if (null != ToolBarItemClicked)
                  ToolBarItemClicked(this, tbi, e.Button);
                // A right-click uses the right macro, otherwise the left.
                Macro macro = (MouseDownMode.RightMacro == mouseDownMode) ? tbi.RightMacro : tbi.LeftMacro;
                if (null != macro)
                {
                  // Inside a popup opened from a Normal-linked item, that item gets a copy with
                  // the clicked button's macro ids, applied with ModifyItem on its parent toolbar.
                  var popToTopItem = (null == ToolBarPopUp) ? null : ToolBarPopUp.FloatToTop;
                  if (null != popToTopItem && popToTopItem.LinkStyle == ToolbarItemLinkStyle.Normal)
                  {
                    var tbi1 = new ToolBarItem(popToTopItem);
                    tbi1.LeftMacroId = tbi.LeftMacroId;
                    tbi1.RightMacroId = tbi.RightMacroId;
                    popToTopItem.ParentItem.ModifyItem(popToTopItem.ID, tbi1);
                  }
                }
                else
                {
                  // The button has no macros at all, so let the user set one up.
                  if ((MouseDownMode.RightMacro == mouseDownMode ? tbi.LeftMacro : tbi.RightMacro) == null)
                  {
                    EditItem(mouseDownOnItem);
                  }
                }
                // Every click outside the most recently used sidebar is recorded there. Clicks on
                // that sidebar's own buttons are not added back to it.
                if (!IsTheMRUToolbar())
                {
                  // Remember to add all clickable items to the most recently used toolbar
                  // even ones that were added to it from an external RUI file import,
                  // but _don't_ add anything from an MRU sidebar to itself.
                  RuiEnvironment.MRUToolBarFile.AddMRUToolbarItem(tbi);
                }
                Utilities.RunScript(this, macro, false);
              } // not separator
            }
          }
        }
      }

      // Focus goes back to the main window unless a menu or cascaded popup is still open and needs
      // keyboard input.
      Refresh();
      if (!m_bMenuShown && iCascadeToolBarPoppedUp < 0)
      {
        // Tell Rhino to stop hijacking keyboard input for accelerators
        RhinoApp.SetFocusToMainWindow();
      }
    }

    bool IsTheMRUToolbar()
    {
      return null != GroupControl && GroupControl.IsMRUSideBar;
    }

    /// <summary>
    /// Runs only while this control has focus. Otherwise the MouseEnter keyboard hook provides the
    /// same cursor update.
    /// </summary>
    void ToolBarControl_KeyUpDown(object sender, KeyEventArgs e)
    {
      if (Keys.ControlKey == e.KeyCode || Keys.ShiftKey == e.KeyCode)
      {
        HideToolTip();
        KeyUpDownSetCursor();
      }
    }
    void ToolBarControl_MouseMove(object sender, MouseEventArgs e)
    {
      // During a drag the target under the pointer decides the cursor and the drag image's look.
      // Link needs a button and a different toolbar. Copy and Move reject the toolbar the dragged
      // item links to. Any group control counts as valid.
      if (m_MouseDownIsDragging && null != EmbeddedToolBar )
      {
        ToolBarControl tbc;
        ToolBarGroupControl tbgc;
        //Get the toolbar the mouse is hovering over
        var tb = ToolBarFromMousePoint(e, out tbc, out tbgc);
        bool bIsOverValidToolBar = null != tb;
        if (bIsOverValidToolBar)
        {
          var tbi = EmbeddedToolBar.ItemFrom(m_MouseDownOnItem);
          if (null != tbi)
          {
            Cursor = MouseDownCursor;
            if (m_MouseDownMode == MouseDownMode.Link)
            {
              bIsOverValidToolBar = tbi.IsButton && EmbeddedToolBar.ID != tb.ID;
            }
            else
              if (m_MouseDownMode == MouseDownMode.Copy || m_MouseDownMode == MouseDownMode.Move)
            {
              bIsOverValidToolBar = tbi.LinkedToolBarId != tb.ID; // You can't add a toolbar to itself as part of a drag.
            }
          }
        }
        else
          if (null != tbgc)
        {
          Cursor = MouseDownCursor;
          bIsOverValidToolBar = true; //Item is being dragged to the group control
        }
        else
          if (!InMouseOverTabMode)
        {
          // Away from any target, a Move shows the delete cursor, because DropMoveItem offers to
          // delete the item when it is dropped on nothing.
          if (m_MouseDownMode == MouseDownMode.Move && null != ToolbarCursors.Delete)
            Cursor = ToolbarCursors.Delete;
          else
            Cursor = MouseDownCursor;
        }
        if (null != m_MouseDownDragImage)
        {
          if (!bIsOverValidToolBar)
          {
            // A second hit test 5 pixels to the right lets the drag image show a valid target
            // across small gaps between controls.
            MouseEventArgs e1 = new MouseEventArgs(e.Button, e.Clicks, e.X + 5, e.Y, e.Delta);
            tb = ToolBarFromMousePoint(e1, out tbc, out tbgc);
            bIsOverValidToolBar = null != tb;
          }
          // Over a valid target the image uses the configured drag opacity. Otherwise it is fully
          // opaque and shows the delete symbol.
          m_MouseDownDragImage.Opacity = (bIsOverValidToolBar ? RuiSettings.DragOpacity : 1.0);
          m_MouseDownDragImage.PaintDeleteSymbol = !bIsOverValidToolBar;
          SetMouseDownDragImageLocation(e);
        }
      }
      else
      {
        // Without a drag, the cursor shows the current Shift and Control state, except in tab
        // mode.
        bool bShift = RhInteropServices.GetKeyState(Keys.ShiftKey).IsPressed;
        bool bCtrl = RhInteropServices.GetKeyState(Keys.ControlKey).IsPressed;
        System.Windows.Forms.Cursor c = null;
        if ( !InMouseOverTabMode)
        {
          if (bShift && bCtrl)
            c = ToolbarCursors.ShiftCtrl;
          else
            if (bShift)
            c = ToolbarCursors.Shift;
          else
            if (bCtrl)
            c = ToolbarCursors.Ctrl;
        }
        Cursor = c ?? DefaultCursor;
        int hotItem = m_HotItem;
        // The previous hot item is reset to Normal when the pointer leaves it, before the new one
        // is marked.
        m_HotItem = ItemIndexFromPoint(e.Location);
        if ( hotItem != m_HotItem && null != EmbeddedToolBar)
        {
          var tbi = EmbeddedToolBar.ItemFrom(hotItem);
          if (null != tbi)
          {
            tbi.State = VisualStyles.PushButtonState.Normal;
          }

        }
        bool bDropDownArrowIsHotOld = m_bDropDownArrowIsHot;
        if (m_HotItem >= 0 && null != m_ItemRects && m_HotItem < m_ItemRects.Count)
        {
          var tbi = (null != EmbeddedToolBar) ? EmbeddedToolBar.ItemFrom(m_HotItem) : null;
          if(null != tbi)
          {
            // Show the item as "Pressed" instead of "Hot" while a mouse down is pending.
            m_bDropDownArrowIsHot = IsMouseOverDropDownArrow(tbi, m_ItemRects[m_HotItem], e.Location);
            // A pending press keeps the item under the pointer drawn pressed rather than hot.
            tbi.State = (MouseDownMode.Invalid == m_MouseDownMode) ? VisualStyles.PushButtonState.Hot : VisualStyles.PushButtonState.Pressed;
            // Handle cascade on MouseMove
            if (0 != (int)e.Button && tbi.WillDisplayDropDown && !m_CascadeTimer.Enabled && this.Parent as ToolBarPopUpUserControl != null)
            {
              // Inside a ToolBarPopUpUserControl, a held button over a drop-down item starts a
              // delayed cascade. This happens only for macro presses or in tab mode, and only if
              // no cascade is already timing.
              if (InMouseOverTabMode || MouseDownMode.LeftMacro == m_MouseDownMode || MouseDownMode.RightMacro == m_MouseDownMode)
              {
                var tb_linked = tbi.LinkedToolBar;
                if (null != tb_linked)
                {
                  // Ignore pop up initiated collapsed with MouseDown event
                  if (!(m_OnPopUpGroupWithMouseDownButton == e.Button && m_OnPopUpGroupWithMouseDown > 0 && Environment.TickCount - m_OnPopUpGroupWithMouseDown < RuiSettings.CascadeDelay))
                  {
                    {
                      Cascade(m_HotItem, tb_linked);
                    }
                  }
                }
              }
            }
          }
        }
        // Both the old and new hot items are redrawn. Leaving all items also drops the tooltip and
        // any pending cascade.
        if (hotItem != m_HotItem)
        {
          DrawItem(hotItem);
          DrawItem(m_HotItem);
          if (m_HotItem < 0)
          {
            HideToolTip();
            StopCascadeTimer();
          }
          else
          {
            ShowToolTip();
          }
        }
        else
          if (bDropDownArrowIsHotOld != m_bDropDownArrowIsHot && m_HotItem >= 0)
        {
          if (m_HotItem >= 0)
          {
            ShowToolTip();
          }
          DrawItem(m_HotItem);
        }

        // Only the chevron has a standard tooltip. It is set only when the text changes, so
        // repeated moves do not restart it.
        string sHotTip = string.Empty;
        if (ChevronItemIndex == m_HotItem)
        {
          sHotTip = Localization.LocalizeString("Show more", 476);
        }

        string sOldTip = m_ToolTip.GetToolTip(this);
        if (!sHotTip.Equals(sOldTip, StringComparison.InvariantCultureIgnoreCase))
          m_ToolTip.SetToolTip(this, sHotTip);
      } // not m_MouseDownIsDragging
    }

    /// <summary>
    /// Drag modes map to their own cursors. A missing cursor resource falls back to SizeAll, while
    /// macro and Invalid modes, and tab mode, use the default cursor.
    /// </summary>
    Cursor MouseDownCursor
    {
      get
      {
        if (InMouseOverTabMode)
          return System.Windows.Forms.Cursors.Default;
        Cursor cursor = null;
        switch (m_MouseDownMode)
        {
          case MouseDownMode.Copy:
            cursor = ToolbarCursors.Copy;
            break;
          case MouseDownMode.Edit:
            cursor = ToolbarCursors.Ctrl;
            break;
          case MouseDownMode.Move:
            cursor = ToolbarCursors.Move;
            break;
          case MouseDownMode.Link:
            cursor = ToolbarCursors.Link;
            break;
          case MouseDownMode.LeftMacro:
          case MouseDownMode.RightMacro:
          case MouseDownMode.Invalid:
            return System.Windows.Forms.Cursors.Default;
        }
        return cursor ?? System.Windows.Forms.Cursors.SizeAll;
      }
    }

    /// <summary>
    /// Both modifiers held selects ShiftCtrl, then Shift alone, then Control alone. Otherwise, and
    /// in tab mode, the control's default cursor is used.
    /// </summary>
    Cursor KeyUpDownCursor
    {
      get
      {
        if (InMouseOverTabMode)
          return this.DefaultCursor;
        bool bShiftIsPressed = RhInteropServices.GetKeyState(Keys.ShiftKey).IsPressed;
        bool bCtrlIsPressed = RhInteropServices.GetKeyState(Keys.ControlKey).IsPressed;
        if (bShiftIsPressed & bCtrlIsPressed)
          return ToolbarCursors.ShiftCtrl;
        if (bShiftIsPressed)
          return ToolbarCursors.Shift;
        if (bCtrlIsPressed)
          return ToolbarCursors.Ctrl;
        return DefaultCursor;
      }
    }

    bool MouseDownModeIsDragMode
    {
      get
      {
        return (MouseDownMode.Link == m_MouseDownMode || MouseDownMode.Copy == m_MouseDownMode || MouseDownMode.Move == m_MouseDownMode);
      }
    }

    /// <summary>
    /// Resets the press mode, pressed item and drag flag together. The drag image window and its
    /// bitmap are disposed because a new one is built for each drag.
    /// </summary>
    void ClearMouseDownFlags()
    {
      m_MouseDownMode = MouseDownMode.Invalid;
      m_MouseDownOnItem = InvalidItemIndex;
      m_MouseDownIsDragging = false;
      if (null != m_MouseDownDragImage)
      {
        if (m_MouseDownDragImage.Visible)
          m_MouseDownDragImage.Hide();
        if (null != m_MouseDownDragImage.BackgroundImage)
          m_MouseDownDragImage.BackgroundImage.Dispose();
        m_MouseDownDragImage.BackgroundImage = null;
        m_MouseDownDragImage.Dispose();
        m_MouseDownDragImage = null;
      }
    }

    /// <summary>
    /// Finds the drop target toolbar under the pointer in screen space. Toolbar controls on the
    /// most recently used sidebar are excluded. Inside a form, rows of a tree view, list view or
    /// list box whose tag or item is a ToolBar also count. Elsewhere a group control's tab yields
    /// its toolbar, or its chevron is returned through the out parameter.
    /// </summary>
    ToolBar ToolBarFromMousePoint(MouseEventArgs e, out ToolBarControl tbc, out ToolBarGroupControl chevron)
    {
      chevron = null;
      //GetChildAtPoint doesn't work across floating processes, but WindowFromPoint and ChildWindowFromPointEx do.
      var p = RhInteropServices.WindowFromPoint(PointToScreen(e.Location));
      // The window under the pointer may be another control. Only a ToolBarControl gives both a
      // target control for index lookup and its toolbar.
      tbc = p as ToolBarControl; // The drag cursor target window must be a button tool bar control
      if (null != tbc && null != tbc.GroupControl)
      {
        if (tbc.GroupControl.IsMRUSideBar)
          tbc = null; // Disable dropping anything in an MRU toolbar
      }
      var tb = (null == tbc) ? null : tbc.EmbeddedToolBar; // which may be null
      if (null != ParentForm)
      {
        TreeView tv = p as TreeView;
        if (null != tv)
        {
          var node = tv.HitTest(p.PointToClient(PointToScreen(e.Location))).Node;
          tb = null == node ? null : node.Tag as ToolBar;
        }
        else
        {
          var lvw = p as ListView;
          if (null != lvw)
          {
            var item = lvw.HitTest(p.PointToClient(PointToScreen(e.Location))).Item;
            tb = null == item ? null : item.Tag as ToolBar;
          }
          else
          {
            var lb = p as ListBox;
            if (null != lb)
            {
              int index = lb.IndexFromPoint(p.PointToClient(PointToScreen(e.Location)));
              if (index >= 0 && index < lb.Items.Count)
              {
                tb = lb.Items[index] as ToolBar;
              }
            }
          }
        }
      }
      else
      {
        // The group control is consulted only when the pointer is not over a toolbar control.
        if (null == tb)
        {
          ToolBarGroupControl tbgc = p as ToolBarGroupControl;
          if (null != tbgc && null != tbgc.EmbeddedToolBarGroup)
          {
            int index = tbgc.ItemIndexFromPoint(tbgc.PointToClient(PointToScreen(e.Location)));
            if (ToolBarGroupControl.IsChevronIndex(index))
            {
              chevron = tbgc;
            }
            else
              if (index >= 0)
            {
              var item = tbgc.EmbeddedToolBarGroup.ItemFrom(index);
              if (null != item)
              {
                tb = item.ToolBar();
              }
            }
          }
        }
      }
      return tb;
    }

    /// <summary>
    /// Places the drag image so its right edge sits at the cursor hotspot. Example: pointer at
    /// screen (500,300), hotspot (0,0) and image width 32 give (468,300).
    /// </summary>
    void SetMouseDownDragImageLocation(MouseEventArgs e)
    {
      if (null != m_MouseDownDragImage)
      {
        Point pt = PointToScreen(e.Location);
        var cursor = System.Windows.Forms.Cursor.Current;
        if (null != cursor)
        {
          pt.X = pt.X - (cursor.HotSpot.X + m_MouseDownDragImage.Width); // show on left side
          pt.Y = pt.Y - (cursor.HotSpot.Y + 0);
        }
        m_MouseDownDragImage.Location = pt;
      }
    }

    /// <summary>
    /// Starts a drag for the pressed item. The most recently used sidebar never drags. A Link drag
    /// of a separator sets the drag flag but builds no image.
    /// </summary>
    void StartDragDrop(MouseEventArgs e)
    {
      UnhookKeyboard();
      // Hide any tool tip when dragging starts.
      HideToolTip();
      if (null != GroupControl && GroupControl.IsMRUSideBar) // NO DRAGGING or DELETING the MRU toolbar buttons
      {
        ClearMouseDownFlags();
        return;
      }
      if (false == m_MouseDownIsDragging && null != EmbeddedToolBar)
      {
        var tbItem = EmbeddedToolBar.ItemFrom(m_MouseDownOnItem);
        m_MouseDownIsDragging = (null != tbItem);
        if (m_MouseDownIsDragging && null != tbItem)
        {
          // Avoid creating drag image when MouseDownMode is link and item is separator.
          if (m_MouseDownMode != MouseDownMode.Link || tbItem.IsButton)
          {
            // The snapshot is taken at the item's laid-out size, with the item first set to
            // Normal, so the image shows the item unpressed.
            Rectangle r = ItemRectangles[m_MouseDownOnItem];
            Bitmap bmp = new Bitmap(r.Width, r.Height, PixelFormat.Format32bppPArgb);

            using (System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(bmp))
            {
              // Initialize the settings
              Rectangle r_tweek = new Rectangle(0, 0, r.Width, r.Height);
              gfx.SmoothingMode = SmoothingMode.AntiAlias;
              gfx.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
              gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
              gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
              using (var bkBrush = CreateDrawItemBackgroundBrush())
              {
                // Clear it
                gfx.FillRectangle(bkBrush, r_tweek);
                // Very important ...
                gfx.FillRectangle(Brushes.Transparent, r_tweek);
                tbItem.State = VisualStyles.PushButtonState.Normal;
                DrawItem(gfx, m_MouseDownOnItem, r_tweek, bkBrush);
              }
              // The live item is repainted in its current state after the snapshot.
              DrawItem(m_MouseDownOnItem); // redraw with current highlight
            }

            m_MouseDownDragImage = new ToolBarControlDragItemImage(bmp);
            SetMouseDownDragImageLocation(e);
            m_MouseDownDragImage.Show();
          }
        }
      }
    }
    #endregion

    #region RhinoDropEvents

    /// <summary>
    /// Data from a chevron menu item is accepted only if it comes from the same RUI file as this
    /// toolbar. A Link additionally needs a button from some other toolbar.
    /// </summary>
    private bool ValidDragAndDropData(DragAndDropToolBarChevronToolStripMenuItem item)
    {
      bool bValidDragAndDropData = false;
      if (item != null && item.m_ToolBarItem != null && EmbeddedToolBar != null && item.m_ToolBarItem.File == EmbeddedToolBar.File)
      {
        bValidDragAndDropData = true;
        if (item.m_MouseDownMode == MouseDownMode.Link)
        {
          if (!item.m_ToolBarItem.IsButton || item.m_ToolBarItem.ParentItem.ID == EmbeddedToolBar.ID)
            bValidDragAndDropData = false;
        }
      }
      return bValidDragAndDropData;
    }

    /// <summary>
    /// Returns the Macro carried in the drag data, or null when the data has none.
    /// </summary>
    private Macro DraggingMacro(DragEventArgs drgevent)
    {
      return drgevent.Data.GetData(typeof(Macro)) as Macro;
    }
  
    /// <summary>
    /// Handles drops from WinForms drag and drop. Chevron menu items move, copy or link by their
    /// recorded mode. Otherwise a dropped macro becomes a new button appended when over no item.
    /// Over a button, Shift sets its left macro, Control its right macro, and neither inserts a new
    /// button at that index. Errors are reported rather than thrown.
    /// </summary>
    protected override void OnDragDrop(DragEventArgs drgevent)
    {
      drgevent.Effect = DragDropEffects.None;
      var toolBarItemMenu = DragAndDropToolBarChevronToolStripMenuItem.FromDragEventArgs(drgevent);
      if (ValidDragAndDropData(toolBarItemMenu))
      {
        if (ToolBarControl.MouseDownMode.Move == toolBarItemMenu.m_MouseDownMode)
        {
          DragDropMoveItem(drgevent, toolBarItemMenu);
        }
        else
        {
          if (ToolBarControl.MouseDownMode.Copy == toolBarItemMenu.m_MouseDownMode)
          {
            // Copy inserts the dragged item at the index under the drop point.
            EmbeddedToolBar.AddItemAtIndex(toolBarItemMenu.m_ToolBarItem, ItemIndexFromPoint(PointToClient(new Point(drgevent.X, drgevent.Y))));
          }
          else
          {
            if (ToolBarControl.MouseDownMode.Link == toolBarItemMenu.m_MouseDownMode)
            {
              DragDropLinkItem(drgevent, toolBarItemMenu);
            }
          }
        }
      }
      else
      {
        // A dropped macro becomes a new button or is assigned to the button under the mouse.
        if (null != EmbeddedToolBar)
        {
          var macro = DraggingMacro(drgevent);
          try
          {
            if (null != macro)
            {
              int index = ItemIndexFromPoint(PointToClient(new Point(drgevent.X, drgevent.Y)));
              var tbi = EmbeddedToolBar.ItemFrom(index);
              ToolBarItem newItem;
              if (null == tbi)
              {
                using (newItem = new ToolBarItem())
                {
                  newItem.CreateID();
                  newItem.TextString = EmbeddedToolBar.NewItemName(string.Empty);
                  newItem.LeftMacroId = macro.ID;
                  EmbeddedToolBar.AddItem(newItem);

                }
              }
              else
              {
                // KeyState bit 4 is Shift and bit 8 is Control in WinForms drag events. Shift is
                // tested first, so with both held the left macro is replaced.
                if (4 == (drgevent.KeyState & 4)) // shift key 0x4 == Shift, 0x8 == Ctrl
                {
                  using (var tbiNew = tbi.Clone())
                  {
                    tbiNew.LeftMacroId = macro.ID;
                    EmbeddedToolBar.ModifyItem(tbi.ID, tbiNew);
                  }
                }
                else
                  if (8 == (drgevent.KeyState & 8)) // control key 0x4 == Shift, 0x8 == Ctrl
                {
                  using (var tbiNew = tbi.Clone())
                  {
                    tbiNew.RightMacroId = macro.ID;
                    EmbeddedToolBar.ModifyItem(tbi.ID, tbiNew);
                  }
                }
                else
                {
                  using (newItem = new ToolBarItem())
                  {
                    newItem.CreateID();
                    newItem.TextString = EmbeddedToolBar.NewItemName(string.Empty);
                    newItem.LeftMacroId = macro.ID;
                    EmbeddedToolBar.AddItemAtIndex(newItem, index);
                  }
                }
              }
            }
          }
          catch (Exception exception)
          {
            HostUtils.ExceptionReport(exception);
          }
        }
      }
    }

    /// <summary>
    /// Shows the effect that OnDragDrop would apply: Move, Copy or Link for valid chevron items,
    /// and Copy for any macro dropped on a toolbar.
    /// </summary>
    protected override void OnDragOver(DragEventArgs drgevent)
    {
      drgevent.Effect = System.Windows.Forms.DragDropEffects.None;
      var toolBarItemMenu = DragAndDropToolBarChevronToolStripMenuItem.FromDragEventArgs(drgevent);
      if (ValidDragAndDropData(toolBarItemMenu))
      {
        if (ToolBarControl.MouseDownMode.Move == toolBarItemMenu.m_MouseDownMode)
        {
          drgevent.Effect = System.Windows.Forms.DragDropEffects.Move;
        }
        else
        {
          if (ToolBarControl.MouseDownMode.Copy == toolBarItemMenu.m_MouseDownMode)
          {
            drgevent.Effect = System.Windows.Forms.DragDropEffects.Copy;
          }
          else
          {
            if (ToolBarControl.MouseDownMode.Link == toolBarItemMenu.m_MouseDownMode)
            {
              drgevent.Effect = System.Windows.Forms.DragDropEffects.Link;
            }
          }
        }
      }
      else
      {
        if (null != EmbeddedToolBar && null != DraggingMacro(drgevent))
        {
          drgevent.Effect = System.Windows.Forms.DragDropEffects.Copy;
        }
      }
    }
    #region drop copy item

    /// <summary>
    /// Handles the end of a Copy drag. A target in another file gets a clone whose macros and
    /// linked toolbar are imported into that file. One in the same file gets a clone with a new id.
    /// The copy lands at the pointer's index in the target control, or InvalidItemIndex when there
    /// is none. Copying into the toolbar the item links to is refused.
    /// </summary>
    void DropCopyItem(int iMouseDownOnItem, MouseEventArgs e)
    {
      if (null != EmbeddedToolBar)
      {
        ToolBarControl tbc;
        ToolBarGroupControl chevron;
        var tb = ToolBarFromMousePoint(e, out tbc, out chevron);
        if (null != tb)
        {
          var tbi = EmbeddedToolBar.ItemFrom(iMouseDownOnItem);
          if (null != tbi)
          {
            tbi.State = VisualStyles.PushButtonState.Normal;
            if (tb.File != EmbeddedToolBar.File || (null != chevron && null != chevron.EmbeddedToolBarGroup && chevron.EmbeddedToolBarGroup.File != EmbeddedToolBar.File))
            {
              // The import returns rows of ids. Row 0 holds the left macro and its library, row 1
              // the right macro and library, and row 2 the linked toolbar, all copied into the
              // clone.
              Guid[,] idArray = tb.File.ImportToolBarItemFromOtherFile(tbi);
              //'item' was imported, Create a local toolbar item from 'item'
              ToolBarItem newTBI = null;
              if (null != idArray && idArray.Length > 0)
              {
                newTBI = tbi.Clone();
                if (null != newTBI)
                {
                  newTBI.CreateID();
                  // The clone remembers the file and item it was imported from.
                  newTBI.m_ImportedFromFile = tbi.File.ID;
                  newTBI.m_ImportedFromItem = tbi.ID;
                  newTBI.TextString = tb.NewItemName(newTBI.TextString);
                  newTBI.LeftMacroId = idArray[0, 0];   //left
                  newTBI.LeftMacroLibraryId = idArray[0, 1];
                  if (idArray.Length > 1)
                  {
                    newTBI.RightMacroId = idArray[1, 0];   //right
                    newTBI.RightMacroLibraryId = idArray[1, 1];
                  }
                  if (idArray.Length > 2)
                  {
                    newTBI.LinkedToolBarId = idArray[2, 0];
                  }
                }
              }
              tbi = newTBI;
            }
            else
            {
              tbi = tbi.Clone();
              tbi.CreateID();
            }
            // Dropping onto this same toolbar inserts at the pointer's index within this control.
            if (null != tbi && tb.ID == EmbeddedToolBar.ID && tb.File.ID == EmbeddedToolBar.File.ID)
            {
              EmbeddedToolBar.AddItemAtIndex(tbi, ItemIndexFromPoint(e.Location));
            }
            else
              if (null != tbi && tb.ID == tbi.LinkedToolBarId && tb.File.ID == tbi.File.ID)
            {
              MessageBox.Show(this,
                              Localization.LocalizeString("Can not copy toolbar item into toolbar it is linked to", 196),
                              MessageBoxCaption,
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Exclamation);
            }
            else
              if (null != tbi)
            {
              int itemIndex = InvalidItemIndex;
              if (null != tbc)
              {
                itemIndex = tbc.ItemIndexFromPoint(tbc.PointToClient(PointToScreen(e.Location)));
              }
              tb.AddItemAtIndex(tbi, itemIndex);
            }
          }
        }
        else
          if (null != chevron)
        {
          MessageBox.Show(this, "Dropped on group chevron", "DropCopyItem", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
      }
    }
    #endregion

    #region drop move item
    /// <summary>
    /// Handles a Move dropped from a chevron menu item. Within this toolbar the item is reordered.
    /// Otherwise it is added here and deleted from its source. When it is the source's last item,
    /// the user is asked to copy instead, and then nothing is deleted.
    /// </summary>
    void DragDropMoveItem(DragEventArgs drgevent, DragAndDropToolBarChevronToolStripMenuItem drag_item)
    {
      if (ValidDragAndDropData(drag_item) && ToolBarControl.MouseDownMode.Move == drag_item.m_MouseDownMode)
      {
        int itemIndex = ItemIndexFromPoint(PointToClient(new Point(drgevent.X, drgevent.Y)));
        ToolBar from_tb = drag_item.m_ToolBarItem.ParentItem;
        if (from_tb == EmbeddedToolBar)
        {
          EmbeddedToolBar.MoveItemToIndex(from_tb.IndexOf(drag_item.m_ToolBarItem.ID), itemIndex);
        }
        else
        {
          // A toolbar must keep at least one item, so moving its only item becomes a copy or is
          // cancelled.
          bool bItemCountGreaterThanOne = from_tb.Count > 1;
          bool bUserAnsweredCopyYes = false;
          if (!bItemCountGreaterThanOne)
          {
            bUserAnsweredCopyYes = (ShowMessageResult.Yes == Dialogs.ShowMessage(Localization.LocalizeString("Can not move the last item in a toolbar, Would you like to copy instead?", 197), Localization.LocalizeString("Unable to Move Toolbar Item", 198), ShowMessageButton.YesNo, ShowMessageIcon.Question));
          }

          if (bItemCountGreaterThanOne || bUserAnsweredCopyYes)
          {
            // You can never link into the same toolbar (the one, top level item that the item is linked to) no matter how many 
            // levels of linking happen.  Each button has a reference to its Linked Toolbar, so this is really easy to check.
            if (EmbeddedToolBar.ID == drag_item.m_ToolBarItem.LinkedToolBarId)
            {
              MessageBox.Show(this,
                              Localization.LocalizeString("Can not move button into toolbar it is linked to", 199),
                              MessageBoxCaption,
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Exclamation);
            }
            else
              if (EmbeddedToolBar.AddItemAtIndex(drag_item.m_ToolBarItem, itemIndex) >= 0 && bItemCountGreaterThanOne)
            {
              // The source item is deleted only after a successful add, so a failed add leaves it
              // in place.
              from_tb.DeleteItem(drag_item.m_ToolBarItem.ID);
            }
          }
        }
      }
    }
    /// <summary>
    /// Handles the end of a Move drag. Dropped on nothing, after confirmation it deletes the item
    /// unless it is the last one. Another file is refused. Within this toolbar it reorders. Another
    /// toolbar receives the item, which is removed here only if this toolbar keeps at least one
    /// item.
    /// </summary>
    void DropMoveItem(int iMouseDownOnItem, MouseEventArgs e)
    {
      if (null != EmbeddedToolBar)
      {
        var tbi = EmbeddedToolBar.ItemFrom(iMouseDownOnItem);
        if (null != tbi)
        {
          tbi.State = VisualStyles.PushButtonState.Normal;
        }

        ToolBarControl tbc;
        ToolBarGroupControl chevron;
        ToolBar tb = ToolBarFromMousePoint(e, out tbc, out chevron);
        if (null == tb) // not a toolbar, maybe a chevron or empty space?
        {
          if (null != chevron) // Drag and dropped item onto a chevron
          {
            if (null != chevron.EmbeddedToolBarGroup && chevron.EmbeddedToolBarGroup.File != EmbeddedToolBar.File)
            {
              MessageBox.Show(this,
                              Localization.LocalizeString("Can not move a toolbar item to a toolbar in a different RUI file", 200),
                              MessageBoxCaption,
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Exclamation);
            }
            else
              if (null != chevron.EmbeddedToolBarGroup)
            {
              MessageBox.Show(this, "Dropped on group chevron", "DropMoveItem", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
          }
          else
            if (EmbeddedToolBar.Count < 2)
          {
            MessageBox.Show(this,
                            Localization.LocalizeString("Can not delete the last item in a toolbar", 201),
                            MessageBoxCaption,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
          }
          else
            if (DialogResult.Yes == MessageBox.Show(this, Localization.LocalizeString("OK to delete toolbar item?", 202), MessageBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
          {
            // Not Move but "Cut"
            EmbeddedToolBar.DeleteItem(iMouseDownOnItem);
          }
        }
        else
          if (tb.File != EmbeddedToolBar.File)
        {
          MessageBox.Show(this,
                          Localization.LocalizeString("Can not move a toolbar item to a toolbar in a different RUI file", 203),
                          MessageBoxCaption,
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Exclamation);
        }
        else
          if (tb == EmbeddedToolBar)
        {
          // Reordering needs at least two items. The destination index comes from the release
          // position in this control.
          if (tb.Count > 1)
          {
            tb.MoveItemToIndex(iMouseDownOnItem, ItemIndexFromPoint(e.Location));
          }
        }
        else
        { // tb != EmbeddedToolBar, Can move item to a new location, even into a new toolbar.
          // But you can never link into the same toolbar (the one, top level item that the item is linked to) no matter how many 
          // levels of linking happen.  Each button has a reference to its Linked Toolbar, so this is really easy to check.
          bool bItemCountGreaterThanOne = EmbeddedToolBar.Count > 1;
          // The user's Yes turns the move into a copy, because the item is deleted only when more
          // than one was present.
          bool bUserAnsweredCopyYes = false;
          if (!bItemCountGreaterThanOne)
          {
            bUserAnsweredCopyYes = (ShowMessageResult.Yes == Dialogs.ShowMessage(Localization.LocalizeString("Can not move the last item in a toolbar, Would you like to copy instead?", 204), Localization.LocalizeString("Unable to Move Toolbar Item", 205), ShowMessageButton.YesNo, ShowMessageIcon.Question));
          }

          if (bItemCountGreaterThanOne || bUserAnsweredCopyYes)
          {
            tbi = EmbeddedToolBar.ItemFrom(iMouseDownOnItem);
            if (null != tbi)
            {
              if (tb.ID == tbi.LinkedToolBarId)
              {
                MessageBox.Show(this,
                                Localization.LocalizeString("Can not move button into toolbar it is linked to", 206),
                                MessageBoxCaption,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
              }
              else
              {
                int itemIndex = InvalidItemIndex;
                if (null != tbc)
                {
                  itemIndex = tbc.ItemIndexFromPoint(tbc.PointToClient(PointToScreen(e.Location)));
                }
                // The item is added to the target first and deleted from this toolbar only if that
                // add succeeded.
                if (tb.AddItemAtIndex(tbi, itemIndex) >= 0 && bItemCountGreaterThanOne)
                {
                  EmbeddedToolBar.DeleteItem(iMouseDownOnItem);
                }
              }
            }
          }
        }
      }
    }
    #endregion

    #region drop link item

    /// <summary>
    /// Handles a Link dropped from a chevron menu item. A clone of the dragged button, linked back
    /// to its source toolbar, is inserted here, and the source toolbar is left unchanged. Both
    /// toolbars must be in the same file and different from each other.
    /// </summary>
    void DragDropLinkItem(System.Windows.Forms.DragEventArgs drgevent, DragAndDropToolBarChevronToolStripMenuItem drag_item)
    {
      if (ValidDragAndDropData(drag_item) && ToolBarControl.MouseDownMode.Link == drag_item.m_MouseDownMode)
      {
        ToolBar from_tb = drag_item.m_ToolBarItem.ParentItem;
        // You can never link into the same toolbar (the one, top level item that the item is linked to) no matter how many 
        // levels of linking happen.  Each button has a reference to its Linked Toolbar, so this is really easy to check.
        if (from_tb.ID != EmbeddedToolBar.ID && from_tb.File == EmbeddedToolBar.File)
        {
          if (drag_item.m_ToolBarItem.IsButton)
          {
            ToolBarItem tbi = drag_item.m_ToolBarItem.Clone();
            if (null != tbi)
            {
              tbi.LinkedToolBarId = from_tb.ID;
              tbi.LinkStyle = ToolbarItemLinkStyle.Normal;
              EmbeddedToolBar.AddItemAtIndex(tbi, ItemIndexFromPoint(PointToClient(new Point(drgevent.X, drgevent.Y))));
            }
          }
        }
      }
    }

    /// <summary>
    /// Handles the end of a Link drag. A clone of this button, set to link back to this toolbar, is
    /// added to the target toolbar. Targets in another file are refused, and dropping on this same
    /// toolbar does nothing.
    /// </summary>
    void DropLinkItem(int iMouseDownOnItem, MouseEventArgs e)
    {
      if (null != EmbeddedToolBar)
      {
        var tbiFrom = EmbeddedToolBar.ItemFrom(iMouseDownOnItem);
        if (null != tbiFrom)
        {
          tbiFrom.State = VisualStyles.PushButtonState.Normal;
        }

        ToolBarControl tbcTo;
        ToolBarGroupControl chevronTo;
        ToolBar tbTo = ToolBarFromMousePoint(e, out tbcTo, out chevronTo);
        if ((null != tbTo && tbTo.File != EmbeddedToolBar.File) || (null != chevronTo && null != chevronTo.EmbeddedToolBarGroup && chevronTo.EmbeddedToolBarGroup.File != EmbeddedToolBar.File))
        {
          MessageBox.Show(this,
                          Localization.LocalizeString("Can not link to a toolbar item to a toolbar in a different RUI file", 366),
                          MessageBoxCaption,
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Exclamation);
        }
        else
          if (null != tbTo && tbTo.ID != EmbeddedToolBar.ID)
        {
          // Link item to tb
          // You can never link into the same toolbar (the one, top level item that the item is linked to) no matter how many 
          // levels of linking happen.  Each button has a reference to its Linked Toolbar, so this is really easy to check.
          tbiFrom = EmbeddedToolBar.ItemFrom(iMouseDownOnItem);
          if (null != tbiFrom && tbiFrom.IsButton)
          {
            ToolBarItem tbi = tbiFrom.Clone();
            if (null != tbi)
            {
              // The link points back to this toolbar, so clicking the new button on the target
              // cascades this one.
              tbi.LinkedToolBarId = EmbeddedToolBar.ID;
              tbi.LinkStyle = ToolbarItemLinkStyle.Normal;
              int itemIndex = InvalidItemIndex;
              if (null != tbcTo)
              {
                itemIndex = tbcTo.ItemIndexFromPoint(tbcTo.PointToClient(PointToScreen(e.Location)));
              }
              tbTo.AddItemAtIndex(tbi, itemIndex);
            }
          }
        }
        else
          if (null != chevronTo && null != chevronTo.EmbeddedToolBarGroup)
        {
          MessageBox.Show(this, "Dropped on group chevron", "DropLinkItem", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
      }
    }
    #endregion
    #endregion

    #region message box support
    /// <summary>
    /// Caption shared by every warning and question box this control shows.
    /// </summary>
    string MessageBoxCaption
    {
      get
      {
        return Localization.LocalizeString("Rhinoceros Toolbars", 208);
      }
    }
    #endregion

    /// <summary>
    /// Runs from the keyboard hook and from key events. The modifier cursor is shown only while no
    /// press is pending, an item is hot and the pointer is inside the client area.
    /// </summary>
    void KeyUpDownSetCursor()
    {
      // Enabled the 'hairy eyeball' cursor.
      if (!InMouseOverTabMode && MouseDownMode.Invalid == m_MouseDownMode && m_HotItem >= 0)
      {
        Cursor c = KeyUpDownCursor;
        if (null != c && this.Cursor != c)
        {
          if (ClientRectangle.Contains(PointToClient(System.Windows.Forms.Cursor.Position)))
            Cursor = c;
        }
      }
    }

    #region drawing

    /// <summary>
    /// A null item uses Bitmap. Items marked to follow their parent use the toolbar's style. Shared
    /// by measuring and drawing so both agree on an item's size.
    /// </summary>
    RuiSettings.ItemDisplayStyle ToolBarItemDisplayStyle(ToolBarItem item)
    { // Consolidate the same logic for MeasureItem and DrawItem performed in multiple places.
      var tbds = RuiSettings.ItemDisplayStyle.Bitmap;
      if (null != item)
      {
        if (item.DisplayStyleFromParent && null != EmbeddedToolBar)
        {
          tbds = EmbeddedToolBar.ToolBarItemItemDisplayStyle;
        }
        else
        {
          tbds = item.DisplayStyle;
        }
      }
      return tbds;
    }

    /// <summary>
    /// Returns true if the item will draw text.
    /// </summary>
    /// <param name="item"></param>
    bool ItemWillDisplayText(ToolBarItem item)
    {
      // Separators and null items never show text. Others show it in BitmapAndText and Text
      // styles.
      bool bWillDisplayText = false;
      if (null != item && !item.IsSeparator)
      {
        var displayStyle = ToolBarItemDisplayStyle(item);
        bWillDisplayText =
          (RuiSettings.ItemDisplayStyle.BitmapAndText == displayStyle || RuiSettings.ItemDisplayStyle.Text == displayStyle);
      }
      return bWillDisplayText;
    }

    /// <summary>
    /// Separators and null items have no bitmap. Others show one in BitmapAndText and Bitmap
    /// styles.
    /// </summary>
    bool ItemWillDisplayBitmap(ToolBarItem item)
    {
      if (null == item || item.IsSeparator)
        return false;
      var displayStyle = ToolBarItemDisplayStyle(item);
      return RuiSettings.ItemDisplayStyle.BitmapAndText == displayStyle || RuiSettings.ItemDisplayStyle.Bitmap == displayStyle;
    }

    /// <summary>
    /// Returns the Graphical area required to draw the item as a Size object.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="gridFitText">true if measure should fit the text within a large enough rectangle that fits text in a grid</param>
    /// <returns></returns>
    Size ToolBarItemSize(ToolBarItem item, bool gridFitText)
    {
      // Starts from the standard button size and widens it for text. Measured text gets 4 pixels
      // of padding. BitmapAndText adds the text width plus 2, while Text uses the wider of the
      // text and the button. The result is capped at the client width, but not below one button
      // width.
      if (null == item)
        return Size.Empty;
      Size sz = RuiSettings.ToolBarButtonSize(true); // indent button size, for the moment
      if (ItemWillDisplayText(item))
      {
        string str = item.ButtonTextString;
        if (!string.IsNullOrEmpty(str))
        {
          Size szText = TextRenderer.MeasureText(str, Fonts.NormalFont, Size.Empty, ToolBarGroupControl.MeasureTextFormatFlags);
          szText.Width += 4;
          if (ToolBarItemDisplayStyle(item) == RuiSettings.ItemDisplayStyle.BitmapAndText)
          {
            sz.Width += szText.Width + 2;
          }
          else
            if (szText.Width > sz.Width)
          {
            sz.Width = szText.Width;
          }
          if (gridFitText)
          {
            // Grid fitting rounds the width to a multiple of the button width. A remainder under 3
            // is trimmed, anything more is padded up. Example with 32-pixel buttons: 65 leaves 1
            // and becomes 64; 70 leaves 6 and becomes 96.
            int fit = sz.Width % RuiSettings.ToolBarButtonSize(true).Width;
            if (fit < 3)
              sz.Width -= fit; // Get a tighter fit over the text
            else
              sz.Width += RuiSettings.ToolBarButtonSize(true).Width - fit; // Add a jitter fix column over the text
          }
          if (sz.Width > ClientRectangle.Width)
            sz.Width = Math.Max(RuiSettings.ToolBarButtonSize(true).Width, ClientRectangle.Width);
        }
      }
      return sz;
    }

    /// <summary>
    /// Calculates the item rectangles and the chevron rectangle, if the items don't all fit.
    /// </summary>
    List<Rectangle> CalculateItemRectangles()
    {
      // Clearing the dirty flag and the chevron first means every path below, including design
      // mode, leaves a fresh layout.
      m_bNeedsRecalc = false;
      m_rChevron = Rectangle.Empty;

      // Draw generic toolbar layout and nothing more.
      if (Utilities.InDesignMode)
      {
        var itemRectangles = new List<Rectangle>();
        m_rChevron = Rectangle.Empty;

        Size szBitmapSize = new Size(28, 28);
        // Design mode fills the client with a plain grid of 28-pixel cells, row by row. A client
        // smaller than one cell yields null.
        int bitmapsPerRow = this.ClientRectangle.Width / szBitmapSize.Width;
        int columns = this.ClientRectangle.Height / szBitmapSize.Height;
        if (columns > 0 && bitmapsPerRow > 0)
        {
          for (int column = 0; column < columns; column++)
          {
            for (int row = 0; row < bitmapsPerRow; row++)
            {
              itemRectangles.Add(new Rectangle(row * szBitmapSize.Width, column * szBitmapSize.Height, szBitmapSize.Width, szBitmapSize.Height));
            }
          }
        }
        return itemRectangles.Count < 1 ? null : itemRectangles;
      }
      var r = CalculateItemRectanglesFlowLayout(this.ClientRectangle);

      // When some items did not fit, a chevron is placed just past the last laid-out item. It is
      // one button tall and the chevron width wide, both capped by the client size.
      if (null != r && null != EmbeddedToolBar && r.Count < EmbeddedToolBar.Count)
      {
        // Chevron size
        var rClient = this.ClientRectangle;
        int nChvW = Math.Min(rClient.Width, RhUiBitmaps.ChevronButtonWidth);
        var sz = RuiSettings.ToolBarButtonSize(true);
        int nChvH = Math.Min(rClient.Height, sz.Height);
        // Has overflown base onto chevron
        if (r.Count < 1)
        {
          // When no item fits at all, the chevron sits at the top-right corner.
          m_rChevron = new Rectangle(rClient.Right - (nChvW * 1), rClient.Y, nChvW, nChvH);
        }
        else
        {
          // Look at the lower right most corner of the last rectangle a toolbar item actually covers
          int w = 0;
          int h = 0;
          foreach (var p in r)
          {
            w = Math.Max(p.Right, w);
            h = Math.Max(p.Bottom, h);
          }
          // Just inside one more width & height to the right...
          if (rClient.Right - w >= nChvW)
            w = w + nChvW;
          // Just inside one more width & height to the bottom...
          if (rClient.Bottom - h >= nChvH)
            h = h + nChvH;

          // The chevron's bottom-right corner moves one chevron size right or down only when that
          // room exists. Example (chevron 12×32, client 100×64, items ending at 96,32): only 4
          // pixels remain to the right, so x stays, and 32 pixels remain below, so the chevron
          // sits at (84,32).
          m_rChevron = new Rectangle(w - nChvW, h - nChvH, nChvW, nChvH);
          // Trailing rectangles that would sit under the chevron are dropped from the end, so
          // their items are reached through the chevron.
          for (int i = r.Count - 1; i >= 0; i--)
          {
            if (!r[i].IntersectsWith(m_rChevron))
              break;
            r.RemoveAt(i);
          }
        }
      }
      return r;
    }
        
    /// <summary>
    /// This method fills the rectangle with LTR wrapped down as needed toolbar buttons to the lower right in proper order.
    /// </summary>
    internal List<Rectangle> CalculateItemRectanglesFlowLayout(Rectangle clientRectangle)
    {
      // Lays out items left to right and wraps to new rows, stopping at the first item that would
      // extend below the client. An empty or missing toolbar yields null, as does a layout where
      // nothing fits.
      if (EmbeddedToolBar == null || EmbeddedToolBar.Count < 1)
      {
        return null;
      }

      int count = EmbeddedToolBar.Count;

      // indent button size
      // Separators don't get an indent
      // Long button text gets more room.
      bool bGridFitText = clientRectangle.Height >= RuiSettings.ToolBarButtonSize(true).Height * 2;
      // Text is grid-fitted only when the client is at least two button heights tall.
      // Non-separators get their measured size, separators start at zero, and the largest item
      // size is tracked for the separators.
      Size[] dim = new Size[count]; // Drawn separator dimensions can vary.
      Size maxsize = new Size();
      int numSeparators = 0;
      for (int i = 0; i < count; i++)
      {
        var item = EmbeddedToolBar[i];
        if (null != item)
        {
          if (item.IsSeparator)
          {
            numSeparators++; // Not necessarily a single row or a single column layout
          }
          else
          { // Space required for toolbar item
            dim[i] = ToolBarItemSize(item, bGridFitText);
          }
          if (maxsize.Width < dim[i].Width)
            maxsize.Width = dim[i].Width;
          if (maxsize.Height < dim[i].Height)
            maxsize.Height = dim[i].Height;
        }
      }

      // Separators get drawn only in a strict single row or single column. A trial flow over the
      // non-separator sizes decides which, if either.
      var mode = FillMode.FlowNoSeparators;
      if (numSeparators > 0)
      {
        // Toolbars with separators must be in one column or row.
        // One column or row must fit in toolbar client rectangle.
        bool bOneColumn = false;
        bool bOneRow = false;
        // During the trial, placing a second item on a row sets bOneRow and wrapping sets
        // bOneColumn. Both set, or running out of height, leaves FlowNoSeparators, where
        // separators keep zero width.
        int x = 0;
        int y = -1;
        foreach (var sz in dim)
        {
          if (!sz.IsEmpty)
          { // Ignore items that are not drawn.
            if (bOneRow && bOneColumn)
              break; // answer is false false;
            if (-1 == y)
              y = sz.Height;
            if (sz.Width + x <= clientRectangle.Width)
            {
              if (x > 0)
                bOneRow = true; // could have a match
              x += sz.Width;
            }
            else
            {
              y += sz.Height;
              if (y > clientRectangle.Height)
                break; // overflowed vertical height. Answer is false false.
              x = 0;
              bOneColumn = true;
            }
          }
        }
        if (bOneRow && false == bOneColumn)
          mode = FillMode.SingleRowWithSeparators;
        if (bOneColumn && false == bOneRow)
          mode = FillMode.SingleColumnWithSeparators;
      }
      if (mode != FillMode.FlowNoSeparators)
      { // Init separator dimensions
        Size szSep = new Size();
        // Row mode gives separators 6 pixels of width at the tallest item's height. Column mode
        // gives them 6 pixels of height at the larger of the widest item and the client width
        // minus 6.
        int w = (FillMode.SingleRowWithSeparators == mode) ? (6) : maxsize.Width;
        if (FillMode.SingleColumnWithSeparators == mode)
        {
          int t = clientRectangle.Width - 6;
          if (t > w)
            w = t;
        }
        szSep.Width = w;
        szSep.Height = (FillMode.SingleColumnWithSeparators == mode) ? 6 : maxsize.Height;
        for (int i = 0; i < dim.Length; i++)
        {
          if (dim[i].IsEmpty)
          { // IsEmpty is only true for separators and hidden items
            var item = EmbeddedToolBar[i];
            if (null != item && item.IsSeparator)// hidden items are not shown.
              dim[i] = szSep;
          }
        }
      }

      int left = 0;
      int top = 0;
      List<Rectangle> rItemRects = new List<Rectangle>();
      for (int i = 0; i < count; i++)
      {
        var item = EmbeddedToolBar[i];
        if (null != item)
        {
          Size sz = dim[i];
          // Flow layout must be able to handle double wide items.
          if (sz.IsEmpty)
            sz.Height = maxsize.Height;

          // An item wraps when its right edge passes the client width, unless it is the first. In
          // column mode a separator also starts a new row under the previous item. Because
          // separators there are nearly full width, the next item wraps too.
          Rectangle r = new Rectangle(left, top, sz.Width, sz.Height);
          // Flow separator to the next row; or "flow" the whole spiel.
          if (rItemRects.Count > 0 && (r.Right > clientRectangle.Width))
          {
            Rectangle prev = rItemRects[rItemRects.Count - 1];
            left = 0;
            top = prev.Bottom;
            r.Location = new Point(left, top);
          }
          else
            if (item.IsSeparator && FillMode.SingleColumnWithSeparators == mode)
          {
            left = 0;
            top = (rItemRects.Count > 0) ? rItemRects[rItemRects.Count - 1].Bottom : 0; // start next row after last item
            r.Location = new Point(left, top);
            top += sz.Height; // one more row
          }
          // The next item starts at this one's right edge. Layout stops at the first item whose
          // bottom passes the client height, so later items get no rectangle.
          left = r.Right; // Set up location for next initial loop iteration results; 
          if (r.Bottom > clientRectangle.Height) // Test may fail Right off the bat due to being unusably small.
            break; // No room left, may be unusable
          rItemRects.Add(r);
        }
      }

      // Zero-width rectangles at the end, such as separators in flow mode, are removed because
      // they draw nothing.
      for (int i = rItemRects.Count - 1; i >= 0; i--)
      {
        // Strip last or first blank separator
        // If the last r.Width == 0 or FirstRect.Height is 0, then it does not need to be drawn.
        if (rItemRects[i].Width == 0 || rItemRects[0].Height == 0)
          rItemRects.RemoveAt(i);
        else
          break;
      }
      return rItemRects.Count < 1 ? null : rItemRects;
    }

    /// <summary>
    /// Applies a layout that was deferred while the control was hidden. Becoming visible repaints
    /// anyway, so no refresh is requested.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
      if (this.Visible && m_bNeedsRecalc)
      {
        m_ItemRects = CalculateItemRectangles();
      }
      base.OnVisibleChanged(e);
    }

    /// <summary>
    /// Drops the embedded toolbar when it is deleted from its collection, which also unhooks its
    /// events and clears the layout.
    /// </summary>
    void Collection_ItemDeleted(Rhino.UI.Generic.Collection<ToolBar> sender, int index, ToolBar item)
    {
      // When this EmbeddedToolBar gets deleted, detach from it
      if (m_ToolBar != null && m_ToolBar.ID == item.ID)
        EmbeddedToolBar = null;
    }

    /// <summary>
    /// Item order changes the rectangles, so the layout is recomputed and refreshed if visible.
    /// </summary>
    void ToolBar_ItemMovedToIndex(ToolBar sender, int iFrom, int iTo)
    {
      RecalcLayout(Visible);
    }

    void ToolBar_ItemAdded(ToolBar sender, int index, ToolBarItem item)
    {
      RecalcLayout(Visible);
    }

    void ToolBar_ItemDeleted(ToolBar sender, int index, ToolBarItem item)
    {
      RecalcLayout(Visible);
    }

    void ToolBar_ToolBarModified(Rhino.UI.Generic.Collection<ToolBar> sender, ToolBar oldItem, ToolBar newItem)
    {
      // Other toolbars in the file also raise this event, but only a change of display style
      // re-lays out this control.
      if (oldItem.ToolBarItemItemDisplayStyle != newItem.ToolBarItemItemDisplayStyle)
      {
        RecalcLayout(Visible);
      }
    }

    void ToolBar_ItemModified(ToolBar sender, ToolBarItem beforeEdit, ToolBarItem afterEdit)
    {
      bool bRefresh = false;
      // Style or button-type changes alter item sizes and need a new layout. Link style, macro or
      // bitmap changes only repaint. Any other edit of an item showing text re-lays out, since its
      // text may have changed width.
      if (ToolBarItemDisplayStyle(beforeEdit) != ToolBarItemDisplayStyle(afterEdit) || beforeEdit.ButtonType != afterEdit.ButtonType)
      {
        RecalcLayout(Visible);
      }
      else
        if (ToolbarItemLinkStyle.Unlinked == beforeEdit.LinkStyle && ToolbarItemLinkStyle.Unlinked != afterEdit.LinkStyle)
      {
        bRefresh = true;
      }
      else
        if (ToolbarItemLinkStyle.Unlinked == afterEdit.LinkStyle && ToolbarItemLinkStyle.Unlinked != beforeEdit.LinkStyle)
      {
        bRefresh = true;
      }
      else
        if (afterEdit.LeftMacroId != beforeEdit.LeftMacroId || afterEdit.RightMacroId != beforeEdit.RightMacroId)
      {
        bRefresh = true;
      }
      else
        if (afterEdit.BitmapId != beforeEdit.BitmapId)
      {
        bRefresh = true;
      }
      else
        if (RuiSettings.ItemDisplayStyle.Bitmap != ToolBarItemDisplayStyle(afterEdit))
      {
        RecalcLayout(Visible);
      }

      if (bRefresh)
        Utilities.RefreshControl(this);
    }

    #region static StringFormat DrawTextStringFormat

    /// <summary>
    /// Created once, when first needed.
    /// </summary>
    private static StringFormat DrawTextStringFormat
    {
      // Built on first use and then shared. NoWrap keeps button text on one line, Character
      // trimming cuts it at the rectangle edge, and no hotkey prefix means an ampersand is drawn
      // literally.
      get
      {
        if (null == m_string_format)
        {
          m_string_format = new StringFormat();
          m_string_format.Alignment = StringAlignment.Near;
          m_string_format.LineAlignment = StringAlignment.Center;
          m_string_format.FormatFlags |= StringFormatFlags.NoWrap; // Jitter fix for DrawString
          m_string_format.Trimming = StringTrimming.Character;
          m_string_format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
        }

        return m_string_format;
      }
    }

    #endregion
    #endregion

    #region rounded corner button drawing stuff
    /// <summary>
    /// Rebuilds m_GraphicsPath as a right triangle in r's bottom-right corner, with legs of length
    /// step. Example for height 30: hot hit test gives 15 + 1 = 16, hot drawing gives 15 - 1 = 14,
    /// and not hot gives 7 - 1 = 6. Returns false only once Dispose has released the path.
    /// </summary>
    bool InitLinkedGraphicsPath(Rectangle r, bool bHot, bool bHitTest)
    {
      if (null != m_GraphicsPath)
      {
        int step = ((r.Height / (bHot ? 2 : 4)) + ((bHot && bHitTest) ? +(1) : -(1)));
        m_GraphicsPath.Reset();
        // The first segment is the hypotenuse, from the bottom edge up to the right edge.
        // DrawLinkedStyleDecoration reads its two end points from PathPoints.
        m_GraphicsPath.AddLine(r.Right - step, r.Bottom, r.Right, r.Bottom - step);
        m_GraphicsPath.AddLine(r.Right, r.Bottom - step, r.Right, r.Bottom);
        m_GraphicsPath.AddLine(r.Right, r.Bottom, r.Right - step, r.Bottom);
        return true;
      }
      return false;
    }

    /// <summary>
    /// A cheap test first rejects points left of the right half-height strip. The hit-test triangle
    /// is then built and tested. This overwrites m_GraphicsPath, so any later drawing rebuilds the
    /// path first.
    /// </summary>
    bool IsMouseOverDropDownArrow(ToolBarItem item, Rectangle r, Point pt)
    {
      return (null != item && item.WillDisplayDropDown &&
        pt.X >= r.Right - r.Height / 2 && null != m_GraphicsPath &&
        InitLinkedGraphicsPath(r, true, true) && m_GraphicsPath.IsVisible(pt));
    }

    void DrawLinkedStyleDecoration(Graphics g, ToolBarItem tbi, Rectangle r, bool bHot, bool bMouseOverDropDownArrow)
    {
      // The small corner triangle is drawn only for drop-down items that are not hot. Hot items
      // get their larger triangle from DrawItem.
      if ((bHot || bMouseOverDropDownArrow) || null == tbi || !tbi.WillDisplayDropDown || null == EmbeddedToolBar || null == g)
        return;

      Rectangle r_border = new Rectangle(r.Location, r.Size);
      r_border.Inflate(RuiSettings.ToolBarButtonBorders(true));
      if (InitLinkedGraphicsPath(r, false, false))
      {
        // The triangle is outlined and filled in the text colour at alpha 200, then a line in a
        // mutated colour is drawn along its hypotenuse. When the text colour is black, the line is
        // based on the tab background colour instead.
        Color penClr = Color.FromArgb(200, RhUiColors.TabText);
        using (Pen pen = new Pen(penClr))
        {
          g.DrawPath(pen, m_GraphicsPath);
        }
        using (Brush brush = new SolidBrush(penClr))
        {
          g.FillPath(brush, m_GraphicsPath);
        }
        Color sepClr = RhUiColors.TabText;
        if (sepClr == Color.Black)
          sepClr = RhUiColors.TabBackground;
        using (Pen pen = new Pen(RhUiUtils.MutateColor(sepClr, 0.5)))
        {
          g.DrawLine(pen,
            m_GraphicsPath.PathPoints[0].X - 0, m_GraphicsPath.PathPoints[0].Y,
            m_GraphicsPath.PathPoints[1].X, m_GraphicsPath.PathPoints[1].Y - 0);
        }
      }
    }
    #endregion

    #region draw the background

    /// <summary>
    /// Returns a new brush that the caller has to dispose. Inside a group control, the gradient is
    /// sized to the group's parent area converted to this control's coordinates, so adjacent
    /// controls share one continuous background. Otherwise a vertical gradient spans this control's
    /// client area.
    /// </summary>
    Brush CreateDrawItemBackgroundBrush()
    {
      var parent_group_control = GroupControl;
      if (null != parent_group_control)
      {
        // Tell gradient brush exactly where is is drawing...
        Rectangle parentRectToClient;
        if (null != parent_group_control.Parent)
        {
          parentRectToClient = parent_group_control.Parent.RectangleToScreen(parent_group_control.Parent.ClientRectangle);
          parentRectToClient = RectangleToClient(parentRectToClient);
        }
        else
        {
          parentRectToClient = parent_group_control.ClientRectangle;
        }
        return PaintHelper.ActiveBrush(parentRectToClient, parent_group_control);
      }
      return new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, RhUiColors.ControlCollectionStartGradient, RhUiColors.ControlCollectionEndGradient, LinearGradientMode.Vertical);
    }
    #endregion
    #endregion
  }
}
