/*
 * Lays out how the thumbnail drawable is built, how it reacts to drag-and-drop, how it answers
 * selection queries and how it keeps its timers and layout in step with size and settings changes.
 * Two constructors bind the control either to a thumbnail-list view model or to a
 * new-content-control view model, and most methods branch on which one is non-null. During a drag,
 * DragOver opens a 20-pixel gap next to the hovered item by shifting hot item rectangles,
 * ResetDraggingPadding shifts them back before a new gap opens, and DragDrop reports the content
 * after the gap through OnItemDragDrop. Layout is rebuilt through CreateUI, which the size,
 * settings and selection paths call.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls.NewContentControlUI;
using RDK.Controls.ThumbnailUI;
using RDK.DataSources;
using RDK.DragDrop;
using RDK.Utilities;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Resources;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.DocObjects.Tables.ViewTable;
using System.Collections;
using System.Collections.ObjectModel;

namespace RDK.Controls.Thumbnaillist
{
  using RenderContent = Rhino.Render.RenderContent;
  partial class ThumbnailViewEx : Drawable
  {
    /// <summary>
    /// Binds the control to a new-content-control view model and leaves m_view_model null.
    /// InitializeDragDrop is not called here, AllowDrop is not set, and no tooltip objects or
    /// tooltip timers are created; tooltip code elsewhere checks m_tool_tip and the timers for
    /// null, so it does nothing under this binding. Only the preview timer is created, because Draw
    /// can queue drop-down previews for it.
    /// </summary>
    public ThumbnailViewEx(NewContentControlUI.INewContentControlViewModel ncc_view_model, Scrollable scrollable)
    {
      // Placeholder size; CreateUI later sets the real height through SetHeight and keeps this
      // width.
      this.Size = new Size(20, 20);
      m_view_model = null;
      m_ncc_view_model = ncc_view_model;
      m_scrollable = scrollable;
      // Scrolling closes any tooltip and repaints, and the repaint marks newly visible items hot
      // so they get previews.
      m_scrollable.Scroll += OnThumbnailListScroll;
      // On macOS this keeps the content's bottom anchored when the scrollable grows; see
      // OnScrollableSizeChanged.
      m_scrollable.SizeChanged += OnScrollableSizeChanged;

      // On macOS select-all arrives as the platform selectAll command; on Windows OnKeyDown
      // handles Control+A instead.
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        MapPlatformCommand("selectAll", new Eto.Forms.Command((s, e) => SelectAll()));
      }

      // Add-button size per platform: 32x18 by default and 20x20 on Windows. CreateUI uses these
      // for m_AddButton's rectangle, and OnSizeChanged uses the width in its grid reflow
      // threshold.
      m_add_button_width = 32;
      m_add_button_height = 18;
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        m_add_button_width = 20;
        m_add_button_height = 20;
      }

      // Empty until CreateUI fills it; the hit tests and the paint loop iterate this list, so they
      // find nothing before the first layout.
      m_collection_items = new ArrayList();
      CanFocus = true;

      // A 0.1-second tick. OnPreviewTimer renders at most one queued preview per tick and then
      // stops the timer, and Draw restarts it while the queue is non-empty.
      m_preview_timer = new UITimer { Interval = 0.1 };
      m_preview_timer.Elapsed += OnPreviewTimer;
    }

    /// <summary>
    /// Binds the control to a thumbnail-list view model and turns on what the other constructor
    /// leaves out: a Shown handler that builds the layout, tooltip objects with their start and
    /// hide timers, and drag-and-drop as a drop target.
    /// </summary>
    public ThumbnailViewEx(ThumbnailUI.RdkThumbnaillistViewModel view_model, Scrollable scrollable)
    {
      this.Size = new Size(20, 20);
      m_view_model = view_model;
      m_ncc_view_model = null;
      m_scrollable = scrollable;
      m_scrollable.Scroll += OnThumbnailListScroll;
      m_scrollable.SizeChanged += OnScrollableSizeChanged;
      // The layout is built once the scrollable is shown, because GetVisibleRect returns an empty
      // rectangle until the scrollable is loaded and has a positive size, and CreateUI lays
      // nothing out on an empty rectangle.
      m_scrollable.Shown += OnScrollableShown;

      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        MapPlatformCommand("selectAll", new Eto.Forms.Command((s, e) => SelectAll()));
      }

      m_add_button_width = 32;
      m_add_button_height = 18;
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        m_add_button_width = 20;
        m_add_button_height = 20;
      }

      m_collection_items = new ArrayList();
      CanFocus = true;

      // m_tool_tip_util holds the pending tooltip's screen location, text and tiny-icon flag;
      // OnToolTipStartTimer copies these into a fresh CustomTipEx when the hover delay ends.
      m_tool_tip = new CustomTipEx();
      m_tool_tip_util = new ToolTipUtil();

      // The hover delay is 0.6 s. SetItemUnderCursor and TinyIconCheck restart this timer with new
      // text, and OnMouseMove restarts a running timer, so a tip appears only after the pointer
      // rests.
      m_tool_tip_start_timer = new UITimer { Interval = 0.6 };
      m_tool_tip_start_timer.Elapsed += OnToolTipStartTimer;

      // A shown tip closes after 10 s through OnToolTipHideTimer.
      m_tool_tip_hide_timer = new UITimer { Interval = 10.0 };
      m_tool_tip_hide_timer.Elapsed += OnToolTipHideTimer;

      m_preview_timer = new UITimer { Interval = 0.1 };
      m_preview_timer.Elapsed += OnPreviewTimer;

      // The drag handlers read m_view_model.DragDropRead, which this constructor has just set.
      AllowDrop = true;
      InitializeDragDrop();
    }

    /// <summary>
    /// The finalizer stops and detaches the timers, then runs Dispose(false); that call skips
    /// DisposeTimer because disposing is false.
    /// </summary>
    ~ThumbnailViewEx()
    {
      DisposeTimer();
      Dispose(false);
    }

    /// <summary>
    /// On explicit disposal the timers are stopped and unhooked before the base control is
    /// disposed. DisposeTimer nulls each field, so a second call finds nothing to do.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeTimer();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Each timer is stopped, detached from its handler, disposed and set to null. The null checks
    /// in ResetTimers, StopPreviewTimer and ResetToolTips then skip it.
    /// </summary>
    private void DisposeTimer()
    {
      if (m_tool_tip_hide_timer != null)
      {
        m_tool_tip_hide_timer.Stop();
        m_tool_tip_hide_timer.Elapsed -= OnToolTipHideTimer;
        m_tool_tip_hide_timer.Dispose();
        m_tool_tip_hide_timer = null;
      }

      if (m_tool_tip_start_timer != null)
      {
        m_tool_tip_start_timer.Stop();
        m_tool_tip_start_timer.Elapsed -= OnToolTipStartTimer;
        m_tool_tip_start_timer.Dispose();
        m_tool_tip_start_timer = null;
      }

      if (m_preview_timer != null)
      {
        m_preview_timer.Stop();
        m_preview_timer.Elapsed -= OnPreviewTimer;
        m_preview_timer.Dispose();
        m_preview_timer = null;
      }
    }

    /// <summary>
    /// Auto-hide after the 10-second timer: ResetToolTips stops both timers and closes a visible
    /// tip, then the control repaints.
    /// </summary>
    private void OnToolTipHideTimer(object sender, EventArgs e)
    {
      ResetToolTips();
      Invalidate();
    }

    /// <summary>
    /// Runs when the hover delay ends. ResetToolTips first closes any open tip and stops both
    /// timers, then the hide timer is started so the new tip closes 10 s later.
    /// </summary>
    private void OnToolTipStartTimer(object sender, EventArgs e)
    {
      ResetToolTips();
      m_tool_tip_hide_timer.Start();

      // A new CustomTipEx replaces the previous one each time and takes the location, text and
      // icon flag that SetItemUnderCursor or TinyIconCheck stored in m_tool_tip_util.
      if (m_tool_tip != null)
      {
        m_tool_tip = new CustomTipEx();
        m_tool_tip.Location = m_tool_tip_util.Location;
        m_tool_tip.TinyIcon = m_tool_tip_util.TinyIcon;
        m_tool_tip.Text = m_tool_tip_util.Text;
        m_tool_tip.Show();
        // Name tips are shown once per hovered item. SetItemUnderCursor clears this flag when the
        // pointer enters another item or leaves all items. Tiny-icon tips don't set the flag, so a
        // name tip can still follow one.
        if (m_tool_tip.TinyIcon == false)
        {
          bToolTipAlreadyShownForItem = true;
        }
        Invalidate();
      }
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      Invalidate();
    }

    /// <summary>
    /// Attaches the four drag handlers. Each one first picks the drag effect from the modifiers. On
    /// Windows Control gives Copy and Alt gives Link; on macOS Alt gives Copy and Control gives
    /// Link. With no modifier, a drag whose source is a thumbnail list or view is a Move and any
    /// other source gives Copy. Any other modifier combination leaves Effects as the event supplied
    /// it.
    /// </summary>
    private void InitializeDragDrop()
    {
      DragEnter += (sender, e) =>
      {
        #region BACKGROUND
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Copy;
          }

          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Link;
          }
        }

        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Copy;
          }

          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Link;
          }
        }

        if (e.Source is ThumbnailList || e.Source is ThumbnailViewEx)
        {
          if (e.Modifiers == Keys.None)
          {
            e.Effects = DragEffects.Move;
          }
        }
        else
        {
          if (e.Modifiers == Keys.None)
          {
            e.Effects = DragEffects.Copy;
          }
        }

        // Tells the view model's drag reader that a drag has entered this control.
        m_view_model.DragDropRead.DragEntered();
        #endregion
      };

      DragLeave += (sender, e) =>
      {
        #region BACKGROUND
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Copy;
          }

          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Link;
          }
        }

        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Copy;
          }

          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Link;
          }
        }

        if (e.Source is ThumbnailList || e.Source is ThumbnailViewEx)
        {
          if (e.Modifiers == Keys.None)
          {
            e.Effects = DragEffects.Move;
          }
        }
        else
        {
          if (e.Modifiers == Keys.None)
          {
            e.Effects = DragEffects.Copy;
          }
        }

        // The open gap is removed before the flags are cleared, because ResetDraggingPadding reads
        // m_bPaddingLeft/Right/Top/Bottom and m_bAddButtonMoved to decide which rectangles to
        // shift back.
        ResetDraggingPadding();
        m_current_item_under_cursor = null;
        m_bPaddingLeft = false;
        m_bAddButtonMoved = false;
        m_bPaddingRight = false;
        m_bPaddingTop = false;
        m_bPaddingBottom = false;
        // Makes DoGridViewDragging reopen a gap on re-entry, even when the pointer comes back over
        // the same item.
        m_bDragLeft = true;
        // DragExited is reported only when the event reports the primary button as held.
        if (e.Buttons == MouseButtons.Primary)
        {
          m_view_model.DragDropRead.DragExited();
        }
        Invalidate();
        #endregion
      };

      // Runs repeatedly as the pointer moves over the control. After the effect is set, the
      // layout-specific dragging method decides whether the gap must move.
      DragOver += (sender, e) =>
      {
        #region BACKGROUND
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Copy;
          }

          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Link;
          }
        }

        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Copy;
          }

          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Link;
          }
        }

        if (e.Source is ThumbnailList || e.Source is ThumbnailViewEx)
        {
          if (e.Modifiers == Keys.None)
          {
            e.Effects = DragEffects.Move;
          }
        }
        else
        {
          if (e.Modifiers == Keys.None)
          {
            e.Effects = DragEffects.Copy;
          }
        }

        // Set zero-sized item.
        if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.List || m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree || m_kind == RenderContentKind.Environment)
        {
          // List, tree and environment layouts stack items vertically, so the gap opens above or
          // below an item. Non-environment grids open it to the left or right (the next branch).
          DoListViewDragging(e.Location);
        }

        if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Grid && m_kind != RenderContentKind.Environment)
        {
          DoGridViewDragging(e.Location);
        }
        #endregion
      };

      // The drop itself is carried out by OnItemDragDrop subscribers; this control only describes
      // where the drop landed and with which data.
      DragDrop += (sender, e) =>
      {
        #region BACKGROUND
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Copy;
          }

          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Link;
          }
        }

        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Copy;
          }

          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Link;
          }
        }

        if (e.Source is ThumbnailList || e.Source is ThumbnailViewEx)
        {
          if (e.Modifiers == Keys.None)
          {
            e.Effects = DragEffects.Move;
          }
        }
        else
        {
          if (e.Modifiers == Keys.None)
          {
            e.Effects = DragEffects.Copy;
          }
        }

        // The payload carries the raw data, the source control and the modifiers, so subscribers
        // can tell an internal reorder from an external drop.
        DragDropEventArgs args = new DragDropEventArgs();
        args.Data = e.Data;
        args.Control = e.Source;
        args.Modifiers = e.Modifiers;

        // BeforeContent is the content the gap sits in front of, worked out from the gap's
        // geometry. It is null when no hot item qualifies.
        if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Grid && m_kind != RenderContentKind.Environment)
        {
          args.BeforeContent = GetBeforeContentGrid();
        }

        if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.List || m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree || m_kind == RenderContentKind.Environment)
        {
          args.BeforeContent = GetBeforeContentList();
        }

        OnItemDragDrop(this, args);

        // Drag state is cleared so the next press and drag start fresh. Unlike DragLeave, this
        // leaves m_bDragLeft false.
        m_padding = new MyPadding();
        m_item_to_drag = null;
        m_current_item_under_cursor = null;
        m_bPaddingLeft = false;
        m_bAddButtonMoved = false;
        m_bPaddingRight = false;
        m_bPaddingTop = false;
        m_bPaddingBottom = false;
        m_bDragLeft = false;
        #endregion
      };
    }

    /// <summary>
    /// Scans the items in layout order and returns the content of the first hot item whose top is
    /// at or below the gap's top. Example with 40-pixel rows and spacing 1: a gap above the row at
    /// Y=82 has top 82-1-20=61, the row at 41 stays put, and the row at 82 was pushed to 102, so
    /// that row's content is returned.
    /// </summary>
    private RenderContent GetBeforeContentList()
    {
      foreach (NewItemEx item in m_collection_items)
      {
        if (item.IsHot)
        {
          if (item.Rect.Y >= m_padding.Rectangle.Y)
          {
            return item.InternalThumbData.Content;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Looks only at hot items in the gap's row, meaning those with the same Top. For a gap on an
    /// item's right, items whose right edge lies left of the gap are skipped and the first item at
    /// or past it is returned. For a gap on the left, the first item whose left edge is past the
    /// gap's left is returned. Either way the result is the item that now follows the gap after the
    /// 20-pixel shift.
    /// </summary>
    private RenderContent GetBeforeContentGrid()
    {
      foreach (NewItemEx item in m_collection_items)
      {
        if (item.IsHot)
        {
          if (item.Rect.Top == m_padding.Rectangle.Top)
          {
            if (m_padding.Right)
            {
              if (item.Rect.Right < m_padding.Rectangle.Left)
              {
                continue;
              }
              else
              {
                return item.InternalThumbData.Content;
              }

            }
            else if (m_padding.Left)
            {
              if (item.Rect.Left > m_padding.Rectangle.Left)
              {
                return item.InternalThumbData.Content;
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Undoes the 20-pixel shifts made for the current gap, using the same geometry tests in
    /// reverse. In grid mode, hot items in the gap's row to the right of its X move 20 left. In
    /// list, tree and environment layouts, hot items below the gap move 20 up. DoGridViewDragging
    /// and DoListViewDragging call this before placing a new gap, and DragLeave calls it when the
    /// pointer leaves.
    /// </summary>
    private void ResetDraggingPadding()
    {
      if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Grid)
      {
        if (m_bPaddingLeft || m_bPaddingRight)
        {
          foreach (NewItemEx item in m_collection_items)
          {
            if (item.IsHot)
            {
              if (item.Rect.Top == m_padding.Rectangle.Top)
              {
                // Only items to the right of the gap's X are moved back; those are the items the
                // grid drag moved right.
                if (item.Rect.X > m_padding.Rectangle.X)
                {
                  var item_rect = item.Rect;
                  item_rect.Offset(-20, 0);
                  item.Rect = item_rect;
                }
              }
            }
          }
        }

        if (!m_hide_add_button)
        {
          if (m_AddButton != null)
          {
            // The grid add button is moved back only if DoGridViewDragging recorded moving it, and
            // only while that keeps its X positive. The flag is then cleared so a second reset
            // leaves it alone.
            if (m_bAddButtonMoved)
            {
              if (m_AddButton.Rect.X - 20 > 0)
              {
                var add_rect = m_AddButton.Rect;
                add_rect.Offset(-20, 0);
                m_AddButton.Rect = add_rect;
                m_bAddButtonMoved = false;
              }
            }
          }
        }
      }

      if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.List || m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree || m_kind == RenderContentKind.Environment)
      {
        if (m_bPaddingTop || m_bPaddingBottom)
        {
          foreach (NewItemEx item in m_collection_items)
          {
            if (item.IsHot)
            {
              if (item.Rect.Y > m_padding.Rectangle.Y)
              {
                Rectangle recitem = item.Rect;
                recitem.Offset(0, -20);
                item.Rect = recitem;
              }
            }
          }

          if (!m_hide_add_button)
          {
            if (m_AddButton != null)
            {
              // The list add button moves back up only if it lies below the gap and would keep a
              // positive Y.
              if (m_AddButton.Rect.Y > m_padding.Rectangle.Y)
              {
                if (m_AddButton.Rect.Y - 20 > 0)
                {
                  Rectangle recitem = m_AddButton.Rect;
                  recitem.Offset(0, -20);
                  m_AddButton.Rect = recitem;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs on each DragOver in non-environment grids, but only while a drag started from this
    /// control, because OnMouseMove sets m_item_to_drag. It finds the hot item under the pointer
    /// and checks which half the pointer is in. A new gap opens on the first call, after re-entry,
    /// when the pointer crosses to the other half, or when the hovered item differs from the
    /// current one. Before a new gap opens, the old one is reset, except on the first call when
    /// there is none.
    /// </summary>
    private void DoGridViewDragging(PointF location)
    {
      if (m_item_to_drag != null)
      {
        bool first_time = false;

        // On the first DragOver of a drag, the dragged item serves as the current item so the Id
        // comparison below has something to compare against.
        if (m_current_item_under_cursor == null)
        {
          m_current_item_under_cursor = m_item_to_drag;
          first_time = true;
        }

        NewItemEx item_under_cursor = null;

        Point location_point = new Point(location);
        foreach (NewItemEx item in m_collection_items)
        {
          if (item.IsHot)
          {
            if (item.Rect.Contains(location_point)) // RhRdkThumbnailList_NewImages\
            {
              item_under_cursor = item;
            }
          }
        }

        // If the pointer is over no hot item (spacing, margin or the add button), the current gap
        // stays where it is.
        if (item_under_cursor == null)
        {
          return;
        }

        // break_it is set when the pointer has crossed to the half opposite the current gap: the
        // right half while the gap is on the left, or the left half while it is on the right.
        // Example: an item at X=101 with width 100 has its midpoint at 151, so X=160 is the right
        // half. A pointer exactly on the midpoint sets neither flag.
        bool break_it = false;
        if (location_point.X > item_under_cursor.Rect.Left + (item_under_cursor.Rect.Width / 2))
        {
          if (m_bPaddingLeft)
          {
            break_it = true;
          }
        }
        else
        {
          if (location_point.X < item_under_cursor.Rect.Left + (item_under_cursor.Rect.Width / 2))
          {
            if (m_bPaddingRight)
            {
              break_it = true;
            }
          }
        }

        if (m_bDragLeft || break_it || first_time || m_current_item_under_cursor.InternalThumbData.Id != item_under_cursor.InternalThumbData.Id || (m_current_item_under_cursor == null && item_under_cursor != null))
        {
          if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Grid)
          {
            if (!first_time)
            {
              ResetDraggingPadding();
            }

            // Gap width in pixels. ResetDraggingPadding reverses the shift by the same fixed 20.
            int padding_width = 20;
            // Right half: the gap goes after the item, starting two spacings past its right edge,
            // and the hot items in that row from the gap onward move right by the gap width.
            if (location_point.X > item_under_cursor.Rect.Left + (item_under_cursor.Rect.Width / 2))
            {
              m_padding = new MyPadding();
              m_padding.Rectangle = new Rectangle(item_under_cursor.Rect.Right + (m_space_between_items * 2), item_under_cursor.Rect.Top,
                                padding_width, item_under_cursor.Rect.Height);

              m_bPaddingLeft = false;
              m_bPaddingRight = true;
              m_padding.Left = m_bPaddingLeft;
              m_padding.Right = m_bPaddingRight;

              foreach (NewItemEx item in m_collection_items)
              {
                if (item.IsHot)
                {
                  if (item.Rect.Top == m_padding.Rectangle.Top)
                  {
                    // The next item in the row starts just before the gap's X. The two-spacing
                    // allowance is what makes that item move while the hovered item stays.
                    if (item.Rect.X + (m_space_between_items * 2) >= m_padding.Rectangle.X)
                    {
                      Rectangle recitem = item.Rect;
                      recitem.Offset(padding_width, 0);
                      item.Rect = recitem;
                    }
                  }
                }
              }

              if (!m_hide_add_button)
              {
                if (m_AddButton != null)
                {
                  // The grid add button sits one spacing below the top of its row, so that spacing
                  // is subtracted before comparing it with the gap's row. m_bAddButtonMoved stops
                  // a second shift.
                  if (m_AddButton.Rect.Top - m_space_between_items == m_padding.Rectangle.Top)
                  {
                    if (m_AddButton.Rect.X >= m_padding.Rectangle.X)
                    {
                      if (!m_bAddButtonMoved)
                      {
                        Rectangle add_rect = m_AddButton.Rect;
                        add_rect.Offset(padding_width, 0);
                        m_AddButton.Rect = add_rect;
                        m_bAddButtonMoved = true;
                      }
                    }
                  }
                }
              }
            }
            else
            {
              // Left half: the gap ends one spacing before the item's left edge. The hovered item
              // and the hot items after it in the row move right by the gap width.
              m_padding = new MyPadding();
              m_padding.Rectangle = new Rectangle(item_under_cursor.Rect.Left - m_space_between_items - padding_width, item_under_cursor.Rect.Top,
                                padding_width, item_under_cursor.Rect.Height);

              m_bPaddingLeft = true;
              m_bPaddingRight = false;
              m_padding.Left = m_bPaddingLeft;
              m_padding.Right = m_bPaddingRight;

              foreach (NewItemEx item in m_collection_items)
              {
                if (item.IsHot)
                {
                  if (item.Rect.Top == m_padding.Rectangle.Top)
                  {
                    if (item.Rect.X + (m_space_between_items * 2) > m_padding.Rectangle.X)
                    {
                      Rectangle recitem = item.Rect;
                      recitem.Offset(padding_width, 0);
                      item.Rect = recitem;
                    }
                  }
                }
              }
              if (!m_hide_add_button)
              {
                if (m_AddButton != null)
                {
                  if (m_AddButton.Rect.Top - m_space_between_items == m_padding.Rectangle.Top)
                  {
                    if (m_AddButton.Rect.X > m_padding.Rectangle.X)
                    {
                      if (!m_bAddButtonMoved)
                      {
                        Rectangle add_rect = m_AddButton.Rect;
                        add_rect.Offset(padding_width, 0);
                        m_AddButton.Rect = add_rect;
                        m_bAddButtonMoved = true;
                      }
                    }
                  }
                }
              }
            }

            Invalidate();
          }

          // Re-entry has now been handled, so later DragOvers open a gap only on the other
          // triggers.
          m_bDragLeft = false;
        }
      }
    }

    /// <summary>
    /// A public wrapper over the base control's Invalidate, which the other partial files call
    /// after layout and state changes.
    /// </summary>
    public void Invalidate()
    {
      base.Invalidate();
    }

    /// <summary>
    /// The vertical counterpart of DoGridViewDragging for list, tree and environment layouts. The
    /// gap is a full-width 20-pixel strip above or below the hovered item, depending on which half
    /// of the item's height the pointer is in. Unlike the grid version, the first-call setup
    /// happens only once a hot item is under the pointer, and there is no re-entry trigger.
    /// </summary>
    private void DoListViewDragging(PointF location)
    {
      if (m_item_to_drag != null)
      {
        bool firsttime = false;

        NewItemEx item_under_cursor = null;

        Point location_point = new Point(location);
        foreach (NewItemEx item in m_collection_items)
        {
          if (item.IsHot)
          {
            if (item.Rect.Contains(location_point)) // RhRdkThumbnailList_NewImages\
            {
              item_under_cursor = item;
            }
          }
        }

        if (item_under_cursor == null)
        {
          return;
        }

        if (m_current_item_under_cursor == null)
        {
          m_current_item_under_cursor = m_item_to_drag;
          firsttime = true;
        }

        bool break_it = false;
        if (location_point.Y > item_under_cursor.Rect.Top + (item_under_cursor.Rect.Height / 2))
        {
          if (m_bPaddingTop)
          {
            break_it = true;
          }
        }

        if (location_point.Y < item_under_cursor.Rect.Top + (item_under_cursor.Rect.Height / 2)) 
        {
            if (m_bPaddingBottom)
          {
            break_it = true;
          }
        }

        if (break_it || firsttime || m_current_item_under_cursor.InternalThumbData.Id != item_under_cursor.InternalThumbData.Id || (m_current_item_under_cursor == null && item_under_cursor != null))
        {
          if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.List || m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree || m_kind == RenderContentKind.Environment)
          {
            if (!firsttime)
            {
              ResetDraggingPadding();
            }

            int padding_height = 20;
            // Lower half: the strip starts one spacing below the item, every hot item at or below
            // it moves down 20, and so does the add button.
            if (location_point.Y > item_under_cursor.Rect.Top + (item_under_cursor.Rect.Height / 2))
            {
              m_padding = new MyPadding();
              m_padding.Rectangle = new Rectangle(item_under_cursor.Rect.Left, item_under_cursor.Rect.Bottom + m_space_between_items,
                                item_under_cursor.Rect.Width, padding_height);

              m_bPaddingBottom = true;
              m_bPaddingTop = false;

              foreach (NewItemEx item in m_collection_items)
              {
                if (item.IsHot)
                {
                  if (item.Rect.Y >= m_padding.Rectangle.Y)
                  {
                    Rectangle recitem = item.Rect;
                    recitem.Offset(0, padding_height);
                    item.Rect = recitem;
                  }
                }
              }

              if (!m_hide_add_button)
              {
                if (m_AddButton != null)
                {
                  Rectangle add_rect = m_AddButton.Rect;
                  add_rect.Offset(0, padding_height);
                  m_AddButton.Rect = add_rect;
                }
              }
            }
            else
            {
              // Upper half: the strip ends one spacing above the item. The hovered item and every
              // hot item below the strip move down 20, and so does the add button.
              m_padding = new MyPadding();
              m_padding.Rectangle = new Rectangle(item_under_cursor.Rect.Left, item_under_cursor.Rect.Top - m_space_between_items - padding_height,
                                item_under_cursor.Rect.Width, padding_height);

              m_bPaddingTop = true;
              m_bPaddingBottom = false;

              foreach (NewItemEx item in m_collection_items)
              {
                if (item.IsHot)
                {
                  if (item.Rect.Y > m_padding.Rectangle.Y)
                  {
                    Rectangle recitem = item.Rect;
                    recitem.Offset(0, padding_height);
                    item.Rect = recitem;
                  }
                }
              }

              if (!m_hide_add_button)
              {
                if (m_AddButton != null)
                {
                  Rectangle add_rect = m_AddButton.Rect;
                  add_rect.Offset(0, padding_height);
                  m_AddButton.Rect = add_rect;
                }
              }
            }

            Invalidate();
          }
        }
      }
    }

    /// <summary>
    /// The selection source depends on the binding. The thumbnail-list view model reads straight
    /// from its data source. The new-content-control model returns its selected collection, or in
    /// drop-down mode its override collection, unless assignment is by layer or by parent; in that
    /// case a special row is the selection and the result is null. Draw and GetSelected treat null
    /// as no selection.
    /// </summary>
    public RenderContentCollection GetSelectedContentsFromViewModel()
    {
      // New type ncc_view_model
      if (m_view_model != null)
      {
        return m_view_model.GetSelectionDirectlyFromDataSource;
      }

      if (m_ncc_view_model != null)
      {
        if (!DropDownUI)
        {
          return m_ncc_view_model.SelectedCollection;
        }
        else
        {
          if (m_assignBy != AssignBys.LayerDefault && m_assignBy != AssignBys.RenderParent)
          {
            return m_ncc_view_model.SelectedOverrideCollection;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Supplies the data that CreateUI lays out and the height methods count. The thumbnail-list
    /// view model wins if set; otherwise drop-down mode takes the new-content-control model's
    /// drop-down collection, and normal mode takes its plain collection.
    /// </summary>
    public ObservableCollection<InternalThumbData> GetContentsFromViewModel()
    {
      // New type ncc_view_model
      if (m_view_model != null)
      {
        return m_view_model.Collection;
      }

      if (DropDownUI)
      {
        return m_ncc_view_model.DropDownCollection;
      }
      else if (m_ncc_view_model != null)
      {
       return  m_ncc_view_model.Collection;
      }

      return null;
    }

    /// <summary>
    /// Called when the selection changes. In tree mode the parent of a single selected child is
    /// expanded first. Then hotness is cleared, so the next Draw treats every visible item as newly
    /// visible and recomputes its Selected flag.
    /// </summary>
    public void UpdateSelection()
    {
      if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree)
      {
        ExpandParentIfNeeded();
      }

      ClearItemHotness();

      Invalidate();
    }

    /// <summary>
    /// With every item marked not hot, the next Draw takes the newly-visible path for each
    /// on-screen item, which reloads images, selection flags and tiny icons. Hit tests skip non-hot
    /// items until that paint has run.
    /// </summary>
    public void ClearItemHotness()
    {
      foreach (NewItemEx item in m_collection_items)
      {
        item.IsHot = false;
      }
    }

    /// <summary>
    /// In tree mode, expands the hot item that is the parent of the single selected content. For
    /// instance proxies the parent is matched against the proxy's underlying instance Ids. CreateUI
    /// is queued with that item's Id, so the child rows appear on a later layout pass. Nothing is
    /// expanded when the selection is empty or holds more than one content.
    /// </summary>
    private void ExpandParentIfNeeded()
    {
      foreach (NewItemEx item in m_collection_items)
      {
        // Don't bother with multiple selections for now. There could be performance issues.
        RenderContentCollection selected = GetSelectedContentsFromViewModel();
        if (selected == null)
        {
          return;
        }

        if (selected.Count() > 1)
        {
          return;
        }

        // The drop-down's add and assign-by rows carry no data.
        if (item.IsHot && item.InternalThumbData != null)
        {
          foreach (RenderContent content in selected)
          {
            if (content.Parent != null)
            {
              if (item.InternalThumbData.Content.ProxyType == ProxyTypes.Instance)
              {
                using (RenderContentCollection instances = new RenderContentCollection())
                {
                  if (item.InternalThumbData.Content.GetUnderlyingInstances(instances))
                  {
                    foreach (RenderContent instance in instances)
                    {
                      var parent_id = instance.Id;
                      if (content.Parent.Id == parent_id)
                      {
                        if (item.InternalThumbData.Expanded == false)
                        {
                          item.InternalThumbData.Expanded = true;
                          CreateUI(item.InternalThumbData.Id, true);
                          break;
                        }
                      }
                    }
                  }
                }
              }
              else
              {
                var parent_id= item.InternalThumbData.Content.Id;
                if (content.Parent.Id == parent_id)
                {
                  if (item.InternalThumbData.Expanded == false)
                  {
                    item.InternalThumbData.Expanded = true;
                    CreateUI(item.InternalThumbData.Id, true);
                    break;
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Converts the current selection into an Id array, which is empty when there is no selection.
    /// </summary>
    public InstanceIdArray GetSelected()
    {
      InstanceIdArray idArray = new InstanceIdArray();

      RenderContentCollection selected = GetSelectedContentsFromViewModel();
      if (selected != null)
      {
        foreach (RenderContent content in selected)
        {
          idArray.Append(content.Id);
        }
      }

      return idArray;
    }

    /// <summary>
    /// Stops both tooltip timers but, unlike ResetToolTips, leaves a visible tip open.
    /// </summary>
    public void ResetTimers()
    {
      if (m_tool_tip_start_timer != null)
      {
        m_tool_tip_start_timer.Stop();
      }

      if (m_tool_tip_hide_timer != null)
      {
        m_tool_tip_hide_timer.Stop();
      }
    }

    public void StopPreviewTimer()
    {
      if (m_preview_timer != null)
      {
        m_preview_timer.Stop();
      }
    }

    /// <summary>
    /// Starts the preview timer only when previews are queued and the timer isn't already running,
    /// so a running tick isn't restarted.
    /// </summary>
    public void StartPreviewTimer()
    {
      if (preview_list.Count > 0)
      {
        if (m_preview_timer.Started == false)
        {
          m_preview_timer.Start();
        }
      }
    }

    /// <summary>
    /// The common tooltip reset used by scrolling, hover changes, mode changes and the timers: both
    /// timers stop and a visible tip closes.
    /// </summary>
    public void ResetToolTips()
    {
      if (m_tool_tip_start_timer != null)
      {
        m_tool_tip_start_timer.Stop();
      }

      if (m_tool_tip_hide_timer != null)
      {
        m_tool_tip_hide_timer.Stop();
      }

      if (m_tool_tip != null)
      {
        if (m_tool_tip.Visible)
        {
          m_tool_tip.Close();
        }
      }
    }

    /// <summary>
    /// Applies stored display settings: size mode, thumbnail size (which also regenerates the add
    /// icons), mode, labels and units. In grid mode, labels are dropped below 35 pixels of
    /// thumbnail height and units below 55, so a 48-pixel grid shows labels but no units. The
    /// layout is then rebuilt unless the caller opts out. The shared data objects are marked dirty
    /// so previews are requested again as items are drawn.
    /// </summary>
    public void SetPreviewSettings(ContentSettings cs, bool bcreateUI = true)
    {
      Sizes settings_size = cs.Size;
      Modes settings_mode = cs.Mode;
      bool settings_show_labels = cs.ShowLabels;
      bool settings_show_units = cs.ShowUnits;

      this.m_size_mode = settings_size;
      this.ThumbnailSize = cs.ThumbSize;

      // Settings modes map one-to-one onto control modes; any other value leaves m_mode unchanged.
      if (settings_mode == Modes.Grid)
      {
        this.m_mode = ThumbnailUI.IRhRdkThumbnailList_Modes.Grid;
      }

      if (settings_mode == Modes.Tree)
      {
        this.m_mode = ThumbnailUI.IRhRdkThumbnailList_Modes.Tree;
      }

      if (settings_mode == Modes.List)
      {
        this.m_mode = ThumbnailUI.IRhRdkThumbnailList_Modes.List;
      }

      m_show_labels = settings_show_labels;
      m_show_units = settings_show_units;

      if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Grid)
      {
        if (ThumbnailSize.Height < 35)
        {
          m_show_labels = false;
        }
      }

      if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Grid)
      {
        if (ThumbnailSize.Height < 55)
        {
          m_show_units = false;
        }
      }

      if (bcreateUI)
      {
        CreateUI(Guid.Empty);
      }

      MarkItemsAsDirty();
    }

    /// <summary>
    /// Nothing is rendered here. Marking items dirty makes Draw request previews only for items as
    /// they become visible.
    /// </summary>
    public void LazyUpdateAllPreviews()
    {
      MarkItemsAsDirty();
    }

    /// <summary>
    /// Sets the dirty flag on each item's data, skipping special rows that have none, and clears
    /// hotness so the next paint requests previews again for every visible item.
    /// </summary>
    public void MarkItemsAsDirty()
    {
      foreach (NewItemEx item in m_collection_items)
      {
        if (item.InternalThumbData != null)
        {
          item.InternalThumbData.IsDirty = true;
        }
      }

      ClearItemHotness();

      Invalidate();
    }

    /// <summary>
    /// Painting stops until CreateUI runs again with a non-empty visible rectangle. While this flag
    /// is false, OnSizeChanged also starts a rebuild.
    /// </summary>
    public void ThumbViewHidden()
    {
      m_visible_rectavailable = false;
    }

    /// <summary>
    /// Swaps fresh data into the matching drawn item if there is one, and repaints either way.
    /// </summary>
    public void UpdateThumbnail(InternalThumbData data)
    {
      NewItemEx item = GetItemExFromUICollection(data);

      if (item != null)
      {
        item.InternalThumbData = data;
      }

      Invalidate();
    }

    /// <summary>
    /// Scrolls a newly attached content into view. AsyncInvoke runs the search after work already
    /// queued on the UI thread, such as a pending CreateUI. An item that is already hot counts as
    /// visible, so no scroll happens.
    /// </summary>
    public void AttachedContent(RenderContent content)
    {
      //RhRdkThumbnailList_NewImages\\
      Application.Instance.AsyncInvoke(new Action(() =>
      {
        foreach (NewItemEx item in m_collection_items)
        {
          if (item.InternalThumbData != null && item.InternalThumbData.Content != null)
          {
            var id = item.InternalThumbData.Content.Id;
            if (id.Equals(content.Id))
            {
              if (item.IsHot == true)
              {
                break;
              }

              InternalScrollToRow(item);
              break;
            }
          }
        }
      }));
    }

    /// <summary>
    /// Copies a finished preview image and refreshed unit info into the matching item.
    /// </summary>
    public void UpdatePreview(InternalThumbData data)
    {
      NewItemEx item = GetItemExFromUICollection(data);

      if (item != null)
      {
        item.UpdateUnits();
        item.Image = data.Image;
      }

      Invalidate();
    }

    /// <summary>
    /// Updates the matching item's data and rebuilds its tiny icons from it.
    /// </summary>
    public void UpdateInUseMarkers(InternalThumbData data)
    {
      NewItemEx item = GetItemExFromUICollection(data);

      if (item != null)
      {
        item.InternalThumbData = data;
        item.UpdateTinyIcons();
      }

      Invalidate();
    }

    /// <summary>
    /// Markers are not updated one by one. Clearing hotness makes Draw fetch tiny icons again for
    /// each visible item on the next paint.
    /// </summary>
    public void UpdateAllInUseMarkers()
    {
      ClearItemHotness();

      ClearItemHotness();

      Invalidate();
    }

    public void DisplayUI()
    {
      CreateUI(Guid.Empty);
    }

    /// <summary>
    /// Predicts the grid height for a given width with the same row arithmetic as CreateUI's grid
    /// branch, and stores items per row for OnSizeChanged. A row is counted each time a visible
    /// item fills the last column, and one more row is always added for the partial or empty final
    /// row. Example: width 200, 48-pixel thumbnails and spacing 1 give 4 per row; 9 visible items
    /// close 2 rows, making 3, and without labels the height is 3*48+3 = 147.
    /// </summary>
    public int PreferredGridHeight(int iWidth)
    {
      ObservableCollection<InternalThumbData> collection = GetContentsFromViewModel();

      if (collection == null) { return 0; } // Shouldn't happen.

      int screen_height = 0;
      int count = collection.Count;
      int thumbnail_and_padding = m_space_between_items + m_thumbnailsize.Width;
      if (thumbnail_and_padding == 0)
      {
        return 0;
      }

      int items_in_full_row = iWidth / thumbnail_and_padding;
      // A width narrower than one cell still lays out one item per row.
      if (items_in_full_row == 0) // Hide error in lines below
      {
        items_in_full_row = 1;
      }

      int number_of_rows = 0;
      int item_height = m_thumbnailsize.Height;

      int total_number_of_items = 0;
      for (int index = 0; index < count; index++)
      {
        m_last_row_full = false;
        int mod = total_number_of_items % items_in_full_row;
        int thumbnail_width = m_thumbnailsize.Width;
        // Environments get one full-width thumbnail per row, and that width is passed to the view
        // model so previews render at that size.
        if (m_kind == RenderContentKind.Environment)
        {
          thumbnail_width = m_scrollable.VisibleRect.Width;
          items_in_full_row = 1;
          mod = 0;
          if (m_view_model != null)
          {
            m_view_model.ThumbWidthEnvironmentGrid = thumbnail_width;
          }
        }

        if (collection[index].Hidden == false)
        {
          if (m_show_labels)
          {
            item_height = m_thumbnailsize.Height + NewItemEx.LabelHeight;
          }

          if (mod == items_in_full_row - 1)
          {
            m_last_row_full = true;
            number_of_rows++;
          }

          total_number_of_items++;
        }
      }

      m_current_items_in_full_row = items_in_full_row;
      m_number_of_rows = number_of_rows + 1;

      screen_height += m_number_of_rows * (item_height) + (m_number_of_rows * m_space_between_items);

      return screen_height;
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      // If the control is shown while not visible, any open tooltip is closed.
      if (!Visible && m_tool_tip != null)
      {
        ResetToolTips();
      }
    }

    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
    }

    /// <summary>
    /// Size changes drive layout. The control counts as loaded once it has a positive area, a
    /// rebuild runs while no visible rectangle has been available, and a width change decides
    /// whether to rebuild. Grids rebuild when the width no longer fits the current row length or
    /// would fit another column. List and tree rows rebuild if the names-below decision flips;
    /// otherwise each row is only stretched to the new width.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      if (this.Width > 0 && this.Height > 0)
      {
        m_loaded = true;
      }

      bool width_changed = false;
      if (_width != this.Width)
      {
        _width = this.Width;
        width_changed = true;
      }

      if (!m_visible_rectavailable)
      {
        CreateUI(Guid.Empty, false);
      }

      if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Grid && Kind != RenderContentKind.Environment)
      {
        // Cell width for the fit test is the thumbnail width plus 6. Example: 48-pixel thumbnails
        // at 4 per row give 4*54 = 216, so when the last row is not full the grid is rebuilt below
        // 216 or above 270 pixels.
        int item_width = m_thumbnailsize.Width + 4 + 2;
        int items_in_row = m_current_items_in_full_row;
        int add_button_width = m_add_button_width + 2;
        if (HideAddButton)
        {
          add_button_width = 0;
        }

        if (width_changed)
        {
          // When the last row is full, the add button's width is added to the threshold in both
          // directions.
          if (m_last_row_full)
          {
            if (this.Width < items_in_row * item_width + add_button_width)
            {
              CreateUI(Guid.Empty, true);
            }
          }
          else if (this.Width < items_in_row * item_width)
          {
            CreateUI(Guid.Empty, true);
          }

          if (m_last_row_full)
          {
            if (this.Width > items_in_row * item_width + add_button_width)
            {
              CreateUI(Guid.Empty, true);
            }
          }
          else if (this.Width > (items_in_row + 1) * item_width)
          {
            CreateUI(Guid.Empty, true);
          }
        }
      }

      if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.List || m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree || (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Grid && m_kind == RenderContentKind.Environment))
      {
        if (width_changed)
        {
          if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.List || m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree)
          {
            // Crossing MinNameWidth moves names between beside the thumbnail and below it, which
            // changes row heights. A full rebuild then replaces the simple stretch.
            if (EvaluateNamesBelow(GetContentsFromViewModel()) != m_names_below)
            {
              CreateUI(Guid.Empty, true);
              return;
            }
          }
        }

        // List and tree rows span the whole control width, so only their width needs changing.
        foreach (NewItemEx item in m_collection_items)
        {
          Rectangle rect = item.Rect;
          rect.Width = this.Width;
          item.Rect = rect;
        }

        // Environment grid thumbnails are full width, so a new width makes each preview stale.
        if (width_changed && m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Grid && m_kind == RenderContentKind.Environment)
        {
          if (m_view_model != null)
          {
            m_view_model.ThumbWidthEnvironmentGrid = this.Width;
          }
          MarkItemsAsDirty();
        }
      }

      Invalidate();
    }
  }
}
