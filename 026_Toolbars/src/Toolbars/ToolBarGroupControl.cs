using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using RhinoWindows.Controls;
using System.Drawing.Drawing2D;

namespace Toolbars
{
  sealed class ToolBarGroupControl : Control
  {
    /// <summary>
    /// Lets other code test an index returned by ItemIndexFromPoint for the chevron without access
    /// to the private index constants.
    /// </summary>
    public static bool IsChevronIndex(int index)
    {
      return ITEMINDEX_CHEVRON==index;
    }

    /// <summary>
    /// Negative codes that ItemIndexFromPoint returns for areas that are not tabs; any value of
    /// zero or more is a position in m_items.
    /// </summary>
    private const int ITEMINDEX_INVALID = -1;
    private const int ITEMINDEX_CHEVRON = -2;
    private const int ITEMINDEX_TOOLS = -3;
    private const int ITEMINDEX_CLOSE = -4;
    private const int ITEMINDEX_CAPTION = -5;

    /// <summary>
    /// Corner radius of a tab in pixels, 3 scaled by DPI and truncated; for example a DpiScale of
    /// 1.5 gives 4, so RoundCornerDiagonal is 8.
    /// </summary>
    internal static int RoundCornerRadius
    {
      get { return (int)(3 * RhInteropServices.DpiScale); }
    }
    internal static int RoundCornerDiagonal
    {
      get { return 2 * RoundCornerRadius; }
    }

    /// <summary>Tab shapes, by the display style (and so the height) they are drawn with.</summary>
    internal enum TabStyle
    {
      /// <summary>
      /// Each member takes the numeric value of the matching ItemDisplayStyle, so a value can be
      /// cast between the two enums.
      /// </summary>
      HighNarrow = RuiSettings.ItemDisplayStyle.Bitmap,
      WideShort = RuiSettings.ItemDisplayStyle.Text,
      HighWide = RuiSettings.ItemDisplayStyle.BitmapAndText
    }

    #region class ToolBarGroupControlItem

    /// <summary>
    /// One laid-out tab: m_Index is the item's position inside the ToolBarGroup, m_r is its
    /// rectangle in this control, and m_Path is the outline from TabEdge that hit testing and edge
    /// drawing use. The item owns its path, and Dispose or the finalizer releases it.
    /// </summary>
    internal sealed class ToolBarGroupControlItem : IDisposable
    {
      /// <summary>
      /// Group index of the item, which can differ from the tab's position in m_items because menu
      /// items are listed first; IndexFromRemap reads it, and a tab inserted during a drag from
      /// another group has it set to ITEMINDEX_INVALID.
      /// </summary>
      public int m_Index;
      public Rectangle m_r;
      public GraphicsPath m_Path;

      public ToolBarGroupControlItem(ToolBarGroupControl control, Guid idFile, Guid idGroup, int index, Guid id, Rectangle r)
      {
        m_IDs.Set(idFile, idGroup, id);
        m_Index = index;
        m_r = r;
        // The outline is built once from the rectangle passed in and the control's tab location at
        // that moment; EnsureVisible rebuilds items with new rectangles so that their outlines
        // move with them.
        m_Path = control.TabEdge(r, false);
      }

      ~ToolBarGroupControlItem()
      {
        // Releases the path if the item was never disposed explicitly.
        Dispose();
      }

      public void Dispose()
      {
        if (null != m_Path)
        {
          m_Path.Dispose();
          m_Path = null;
        }
      }

      /// <summary>
      /// Key of the tab; the EmbeddedToolBarGroup setter rewrites its group GUID when the same
      /// group object is assigned again.
      /// </summary>
      public ItemIDs m_IDs = new ItemIDs();

      public ToolBarGroupItem Item
      {
        get { return m_IDs.Item; }
      }
      public Guid FileId
      {
        get { return m_IDs.FileId; }
      }
      public Guid GroupId
      {
        get { return m_IDs.GroupId; }
      }
      public Guid ItemId
      {
        get { return m_IDs.ItemId; }
      }
      public bool IsEqual(ItemIDs ids)
      {
        // Compares all three GUIDs through ItemIDs.IsEqual, so tabs from different groups never
        // match even with the same item GUID.
        return ids.IsEqual(this);
      }
    }
    #endregion

    #region class ItemIDs

    /// <summary>
    /// File, group and item GUID key for a group item. File, Group and Item look the objects up
    /// again through RuiEnvironment.FileCollection on each access, so they return null once any of
    /// them is gone. A key whose three GUIDs are all empty means no item.
    /// </summary>
    internal sealed class ItemIDs
    {
      public Guid m_Group = Guid.Empty;
      public Guid m_Item = Guid.Empty;

      public ItemIDs()
      {
      }

      public ItemIDs(ItemIDs ids)
      {
        Set(ids);
      }

      public void Set(ItemIDs ids)
      {
        // A null source clears the key rather than leaving old values behind.
        if (null == ids)
        {
          Empty();
          return;
        }
        FileId = ids.FileId;
        m_Group = ids.m_Group;
        m_Item = ids.m_Item;
      }

      public void Set(ToolBarGroupItem tbgi)
      {
        // Missing parts become Guid.Empty; an item with no parent group keeps its file and item
        // GUIDs but gets an empty group GUID.
        FileId = (null != tbgi && null != tbgi.File) ? tbgi.File.ID : Guid.Empty;
        m_Group = (null != tbgi && null != tbgi.ParentItem) ? tbgi.ParentItem.ID : Guid.Empty;
        m_Item = (null == tbgi) ? Guid.Empty : tbgi.ID;
      }

      public void Set(Guid guidFile, Guid guidGroup)
      {
        Set(guidFile, guidGroup, Guid.Empty);
      }

      public void Set(Guid guidFile, Guid guidGroup, Guid guidItem)
      {
        FileId = guidFile;
        m_Group = guidGroup;
        m_Item = guidItem;
      }

      public void Empty()
      {
        FileId = Guid.Empty;
        m_Group = Guid.Empty;
        m_Item = Guid.Empty;
      }

      public bool IsEmpty
      {
        get { return Guid.Empty == FileId && Guid.Empty == m_Group && Guid.Empty == m_Item; }
      }

      public bool IsGroupEqual(Guid guidFile, Guid guidGroup)
      {
        return FileId == guidFile && m_Group == guidGroup;
      }

      public bool IsEqual(ItemIDs ids)
      {
        // A null argument counts as equal only when this key is empty.
        if (null == ids && IsEmpty)
          return true;
        return null != ids && FileId == ids.FileId && m_Group == ids.m_Group && m_Item == ids.m_Item;
      }

      public bool IsEqual(ToolBarGroupItem item)
      {
        if (null == item && IsEmpty)
          return true;
        // Compares against a live item's file, parent group and own ID.
        return null != item && item.File.ID == FileId && item.ParentItem.ID == m_Group && item.ID == m_Item;
      }

      public bool IsEqual(ToolBarGroupControlItem item)
      {
        if (null == item && IsEmpty)
          return true;
        return null != item && IsEqual(item.m_IDs);
      }

      public bool IsEqual(Guid guidFile, Guid guidGroup, Guid guidItem)
      {
        return guidFile == FileId && guidGroup == m_Group && guidItem == m_Item;
      }

      public RuiFile File
      {
        // Looked up in the global file collection on every access, so the result follows files
        // being closed.
        get { return RuiEnvironment.FileCollection.File(FileId); }
      }

      public ToolBarGroup Group
      {
        get
        {
          var file = File;
          // Null when the file is gone, otherwise the group found in that file by GUID, which may
          // also be null.
          return (null == file) ? null : file.ToolBarGroups.ItemFrom(m_Group);
        }
      }

      public Guid FileId { get; private set; }

      public Guid GroupId
      {
        get { return m_Group; }
      }

      public Guid ItemId
      {
        get { return m_Item; }
      }

      public ToolBarGroupItem Item
      {
        get
        {
          var group = Group;
          return (null == group) ? null : group.ItemFrom(m_Item);
        }
      }
    }
    #endregion

    /// <summary>
    /// Single line, no clipping and no '&amp;' prefix handling, so measured widths match the text
    /// as drawn; tab widths, tab height and the edit box all use these flags.
    /// </summary>
    public static readonly TextFormatFlags MeasureTextFormatFlags = TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;

    #region members

    /// <summary>
    /// Shared by every instance and created on first use through MenuHeader.
    /// </summary>
    private static ToolBarGroupControlMenuHeader g_menu_header = null;

    private readonly StringFormat m_StringFormat = new StringFormat();
    /// <summary>
    /// Wheel movement summed across events until it reaches a full step of 120; reset after each
    /// handled step.
    /// </summary>
    private int m_total_wheel_delta = 0;
    /// <summary>
    /// Set when a drop deleted this control's own group from its file, so the mouse-up cleanup is
    /// skipped afterwards.
    /// </summary>
    private bool m_deleted = false;
    private ToolBarGroup m_tool_bar_group = null;
    private ToolBarControl m_tool_bar_control = null;
    /// <summary>
    /// Key of the tab being dragged; StartDragDropHelper sets it when a drag begins, and it stays
    /// empty otherwise.
    /// </summary>
    private readonly ItemIDs m_MouseDownOnItemId = new ItemIDs();
    /// <summary>
    /// Set on a target control while a tab from another control hovers over its strip, so DrawItem
    /// and DrawTabEdge look up the active tab with the source group's IDs.
    /// </summary>
    private readonly ItemIDs m_DragSource = new ItemIDs();

    /// <summary>
    /// Key of the tab drawn as active; each applied layout rebuilds it from the group's
    /// ActiveGroupItem.
    /// </summary>
    private readonly ItemIDs m_idActiveTab = new ItemIDs();
    private ToolTip m_tool_tip = new ToolTip();

    /// <summary>
    /// Tab height used by the constructor to place the toolbar before the first layout writes the
    /// measured TabHeight here.
    /// </summary>
    private int m_item_height = 24;
    private Rectangle m_chevron_rect = Rectangle.Empty;
    private Rectangle m_tabs_rect = Rectangle.Empty;
    private Rectangle m_rToolsMenu = Rectangle.Empty;
    private Rectangle m_rCloseButton = Rectangle.Empty;
    /// <summary>
    /// Tab strip inflated by its own thickness; while the pointer stays inside it, a drag reorders
    /// tabs instead of moving the tab out.
    /// </summary>
    private Rectangle m_rTabsConstrain = Rectangle.Empty;
    /// <summary>
    /// Tabs in strip order; null before the first layout or when there is no group.
    /// </summary>
    private List<ToolBarGroupControlItem> m_items;
    /// <summary>
    /// Size given to a new floating group when a tab is torn off; worked out at drag start, and
    /// empty means TearOff picks a size itself.
    /// </summary>
    private Size m_tear_off_size = Size.Empty;
    private int m_index_hot_item = ITEMINDEX_INVALID;
    private int m_MouseDownOnItem = ITEMINDEX_INVALID;
    /// <summary>
    /// Tab rectangles at drag start, kept while tabs shift, so the drop slot is found by the
    /// positions the user saw.
    /// </summary>
    private Rectangle[] m_constrain_original_pos;

    /// <summary>
    /// Number of menu-style items; strip positions below it are drawn as flat menu buttons instead
    /// of tab shapes.
    /// </summary>
    private int m_index_first_tab = 0;

    private bool m_MouseDownIsDragging = false;
    private ToolBarControlDragItemImage m_MouseDownDragImage = null;
    /// <summary>
    /// Drag images rendered for left, top and right strips (bottom strips use the top image);
    /// m_MouseDownDragImage points at one of these three.
    /// </summary>
    private ToolBarControlDragItemImage m_MouseDownDragImageL = null;
    private ToolBarControlDragItemImage m_MouseDownDragImageT = null;
    private ToolBarControlDragItemImage m_MouseDownDragImageR = null;
    /// <summary>
    /// Picture of the tab above a filled body, shown while the pointer is away from any tab strip.
    /// </summary>
    private ToolBarControlDragItemImage m_MouseDownDragImageWithTab = null;
    private ToolBarGroupControl m_MouseOverOtherControl = null;
    private ToolBarGroupControlItem m_DragItem = null;
    private Point m_mouse_down_point = Point.Empty;
    /// <summary>
    /// Offset from the pointer to the dragged tab's top-left corner; H is for horizontal strips and
    /// V holds the same offset with X and Y swapped.
    /// </summary>
    private Point m_MouseDownOffset = Point.Empty;
    private Point m_MouseDownOffsetH = Point.Empty;
    private Point m_MouseDownOffsetV = Point.Empty;
    private Keys m_MouseDragKeys = Keys.None;
    /// <summary>
    /// Strip slot the dragged tab occupies in the control it hovers over; a drop into another group
    /// uses it as the insertion index.
    /// </summary>
    private int m_DragTrackingIndex = ITEMINDEX_INVALID;
    private TabLocationKey m_TabLocation = TabLocationKey.Top;
    /// <summary>
    /// m_bDelayRecalc pauses layout; m_bNeedsRecalc records that a layout was skipped and must run
    /// when the control becomes visible.
    /// </summary>
    private bool m_bDelayRecalc = false;
    private bool m_bNeedsRecalc = true;
    /// <summary>
    /// In-place editor for a tab label and the strip position of the tab it edits.
    /// </summary>
    private InPlaceEditTextBox m_TextBox = null;
    private int m_iTextBox = ITEMINDEX_INVALID;

    /// <summary>
    /// m_bMenuOpened tracks whether the item menu opened, m_bAddMenuClosed keeps the Closed handler
    /// from being added twice, and m_bMenuShown stops mouse-up from focusing the main window after
    /// a menu was shown.
    /// </summary>
    private bool m_bMenuOpened = false;
    private bool m_bAddMenuClosed = true;
    private bool m_bMenuShown = false;

    /// <summary>
    /// GDI objects kept while a floating frame uses a window region built from them; CleanUpRegion
    /// disposes them.
    /// </summary>
    private GraphicsPath m_WindowRgnPath = null;
    private Region m_WindowRgnRegion = null;
    private Graphics m_WindowRgnGrapics = null;
    #endregion // members

    #region menu header

    private static ToolBarGroupControlMenuHeader MenuHeader
    {
      // Creates the shared header on first use.
      get { return g_menu_header ?? (g_menu_header = new ToolBarGroupControlMenuHeader()); }
    }

    #endregion // menu header

    public ToolBarGroupControl()
    {
      // User painting of the whole area with double buffering; OnPaintBackground is empty, so
      // OnPaint must cover every pixel.
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
               | ControlStyles.OptimizedDoubleBuffer, true);
      SuspendLayout();
      AllowDrop = false;
      // The child toolbar starts one tab height below the top; the first layout sets its real
      // location and size.
      m_tool_bar_control = new ToolBarControl {GroupControl = this, DelayRecalc = DelayRecalc, BackColor = Color.Transparent, Location = new Point(ClientRectangle.X, ClientRectangle.Y + m_item_height)};
      if (TabLocation == TabLocationKey.Bottom)
        m_tool_bar_control.Location = ClientRectangle.Location;
      m_tool_bar_control.Size = ClientRectangle.Size;
      Controls.Add(m_tool_bar_control);
      // Every resize lays the tabs out again and repaints.
      SizeChanged += (sender, e) => RecalcLayout(true);
      MouseEnter += (sender, e) => 
        {
          // Forces the next mouse move to compute the hot item from scratch.
          m_index_hot_item = ITEMINDEX_INVALID;
        };
      MouseUp += ToolBarGroupControlMouseUp;
      MouseWheel += ToolbarGroupControl_MouseWheel;
      // Text is centered both ways, kept on one line, and '&' is drawn literally, matching
      // MeasureTextFormatFlags.
      m_StringFormat.Alignment = StringAlignment.Center;
      m_StringFormat.LineAlignment = StringAlignment.Center;
      m_StringFormat.FormatFlags |= StringFormatFlags.NoWrap;
      m_StringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
      ResumeLayout(false);
      // This static event outlives the control, so Dispose detaches the handler.
      Rhino.UI.Controls.RuiSettings.TabDisplayStyleChanged += RuiSettingsTabDisplayStyleChanged;
    }

    private void RuiSettingsTabDisplayStyleChanged(object sender, EventArgs e)
    {
      RecalcLayout(true);
    }

    /// <summary>
    /// Detaches the static handler first, then drops drag images, the group, items, editor, tooltip
    /// and window region.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      Rhino.UI.Controls.RuiSettings.TabDisplayStyleChanged -= RuiSettingsTabDisplayStyleChanged;
      ClearMouseDownDragImage();
      // On the disposing path the setter runs, which detaches group events and relayouts; on the
      // finalizer path the field is cleared directly without the setter.
      if( disposing )
        EmbeddedToolBarGroup = null;
      else
        m_tool_bar_group = null;

      m_tool_bar_control = null;
      if (null != m_items)
      {
        m_items.Clear();
        m_items = null;
      }

      if (null != m_TextBox)
      {
        m_TextBox.Dispose();
        m_TextBox = null;
      }
      if (null != m_tool_tip)
      {
        m_tool_tip.Dispose();
        m_tool_tip = null;
      }

      // True also resets the floating frame's window region when one was set.
      CleanUpRegion(true);

      base.Dispose(disposing);
    }

    #region recalc tab rectangles

    /// <summary>
    /// When hidden or delayed, only marks the layout as pending for OnVisibleChanged; otherwise
    /// rebuilds m_items, scrolls the active tab into view and repaints if asked. forceRecalc
    /// bypasses both conditions.
    /// </summary>
    public void RecalcLayout(bool invalidate, bool forceRecalc=false)
    {
      if (!forceRecalc && (DelayRecalc || !Visible))
      {
        m_bNeedsRecalc = true;
        return;
      }

      m_items = CalculateItemRectangles();
      if (!m_idActiveTab.IsEmpty)
        EnsureVisible(m_idActiveTab);

      if (invalidate)
        Rhino.UI.Controls.Internal.Utilities.RefreshControl(this);
    }
    #endregion // recalc tab rectangles

    #region hit testing

    /// <summary>
    /// Tests in a fixed order: tools, chevron, close button, the caption band of popups and
    /// floating bars, the active tab, the other tabs, the span of the strip, and finally anything
    /// else inside the client as caption.
    /// </summary>
    public int ItemIndexFromPoint(Point clientPoint)
    {
      if (m_rToolsMenu.Contains(clientPoint))
        return ITEMINDEX_TOOLS;
      if (m_chevron_rect.Contains(clientPoint))
        return ITEMINDEX_CHEVRON;
      if (m_rCloseButton.Contains(clientPoint))
        return IsPopUp ? ITEMINDEX_CAPTION : ITEMINDEX_CLOSE;

      // The caption band starts one tab height left of the leftmost button; for example close at
      // 200, tools at 170, chevron at 140 and tab height 24 give 116, since later buttons
      // overwrite X.
      if (IsPopUp || (!m_rCloseButton.IsEmpty && IsFloating))
      {
        var X = m_rCloseButton.IsEmpty ? ClientRectangle.Right : m_rCloseButton.Left;
        if (!m_rToolsMenu.IsEmpty)
          X = m_rToolsMenu.Left;
        if (!m_chevron_rect.IsEmpty)
          X = m_chevron_rect.Left;
        X -= m_item_height;
        if (X < clientPoint.X)
        {
          if (ClientRectangle.Contains(clientPoint))
            return ITEMINDEX_CAPTION;
        }
      }

      if (null != m_items)
      {

        // The active tab is tested first because its slanted edge overlaps its neighbours and it
        // is painted on top of them.
        var iActive = ITEMINDEX_INVALID;
        if (null != m_idActiveTab && !m_idActiveTab.IsEmpty)
        {
          for (var i = 0; i < m_items.Count; i++)
          {
            if (m_items[i].IsEqual(m_idActiveTab))
            {
              iActive = i;
              break;
            }
          }
        }

        // GraphicsPath.IsVisible tests the area enclosed by the outline, so a point under the
        // slanted edge counts for that tab.
        if (iActive >= 0 && iActive < m_items.Count && m_items[iActive].m_Path.IsVisible(clientPoint))
          return iActive;

        for (var i = 0; i < m_items.Count; i++)
        {
          if (i == iActive)
            continue;

          if (m_items[i].m_Path.IsVisible(clientPoint))
            return i;
        }
      }

      // A point inside the span of the tabs but on none of them returns invalid, so gaps in the
      // strip do not start a window drag; beyond the last tab it falls through to caption.
      if (null != m_items && m_items.Count > 0)
      {
        if (IsDockedHorizontally)
        {
          if (clientPoint.X >= m_items[0].m_r.Left && clientPoint.X <= m_items[m_items.Count - 1].m_r.Right)
            return ITEMINDEX_INVALID;
        }
        else if (IsDockedVertically)
        {
          if (clientPoint.Y >= m_items[0].m_r.Top && clientPoint.Y <= m_items[m_items.Count - 1].m_r.Bottom)
            return ITEMINDEX_INVALID;
        }
      }

      if (ClientRectangle.Contains(clientPoint))
        return ITEMINDEX_CAPTION;

      return ITEMINDEX_INVALID;
    }

    #endregion // hit testing

    protected override void OnVisibleChanged(EventArgs e)
    {
      // Forces the layout that was skipped while hidden, even if DelayRecalc is still set.
      if (Visible && m_bNeedsRecalc)
        RecalcLayout(true, true);
      base.OnVisibleChanged(e);
    }

    /// <summary>
    /// Resets drag state on every press. A left press on tools opens the context menu, on the
    /// chevron opens the chevron menu, and on a tab either shows its menu or makes it active.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      m_MouseDragKeys = Keys.None;
      m_DragTrackingIndex = ITEMINDEX_INVALID;
      m_tear_off_size = Size.Empty;

      if (e.Button == MouseButtons.Left)
      {
        m_MouseDownOnItem = ItemIndexFromPoint(e.Location);
        m_mouse_down_point = e.Location;
        if (ITEMINDEX_TOOLS == m_MouseDownOnItem)
        {
          // The pressed index is cleared for buttons so a following move is not taken as a tab
          // drag; Refresh redraws before the menu blocks.
          m_MouseDownOnItem = ITEMINDEX_INVALID;
          Refresh();
          var menu = new ToolbarContextMenu(this, EmbeddedToolBarGroup.ActiveGroupItem);
          ShowContextMenu( menu, RectangleToScreen(m_rToolsMenu), false);
        }
        else if (ITEMINDEX_CHEVRON == m_MouseDownOnItem)
        {
          m_MouseDownOnItem = ITEMINDEX_INVALID;
          Refresh();
          ToolBarAndGroupMenu.MainMenu.ShowGroupControlChevronMenu(this, m_chevron_rect);
        }
        else if (m_MouseDownOnItem >= 0)
        {
          // Guards against an index from hit testing that no longer fits m_items.
          if (m_MouseDownOnItem >= m_items.Count)
          {
            m_MouseDownOnItem = ITEMINDEX_INVALID;
            return;
          }

          // Tabs store GUIDs, so the item is resolved through the group; setting ActiveGroupItem
          // raises ActiveToolBarChanged, which updates the strip and toolbar.
          var tbgi = (EmbeddedToolBarGroup != null) ? EmbeddedToolBarGroup.ItemFrom(m_items[m_MouseDownOnItem].ItemId) : null;
          if (tbgi != null)
          {
            if (tbgi.DisplayAsMenu)
              ShowMenu(m_MouseDownOnItem);
            else
              EmbeddedToolBarGroup.ActiveGroupItem = tbgi.ID;
          }
        }
      }
    }

    /// <summary>
    /// Runs one of three modes: dragging the window by its caption, hover feedback with no button
    /// down, or dragging a tab.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      var button_down = (e.Button & MouseButtons.Left) == MouseButtons.Left;
      if (button_down && ITEMINDEX_CAPTION == m_MouseDownOnItem)
      {
        m_tool_tip.SetToolTip(this, string.Empty);

        if( IsPopUp )
          return;

        var dockbar = DockBar;
        if( null == dockbar )
          return;

        // Floating bars start moving at once; docked bars wait for 30 pixels of movement, tested
        // as squared distance above 900, and never move while docked windows are locked. For
        // example dx 20 and dy 25 give 400 + 625 = 1025, so the drag starts.
        bool bStartDrag = true;
        if (dockbar.IsDocked)
        {
          if (RhinoWindows.Controls.DockBar.LockDockedWindows)
            bStartDrag = false;
          else
          {
            var dx = e.X - m_mouse_down_point.X;
            var dy = e.Y - m_mouse_down_point.Y;
            bStartDrag = (dx*dx + dy*dy) > 900;
          }
        }

        if (bStartDrag)
        {
          var pt = PointToScreen(m_mouse_down_point);
          // Capture is released before the dock bar takes over the drag.
          Capture = false;
          dockbar.StartDrag(pt);
        }
        return;
      }

      // Worked out again on every move; mouse-up reads it to choose between a reorder and a drop
      // outside the strip.
      ConstrainToTabBar = (!m_rTabsConstrain.IsEmpty && m_rTabsConstrain.Contains(e.Location));

      int hot_item = m_index_hot_item;
      if (!button_down)
      {
        var new_tool_tip = string.Empty;

        m_index_hot_item = ItemIndexFromPoint(e.Location);
        Cursor dragCursor = DragCursor;
        // Caption hover shows the four-way cursor unless the bar is docked and docked windows are
        // locked.
        if (ITEMINDEX_CAPTION == m_index_hot_item && !IsPopUp)
        {
          if (!IsFloating && RhinoWindows.Controls.DockBar.LockDockedWindows)
            dragCursor = DragCursor;
          else
            dragCursor = Cursors.SizeAll;
        }
        Cursor = dragCursor;

        if (ITEMINDEX_TOOLS == m_index_hot_item)
          new_tool_tip = Rhino.UI.Localization.LocalizeString("Options", 477);
        else if (ITEMINDEX_CHEVRON == m_index_hot_item)
          new_tool_tip = Rhino.UI.Localization.LocalizeString("Scroll", 478);

        // Only a change onto or off a button repaints here; tab hover is read from the cursor
        // position during painting.
        if (m_index_hot_item != hot_item)
        {
          if (ITEMINDEX_TOOLS == m_index_hot_item || ITEMINDEX_TOOLS == hot_item ||
            ITEMINDEX_CHEVRON == m_index_hot_item || ITEMINDEX_CHEVRON == hot_item ||
            ITEMINDEX_CLOSE == m_index_hot_item || ITEMINDEX_CLOSE == hot_item)
            Refresh();
        }

        // The tip is set only when its text changes, compared without case, so an unchanged tip is
        // not set again on every move.
        if (!new_tool_tip.Equals(m_tool_tip.GetToolTip(this), StringComparison.InvariantCultureIgnoreCase))
          m_tool_tip.SetToolTip(this, new_tool_tip);

        return;
      }

      try
      {
        if (m_MouseDownIsDragging && null != EmbeddedToolBarGroup)
        {
          VisibleGroupControlRects vg;
          var bGroupOverFromPoint = ToolBarGroupFromMousePoint(e, out vg);

          var cursor = DragCursor;
          if (null != cursor)
            Cursor.Current = cursor;

          if (null != m_MouseDownDragImage)
          {
            var ptMouse = PointToScreen(e.Location);

            // Position of the dragged tab in this strip, or negative once it was removed because
            // the pointer left the strip.
            var index = ItemIndex(m_MouseDownOnItemId);
            if (index >= 0 && index < m_items.Count)
              m_DragItem = m_items[index];

            SetMouseDownDragImageLocation(e, vg);
            if (null != m_MouseOverOtherControl && null != vg && m_MouseOverOtherControl != vg.m_DockBar.GroupControl)
              ClearMouseOverOtherControl();

            if (ConstrainToTabBar)
            {
              // The pointer came back into the strip after the tab was removed: the tab is
              // appended again and made active, and TrackOnMouseInTabBar then moves it to the slot
              // under the pointer.
              if (index < 0 && m_DragItem.IsEqual(m_MouseDownOnItemId))
              {
                m_items.Add(m_DragItem);
                var tbgi = m_MouseDownOnItemId.Item;
                SetEmbeddedToolbar(tbgi);
                m_idActiveTab.Set(tbgi);
              }
              TrackOnMouseInTabBar(this);
            }
            else
            {
              // Leaving the strip during a move, not a copy, takes the tab out and shifts the
              // later tabs back by its size; for example removing a 60 pixel tab at index 1 moves
              // tabs 2 and on left by 60.
              if (index >= 0 && index < m_items.Count && 0 == (m_MouseDragKeys & Keys.Control))
              {
                m_DragItem = m_items[index];
                m_items.RemoveAt(index);
                int shift_x = 0;
                int shift_y = 0;
                if (TabIsHorizontal)
                  shift_x = m_DragItem.m_r.Width;
                else
                  shift_y = m_DragItem.m_r.Height;

                for (var i = index; i < m_items.Count; i++)
                {
                  var r = m_items[i];
                  r.m_r.Offset(-shift_x, -shift_y);
                  m_items[i] = r;
                }

                // After the removal the toolbar of the first non-menu tab is shown and made active
                // for drawing.
                ToolBarGroupItem active_item = null;
                if (m_index_first_tab >= 0 && m_index_first_tab < m_items.Count)
                  active_item = m_items[m_index_first_tab].Item;
                SetEmbeddedToolbar(active_item);

                m_idActiveTab.Set(active_item);
                Refresh();
              }

              // Over another group's strip the tab is tracked there; elsewhere the image is fully
              // opaque when over any group control and uses DragOpacity otherwise.
              if (bGroupOverFromPoint && null != vg && vg.m_rTabConstrain.Contains(ptMouse) && vg.m_Group != EmbeddedToolBarGroup)
                TrackOnMouseInTabBar(vg.m_DockBar.GroupControl);
              else
              {
                ClearMouseOverOtherControl();

                m_MouseDownDragImage.Opacity = bGroupOverFromPoint ? 1.0 : Rhino.UI.Controls.RuiSettings.DragOpacity;
                m_MouseDownDragImageWithTab.Opacity = m_MouseDownDragImage.Opacity;
              }
            }
          }
        }
        else if (m_MouseDownOnItem >= 0 && Rhino.UI.Controls.RuiSettings.ToolBarGroupDragTol > 0)
        {
          // A tab drag starts only after moving farther than ToolBarGroupDragTol from the press
          // point, never while docked windows are locked or on the MRU sidebar; a tolerance of
          // zero turns tab dragging off.
          var v = new Rhino.Geometry.Vector2d(e.X - m_mouse_down_point.X, e.Y - m_mouse_down_point.Y);

          if (v.Length > Rhino.UI.Controls.RuiSettings.ToolBarGroupDragTol && !RhinoWindows.Controls.DockBar.LockDockedWindows && !IsMRUSideBar)
            StartDragDropHelper(e);
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Closing any open editor first commits its text. The box is centered over the tab's label and
    /// pushed back inside the screen on the right and bottom.
    /// </summary>
    public void EditTabLabel(ToolBarGroupItem tbgi)
    {
      OnCloseTextBox(this, EventArgs.Empty);
      m_iTextBox = ITEMINDEX_INVALID;

      if (null == tbgi || null == tbgi.File || null == tbgi.ParentItem)
        return;

      var index = ItemIndex(tbgi.File.ID, tbgi.ParentItem.ID, tbgi.ID);

      if (index < 0)
        return;

      var txt = tbgi.DisplayString;

      if (null == m_TextBox)
        m_TextBox = new InPlaceEditTextBox(txt, OnCloseTextBox);

      var r = RectangleToScreen(m_items[index].m_r);
      // An empty label is measured as "00000" so the box never collapses to zero width.
      if (string.IsNullOrWhiteSpace(txt))
        txt = "00000";

      var size = TextRenderer.MeasureText(txt, Rhino.UI.Fonts.NormalFont, Size.Empty, MeasureTextFormatFlags);
      // Half the text height pads both directions; a label measuring 80 by 16 gets an 88 by 24
      // box.
      var padding_text_height = size.Height / 2;
      var height = size.Height + padding_text_height;
      var width = size.Width + padding_text_height;

      var tb = tbgi.ToolBar();
      var bitmap_exists = null != tb && tb.BitmapExists;
      // With bitmap and text on a horizontal tab, the box centers on the part right of the bitmap.
      if( TabDisplayStyle == RuiSettings.ItemDisplayStyle.BitmapAndText && bitmap_exists && TabIsHorizontal)
      {
        var size_tab_bitmap = RuiSettings.TabBitmapSize(true);
        r = new Rectangle(r.Left+size_tab_bitmap.Width, r.Y, r.Width-size_tab_bitmap.Width, r.Height);
      }

      var center = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
      r = new Rectangle(center.X - width / 2, center.Y - height / 2, width, height);

      var screen = Screen.FromRectangle(r);
      if (r.Right > screen.Bounds.Right)
        r.X = screen.Bounds.Right - r.Width;
      if (r.Bottom > screen.Bounds.Bottom)
        r.Y = screen.Bounds.Bottom - r.Height;

      // Saved for OnCloseTextBox, which writes the new text back to this tab.
      m_iTextBox = index;
      m_TextBox.Show();
      m_TextBox.Bounds = r;
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);

      // Buttons and caption give negative indices, which ItemFromIndex turns into null, so
      // EditTabLabel returns without editing.
      var id = ItemIndexFromPoint(e.Location);
      var tbgi = ItemFromIndex(id);
      EditTabLabel(tbgi);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      m_index_hot_item = ITEMINDEX_INVALID;
      Refresh();
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
      CleanUpRegion(true);
      base.OnHandleDestroyed(e);
    }

    #region popup menu

    /// <summary>
    /// Shows a menu-style tab's toolbar as a drop-down with a header over the tab. Opened is hooked
    /// before the menu is displayed so m_bMenuOpened tells whether it opened; when it did not, the
    /// hook and header are removed.
    /// </summary>
    private void ShowMenu(int index)
    {
      m_bMenuShown = false;
      if (index >= 0)
      {
        var item = ItemFromIndex(index);

        if (null != item && item.DisplayAsMenu)
        {
          var tb = item.ToolBar();
          if (null != tb)
          {
            m_bMenuOpened = false;
            MenuHeader.ShowMenuHeader(this, item, RectangleToScreen(m_items[index].m_r));
            ToolBarAndGroupMenu.MainMenu.Menu.Opened += MenuOpened;
            ToolBarAndGroupMenu.MainMenu.DisplayToolBarControlMenu(true, this, m_tool_bar_control, tb, null, RectangleToScreen(m_items[index].m_r), 0);
            // Reported to mouse-up so it does not move focus to the main window while the menu is
            // open.
            m_bMenuShown = m_bMenuOpened;
            if(!m_bMenuOpened)
            {
              ToolBarAndGroupMenu.MainMenu.Menu.Opened -= MenuOpened;
              if (MenuHeader.Visible)
                MenuHeader.Hide();
            }
          }
        }
      }
    }

    /// <summary>
    /// One-shot handler; the Closed handler is added once, guarded by m_bAddMenuClosed, so repeated
    /// opens do not stack handlers.
    /// </summary>
    private void MenuOpened(object sender, EventArgs e)
    {
      m_bMenuOpened = true;
      ToolBarAndGroupMenu.MainMenu.Menu.Opened -= MenuOpened;
      if (m_bAddMenuClosed)
      {
        ToolBarAndGroupMenu.MainMenu.Menu.Closed += MenuClosed;
        m_bAddMenuClosed = false;
      }
    }

    /// <summary>
    /// Unhooks itself and hides the header the menu was shown with.
    /// </summary>
    private void MenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
    {
      m_bMenuOpened = false;
      ToolBarAndGroupMenu.MainMenu.Menu.Closed -= MenuClosed;
      m_bAddMenuClosed = true;
      if (MenuHeader.Visible)
        MenuHeader.Hide();
    }

    #endregion popup menu

    /// <summary>
    /// While the label editor is open only the press state is cleared. Otherwise a right click in
    /// the strip opens the context menu, a left release on close hides the bar, and a left release
    /// after a tab drag performs the drop.
    /// </summary>
    private void ToolBarGroupControlMouseUp(object sender, MouseEventArgs e)
    {
      try
      {
        if (null != m_TextBox && m_TextBox.Visible)
        {
          ClearMouseDownFlags();
          return;
        }

        if (e.Button == MouseButtons.Right)
        {
          if (m_tabs_rect.Contains(e.Location))
          {
            var guid = EmbeddedToolBarGroup.ActiveGroupItem;
            var r = RectangleToScreen(m_tabs_rect);
            // A right click on a tab makes it active and anchors the menu under it; in empty strip
            // space the menu opens at the pointer.
            var index = ItemIndexFromPoint(e.Location);
            if (index >= 0)
            {
              r = RectangleToScreen(m_items[index].m_r);
              // The strip index is mapped back to the group's own index before the lookup.
              var item = EmbeddedToolBarGroup.ItemFrom(IndexFromRemap(index));
              if (null != item)
              {
                guid = item.ID;
                EmbeddedToolBarGroup.ActiveGroupItem = guid;
              }
            }
            Refresh();
            var menu = new ToolbarContextMenu(this, guid);
            ShowContextMenu(menu, r, index < 0);
          }
        }
        else if (e.Button == MouseButtons.Left && m_MouseDownOnItem == ITEMINDEX_CLOSE)
        {
          // The bar hides only when the release is also over the close button, so sliding off
          // cancels.
          if (ItemIndexFromPoint(e.Location) == ITEMINDEX_CLOSE && null != DockBar)
            DockBar.Hide();
        }
        else if (e.Button == MouseButtons.Left && null != EmbeddedToolBarGroup)
        {
          var bWasDrag = m_MouseDownIsDragging;
          // The dragged tab's key is copied before drag state is cleared; m_MouseDragKeys is left
          // by ClearMouseDownFlags, so the copy check below still sees the keys from drag start.
          var idMouseDownOn = new ItemIDs(m_MouseDownOnItemId);
          m_MouseDownOnItemId.Empty();
          ClearMouseDownFlags();
          if (bWasDrag)
          {
            if (ConstrainToTabBar)
            {
              // TrackOnMouseInTabBar moved the tab inside m_items during the drag, so its current
              // position is the new slot.
              var index = ItemIndex(idMouseDownOn);
              // A reorder within the strip commits the tab's current group index to its new strip
              // position.
              if (index >= 0 && index < m_items.Count && m_items[index].IsEqual(idMouseDownOn))
              {
                EmbeddedToolBarGroup.MoveItemToIndex(EmbeddedToolBarGroup.IndexOf(idMouseDownOn.ItemId), index);
                RecalcLayout(true);
              }
            }
            else
            {
              // Ctrl held when the drag started makes the drop a copy.
              var bCopy = ((int)m_MouseDragKeys & (int)(Keys.Control)) == (int)(Keys.Control);
              VisibleGroupControlRects vg;
              ToolBarGroupControl tbgc;
              ToolBarGroupItem tbgi;
              ToolBarGroupFromMousePoint(e, out vg, out tbgc, out tbgi);
              if (bCopy)
                DropCopyItem(idMouseDownOn, e, tbgc, tbgi);
              else
                DropMoveItem(idMouseDownOn, e, tbgc, tbgi);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }

      // When the drop deleted this control's own group, the rest of the cleanup is skipped.
      if (!m_deleted)
      {
        HoseVisibleGroupControlRectList();
        ClearMouseDownFlags();
        m_MouseDownOnItemId.Empty();
        m_MouseDragKeys = Keys.None;
        m_tear_off_size = Size.Empty;
        if (e.Button == MouseButtons.Left)
          RecalcLayout(true);
      }

      // Focus returns to the main window unless a menu was shown during this click.
      if (!m_bMenuShown)
        Rhino.RhinoApp.SetFocusToMainWindow();
      m_bMenuShown = false;
    }

    private bool OkayToMoveOut()
    {
      // False only when the group has at most one tab and Ctrl is held.
      if (EmbeddedToolBarGroup.Count <= 1)
        return 0 == (m_MouseDragKeys & Keys.Control);
      return true;
    }

    /// <summary>
    /// Moves the dragged tab to where it was dropped: with no target group it tears off, on its own
    /// group it reorders, and on another group it is added there and removed here, importing its
    /// toolbar when the target group is in another file.
    /// </summary>
    private void DropMoveItem(ItemIDs idMouseDownOn, MouseEventArgs e, ToolBarGroupControl tbgc, ToolBarGroupItem tbgi)
    {
      if (null == EmbeddedToolBarGroup)
        return;

      if (null == tbgc)
      {
        if (OkayToMoveOut())
        {
          // The source tab is deleted only when the tear-off produced a dock bar and this group
          // was not deleted during it.
          if (null != TearOff(idMouseDownOn, e, tbgc, tbgi) && !m_deleted)
            EmbeddedToolBarGroup.DeleteItem(idMouseDownOn.ItemId);
        }
      }
      else if (null != tbgc.EmbeddedToolBarGroup)
      {
        var index_source = EmbeddedToolBarGroup.IndexOf(idMouseDownOn.ItemId);
        if (EmbeddedToolBarGroup.File.ID == tbgc.EmbeddedToolBarGroup.File.ID &&
            EmbeddedToolBarGroup.ID == tbgc.EmbeddedToolBarGroup.ID)
        {
          // The strip slot under the pointer is mapped to a group index; for strip [menu item at
          // group index 2, tab 0, tab 1], slot 0 gives 2.
          var i = ItemIndexFromPoint(e.Location);
          i = IndexFromRemap(i);

          var tbgiSource = EmbeddedToolBarGroup.ItemFrom(idMouseDownOn.ItemId);
          var tbgiTarget = EmbeddedToolBarGroup.ItemFrom(i);

          // A normal tab dropped onto a menu-style tab goes to group index 0 rather than among the
          // menu items.
          if( tbgiSource != null && tbgiTarget != null && !tbgiSource.DisplayAsMenu && tbgiTarget.DisplayAsMenu)
          {
            EmbeddedToolBarGroup.MoveItemToIndex(index_source, 0);
          }
          else
          {
            EmbeddedToolBarGroup.MoveItemToIndex(index_source, i);
          }

          RecalcLayout(Visible);
        }
        else if (OkayToMoveOut())
        {
          var childTabSource = idMouseDownOn.Item;
          if (null != childTabSource)
          {
            if (EmbeddedToolBarGroup.File.ID == tbgc.EmbeddedToolBarGroup.File.ID)
            {
              // The slot tracked in the target strip becomes the insertion index; a negative
              // result from AddItemAtIndex means nothing was added.
              var index_insert = m_DragTrackingIndex;
              index_insert = tbgc.EmbeddedToolBarGroup.AddItemAtIndex(childTabSource, index_insert);
              if (index_insert >= 0)
              {
                tbgi = tbgc.EmbeddedToolBarGroup.ItemFrom(index_insert);
                if (null != tbgi)
                  tbgc.EmbeddedToolBarGroup.ActiveGroupItem = tbgi.ID;

                // When the moved tab was the last one, the whole source group is deleted instead,
                // and this control's group is gone, so nothing more runs.
                if (EmbeddedToolBarGroup.Count < 2 && 0 == (m_MouseDragKeys & Keys.Control))
                {
                  DeleteThisToolBarGroup();
                  return;
                }

                // Docked sizes are read before the deletion so the bar can shrink once the tab
                // strip may disappear.
                var dockBar = DockBarCreated;
                if (dockBar.IsFloating)
                  dockBar = null;
                var horz = null != dockBar && dockBar.IsDockedHorizontally;
                var minSize = null == dockBar
                  ? Size.Empty
                  : horz ? dockBar.MinimumSizeHorizontal : dockBar.MinimumSizeVertical;
                var curSize = null == dockBar
                  ? Size.Empty
                  : horz ? dockBar.SizeHorizontal : dockBar.SizeVertical;

                EmbeddedToolBarGroup.DeleteItem(idMouseDownOn.ItemId);

                // With one tab left and HideSingleTab set the strip goes away; a bar within 4
                // pixels of its minimum, or below it, is sized to the minimum, for example current
                // height 60 and minimum 58 give 2.
                if (EmbeddedToolBarGroup.Count == 1 && EmbeddedToolBarGroup.HideSingleTab)
                {
                  if (dockBar != null)
                  {
                    var overhang = (horz ? curSize.Height : curSize.Width) -
                                   (horz ? minSize.Height : minSize.Width);
                    if (overhang < 0 || overhang < 4)
                    {
                      dockBar.SizeToMinimum();
                    }
                  }
                }
              }
            }
            else if (EmbeddedToolBarGroup.File.ID != tbgc.EmbeddedToolBarGroup.File.ID)
            {
              var mouse_down_on_tool_bar = childTabSource.ToolBar();
              if (null != mouse_down_on_tool_bar)
              {
                // Across files the toolbar is imported into the target file first, and the new
                // group item records the source file and toolbar it came from.
                var new_tool_bar = tbgc.EmbeddedToolBarGroup.File.ImportToolBarFromOtherFile(mouse_down_on_tool_bar);
                if (null != new_tool_bar)
                {
                  var index_insert = m_DragTrackingIndex;
                  // The local item is disposed by the using block after AddItemAtIndex returns.
                  using (var tbgiImported = new ToolBarGroupItem())
                  {
                    tbgiImported.CreateID();
                    tbgiImported.m_ImportedFromFile = mouse_down_on_tool_bar.File.ID;
                    tbgiImported.m_ImportedFromItem = mouse_down_on_tool_bar.ID;
                    tbgiImported.Text.CopyFrom(new_tool_bar.Text);
                    tbgiImported.ToolBarID = new_tool_bar.ID;
                    index_insert = tbgc.EmbeddedToolBarGroup.AddItemAtIndex(tbgiImported, index_insert);
                  }
                  if (index_insert >= 0)
                  {
                    tbgi = tbgc.EmbeddedToolBarGroup.ItemFrom(index_insert);
                    if (null != tbgi)
                    {
                      // When the source group held only this tab, that whole group is deleted,
                      // using DeleteThisToolBarGroup when it is this control's own group.
                      if (childTabSource.ParentItem.Count < 2)
                      {
                        if (childTabSource.File.ID == EmbeddedToolBarGroup.File.ID && childTabSource.ParentItem.ID == EmbeddedToolBarGroup.ID)
                        {
                          DeleteThisToolBarGroup();
                          return;
                        }
                        childTabSource.File.ToolBarGroups.DeleteItem(childTabSource.ParentItem.ID);
                        return;
                      }
                      tbgc.EmbeddedToolBarGroup.ActiveGroupItem = tbgi.ID;
                      childTabSource.ParentItem.DeleteItem(childTabSource.ID);
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Copies the dragged tab to the drop target and leaves the source group untouched; it does
    /// nothing once the source group can no longer be resolved.
    /// </summary>
    private void DropCopyItem(ItemIDs idMouseDownOnItem, MouseEventArgs e, ToolBarGroupControl tbgc, ToolBarGroupItem tbgi)
    {
      if (null != idMouseDownOnItem.Group)
      {
        if (null == tbgc)
        {
          TearOff(idMouseDownOnItem, e, tbgc, tbgi);
        }
        else if (null != tbgc.EmbeddedToolBarGroup)
        {
          var childTabSource = idMouseDownOnItem.Item;
          if (null != childTabSource)
          {
            if (idMouseDownOnItem.IsGroupEqual(tbgc.EmbeddedToolBarGroup.File.ID,
                                                         tbgc.EmbeddedToolBarGroup.ID))
            {
              // Source and target are the same group here, so the copy is inserted at the group
              // index under the pointer.
              EmbeddedToolBarGroup.AddItemAtIndex(childTabSource,
                                                             IndexFromRemap(ItemIndexFromPoint(e.Location)));
            }
            else if (idMouseDownOnItem.FileId == tbgc.EmbeddedToolBarGroup.File.ID)
            {
              // Within one file the item is added to the target group at the tracked slot and made
              // active there.
              var index_insert = m_DragTrackingIndex;
              index_insert = tbgc.EmbeddedToolBarGroup.AddItemAtIndex(childTabSource, index_insert);
              if (index_insert >= 0)
              {
                tbgi = tbgc.EmbeddedToolBarGroup.ItemFrom(index_insert);
                if (null != tbgi)
                  tbgc.EmbeddedToolBarGroup.ActiveGroupItem = tbgi.ID;
              }
            }
            else if (idMouseDownOnItem.FileId != tbgc.EmbeddedToolBarGroup.File.ID)
            {
              var mouse_down_on_tool_bar = childTabSource.ToolBar();
              if (null != mouse_down_on_tool_bar)
              {
                var new_tool_bar = tbgc.EmbeddedToolBarGroup.File.ImportToolBarFromOtherFile(mouse_down_on_tool_bar);
                if (null != new_tool_bar)
                {
                  var tbgiImported = new ToolBarGroupItem();
                  tbgiImported.CreateID();
                  tbgiImported.m_ImportedFromFile = mouse_down_on_tool_bar.File.ID;
                  tbgiImported.m_ImportedFromItem = mouse_down_on_tool_bar.ID;
                  tbgiImported.Text.CopyFrom(new_tool_bar.Text);
                  tbgiImported.ToolBarID = new_tool_bar.ID;
                  var index_insert = m_DragTrackingIndex;
                  index_insert = tbgc.EmbeddedToolBarGroup.AddItemAtIndex(tbgiImported, index_insert);
                  tbgiImported.Dispose();
                  if (index_insert >= 0)
                  {
                    tbgi = tbgc.EmbeddedToolBarGroup.ItemFrom(index_insert);
                    if (null != tbgi)
                      tbgc.EmbeddedToolBarGroup.ActiveGroupItem = tbgi.ID;
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Ends any drag first, then removes this group from its file; the result of DeleteItem decides
    /// m_deleted, which stops mouse-up cleanup.
    /// </summary>
    private void DeleteThisToolBarGroup()
    {
      if (null != EmbeddedToolBarGroup && null != EmbeddedToolBarGroup.File)
      {
        HoseVisibleGroupControlRectList();
        ClearMouseDownFlags();
        if (null != DockBar && DockBar.IsSidebar)
        {
          // do not delete sidebars, they are children of sidebars array in ruiManager
          EmbeddedToolBarGroup = null; //MRU sidebar
        }
        else
          m_deleted = EmbeddedToolBarGroup.File.ToolBarGroups.DeleteItem(EmbeddedToolBarGroup.ID);
      }
    }

    /// <summary>
    /// Creates a new floating group holding a clone of the dragged tab and returns its dock bar, or
    /// null. When the tab is the group's only one and this is no copy, no group is created: the
    /// whole bar floats at the cursor, or the group is deleted when a target control and item were
    /// given.
    /// </summary>
    private ToolBarGroupDockBar TearOff(ItemIDs ids, MouseEventArgs e, ToolBarGroupControl tbgc, ToolBarGroupItem tbgi)
    {
      ToolBarGroupDockBar dockbarNew = null;
      var tbgiSource = null == ids ? null : ids.Item;

      if (null != tbgiSource)
      {
        if (EmbeddedToolBarGroup.Count < 2 && 0 == (m_MouseDragKeys & Keys.Control))
        {
          if (tbgc == null || tbgi == null)
          {
            if (null != DockBar)
            {
              var ptScreen = Cursor.Position;
              // The floating point backs off by the sizing border, the caption height and 15
              // pixels so the cursor lands inside the new frame.
              ptScreen.X -= SystemInformation.SizingBorderWidth + 15;
              ptScreen.Y -= SystemInformation.SizingBorderWidth + SystemInformation.CaptionHeight + 15;
              DockBar.Float(ptScreen);
            }
          }
          else
            DeleteThisToolBarGroup();
        }
        else
        {
          var tbgiTearOff = tbgiSource.Clone();
          if (null != tbgiTearOff)
          {
            // The clone gets a new ID so it does not collide with the source item.
            tbgiTearOff.CreateID();
            var tbgTearOff = new ToolBarGroup();
            tbgTearOff.CreateID();

            var name = tbgiTearOff.TextString;
            LocalizedText loc_text = tbgiTearOff.Text;
            // The name comes from the item's text, then the toolbar's text, then a generated name;
            // a generated name drops the localized text.
            if (string.IsNullOrWhiteSpace(name))
            {
            { var tb = tbgiTearOff.ToolBar();
              if (null != tb)
              {
                name = tb.TextString;
                loc_text = tb.Text;
                tbgiTearOff.Text.CopyFrom(tb.Text);
              }
            }}

            if (string.IsNullOrWhiteSpace(name))
            {
              name = EmbeddedToolBarGroup.File.ToolBarGroups.NewItemName(string.Empty);
              loc_text = null;
            }
            // A name already used by another group is replaced by a generated one based on it and
            // loses its localized text.
            if (EmbeddedToolBarGroup.File.ToolBarGroups.IndexOf(name) >= 0)
            {
              name = EmbeddedToolBarGroup.File.ToolBarGroups.NewItemName(name);
              loc_text = null;
            }

            if (null == loc_text)
              tbgTearOff.TextString = name;
            else
              tbgTearOff.Text.CopyFrom(loc_text);

            tbgTearOff.Visible = true;
            tbgTearOff.IsFloating = true;

            var ptLoc = PointToScreen(e.Location);
            // The mouse-down offset places the new frame so the tab stays where it was grabbed,
            // less the frame border, caption and padding.
            ptLoc.Offset(m_MouseDownOffset);
            ptLoc.X -= SystemInformation.SizingBorderWidth +
                       ToolBarGroupDockBarControl.FloatingHorizontalPadding;
            ptLoc.Y -= SystemInformation.SizingBorderWidth + SystemInformation.CaptionHeight +
                       ToolBarGroupDockBarControl.FloatingVerticalPadding;

            tbgTearOff.m_point_floating = ptLoc;
            if (null != tbgTearOff.Placement)
              tbgTearOff.Placement.MruFloatPos = tbgTearOff.m_point_floating;

            tbgTearOff.AddItem(tbgiTearOff);
            tbgTearOff.ActiveGroupItem = tbgiTearOff.ID;

            // A negative index means the group was not added and no dock bar is created; otherwise
            // the group is fetched from the collection by that index.
            var index_added = EmbeddedToolBarGroup.File.ToolBarGroups.AddItem(tbgTearOff);
            if (index_added >= 0)
            {
              tbgTearOff = EmbeddedToolBarGroup.File.ToolBarGroups.ItemFrom(index_added);
              if (null != tbgTearOff)
              {
                dockbarNew = tbgTearOff.CreateDockBar();
                if (null != dockbarNew)
                {
                  // Size is the one worked out at drag start, the current size if already
                  // floating, or the content size; sizes of 15 pixels or less are not applied.
                  var size = m_tear_off_size;
                  if (size.IsEmpty && IsFloating)
                    size = Size;
                  else if (size.IsEmpty)
                    size = dockbarNew.GroupControl.CalculateSizeToContent(false);

                  if (size.Width > 15 && size.Height > 15)
                    dockbarNew.ResizeFloating(size);
                }
              }
            }

            tbgiTearOff.Dispose();
          }
        }
      }
      return dockbarNew;
    }

    /// <summary>
    /// Ends press and drag tracking; m_MouseDownOnItemId and m_MouseDragKeys are cleared separately
    /// by the callers.
    /// </summary>
    private void ClearMouseDownFlags()
    {
      m_MouseDownOnItem = ITEMINDEX_INVALID;
      m_mouse_down_point = Point.Empty;
      m_MouseDownIsDragging = false;
      m_MouseOverOtherControl = null;
      ClearMouseDownDragImage();
      ClearMouseOverOtherControl();
    }

    /// <summary>
    /// Hides the image window, disposes its bitmap and then the window itself.
    /// </summary>
    private static void HoseToolBarControlDragItemImage(ToolBarControlDragItemImage image)
    {
      if (null != image)
      {
        if (image.Visible)
          image.Hide();
        if (null != image.BackgroundImage)
          image.BackgroundImage.Dispose();
        image.BackgroundImage = null;
        image.Dispose();
      }
    }

    /// <summary>
    /// m_MouseDownDragImage is only cleared, since it points at one of the three images disposed
    /// here.
    /// </summary>
    private void ClearMouseDownDragImage()
    {
      HoseToolBarControlDragItemImage(m_MouseDownDragImageT);
      HoseToolBarControlDragItemImage(m_MouseDownDragImageL);
      HoseToolBarControlDragItemImage(m_MouseDownDragImageR);

      HoseToolBarControlDragItemImage(m_MouseDownDragImageWithTab);

      m_MouseDownDragImage = null;

      m_MouseDownDragImageT = null;
      m_MouseDownDragImageL = null;
      m_MouseDownDragImageR = null;

      m_MouseDownDragImageWithTab = null;
    }

    /// <summary>
    /// Keeps the dragged tab in tbgc's strip under the pointer. For another control the same item
    /// object is appended after its last tab, marked with an invalid group index, and that control
    /// shows the dragged toolbar; then the tab is moved to the slot under the center of the drag
    /// image.
    /// </summary>
    private void TrackOnMouseInTabBar(ToolBarGroupControl tbgc)
    {
      if (null == tbgc)
        return;

      if (tbgc != m_MouseOverOtherControl)
      {
        ClearMouseOverOtherControl();
        m_MouseOverOtherControl = tbgc;
      }

      var idFile = EmbeddedToolBarGroup == null ? Guid.Empty : EmbeddedToolBarGroup.File.ID;
      var idGroup = EmbeddedToolBarGroup == null ? Guid.Empty : EmbeddedToolBarGroup.ID;
      // Images are fully opaque while over a tab strip.
      m_MouseDownDragImageWithTab.Opacity = m_MouseDownDragImage.Opacity = 1.0f;
      var index = tbgc.ItemIndex(idFile, idGroup, m_MouseDownOnItemId.m_Item);
      if (index < 0 && tbgc != this)
      {
        var p = m_DragItem;
        if (tbgc.m_items.Count > 0)
        {
          var r = tbgc.m_items[tbgc.m_items.Count - 1];
          p.m_r.Location = r.m_r.Location;
          if (tbgc.TabIsHorizontal)
            p.m_r.X += r.m_r.Width;
          else
            p.m_r.Y += r.m_r.Height;
        }
        tbgc.m_items.Add(p);

        // Tells the target to draw the active tab using the source group's key.
        tbgc.m_DragSource.Set(idFile, idGroup);
        tbgc.m_idActiveTab.Set(m_MouseDownOnItemId);
        var tbgi = EmbeddedToolBarGroup == null ? null : EmbeddedToolBarGroup.ItemFrom(m_MouseDownOnItemId.m_Item);
        tbgc.SetEmbeddedToolbar(tbgi);

        index = tbgc.ItemIndex(idFile, idGroup, m_MouseDownOnItemId.m_Item);
        if (index >= 0)
        {
          var r = tbgc.ItemRectangles[index];
          r.m_Index = ITEMINDEX_INVALID;
          tbgc.ItemRectangles[index] = r;
        }
      }
      if (index >= 0 && index < tbgc.m_items.Count)
      {
        // The probe is the center of the drag image in tbgc's coordinates; a point over no slot
        // recorded at drag start falls back to the last slot.
        var ptClient = tbgc.PointToClient(m_MouseDownDragImageWithTab.Location);
        ptClient.Offset(m_MouseDownDragImage.Width / 2, m_MouseDownDragImage.Height / 2);
        int i = ITEMINDEX_INVALID;
        if (null != tbgc.m_constrain_original_pos)
        {
          for (int j = 0; i < 0 && j < tbgc.m_constrain_original_pos.Length; j++)
          {
            if (tbgc.m_constrain_original_pos[j].Contains(ptClient))
              i = j;
          }
        }
        if( i < 0 )
          i = tbgc.m_items.Count - 1;


        // The first tracking call always repaints.
        var bRedraw = m_DragTrackingIndex < 0;
        m_DragTrackingIndex = i;
        if (i >= 0 && i != index)
        {
          var rec = tbgc.m_items[index];
          tbgc.m_items.RemoveAt(index);

          int delta_x = 0;
          int delta_y = 0;
          // Tabs between the old and new slot shift by the dragged tab's size and it moves by
          // their total. For widths 50, 60, 70 at x 0, 50, 110 moving index 0 to slot 2: the
          // others move to 0 and 60, delta is 130, so the dragged tab goes to 130.
          if (i > index)
          {
            for (int j = index; j < i; j++)
            {
              var r = tbgc.m_items[j];
              if (tbgc.TabIsHorizontal)
              {
                delta_x += r.m_r.Width;
                r.m_r.X -= rec.m_r.Width;
              }
              else
              {
                delta_y += r.m_r.Height;
                r.m_r.Y -= rec.m_r.Height;
              }
              tbgc.m_items[j] = r;
            }
          }
          else
          {
            for (int j = i; j < index; j++)
            {
              var r = tbgc.m_items[j];
              if (tbgc.TabIsHorizontal)
              {
                delta_x -= r.m_r.Width;
                r.m_r.X += rec.m_r.Width;
              }
              else
              {
                delta_y -= r.m_r.Height;
                r.m_r.Y += rec.m_r.Height;
              }

              tbgc.m_items[j] = r;
            }
          }

          rec.m_r.X += delta_x;
          rec.m_r.Y += delta_y;

          if (i >= tbgc.m_items.Count)
            tbgc.m_items.Add(rec);
          else
            tbgc.m_items.Insert(i, rec);

          bRedraw = true;
        }

        // Only the strip is invalidated, and Update paints it at once during the drag.
        if (bRedraw)
        {
          tbgc.Invalidate(tbgc.m_tabs_rect);
          tbgc.Update();
        }
      }
    }

    /// <summary>
    /// Clearing the target's drag source and laying it out again rebuilds its tabs from its own
    /// group, which removes the foreign tab inserted while hovering.
    /// </summary>
    private void ClearMouseOverOtherControl()
    {
      if (null != m_MouseOverOtherControl)
      {
        m_MouseOverOtherControl.m_DragSource.Empty();
        m_MouseOverOtherControl.RecalcLayout(true);
      }
      m_MouseOverOtherControl = null;
    }

    /// <summary>
    /// During a drag the modifiers from drag start decide; otherwise current modifiers count only
    /// over a tab. Ctrl gives the copy cursor, Shift the move cursor.
    /// </summary>
    Cursor DragCursor
    {
      get
      {
        var m = (m_MouseDownIsDragging) ? m_MouseDragKeys : Keys.None;

        if( !m_MouseDownIsDragging )
        {
          var pt = PointToClient(Cursor.Position);
          var index = ItemIndexFromPoint(pt);
          if (index >= 0)
            m = ModifierKeys;
        }

        Cursor cursor;
        if ((m & Keys.Control) == (Keys.Control))
          cursor = ToolbarCursors.Copy;
        else if ((m & Keys.Shift) == (Keys.Shift))
          cursor = ToolbarCursors.Move;
        else
          cursor = DefaultCursor;
        return cursor;
      }
    }

    private void ToolbarGroupControl_MouseWheel(object sender, MouseEventArgs e)
    {
      // Check if the mouse wheel event was a direct action from the user or
      // if the active tab also needed to change because a new tool was made
      // active by tool bar control. This situation happens when the mouse is
      // over the small dot indicating there are more items to the right...
      if ((null != ToolBarControl) && ToolBarControl.MenuShown)
      {
        return;
      }

      // Deltas add up until one full step of 120; two events of 60 each change the tab once, on
      // the second.
      var delta = e.Delta;
      m_total_wheel_delta += delta;
      if (m_total_wheel_delta > -120 && m_total_wheel_delta < 120)
      {
        return; // mouse has not been advanced enough to matter
      }

      var tbg = EmbeddedToolBarGroup;
      if (null != tbg)
      {
        if (delta != 0)
        {
          var guid = tbg.ActiveGroupItem;
          for (int i = 0; i < tbg.Count; i++)
          {
            var tbgi = tbg[i];
            if (null != tbgi && tbgi.ID == guid)
            {
              // A positive total activates the previous group item and a negative one the next;
              // nothing changes at either end of the group. A menu item chosen this way is
              // replaced by the first non-menu item through ToolBarGroupActiveToolBarChanged.
              if (m_total_wheel_delta > 0)
              {
                if (i <= 0)
                {
                  break;
                }

                var prev_tbgi = tbg[i - 1];
                if (null == prev_tbgi)
                {
                  break;
                }
                tbg.ActiveGroupItem = prev_tbgi.ID;

                break;
              }

              if (i >= tbg.Count - 1)
              {
                break;
              }

              var next_tbgi = tbg[i + 1];
              if (null == next_tbgi)
              {
                break;
              }

              tbg.ActiveGroupItem = next_tbgi.ID;

              break;
            }
          }
        }
      }
      m_total_wheel_delta = 0;
    }

    /// <summary>
    /// True while the pointer is inside the inflated tab strip during a tab drag.
    /// </summary>
    private bool ConstrainToTabBar { get; set; }

    /// <summary>
    /// Renders one tab into a premultiplied ARGB bitmap as it would look in a strip at tabloc,
    /// swapping width and height when the orientation differs. Other locations use a temporary
    /// square control twice the tab's larger side, so an 80 by 24 tab drawn for the left gives a 24
    /// by 80 bitmap from a 160 by 160 control.
    /// </summary>
    private ToolBarControlDragItemImage CeateDragImageForTabLocation(TabLocationKey tabloc, int item, Rectangle r)
    {
      Size size = Size.Empty;

      var horz =  tabloc == TabLocationKey.Top || tabloc == TabLocationKey.Bottom;
      if (TabIsHorizontal == horz)
      {
        size = r.Size;
      }
      else
      {
        size.Width = r.Height;
        size.Height = r.Width;
      }

      var bitmap = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
      using (var g = Graphics.FromImage(bitmap))
      {
        var rec = new Rectangle(0, 0, size.Width, size.Height);

        g.FillRectangle(Brushes.Transparent, rec);

        if (TabLocation == tabloc)
          DrawItem(g, item, true, rec, null);
        else
        {
          using (var control = new ToolBarGroupControl { Width = Math.Max(r.Height, r.Width)*2 })
          {
            control.Height = control.Width;
            control.TabLocation = tabloc;
            control.EmbeddedToolBarGroup = EmbeddedToolBarGroup;
            control.DrawItem(g, item, true, rec, null);
          }
        }
      }
      return new ToolBarControlDragItemImage(bitmap);
    }

    /// <summary>
    /// Starts a tab drag: records tab positions, renders the three tab images, works out grab
    /// offsets, lists visible group controls, chooses the tear-off size, builds the tab-with-body
    /// image and shows the drag image.
    /// </summary>
    private void StartDragDropHelper(MouseEventArgs e)
    {
      if (m_MouseDownIsDragging || null == EmbeddedToolBarGroup || m_MouseDownOnItem < 0)
        return;

      var tbgi = ItemFromIndex(m_MouseDownOnItem);
      m_MouseDownIsDragging = null != tbgi;
      if (!m_MouseDownIsDragging)
        return;

      m_constrain_original_pos = new Rectangle[m_items.Count];
      for (int i = 0; i < m_items.Count; i++)
      {
        m_constrain_original_pos[i] = m_items[i].m_r;
      }

      // The key stays empty while the images are built and is set to the dragged item at the end.
      m_MouseDownOnItemId.Empty();
      var r = ItemRectangles[m_MouseDownOnItem].m_r;

      m_MouseDownDragImageT = CeateDragImageForTabLocation(TabLocationKey.Top, m_MouseDownOnItem, r);
      m_MouseDownDragImageL = CeateDragImageForTabLocation(TabLocationKey.Left, m_MouseDownOnItem, r);
      m_MouseDownDragImageR = CeateDragImageForTabLocation(TabLocationKey.Right, m_MouseDownOnItem, r);

      if (TabLocation == TabLocationKey.Left)
        m_MouseDownDragImage = m_MouseDownDragImageL;
      else if (TabLocation == TabLocationKey.Right)
        m_MouseDownDragImage = m_MouseDownDragImageR;
      else
        m_MouseDownDragImage = m_MouseDownDragImageT;

      m_MouseDownOffset = TabIsHorizontal ? m_MouseDownOffsetH : m_MouseDownOffsetV;

      if (null != m_MouseDownDragImage)
      {
        BuildVisibleGroupControlRectList();

        // Offset from pointer to tab corner; a tab at (100, 4) pressed at (130, 15) gives (-30,
        // -11), stored with X and Y swapped as (-11, -30) for vertical strips.
        m_MouseDownOffset.X = r.X - e.X;
        m_MouseDownOffset.Y = r.Y - e.Y;
        if (TabIsHorizontal)
        {
          m_MouseDownOffsetH = m_MouseDownOffset;
          m_MouseDownOffsetV.X = m_MouseDownOffset.Y;
          m_MouseDownOffsetV.Y = m_MouseDownOffset.X;
        }
        else
        {
          m_MouseDownOffsetV = m_MouseDownOffset;
          m_MouseDownOffsetH.X = m_MouseDownOffset.Y;
          m_MouseDownOffsetH.Y = m_MouseDownOffset.X;
        }

        m_MouseDragKeys = ModifierKeys;

        Size size = (null == DockBar) ? Size : DockBar.DockBarControl.Size;

        // A docked bar torn off gets its toolbar's content size plus a floating tab strip and
        // floating frame borders.
        if (!IsFloating && null != ToolBarControl)
        {
          size = ToolBarControl.CalculateSizeToContent(false, -1);
          size.Height += TabHeight(Rhino.UI.Controls.RuiSettings.FloatingTabDisplayStyle);
          size.Width += ToolBarGroupDockBarControl.FloatingSizingBorderWidth + ToolBarGroupDockBarControl.FloatingHorizontalPadding;
          size.Height += ToolBarGroupDockBarControl.FloatingSizingBorderWidth + 1;
        }
        m_tear_off_size = size;

        var bitmap_with_tab = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        using (var g = Graphics.FromImage(bitmap_with_tab))
        {
          // The top-tab picture is drawn first and the rest below it is filled with the active tab
          // color as the body preview.
          g.FillRectangle(Brushes.Transparent, 0, 0, bitmap_with_tab.Width, m_MouseDownDragImageT.Height);
          if (null != m_MouseDownDragImageT.BackgroundImage)
            g.DrawImage(m_MouseDownDragImageT.BackgroundImage, 0, 0);

          if (size.Height > m_MouseDownDragImageT.Height)
          {
            using (var brush = new SolidBrush(RhUiColors.TabActiveStartGradient))
            {
              g.FillRectangle(brush, 0, m_MouseDownDragImageT.Height, size.Width,
                              size.Height - m_MouseDownDragImageT.Height);
            }
          }
        }

        m_MouseDownDragImageWithTab = new ToolBarControlDragItemImage(bitmap_with_tab);

        SetMouseDownDragImageLocation(e, null);
        m_MouseDownDragImage.Show();
      }

      m_MouseDownOnItemId.Set(tbgi);
    }

    private bool ToolBarGroupFromMousePoint(MouseEventArgs e, out VisibleGroupControlRects vg)
    {
      ToolBarGroupControl tbgc;
      ToolBarGroupItem tbgi;
      return ToolBarGroupFromMousePoint(e, out vg, out tbgc, out tbgi);
    }

    /// <summary>
    /// Looks through the visible group controls for one whose client area contains the pointer in
    /// screen coordinates; a later match replaces an earlier one. tbgi is the tab under the pointer
    /// in that control, if any.
    /// </summary>
    private bool ToolBarGroupFromMousePoint(MouseEventArgs e, out VisibleGroupControlRects vg, out ToolBarGroupControl tbgc, out ToolBarGroupItem tbgi)
    {
      vg = null;
      tbgc = null;
      tbgi = null;
      var location = PointToScreen(e.Location);

      for (int i = 0; i < m_VisibleGroupControlRects.Count; i++)
      {
        if (m_VisibleGroupControlRects[i].m_rTabConstrain.Contains(location))
        {
          vg = m_VisibleGroupControlRects[i];
          // When either side is a sidebar, an entry showing this same group is skipped.
          if (DockBar.IsSidebar || vg.m_DockBar.IsSidebar)
          {
            if (EmbeddedToolBarGroup.File.ID == vg.m_DockBar.GroupControl.EmbeddedToolBarGroup.File.ID &&
                EmbeddedToolBarGroup.ID == vg.m_DockBar.GroupControl.EmbeddedToolBarGroup.ID)
            {
              vg = null;
              continue;
            }
          }
          tbgc = vg.m_DockBar.GroupControl;
          var index = tbgc.ItemIndexFromPoint(tbgc.PointToClient(location));
          if (index >= 0)
            tbgi = tbgc.ItemFromIndex(index);
        }
      }
      return null != tbgc;
    }

    /// <summary>
    /// Picks the drag image and offset matching the orientation of the strip under the pointer.
    /// Over a strip the image snaps to it: fixed across the strip, following the pointer along it
    /// but clamped inside, and showing the tab alone; elsewhere the tab-with-body image follows the
    /// pointer freely.
    /// </summary>
    private void SetMouseDownDragImageLocation(MouseEventArgs e, VisibleGroupControlRects vg)
    {
      if (null != vg && null != vg.m_Group)
      {
        if (vg.m_DockBar.GroupControl.TabLocation == TabLocationKey.Left)
          m_MouseDownDragImage = m_MouseDownDragImageL;
        else if (vg.m_DockBar.GroupControl.TabLocation == TabLocationKey.Right)
          m_MouseDownDragImage = m_MouseDownDragImageR;
        else
          m_MouseDownDragImage = m_MouseDownDragImageT;

        m_MouseDownOffset = vg.m_DockBar.GroupControl.TabIsHorizontal ? m_MouseDownOffsetH : m_MouseDownOffsetV;
      }
      else
      {
        m_MouseDownDragImage = m_MouseDownDragImageT;
        m_MouseDownOffset = m_MouseDownOffsetH;
      }

      if (null != m_MouseDownDragImage)
      {
        var ptTest = e.Location;

        var tbgc = ConstrainToTabBar ? this : null;
        if (null == tbgc)
        {
          if (null != vg)
          {
            var rTabConstrain = PointToScreen(e.Location);
            if (vg.m_rTabConstrain.Contains(rTabConstrain))
              tbgc = vg.m_DockBar.GroupControl;
          }
        }

        if (null != tbgc)
        {
          var r = tbgc.TabRectangle;

          var ptMouse = tbgc.PointToClient(PointToScreen(e.Location));
          if (tbgc.TabIsVertical)
          {
            ptTest.X = r.Left;
            // Vertical strips shift inward by the top tab edge, the direction set by this
            // control's own tab location.
            if (TabLocation == TabLocationKey.Left)
              ptTest.X += Rhino.UI.Controls.RuiSettings.ToolBarGroupControlTopTabEdge;
            else
              ptTest.X -= Rhino.UI.Controls.RuiSettings.ToolBarGroupControlTopTabEdge;
            ptTest.Y = Math.Max(r.Top, Math.Min(r.Bottom - m_MouseDownDragImage.Height, ptMouse.Y + m_MouseDownOffset.Y));
          }
          else
          {
            // Clamped along the strip; with r from 0 to 300, an 80 wide image, pointer at 290 and
            // offset -30, Min(220, 260) gives 220.
            ptTest.X = Math.Max(r.Left, Math.Min(r.Right - m_MouseDownDragImage.Width, ptMouse.X + m_MouseDownOffset.X));
            ptTest.Y = r.Top + Rhino.UI.Controls.RuiSettings.ToolBarGroupControlTopTabEdge;
          }
        }
        else
        {
          ptTest.X += m_MouseDownOffset.X;
          ptTest.Y += m_MouseDownOffset.Y;
        }

        m_MouseDownDragImage.Location = (null == tbgc) ? PointToScreen(ptTest) : tbgc.PointToScreen(ptTest);
        m_MouseDownDragImageWithTab.Location = m_MouseDownDragImage.Location;

        if (null != tbgc)
        {
          if (m_MouseDownDragImageWithTab.Visible)
            m_MouseDownDragImageWithTab.Hide();
          if (!m_MouseDownDragImage.Visible)
            m_MouseDownDragImage.Show();
        }
        else
        {
          if (m_MouseDownDragImage.Visible)
            m_MouseDownDragImage.Hide();
          if (!m_MouseDownDragImageWithTab.Visible)
            m_MouseDownDragImageWithTab.Show();
        }
      }
    }

    #region 880

    /// <summary>
    /// For a floating frame that is neither a sidebar nor the main window, limits the frame window
    /// to the dock bar's client area less 2 pixels, in frame coordinates. When the frame is wide
    /// enough, a triangle is cut off the top-left corner, matching the diagonal line drawn in
    /// OnPaint. The new region objects are kept and the previous ones released.
    /// </summary>
    private void SetFloatingWindowRegion()
    {
      try
      {
        var bCleanUpRegion = true;
        var bNotSidebar = null == DockBar || !DockBar.IsSidebar;
        if (IsFloating & bNotSidebar)
        {
          var dbc = DockBarControl;
          var db = (null != dbc) ? dbc.DockBar : null;
          if (null != db)
          {
            var frame = db.GetDockingFrame();
            if (null != frame && frame.Handle != Rhino.RhinoApp.MainWindowHandle())
            {
              var r = Rectangle.Empty;
              RhInteropServices.GetWindowRect(frame.Handle, ref r);
              var pt = new Point(r.Left, r.Top);
              RhInteropServices.ScreenToClient(frame.Handle, ref pt);

              var path = new GraphicsPath();
              var rect = dbc.ClientRectangle;
              rect.Offset(-pt.X, -pt.Y);
              rect.Width -= 2;
              rect.Height -= 2;
              var region = new Region(rect);

              // -123456 marks that no button rectangle exists; the chevron, being leftmost, wins
              // over tools, and tools over close.
              int overhang = -123456;
              if (!m_rCloseButton.IsEmpty)
                overhang = m_rCloseButton.Left - m_item_height;
              if (!m_rToolsMenu.IsEmpty)
                overhang = m_rToolsMenu.Left - m_item_height;
              if (!m_chevron_rect.IsEmpty)
                overhang = m_chevron_rect.Left - m_item_height;

              var overhang_edge = 0;
              // Width from the button band to the right edge plus the sizing border; Width 300
              // with the band at 200 and a border of 4 gives 103, and the corner is cut only when
              // the region is at least that wide.
              if (overhang != -123456)
                overhang_edge = Size.Width - overhang + ToolBarGroupDockBarControl.FloatingSizingBorderWidth - 1;

              if (rect.Width >= overhang_edge)
              {
                // A tab height of 24 gives a 13 pixel triangle.
                var tri_length = m_item_height / 2 + 1;
                var top_left = new GraphicsPath();
                Point[] p = new Point[]
                  {
                    new Point(rect.X, rect.Y),
                    new Point(rect.X, rect.Y+tri_length),
                    new Point(rect.X+tri_length, rect.Y),
                    new Point(rect.X, rect.Y)
                  };
                top_left.AddLines(p);
                region.Exclude(top_left);
              }

              var graphics = CreateGraphics();
              RhInteropServices.SetWindowRgn(frame.Handle, region.GetHrgn(graphics), 1);

              bCleanUpRegion = false;

              CleanUpRegion(false);
              m_WindowRgnRegion = region;
              m_WindowRgnPath = path;
              m_WindowRgnGrapics = graphics;
            }
          }
        }

        if (bCleanUpRegion)
          CleanUpRegion(true);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Disposes the kept region objects; when asked, and a region had been kept, also removes the
    /// frame's window region by passing a null handle.
    /// </summary>
    private void CleanUpRegion(bool bSetWindowRegionToNull)
    {
      var bRegion = m_WindowRgnRegion != null;
      if (null != m_WindowRgnRegion)
        m_WindowRgnRegion.Dispose();
      if (null != m_WindowRgnPath)
        m_WindowRgnPath.Dispose();
      if (null != m_WindowRgnGrapics)
        m_WindowRgnGrapics.Dispose();
      m_WindowRgnRegion = null;
      m_WindowRgnPath = null;
      m_WindowRgnGrapics = null;

      if (bSetWindowRegionToNull)
      {
        var dockbar = bRegion ? DockBar : null;
        if (null != dockbar)
        {
          var frame = dockbar.GetDockingFrame();
          if (null != frame)
            RhInteropServices.SetWindowRgn(frame.Handle, IntPtr.Zero, 0);
        }
      }
    }

    /// <summary>
    /// Client area left after removing the tab strip on the side the tabs are on; top and bottom
    /// strips both use the last branch.
    /// </summary>
    private Rectangle ToolBarRectangle
    {
      get
      {
        var r = ClientRectangle;
        if (TabLocationKey.Left == TabLocation)
        {
          // Remove tab rectangle from left
          r.X = m_tabs_rect.Right;
          r.Width -= m_tabs_rect.Width;
        }
        else if (TabLocationKey.Right == TabLocation)
        {
          // ToolBarRectangle x isn't changed
          // Remove a tab's width from width
          r.Width -= m_tabs_rect.Width;
        }
        else
        {
          r.Y = m_tabs_rect.Bottom;
          r.Height -= m_tabs_rect.Height;
        }
        return r;
      }
    }

    /// <summary>
    /// Left empty because OnPaint fills the whole client area itself.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    /// <summary>
    /// Floating bars and popups paint a band one tab high, split at the button zone into tab
    /// background and caption; docked bars fill everything with tab background. Tabs are drawn when
    /// visible, inactive ones first and the active one last, then the buttons and the edge line.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      try
      {
        using (var rui_graphics = new RuiGraphics(e.Graphics))
        {
          var g = rui_graphics.Graphics;

          var r = ClientRectangle;
          // Inflated by one so the fill also covers the outer edge pixels.
          r.Inflate(1, 1);

          var r_no_tab_zone = Rectangle.Empty;

          var bIsPopUp = IsPopUp || IsMRUSideBar;
          var bIsFloating = IsFloating;

          if (bIsFloating || bIsPopUp)
          {
            r.Height = m_item_height;

            var rLeft = r;
            var rRight = r;
            int overhang = -123456;
            if (!m_rCloseButton.IsEmpty)
              overhang = m_rCloseButton.Left - m_item_height;
            if (!m_rToolsMenu.IsEmpty)
              overhang = m_rToolsMenu.Left - m_item_height;
            if (!m_chevron_rect.IsEmpty)
              overhang = m_chevron_rect.Left - m_item_height;

            if (overhang != -123456)
              r_no_tab_zone = Rectangle.FromLTRB(overhang, r.Top + 2, r.Right, r.Top + m_item_height - 2);

            var max_edge = -1;
            if (null != ItemRectangles)
            {
              foreach (var tab in ItemRectangles)
              {
                if (max_edge == -1 || tab.m_r.Right > max_edge)
                  max_edge = tab.m_r.Right;
              }
            }

            // When the tabs end before the buttons, the caption band starts 4 pixels inside the
            // last tab edge; a last edge at 150 with buttons at 200 gives 146.
            if (max_edge != -1 && max_edge < overhang)
              overhang = max_edge - 4;

            if (overhang != -123456)
            {
              rLeft = Rectangle.FromLTRB(r.Left, r.Top, overhang, r.Bottom);
              rRight = Rectangle.FromLTRB(overhang, r.Top, r.Right, r.Bottom);
            }

            if (bIsPopUp)
            {
              g.FillRectangle(RhUiBrushes.TabBackground(false), rRight);
              g.DrawLine(RhUiPens.TabEdge, 1, 0, 1, r.Bottom);
            }
            else
            {
              g.FillRectangle(RhUiBrushes.ActiveCaption, rRight);
              g.DrawLine(RhUiPens.TabEdge, r.Left, r.Top + 1, r.Right, r.Top + 1);

              if (overhang != -123456)
              {
                g.FillRectangle(RhUiBrushes.TabBackground(true), rLeft);
              }
              g.DrawLine(RhUiPens.TabEdge, 0, r.Top + 1, 20, r.Top + 1);
            }
          }
          else
          {
            g.FillRectangle(RhUiBrushes.TabBackground(false), r);
          }

          // If there is room
	        if (TabsAreVisible())
	        {
            var skip_no_tab_zone = true;
            if (!r_no_tab_zone.IsEmpty)
            {
              var r2 = ClientRectangle;
              var edge = r_no_tab_zone.Left > 1 ? r_no_tab_zone.Left : 1;
              r2 = Rectangle.FromLTRB(r2.Left, r2.Top, edge, r2.Bottom);
              g.SetClip(r2);
              // A button zone starting within 2 pixels of the left edge leaves no room, so tabs
              // are not drawn.
              if (r_no_tab_zone.Left < 2)
                skip_no_tab_zone = false;
            }

	          if (skip_no_tab_zone)
	          {
	            var iActive = ITEMINDEX_INVALID;
	            if (null != m_items)
	            {
	              for (var i = 0; i < m_items.Count; i++)
	              {
	                // The first tab matching the active key is held back and drawn last so it
	                // overlaps its neighbours.
	                if ((iActive == ITEMINDEX_INVALID) && m_items[i].IsEqual(m_idActiveTab))
	                  iActive = i;
	                else
	                  DrawItem(g, i, false);
	              }
	            }

	            // While the drag image is showing, the image marks the active tab, so it is not
	            // drawn in the strip.
	            if (null == m_MouseDownDragImage || !m_MouseDownDragImage.Visible)
	              DrawItem(g, iActive, true);

	            if (null != g && bIsFloating)
	            {
	              // Diagonal along the triangle cut from the floating frame's window region.
	              var size = m_item_height / 2 + 1;
                using (var pen = new Pen(RhUiPens.TabEdge.Color, 1.6f))
	                g.DrawLine(pen, -1, size, size, -1);
	            }
	          }

            if (!r_no_tab_zone.IsEmpty)
              g.ResetClip();

	          DrawChevron(g, m_chevron_rect);
	          DrawToolsMenu(g, m_rToolsMenu);
            if (bIsFloating)
	            DrawCloseButton(g, m_rCloseButton);
	        }

          DrawTabEdge(g, r_no_tab_zone);
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport("ToolBarGroupDockBar.OnPaint", ex);
      }
    }

    /// <summary>
    /// Draws the line between the strip and the toolbar, broken under the active tab so that tab
    /// looks joined to the toolbar body. The gap ends come from the first and last points of the
    /// active tab's outline. Nothing is drawn when every item is a menu and the toolbar area is
    /// under 2 pixels.
    /// </summary>
    private void DrawTabEdge(Graphics g, Rectangle noTabZone)
    {
      if (m_index_first_tab >= (EmbeddedToolBarGroup == null ? 0 : EmbeddedToolBarGroup.Count))
      {
        var rToolBar = ToolBarRectangle;
        if (rToolBar.Width < 2 || rToolBar.Height < 2)
          return;
      }

      var idDragSource = m_DragSource.GroupId;
      var idlDragSource = m_DragSource.FileId;
      // With no foreign drag source, the active tab is found by this group's own IDs.
      if (idDragSource == Guid.Empty && null != EmbeddedToolBarGroup)
      {
        idlDragSource = EmbeddedToolBarGroup.File.ID;
        idDragSource = EmbeddedToolBarGroup.ID;
      }

      var iActive = null == EmbeddedToolBarGroup
                      ? ITEMINDEX_INVALID
                      : ItemIndex(idlDragSource, idDragSource, m_idActiveTab.m_Item);

      using (var pen_background = new Pen(RhUiColors.ControlCollectionStartGradient))
      {
        if (TabIsHorizontal)
        {
          var y_edge = TabLocation == TabLocationKey.Top
             ? m_tabs_rect.Bottom - 2
             : m_tabs_rect.Top + 2;
          var y_highlight = (TabLocation == TabLocationKey.Top)
             ? m_tabs_rect.Bottom - 1
             : m_tabs_rect.Top + 1;

          var la = m_tabs_rect.Right;
          var lb = m_tabs_rect.Right;
          if (null != ItemRectangles && iActive >= 0 && iActive < ItemRectangles.Count)
          {
            var path = ItemRectangles[iActive].m_Path;
            if (null == path || path.PathPoints.Length < 4)
            {
              // Fallback that matches where TabEdge starts a tab; Left 100 and height 24 with
              // radius 3 give 100 - 24 + 3 + 6 + 2 = 87.
              la = ItemRectangles[iActive].m_r.Left - m_tabs_rect.Height + RoundCornerRadius + RoundCornerDiagonal + 2;
              lb = ItemRectangles[iActive].m_r.Right;
            }
            else
            {
              la = (int)path.PathPoints[0].X + 1;
              lb = (int)path.PathPoints[path.PathPoints.Length - 1].X;
            }
          }

          // Left of active tab
          if (m_tabs_rect.Left < la)
          {
            // Edge line
            g.DrawLine(RhUiPens.TabEdge, m_tabs_rect.Left, y_edge, la, y_edge);
            // Highlight shadow
            g.DrawLine(pen_background, m_tabs_rect.Left, y_highlight, la+1, y_highlight);
            g.DrawLine(RhUiPens.TabHighlight, m_tabs_rect.Left, y_highlight, la+1, y_highlight);
          }

          // Right of active tab
          if (m_tabs_rect.Right > lb)
          {
            // Edge line
            g.DrawLine(RhUiPens.TabEdge, lb, y_edge, m_tabs_rect.Right-1, y_edge);
            // Highlight shadow
            g.DrawLine(pen_background, lb, y_highlight, m_tabs_rect.Right-1, y_highlight);
            g.DrawLine(RhUiPens.TabHighlight, lb, y_highlight, m_tabs_rect.Right-1, y_highlight);
          }

          // bottom edge of tab text
          if (!noTabZone.IsEmpty)
          {
            g.DrawLine(RhUiPens.TabEdge, noTabZone.Left, y_edge, noTabZone.Right, y_edge);
            // Highlight shadow
            g.DrawLine(pen_background, noTabZone.Left, y_highlight, noTabZone.Right, y_highlight);
            g.DrawLine(RhUiPens.TabHighlight, noTabZone.Left, y_highlight, noTabZone.Right, y_highlight);
          }

          return;
        }

        var x_edge = TabLocation == TabLocationKey.Left
             ? m_tabs_rect.Right - 1
             : m_tabs_rect.Left;
        var x_highlight = TabLocation == TabLocationKey.Left
             ? m_tabs_rect.Right
             : m_tabs_rect.Left - 1;

        var ta = m_tabs_rect.Bottom;
        var tb = m_tabs_rect.Bottom;

        var t1 = 0;
        var t2 = 0;
        if (null != ItemRectangles && iActive >= 0 && iActive < ItemRectangles.Count)
        {
          var path = ItemRectangles[iActive].m_Path;
          if (null == path || path.PathPoints.Length < 4)
          {
            // Vertical counterpart of the horizontal fallback, using width instead of height.
            ta = ItemRectangles[iActive].m_r.Top - m_tabs_rect.Width + RoundCornerRadius + RoundCornerDiagonal;
            tb = ItemRectangles[iActive].m_r.Bottom;

            t1 = ItemRectangles[iActive].m_r.Top;
            t2 = ItemRectangles[iActive].m_r.Bottom;
          }
          else
          {
            ta = (int)path.PathPoints[0].Y;
            tb = (int)path.PathPoints[path.PathPoints.Length - 1].Y;

            t1 = ItemRectangles[iActive].m_r.Top;
            t2 = ItemRectangles[iActive].m_r.Bottom;
          }
        }

        // The background color runs the full length first; edge and highlight segments are then
        // drawn on both sides of the active tab.
        g.DrawLine(pen_background, x_highlight, m_tabs_rect.Top, x_highlight, m_tabs_rect.Bottom);

        // left of active tab
        if (m_tabs_rect.Top < ta)
        {
          g.DrawLine(RhUiPens.TabEdge, x_edge, m_tabs_rect.Top, x_edge, ta);
          g.DrawLine(RhUiPens.TabHighlight, x_highlight, m_tabs_rect.Top, x_highlight, ta);
        }

        // Right of active tab
        if (tb < m_tabs_rect.Bottom)
        {
          g.DrawLine(RhUiPens.TabEdge, x_edge, tb, x_edge, m_tabs_rect.Bottom);
          g.DrawLine(RhUiPens.TabHighlight, x_highlight, tb, x_highlight, m_tabs_rect.Bottom);
        }

        // bottom edge of tab text
        if (t1 != t2)
        {
          // The segment beside the active tab matches the toolbar color, which differs in
          // mouse-over tab mode.
          using (var pen = new Pen(ToolBarControl.InMouseOverTabMode ? RhUiColors.TabEndGradient : RhUiColors.ControlCollectionStartGradient))
            g.DrawLine(pen, x_highlight, t1, x_highlight, t2);
        }
      }
    }

    /// <summary>
    /// Resolves the rectangle and outline for a button code or a strip position and draws it; an
    /// invalid index gives an empty rectangle and draws nothing.
    /// </summary>
    private void DrawItem(Graphics g, int index, bool activeTab)
    {
      var r = Rectangle.Empty;
      GraphicsPath path = null;

      if( index == ITEMINDEX_TOOLS)
      {
        r = m_rToolsMenu;
      }
      else if( index == ITEMINDEX_CHEVRON)
      {
        r = m_chevron_rect;
      }
      else
      {
        if (null != m_items && index >= 0 && index < m_items.Count)
        {
          r = m_items[index].m_r;
          path = m_items[index].m_Path;
        }
      }

      DrawItem(g, index, activeTab, r, path);
    }

    /// <summary>
    /// Draws one tab or button. Hover is read from the cursor each paint and ignored past the
    /// chevron. Menu-style positions get flat background with a rounded hover highlight, other tabs
    /// the PaintHelper tab shape, followed by the label and bitmap.
    /// </summary>
    private void DrawItem(Graphics g, int index, bool activeTab, Rectangle r, GraphicsPath itemPath)
    {
      if (r.Height < 1 || r.Width < 1 || !ClientRectangle.IntersectsWith(r))
        return;

      if (ITEMINDEX_TOOLS == index)
      {
        DrawToolsMenu(g, r);
        return;
      }
      if (ITEMINDEX_CHEVRON == index)
      {
        DrawChevron(g, r);
        return;
      }

      ToolBarGroupItem tbgi = null;
      if (index >= 0 && index < ItemRectangles.Count)
      {
        var idPartsRec = ItemRectangles[index];

        if (null != EmbeddedToolBarGroup &&
            EmbeddedToolBarGroup.ID == idPartsRec.GroupId)
          tbgi = EmbeddedToolBarGroup.ItemFrom(idPartsRec.ItemId);
      }

      var pt = PointToClient(Cursor.Position);
      var in_mouse_over = null == itemPath
                            ? r.Contains(pt)
                            : itemPath.IsVisible(pt);
      if (in_mouse_over && !m_chevron_rect.IsEmpty)
      {
        if ((TabIsHorizontal && (pt.X > m_chevron_rect.Left)) ||
            (TabIsVertical && (pt.Y > m_chevron_rect.Y)))
          in_mouse_over = false;
      }

      var display_style = TabDisplayStyle;
      // A tab counts as being dragged when this control drags within its own strip or when another
      // control's tab hovers over it.
      var bIsDrag = m_MouseDownIsDragging && ConstrainToTabBar && index >= 0 && index < m_items.Count;

      var drag_source_file = Guid.Empty;
      var drag_source_group = Guid.Empty;
      if (!bIsDrag && !m_DragSource.IsEmpty)
      {
        bIsDrag = true;
        drag_source_group = m_DragSource.GroupId;
        drag_source_file = m_DragSource.FileId;
      }

      // The dragged tab from the source group that is also active is not drawn, leaving its slot
      // for the drag image.
      if (bIsDrag && drag_source_file == m_items[index].FileId &&
         drag_source_group == m_items[index].GroupId &&
         m_items[index].ItemId == m_idActiveTab.m_Item &&
         drag_source_file == m_items[index].FileId)
        return;

      if (bIsDrag)
      {
        in_mouse_over = false;
        if (!m_MouseDownOnItemId.IsEmpty)
          activeTab = false;
      }

      using (var paint = new PaintHelper(this, r, false, false, activeTab))
      {
        if (index < m_index_first_tab)
        {
          g.FillRectangle(RhUiBrushes.TabBackground(false), r);
          if (in_mouse_over)
          {
            using (var path = new GraphicsPath())
            {
              var h = r;
              if (TabLocationKey.Top == TabLocation)
                h.Height -= 3;
              else if (TabLocationKey.Bottom == TabLocation)
              {
                h.Height -= 3;
                h.Y += 3;
              }
              else if (TabLocationKey.Left == TabLocation)
                h.Width -= 3;
              else if (TabLocationKey.Right == TabLocation)
              {
                h.Width -= 3;
                h.X += 3;
              }

              // Rounded rectangle with 3 pixel corners, inset 3 pixels on the side facing the
              // toolbar.
              path.AddLine(h.X, h.Y + h.Height - 3, h.X, h.Y + 3);
              path.AddArc(h.X, h.Y, 6, 6, 180.0f, 90.0f);
              path.AddLine(h.X + 3, h.Y, h.X + h.Width - 3, h.Y);
              path.AddArc(h.X + h.Width - 6, h.Y, 6, 6, 270.0f, 90.0f);
              path.AddLine(h.X + h.Width, h.Y + 3, h.X + h.Width, h.Y + h.Height - 3);
              path.AddArc(h.X + h.Width - 6, h.Y + h.Height - 6, 6, 6, 0.0f, 90.0f);
              path.AddLine(h.X + h.Width - 3, h.Y + h.Height, h.X + 3, h.Y + h.Height);
              path.AddArc(h.X, h.Y + h.Height - 6, 6, 6, 90.0f, 90.0f);

              using (var brush = new LinearGradientBrush(h, ProfessionalColors.MenuItemSelectedGradientBegin,
                                                         ProfessionalColors.MenuItemSelectedGradientEnd, TabIsHorizontal
                                                           ? LinearGradientMode.Vertical
                                                           : LinearGradientMode.Horizontal))
              {
                g.FillPath(brush, path);
              }

              using (var pen = new Pen(RhUiUtils.MutateColor(ProfessionalColors.MenuItemSelected, 1.01)))
                g.DrawPath(pen, path);
            }
          }
        }
        else
        {
          g.FillPath(paint.TabBrush, paint.m_path_edge);
          g.DrawPath(paint.m_pen_highlight, paint.m_path_highlight);
          g.DrawPath(paint.m_pen_edge, paint.m_path_edge);
        }

        if (DesignMode)
        {
          var hint = g.TextRenderingHint;
          g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
          g.DrawString(string.Format("Group {0:d2}", index), Rhino.UI.Fonts.NormalFont, RhUiBrushes.TabText, r, m_StringFormat);
          g.TextRenderingHint = hint;
        }
        else
        {
          // Draw text and image
          if (null != EmbeddedToolBarGroup && index >= 0 && null != ItemRectangles && index < ItemRectangles.Count)
          {
            var idPartsRec = ItemRectangles[index];
            // A tab inserted from another group during a drag resolves its item through its own
            // key.
            if (EmbeddedToolBarGroup.File.ID != idPartsRec.FileId ||
                EmbeddedToolBarGroup.ID != idPartsRec.GroupId)
            {
              if (null != EmbeddedToolBarGroup.File)
                tbgi = idPartsRec.Item;
            }

            var tb = (null == tbgi) ? null : tbgi.ToolBar();
            var bitmap_exists = null != tb && tb.BitmapExists;

            if (display_style == RuiSettings.ItemDisplayStyle.Text ||
                display_style == RuiSettings.ItemDisplayStyle.BitmapAndText)
            {
              var txt = (null == tbgi) ? string.Empty : tbgi.DisplayString;
              if (string.IsNullOrEmpty(txt) && null != tbgi)
                txt = tbgi.ToString();
              if (string.IsNullOrEmpty(txt))
                txt = "Unnamed";

              var string_format_flags = m_StringFormat.FormatFlags;

              var r2 = r;
              if (display_style == RuiSettings.ItemDisplayStyle.BitmapAndText && bitmap_exists)
              {
                // offset so it does not overwrite bitmap
                if (TabIsHorizontal)
                  r2.X += RuiSettings.TabBitmapSize(true).Width / 2 + 1;
                else
                  r2.Y += RuiSettings.TabBitmapSize(true).Height / 2 + 1;
              }

              Brush text_brush = RhUiBrushes.TabText;
              if (index < m_index_first_tab)
              {
                text_brush = RhUiBrushes.TabText;
              }

              var compositing_mode = g.CompositingMode;
              g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
              g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
              g.ResetTransform();

              // Vertical labels rotate about the tab center: -90 degrees for left tabs and 90 for
              // right, drawn at the origin with centered format.
              if (TabIsVertical)
              {
                var center = new Point(r2.X + r2.Width / 2, r2.Y + r2.Height / 2);
                g.TranslateTransform(center.X, center.Y);
                var vertical_left = TabLocation == TabLocationKey.Left;
                g.RotateTransform(vertical_left ? -90 : 90);
                g.DrawString(txt, Rhino.UI.Fonts.NormalFont, text_brush, new Point(vertical_left ? -2 : 2, vertical_left ? 1 : 0), m_StringFormat);
              }
              else
              {
                g.DrawString(txt, Rhino.UI.Fonts.NormalFont, text_brush, r2, m_StringFormat);
              }
              g.ResetTransform();
              g.CompositingMode = compositing_mode;

              if (TabIsVertical)
                m_StringFormat.FormatFlags = string_format_flags;
            }

            if (display_style == RuiSettings.ItemDisplayStyle.Bitmap ||
                (display_style == RuiSettings.ItemDisplayStyle.BitmapAndText && bitmap_exists))
            {
              if (null != tbgi && null != tb && Guid.Empty != tb.BitmapId)
              {
                var size = RuiSettings.TabBitmapSize(true);
                var bitmap_rect = r;
                bitmap_rect.Size = size;
                // Bitmap-only tabs center the image; with text the image sits half its height in
                // from the leading edge. A 80 by 24 tab with a 16 by 16 bitmap gives margins 32
                // and 4, and offset (8, 4) for horizontal text tabs.
                int xMargin = (r.Width - size.Width) / 2;
                int yMargin = (r.Height - size.Height) / 2;
                if (display_style == RuiSettings.ItemDisplayStyle.Bitmap)
                  bitmap_rect.Offset(xMargin, yMargin);
                else if (TabIsHorizontal)
                  bitmap_rect.Offset(bitmap_rect.Height / 2, yMargin);
                else
                  bitmap_rect.Offset(xMargin, bitmap_rect.Height / 2);

                tb.File.Bitmaps.DrawBitmap(tb.BitmapId, g, bitmap_rect);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Precedence: popups use the floating style, then the state of a created dock bar, then the
    /// group's saved state, then this control's own floating and docking state.
    /// </summary>
    internal RuiSettings.ItemDisplayStyle TabDisplayStyle
    {
      get
      {
        if (IsPopUp)
          return RuiSettings.FloatingTabDisplayStyle;

        var dockBar = DockBarCreated;
        if (null != dockBar)
        {
          if (dockBar.IsFloating)
            return RuiSettings.FloatingTabDisplayStyle;
          if (!dockBar.IsDockedHorizontally)
            return RuiSettings.VerticalTabDisplayStyle;

          return RuiSettings.HorizontalTabDisplayStyle;
        }

        if (null != EmbeddedToolBarGroup)
        {
          if (EmbeddedToolBarGroup.IsFloating)
            return RuiSettings.FloatingTabDisplayStyle;
          if (EmbeddedToolBarGroup.DockedAt == ToolBarGroup.DockLocation.left ||
              EmbeddedToolBarGroup.DockedAt == ToolBarGroup.DockLocation.right)
            return RuiSettings.VerticalTabDisplayStyle;
        }
        else
        {
          if (IsFloating)
            return RuiSettings.FloatingTabDisplayStyle;
          if (IsDockedVertically)
            return RuiSettings.VerticalTabDisplayStyle;
        }
        return RuiSettings.HorizontalTabDisplayStyle;
      }
    }

    private void DrawToolsMenu(Graphics g, Rectangle r)
    {
      if (!r.IsEmpty)
      {
        var in_mouse_over = r.Contains(PointToClient(Cursor.Position));
        r.Inflate(1, 1);
        // Horizontally docked bars draw the icon one pixel up and left.
        if (null != DockBar && DockBar.IsDockedHorizontally)
          r.Offset(-1, -1);
        RhUiUtils.DrawImageCentered(g, in_mouse_over ? RhUiBitmaps.ToolsBitmapHot : RhUiBitmaps.ToolsBitmapNormal, r);
      }
    }

    /// <summary>
    /// Draws an X with arms 20 percent of the width from the center; a 24 pixel button gives 4, so
    /// 8 pixel strokes and a 16 pixel red circle on hover.
    /// </summary>
    private void DrawCloseButton(Graphics g, Rectangle r)
    {
      if (null != g && !r.IsEmpty)
      {
        var ptCenter = new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);

        var width_sub = (int)(r.Width * 0.2);

        var mouse_over = r.Contains(PointToClient(Cursor.Position));

        if (mouse_over)
        {
          var rEllipse = Rectangle.FromLTRB(ptCenter.X - 2 * width_sub, ptCenter.Y - 2 * width_sub, ptCenter.X + 2 * width_sub, ptCenter.Y + 2 * width_sub);
          g.FillEllipse(Brushes.Firebrick, rEllipse);
        }

        using (var pen = new Pen(Color.FromArgb((mouse_over) ? 200 : 128, Color.White), 2))
        {
          g.DrawLine(pen, ptCenter.X - width_sub, ptCenter.Y - width_sub, ptCenter.X + width_sub, ptCenter.Y + width_sub);
          g.DrawLine(pen, ptCenter.X - width_sub, ptCenter.Y + width_sub, ptCenter.X + width_sub, ptCenter.Y - width_sub);
        }
      }
    }

    private void DrawChevron(Graphics g, Rectangle r)
    {
      if (null == g || r.IsEmpty)
        return;

      // Floating bars and popups draw only the chevron image, without the tab background.
      if (!IsFloating && !IsPopUp)
      {
        var mouse_over = r.Contains(PointToClient(Cursor.Position));
        using (var paint = new PaintHelper(this, r, true, mouse_over, false))
        {
          g.FillRectangle(paint.TabBrush, r);
          g.DrawPath(paint.m_pen_highlight, paint.m_path_highlight);
          g.DrawPath(paint.m_pen_edge, paint.m_path_edge);
        }
      }

      RhUiUtils.DrawImageCentered(g, RhUiBitmaps.ChevronBitmap, r);
    }

    #endregion

    /// <summary>
    /// Tabs are hidden for the MRU sidebar, for an empty group, or for a lone non-menu tab when the
    /// relevant hide setting is on.
    /// </summary>
    private bool TabsAreVisible()
    {
      if (IsMRUSideBar)
        return false;

      if (null != EmbeddedToolBarGroup && EmbeddedToolBarGroup.Count < 1)
        return false;

      bool hide;
      if (null != DockBar && DockBar.IsSidebar)
      {
        // Docked sidebars hide a lone non-menu tab, or the strip when there is no group, while
        // HideSingleSidebarTab is set.
        hide = !DockBar.IsFloating
               && RuiSettings.HideSingleSidebarTab
               && (null == EmbeddedToolBarGroup || (EmbeddedToolBarGroup.Count < 2 && !EmbeddedToolBarGroup.ItemFrom(0).DisplayAsMenu));
      }
      else
        hide = null != EmbeddedToolBarGroup &&
          (((RuiSettings.HideFloatingFrame && !EmbeddedToolBarGroup.IsFloating) || !RuiSettings.HideFloatingFrame)
          && EmbeddedToolBarGroup.HideSingleTab
          && EmbeddedToolBarGroup.Count < 2
          && !EmbeddedToolBarGroup.ItemFrom(0).DisplayAsMenu);

      return !hide;
    }

    private static int TabHeightExtraPadding
    {
      // Extra tab padding from settings, scaled by DPI and truncated.
      get { return (int)(RuiSettings.TabHeightPadding * RhInteropServices.DpiScale); }
    }

    private static int TabHeightFromTextHeight
    {
      get
      {
        var textHeight = DefaultTextHeight;
        var lang = RuiSettings.LanguageIdentifier;
        var bChsCht = lang == 1042 || lang == 2052 || lang == 1028 || lang == 1041; // chs cht Chinese Korean Japanese
        // Padding is half the text height for the listed languages and a quarter otherwise; text
        // 16 high gives 8 or 4, plus the extra padding.
        int padHeight = textHeight / (bChsCht ? 2 : 4);
        return DefaultTextHeight + padHeight + TabHeightExtraPadding;
      }
    }

    private static int DefaultTextHeight
    {
      get
      {
        // Measures a localized sentence in the normal font; only its height is used.
        return TextRenderer.MeasureText(Rhino.UI.Localization.LocalizeString("This string is used to calculate toolbar tab height, it will not appear in the UI but MUST be localized", 459), Rhino.UI.Fonts.NormalFont, Size.Empty, MeasureTextFormatFlags).Height;
      }
    }

    private static int TabHeightFromBitmap
    {
      get
      {
        var size = RuiSettings.TabBitmapSize(true);
        double padding = 6 * RhInteropServices.DpiScale;
        // Bitmap height plus 6 pixels scaled by DPI plus the extra padding; a 16 pixel bitmap at
        // scale 1 gives 22 plus padding.
        return size.Height + (int)padding + TabHeightExtraPadding;
      }
    }

    public static int TabHeight(RuiSettings.ItemDisplayStyle tabDisplayStyle)
    {
      switch (tabDisplayStyle)
      {
        case RuiSettings.ItemDisplayStyle.Bitmap:
          return TabHeightFromBitmap;
        case RuiSettings.ItemDisplayStyle.Text:
          return TabHeightFromTextHeight;
        case RuiSettings.ItemDisplayStyle.BitmapAndText:
        default:
          // Bitmap and text, and any other value, use the taller of the two.
          return Math.Max(TabHeightFromTextHeight, TabHeightFromBitmap);
      }
    }

    public static int TabWidthFromBitmapTabHeight()
    {
      // Bitmap-only tabs are twice as wide as they are high.
      return TabHeight(RuiSettings.ItemDisplayStyle.Bitmap) * 2;
    }

    public int TabHeight()
    {
      // Respect embedded toolbar's request to (not) have tabs visible at
      //  this moment (is there a definitive embedded site?)
      return TabsAreVisible() ? TabHeight(TabDisplayStyle) : 0;
    }

    /// <summary>
    /// Floating bars grow or shrink toward the content size in steps; docked bars snap to their
    /// minimum. Results of 15 pixels or less are ignored.
    /// </summary>
    public void SizeToContent(bool maintainShape)
    {
      if (null != EmbeddedToolBarGroup)
      {
        var dockBar = DockBarCreated;
        if (null != dockBar)
        {
          if (dockBar.IsFloating)
          {
            var size = CalculateSizeToContent(maintainShape);
            if (size.Width > 15 && size.Height > 15)
            {
              var size_current = dockBar.SizeFloating;
              // Within 3 pixels in both directions the bar jumps straight to the target.
              if (Math.Abs(size_current.Width - size.Width) < 3 &&
                Math.Abs(size_current.Height - size.Height) < 3)
                size_current = size;

              do
              {
                // Step sizes are 60, 30, 10 or 1 by the remaining difference; width 300 toward 180
                // goes 240, 210, 200, 190, then one pixel at a time to 180. The loop ends when
                // both sides match.
                var deltax = 1;
                if (Math.Abs(size_current.Width - size.Width) > 10)
                {
                  deltax = 10;
                  if (Math.Abs(size_current.Width - size.Width) > 50)
                  {
                    deltax = 30;
                    if (Math.Abs(size_current.Width - size.Width) > 100)
                    {
                      deltax = 60;
                    }
                  }
                }
                var deltay = 1;
                if (Math.Abs(size_current.Height - size.Height) > 10)
                {
                  deltay = 10;
                  if (Math.Abs(size_current.Height - size.Height) > 50)
                  {
                    deltay = 30;
                    if (Math.Abs(size_current.Height - size.Height) > 100)
                    {
                      deltay = 60;
                    }
                  }
                }

                if (size_current.Width == size.Width)
                  deltax = 0;
                else if (size_current.Width > size.Width)
                  deltax *= -1;

                if (size_current.Height == size.Height)
                  deltay = 0;
                else if (size_current.Height > size.Height)
                  deltay *= -1;

                size_current.Width += deltax;
                size_current.Height += deltay;

                dockBar.ResizeFloating(size_current);
              } while (size_current != size);
            }
          }
          else
          {
            dockBar.SizeToMinimum();
          }
        }
      }
    }

    /// <summary>
    /// Toolbar content plus tab height; with no toolbar, tab height by the width of all tabs plus
    /// one tab height. Hidden floating frames add the minimum float adjustments, and any side under
    /// 16 becomes 48.
    /// </summary>
    public Size CalculateSizeToContent(bool maintainShape)
    {
      var result = Size.Empty;
      var tab_height = 0;
      if (null != ToolBarControl && null != ToolBarControl.EmbeddedToolBar)
      {
        result = ToolBarControl.CalculateSizeToContent(maintainShape, -1);
        tab_height = TabHeight();
        result.Height += tab_height;
      }
      else
      {
        result.Height = TabHeight();
        if (null == m_items)
          result.Width = m_tabs_rect.Width;
        else
        {
          result.Width = result.Height;
          foreach (var tab in m_items)
            result.Width += tab.m_r.Width;
        }
      }

      if (IsFloating && RuiSettings.HideFloatingFrame && null != DockBar)
      {
        result.Height += DockBar.MinFloat.Height - RuiSettings.ToolBarButtonSize(true).Height - tab_height;
        result.Width += ToolBarGroupDockBarControl.FloatingSizingBorderWidth + 5;
        result.Width = Math.Max(DockBar.MinFloat.Width, result.Width);
        result.Height = Math.Max(DockBar.MinFloat.Height, result.Height);
      }

      if (result.Height < 16)
        result.Height = 48;
      if (result.Width < 16)
        result.Width = 48;

      return result;
    }

    private List<ToolBarGroupControlItem> AdjustedToolBarSizeCheckRectangle(Size size, out Rectangle toolBarControlRectangle, out Rectangle chevronRectangle)
    {
      // Voodoo. Attempt to predict if the toolbar will fit into this size without scollers
      // This logic similar to the one in ToolBarGroupDockBarControl OnSizeChanging
      // NOTE: NOT extensively tested. FL 88993

      chevronRectangle = Rectangle.Empty;
      // Runs the full layout without applying it, only to read back the toolbar rectangle and
      // chevron for a proposed size.
      var new_size = new Rectangle(Point.Empty, size);
      var toolsMenu = Rectangle.Empty;
      var closeButton = Rectangle.Empty;
      var tabConstrain = Rectangle.Empty;
      var toolbar_start_point = Point.Empty;
      var toolbar_size = Size.Empty;
      var item_height = 0;
      var items = CalculateLayoutRectangles(new_size, false,
                                            ref chevronRectangle, ref toolsMenu, ref closeButton, ref tabConstrain,
                                            ref toolbar_start_point, ref toolbar_size, ref item_height);

      toolBarControlRectangle = new Rectangle(toolbar_start_point, toolbar_size);

      return items;
    }

    /// <summary>
    /// With nothing to measure the area counts as fitting. Otherwise the group fits when tabs need
    /// no chevron, the toolbar has room, and the flow layout places every button.
    /// </summary>
    internal bool FitsEntirelyInArea(bool dockedHorizontally, Size size)
    {
      // This function is called when you touch sidebar width rescal
      if (null == EmbeddedToolBarGroup || EmbeddedToolBarGroup.CreatingDockBar || null == EmbeddedToolBarGroup.File ||
        EmbeddedToolBarGroup.File.IsReadingFile ||
        null == ToolBarControl || null == ToolBarControl.EmbeddedToolBar)
        return true;

      Rectangle toolbar_client_rect;
      Rectangle chevron;
      var bCheckItemRects = AdjustedToolBarSizeCheckRectangle(size, out toolbar_client_rect, out chevron);

      if (null != bCheckItemRects && !chevron.IsEmpty)
        return false;
      if (toolbar_client_rect.IsEmpty)
        return false;

      var flowItemRects = ToolBarControl.CalculateItemRectanglesFlowLayout(toolbar_client_rect);
      if (flowItemRects == null)
        return false;

      return (flowItemRects.Count == ToolBarControl.EmbeddedToolBar.Count);
    }

    /// <summary>
    /// Space left right of and below the flowed buttons; along the docking axis it is reported only
    /// when every button fits. Horizontal with client right 400 and farthest button 340 gives 60.
    /// </summary>
    internal Size AvailableExtraSpace(bool dockedHorizontally, Size size)
    {
      // This function is called when you touch sidebar width rescale
      if (null == EmbeddedToolBarGroup || EmbeddedToolBarGroup.CreatingDockBar || null == EmbeddedToolBarGroup.File ||
        EmbeddedToolBarGroup.File.IsReadingFile)
        return size;

      Rectangle toolbar_client_rect;
      Rectangle chevron;
      AdjustedToolBarSizeCheckRectangle(size, out toolbar_client_rect, out chevron);
      if (toolbar_client_rect.IsEmpty)
        return size;

      var flowItemRects = ToolBarControl.CalculateItemRectanglesFlowLayout(toolbar_client_rect);
      if (flowItemRects == null)
        return size;

      int max_x = 0;
      int max_y = 0;
      foreach (var rec in flowItemRects)
      {
        if (rec.Right > max_x) max_x = rec.Right;
        if (rec.Bottom > max_y) max_y = rec.Bottom;
      }

      var uSizeHintX = 0;
      if (flowItemRects.Count == ToolBarControl.EmbeddedToolBar.Count)
        uSizeHintX = dockedHorizontally ? Math.Max(0, toolbar_client_rect.Right - max_x) : Math.Max(0, toolbar_client_rect.Bottom - max_y);

      int x = dockedHorizontally ? uSizeHintX : Math.Max(0, toolbar_client_rect.Right - max_x);
      int y = !dockedHorizontally ? uSizeHintX : Math.Max(0, toolbar_client_rect.Bottom - max_y);
      return new Size(x,y);
    }

    /// <summary>
    /// Trims the tracking rectangle along the docking axis to the farthest used edge among tabs,
    /// the toolbar's chevron and the toolbar buttons inside this client area.
    /// </summary>
    public Rectangle DockingTrackingRectangle(bool bHorz, Rectangle rTracking)
    {
      if (null == EmbeddedToolBarGroup || EmbeddedToolBarGroup.CreatingDockBar || null == EmbeddedToolBarGroup.File ||
        EmbeddedToolBarGroup.File.IsReadingFile)
        return rTracking;

      var rReturn = rTracking;

      try
      {
        if (null != ItemRectangles && ItemRectangles.Count > 0)
        {
          int recLeft = 0;
          if (!m_chevron_rect.IsEmpty && m_rToolsMenu.IsEmpty)
            recLeft = m_rToolsMenu.Right;
          else if (bHorz)
          {
            // largest edge
            foreach (var tab in ItemRectangles)
              recLeft = Math.Max(tab.m_r.Right, recLeft);
          }
          if (recLeft < 1)
            recLeft = ClientRectangle.Right;

          int recTop = 0;
          if (!m_chevron_rect.IsEmpty && m_rToolsMenu.IsEmpty)
            recTop = m_rToolsMenu.Bottom;
          else if (!bHorz)
          {
            // largest edge
            foreach (var tab in ItemRectangles)
              recTop = Math.Max(tab.m_r.Bottom, recTop);
          }
          if( recTop < 1 )
            recTop = ClientRectangle.Bottom;

          if (null != ToolBarControl)
          {
            var max_toolbar_control = ToolBarControl.ChevronRectangle;
            if (!max_toolbar_control.IsEmpty)
            {
              var max_rec = RectangleToClient(ToolBarControl.RectangleToScreen(max_toolbar_control));
              if (bHorz)
                recLeft = Math.Max(recLeft, max_rec.Right);
              else
                recTop = Math.Max(recTop, max_rec.Bottom);
            }
          }

          var arecItems = (null == ToolBarControl) ? null : ToolBarControl.ItemRectangles;
          if (null != arecItems && 0 < arecItems.Count)
          {
            foreach (var tabRec in arecItems)
            {
              var rec = RectangleToClient(ToolBarControl.RectangleToScreen(tabRec));
              if (ClientRectangle.Contains(rec))
              {
                if (bHorz)
                  recLeft = Math.Max(recLeft, rec.Right);
                else
                  recTop = Math.Max(recTop, rec.Bottom);
              }
            }
          }
          if (bHorz)
            rReturn.Width = recLeft - ClientRectangle.Left;
          else
            rReturn.Height = recTop - ClientRectangle.Top;
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }

      return rReturn;
    }

    /// <summary>
    /// Central layout. With applyCalculation it also writes state: active tab key, menu count, drag
    /// constraint, child toolbar bounds, shown toolbar and window region; without it, results come
    /// back only through the ref parameters, though ToolBarControl.IsVertical is set in both cases.
    /// </summary>
    private List<ToolBarGroupControlItem> CalculateLayoutRectangles(Rectangle rectangle, bool applyCalculation, ref Rectangle chevronRectangle, ref Rectangle toolsMenuRectangle, ref Rectangle closeButtonRectangle, ref Rectangle tabsRectangle, ref Point ptToolBarControlLocation, ref Size sizeToolBarControl, ref int itemHeight)
    {
      if (null == EmbeddedToolBarGroup || IsDisposed || rectangle.Width == 0 || rectangle.Height == 0)
        return null;

      if (applyCalculation)
        m_bNeedsRecalc = false;

      SuspendLayout();

      List<ToolBarGroupControlItem> rc = null;

      chevronRectangle = Rectangle.Empty;
      closeButtonRectangle = Rectangle.Empty;

      itemHeight = TabHeight();
      int hgtToolBar = itemHeight;

      // Strip thickness is tab height plus the top edge border, which is zero for floating bars.
      int hgtTabs = TabsAreVisible() ? itemHeight + TopEdgeBorder : 0;
      ptToolBarControlLocation = new Point(rectangle.Left, rectangle.Top + hgtTabs);
      sizeToolBarControl = new Size(rectangle.Width, rectangle.Bottom - ptToolBarControlLocation.Y);

      // A floating bar keeps its toolbar at least one button high by pushing it up into the strip;
      // height 40 with strip 24 and button 24 leaves 16, so extra 8 moves the toolbar to y 16 and
      // shrinks the strip to 16.
      if (sizeToolBarControl.Height < RuiSettings.ToolBarButtonSize(true).Height && IsFloating)
      {
        int extra = RuiSettings.ToolBarButtonSize(true).Height - sizeToolBarControl.Height;
        ptToolBarControlLocation.Y -= extra;
        hgtTabs -= extra;
        sizeToolBarControl.Height = RuiSettings.ToolBarButtonSize(true).Height;
      }

      // Determine chevron or tools menu (0 or 1)

      // Determine Tools Menu Rectangle
      toolsMenuRectangle = rectangle;
      // The tools button sits at the far end of the strip; vertical strips swap its width and
      // height and place it at the bottom.
      toolsMenuRectangle.Width = RhUiBitmaps.ToolsWidth;
      toolsMenuRectangle.Height = hgtTabs;

      if (TabIsHorizontal)
      {
        toolsMenuRectangle.X = rectangle.Right - toolsMenuRectangle.Width;
        if (TabLocation == TabLocationKey.Bottom)
        {
          toolsMenuRectangle.Y = rectangle.Bottom - (toolsMenuRectangle.Height + 1);
          ptToolBarControlLocation.Y = rectangle.Top;
        }
        else
          toolsMenuRectangle.Y = rectangle.Top;
      }
      else
      {
        toolsMenuRectangle.Size = new Size(toolsMenuRectangle.Height, toolsMenuRectangle.Width);
        toolsMenuRectangle.Y = rectangle.Bottom - (toolsMenuRectangle.Height + 1);

        sizeToolBarControl.Width = rectangle.Width - hgtTabs;
        sizeToolBarControl.Height = rectangle.Height;
        if (TabLocation == TabLocationKey.Left)
        {
          ptToolBarControlLocation.X = rectangle.Left + hgtTabs;
          ptToolBarControlLocation.Y = rectangle.Top;
        }
        else
        {
          toolsMenuRectangle.X = rectangle.Right - toolsMenuRectangle.Width;
          ptToolBarControlLocation.X = rectangle.Left;
          ptToolBarControlLocation.Y = rectangle.Top;
        }
      }

      // Do not display tool menu for popups!
      var bIsPopUp = IsPopUp || IsMRUSideBar;
      // Floating bars put the close button in the tools slot and move tools left by its width plus
      // 3; tools is dropped when it would start left of 5.
      if (IsFloating && !bIsPopUp)
      {
        closeButtonRectangle = toolsMenuRectangle;
        toolsMenuRectangle.Offset(-toolsMenuRectangle.Width - 3, 0);

        if (toolsMenuRectangle.Left < 5)
          toolsMenuRectangle = Rectangle.Empty;
      }

      try
      {
        // Determine TabsConstraint and no room chevron
        tabsRectangle = rectangle;
        tabsRectangle.Height = itemHeight + TopEdgeBorder;

        if (null != ToolBarControl)
          ToolBarControl.IsVertical = TabIsVertical;

        if (applyCalculation)
        {
          // Active tab, menu count and drag state are cleared here and rebuilt below from the
          // group.
          m_index_first_tab = 0;
          m_rTabsConstrain = Rectangle.Empty;
          m_idActiveTab.Empty();
          m_DragSource.Empty();
        }

        if (TabLocation == TabLocationKey.Bottom)
          tabsRectangle.Y = Math.Max(rectangle.Y, rectangle.Bottom - itemHeight);
        else if (TabIsVertical)
        {
          tabsRectangle.Width = Math.Min(rectangle.Width, itemHeight);
          tabsRectangle.Height = rectangle.Height;
          if (TabLocation == TabLocationKey.Right)
            tabsRectangle.Location = new Point(Math.Max(rectangle.X, rectangle.Right - itemHeight), rectangle.Y);
        }

        if (applyCalculation && null != ToolBarControl)
        {
          ToolBarControl.Location = ptToolBarControlLocation;
          ToolBarControl.Size = sizeToolBarControl;
        }

        // Calculate tabs
        if (DesignMode)
        {
          var tab_control_width = hgtTabs * 2;
          var tab_count = ClientRectangle.Width / tab_control_width;
          if (tab_count > 0)
          {
            rc = new List<ToolBarGroupControlItem>();
            var y = ClientRectangle.Y;
            if (TabLocation == TabLocationKey.Bottom)
              y = ClientRectangle.Bottom - itemHeight;
            for (int i = 0; i < tab_count; i++)
              rc.Add(new ToolBarGroupControlItem(this, Guid.Empty, Guid.Empty, i, Guid.Empty, new Rectangle(ClientRectangle.X + i * tab_control_width, y, tab_control_width, itemHeight)));
          }
        }
        else if (EmbeddedToolBarGroup != null)
        {
          rc = new List<ToolBarGroupControlItem>(EmbeddedToolBarGroup.Count);

          if (EmbeddedToolBarGroup.Count > 0)
          {
            if (applyCalculation)
            {
              m_idActiveTab.Set(EmbeddedToolBarGroup.File.ID, EmbeddedToolBarGroup.ID, EmbeddedToolBarGroup.ActiveGroupItem);
              var active_tbgi = EmbeddedToolBarGroup.ActiveGroupItemObject;
              // A missing or menu-style active item is replaced by the first non-menu item.
              if (null == active_tbgi || active_tbgi.DisplayAsMenu)
              {
                m_idActiveTab.Empty();
                EmbeddedToolBarGroup.MakeFirstNonMenuItemActive();
              }
            }

            // Menu items come first, then normal ones, each in group order; group [A normal, B
            // menu, C normal] gives strip [B, A, C], menu count 1 and group indices 1, 0, 2.
            var menu_indices = new List<int>();
            var normal_indices = new List<int>();
            for (int i = 0; i < EmbeddedToolBarGroup.Count; i++)
            {
              if (EmbeddedToolBarGroup[i].DisplayAsMenu)
                menu_indices.Add(i);
              else
                normal_indices.Add(i);
            }

            if (applyCalculation)
              m_index_first_tab = menu_indices.Count;

            for (int i = 0; i < menu_indices.Count; i++)
              rc.Add(new ToolBarGroupControlItem(this, EmbeddedToolBarGroup.File.ID, EmbeddedToolBarGroup.ID, menu_indices[i], EmbeddedToolBarGroup[menu_indices[i]].ID, Rectangle.Empty));
            for (int i = 0; i < normal_indices.Count; i++)
              rc.Add(new ToolBarGroupControlItem(this, EmbeddedToolBarGroup.File.ID, EmbeddedToolBarGroup.ID, normal_indices[i], EmbeddedToolBarGroup[normal_indices[i]].ID, Rectangle.Empty));
          }

          var tabRectangle = tabsRectangle;

          var offsetForTopTabEdge = TopEdgeBorder;

          // Adjust r to remove edge highlight "drop shadow" accounting bar area
          if (TabIsVertical)
          {
            // The running tab rectangle starts with zero length along the strip and advances by
            // each tab's length.
            tabRectangle.Height = 0;
            tabRectangle.Width -= offsetForTopTabEdge;
            if (TabLocation == TabLocationKey.Left)
              tabRectangle.X += offsetForTopTabEdge;
            else
              tabRectangle.X -= offsetForTopTabEdge;
          }
          else
          {
            tabRectangle.Width = 0;
            tabRectangle.Height -= offsetForTopTabEdge;
            if (TabLocation == TabLocationKey.Top)
              tabRectangle.Y += offsetForTopTabEdge;
            else
              tabRectangle.Y -= offsetForTopTabEdge;
          }

          if (TabLocation == TabLocationKey.Bottom)
            tabRectangle.Y = Math.Max(rectangle.Top, rectangle.Bottom - itemHeight);

          var bitmapSize = RuiSettings.TabBitmapSize(true);
          var tabDisplayStyle = TabDisplayStyle;
          // Bitmap-only tabs use twice the bitmap tab height, bitmap-and-text adds 2 pixels,
          // text-only tabs reserve no bitmap room.
          switch (tabDisplayStyle)
          {
            case RuiSettings.ItemDisplayStyle.Bitmap:
              if (TabIsVertical)
                bitmapSize.Height = TabWidthFromBitmapTabHeight();
              else
                bitmapSize.Width = TabWidthFromBitmapTabHeight();
              break;
            case RuiSettings.ItemDisplayStyle.BitmapAndText:
              if (TabIsVertical)
                bitmapSize.Height += 2;
              else
                bitmapSize.Width += 2;
              break;
            default:
              bitmapSize = new Size(0, 0);
              break;
          }

          var bAcvtiveChanged = false;
          for (int i = 0; i < rc.Count; i++)
          {
            var index = rc[i].m_Index;
            var tgbi = EmbeddedToolBarGroup[index];
            if (null == tgbi)
            {
              rc[i] = new ToolBarGroupControlItem(this, EmbeddedToolBarGroup.File.ID, EmbeddedToolBarGroup.ID, index, (tgbi == null) ? Guid.Empty : tgbi.ID, Rectangle.Empty);
              continue;
            }

            var tb = tgbi.ToolBar();
            if (applyCalculation && m_idActiveTab.IsEqual(tgbi) && !tgbi.DisplayAsMenu)
              bAcvtiveChanged = true;

            if (tabDisplayStyle == RuiSettings.ItemDisplayStyle.Text ||
              tabDisplayStyle == RuiSettings.ItemDisplayStyle.BitmapAndText)
            {
              var bitmap_exists = null != tb && tb.BitmapExists;
              int bitmapWidth = bitmap_exists ? bitmapSize.Width : 0;
              int bitmapHeight = bitmap_exists ? bitmapSize.Height : 0;

              var display_name = tgbi.DisplayString;

              // Text tabs add the tab height less 4 as padding; a 50 pixel label, tab height 24
              // and bitmap slot 18 give 50 + 20 + 18 = 88.
              var padding_text_height = (hgtToolBar > 15) ? hgtToolBar - 4 : hgtToolBar;

              if (TabIsVertical)
                tabRectangle.Height = TextRenderer.MeasureText(display_name, Rhino.UI.Fonts.NormalFont, Size.Empty, MeasureTextFormatFlags).Width + padding_text_height + bitmapHeight;
              else
                tabRectangle.Width = TextRenderer.MeasureText(display_name, Rhino.UI.Fonts.NormalFont, Size.Empty, MeasureTextFormatFlags).Width + padding_text_height + bitmapWidth;
            }
            else
            {
              if (TabIsHorizontal)
                tabRectangle.Width = bitmapSize.Width;
              else
                tabRectangle.Height = bitmapSize.Height;
            }

            rc[i] = new ToolBarGroupControlItem(this, EmbeddedToolBarGroup.File.ID, EmbeddedToolBarGroup.ID, index, 
              tgbi.ID, tabRectangle);

            if (TabIsVertical)
              tabRectangle.Y += tabRectangle.Height;
            else
              tabRectangle.X += tabRectangle.Width;

            // Vertical strips need a chevron once tabs reach the last tab height; horizontal
            // strips need one when a tab's middle passes two tab heights before the tools button.
            // With tools at 376 and height 24 the limit is 328, so a tab from 290 of width 80
            // gives 330 and a chevron.
            if (TabIsVertical && tabRectangle.Top > rectangle.Bottom - hgtToolBar)
            {
              chevronRectangle = tabsRectangle;
              chevronRectangle.Height = Math.Min(tabsRectangle.Height, itemHeight);
              chevronRectangle.Y = Math.Max(rectangle.Y, tabsRectangle.Bottom - itemHeight);

              if (TabLocation == TabLocationKey.Left)
                chevronRectangle.X += offsetForTopTabEdge;
              else
                chevronRectangle.X -= offsetForTopTabEdge;
              chevronRectangle.Width -= offsetForTopTabEdge;
            }
            else if (TabIsHorizontal && tabRectangle.Left - tabRectangle.Width/2 > toolsMenuRectangle.Left - 2 * hgtToolBar)
            {
              chevronRectangle = rectangle;
              chevronRectangle.Height = itemHeight;
              chevronRectangle.Width = Math.Min(rectangle.Width, RhUiBitmaps.ChevronButtonWidth);
              chevronRectangle.X = rectangle.Right - (chevronRectangle.Width + RhUiBitmaps.ToolsWidth);

              if (TabLocation == TabLocationKey.Bottom)
                chevronRectangle.Y = Math.Max(rectangle.Y, tabRectangle.Y);

              if (TabLocation == TabLocationKey.Top)
                chevronRectangle.Y += offsetForTopTabEdge;
              else
                chevronRectangle.Y -= offsetForTopTabEdge;
              chevronRectangle.Height -= offsetForTopTabEdge;
            }
          }

          // The child shows the active tab's toolbar when the active item was found among non-menu
          // tabs, and nothing otherwise.
          if (applyCalculation)
          {
            if (bAcvtiveChanged)
            {
              if (null != ToolBarControl)
              {
                var tbgi = m_idActiveTab.Item;
                SetEmbeddedToolbar(tbgi);
              }
            }
            else if (null != ToolBarControl)
              SetEmbeddedToolbar(null);
          }
        }

        // Popups put the chevron in the tools slot and show no tools button.
        if (bIsPopUp)
        {
          if (!chevronRectangle.IsEmpty && !toolsMenuRectangle.IsEmpty)
            chevronRectangle = toolsMenuRectangle;
          toolsMenuRectangle = Rectangle.Empty;
        }

        // Fewer than two tabs never need a chevron.
        if (null != rc && rc.Count < 2)
          chevronRectangle = Rectangle.Empty;

        // Floating bars move the chevron one width left so it stays left of the shifted tools
        // button.
        if (!chevronRectangle.IsEmpty && IsFloating && !bIsPopUp)
          chevronRectangle.Offset(-chevronRectangle.Width, 0);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }

      if (!TabsAreVisible())
      {
        chevronRectangle = Rectangle.Empty;
        toolsMenuRectangle = Rectangle.Empty;
      }

      if (applyCalculation)
      {
        // Save off a copy for use during drag/drop
        m_rTabsConstrain = tabsRectangle;

        // Inflated by the strip thickness on all sides, using width for vertically docked bars; a
        // 300 by 24 strip becomes 348 by 72.
        if (m_rTabsConstrain.Width > 0 && m_rTabsConstrain.Height > 0)
        {
          // Larger constrain region (4*tab height) makes it easier to drop
          var adjustSize = 0;
          var dockbar = DockBarCreated;
          if (null != dockbar)
          {
            adjustSize = (!dockbar.IsFloating && dockbar.IsDockedVertically) ? m_rTabsConstrain.Width : m_rTabsConstrain.Height;
          }
          if (adjustSize > 0)
            m_rTabsConstrain.Inflate(adjustSize, adjustSize);
        }

        ResumeLayout(false);
        // The floating frame's region is rebuilt after every applied layout.
        SetFloatingWindowRegion();
      }

      return rc;
    }

    private List<ToolBarGroupControlItem> CalculateItemRectangles()
    {
      var pt_toolbar_start = Point.Empty;
      var size_toolbar = Size.Empty;

      // Writes chevron, tools, close, strip and tab height straight into the member fields.
      return CalculateLayoutRectangles(ClientRectangle, true, ref m_chevron_rect, ref m_rToolsMenu, ref m_rCloseButton, ref m_tabs_rect, ref pt_toolbar_start, ref size_toolbar, ref m_item_height);
    }

    private int TopEdgeBorder
    {
      // Floating bars have no top tab edge.
      get { return IsFloating ? 0 : RuiSettings.ToolBarGroupControlTopTabEdge; }
    }

    private void EnsureVisible(ItemIDs idTab)
    {
      EnsureVisible(ItemIndex(idTab));
    }

    /// <summary>
    /// When the tab is not fully inside the client area, finds the earliest tab that still fits
    /// together with it and shifts every tab so that one starts at the leading edge. With width 200
    /// and four 80 pixel tabs, index 3 keeps 2 and 3, moving them to 0 and 80; earlier tabs go
    /// off-screen and DrawItem skips them.
    /// </summary>
    private void EnsureVisible(int index)
    {
      if (index < 0 || null == ItemRectangles || index >= ItemRectangles.Count)
        return;
      if (ClientRectangle.Contains(ItemRectangles[index].m_r))
        return;

      int leftEdge = TabIsHorizontal ? ClientRectangle.Left : ClientRectangle.Top;
      int rightEdge = TabIsHorizontal ? ClientRectangle.Right : ClientRectangle.Bottom;

      // Move Left (remove left tabs until they fit)
      int iLeftMostVisibleTabIndex = index;
      for (int i = index; i >= 0; i--)
      {
        rightEdge -= TabIsHorizontal ? ItemRectangles[i].m_r.Width : ItemRectangles[i].m_r.Height;
        if (rightEdge < leftEdge)
          break;
        iLeftMostVisibleTabIndex = i;
      }

      if ((TabIsHorizontal ? ItemRectangles[iLeftMostVisibleTabIndex].m_r.Left : ItemRectangles[iLeftMostVisibleTabIndex].m_r.Top) != leftEdge)
      {
        rightEdge = leftEdge - (TabIsHorizontal ? ItemRectangles[iLeftMostVisibleTabIndex].m_r.Left : ItemRectangles[iLeftMostVisibleTabIndex].m_r.Top);

        var idFile = EmbeddedToolBarGroup == null ? Guid.Empty : EmbeddedToolBarGroup.File.ID;
        var idGroup = EmbeddedToolBarGroup == null ? Guid.Empty : EmbeddedToolBarGroup.ID;

        for (int i = 0; i < ItemRectangles.Count; i++)
        {
          var r = ItemRectangles[i].m_r;
          if (TabIsHorizontal)
            r.Offset(rightEdge, 0);
          else
            r.Offset(0, rightEdge);
          // New items are built so each outline is recomputed for the shifted rectangle.
          ItemRectangles[i] = new ToolBarGroupControlItem(this, idFile, idGroup,
            ItemRectangles[i].m_Index, ItemRectangles[i].ItemId, r);
        }
      }
    }

    private void SetEmbeddedToolbar(ToolBarGroupItem item)
    {
      if (m_tool_bar_control != null)
        m_tool_bar_control.EmbeddedToolBar = item == null || item.DisplayAsMenu ? null : item.ToolBar();
    }

    public ToolBarGroup EmbeddedToolBarGroup
    {
      get
      {
        // A disposed group is dropped through the setter, which also detaches its events.
        if (null != m_tool_bar_group && m_tool_bar_group.IsDisposed)
          EmbeddedToolBarGroup = null;
        return m_tool_bar_group;
      }
      set
      {
        // Reassigning the same group only rewrites the group GUID of every tab. A new group moves
        // the event subscriptions, shows its active toolbar, relayouts, and makes sure a non-menu
        // item is active.
        if (value == m_tool_bar_group)
        {
          if (value != null && m_items != null)
          {
            for (int i = 0; i < m_items.Count; i++)
              m_items[i].m_IDs.m_Group = value.ID;
          }
          return;
        }

        if (null != m_tool_bar_group)
        {
          m_tool_bar_group.ActiveToolBarChanged -= ToolBarGroupActiveToolBarChanged;
          m_tool_bar_group.ItemModified -= ToolBarGroupItemModified;
          m_tool_bar_group.ItemAdded -= ToolBarGroupItemAdded;
          m_tool_bar_group.ItemDeleted -= ToolBarGroupItemDeleted;
          m_tool_bar_group.ItemMovedToIndex -= ToolBarGroupItemMovedToIndex;
        }

        m_tool_bar_group = value;

        if (null != m_tool_bar_group)
        {
          m_tool_bar_group.ActiveToolBarChanged += ToolBarGroupActiveToolBarChanged;
          m_tool_bar_group.ItemModified += ToolBarGroupItemModified;
          m_tool_bar_group.ItemAdded += ToolBarGroupItemAdded;
          m_tool_bar_group.ItemDeleted += ToolBarGroupItemDeleted;
          m_tool_bar_group.ItemMovedToIndex += ToolBarGroupItemMovedToIndex;

          var tbgi = m_tool_bar_group.ActiveGroupItemObject;
          SetEmbeddedToolbar(tbgi);
        }

        RecalcLayout(true);
        if (null != m_tool_bar_group && m_idActiveTab.IsEmpty)
        {
          if (null == m_tool_bar_group.ActiveGroupItemObject)
            m_tool_bar_group.MakeFirstNonMenuItemActive();
          else
            ToolBarGroupActiveToolBarChanged(m_tool_bar_group, Guid.Empty, m_tool_bar_group.ActiveGroupItem);
        }
      }
    }
    /// <summary>
    /// Any change to the group relayouts, repainting only when visible.
    /// </summary>
    private void ToolBarGroupItemModified(ToolBarGroup sender, ToolBarGroupItem beforeEdit, ToolBarGroupItem afterEdit)
    {
      RecalcLayout(Visible);
    }
    private void ToolBarGroupItemAdded(ToolBarGroup sender, int index, ToolBarGroupItem item)
    {
      RecalcLayout(Visible);
    }
    private void ToolBarGroupItemMovedToIndex(ToolBarGroup sender, int iFrom, int iTo)
    {
      RecalcLayout(Visible);
    }
    private void ToolBarGroupItemDeleted(Rhino.UI.Generic.ItemWithSubItems<ToolBarGroup, ToolBarGroupItem> sender, int index, ToolBarGroupItem item)
    {
      RecalcLayout(Visible);
    }

    /// <summary>
    /// Does nothing when the key already matches. A missing or menu item makes the group pick its
    /// first non-menu item; otherwise the tab becomes active, the toolbar is shown with every
    /// button reset to normal, and the tab is scrolled into view.
    /// </summary>
    private void ToolBarGroupActiveToolBarChanged(ToolBarGroup sender, Guid guidPrevious, Guid guidActive)
    {
      if (m_idActiveTab.IsEqual(sender.File.ID, sender.ID, guidActive))
        return;

      var tbgi = sender.ItemFrom(guidActive);
      m_idActiveTab.Empty();

      if (null == tbgi || tbgi.DisplayAsMenu)
      {
        sender.MakeFirstNonMenuItemActive();
      }
      else
      {
        m_idActiveTab.Set(sender.File.ID, sender.ID, guidActive);

        m_tool_bar_control.InMouseOverTabMode = false;
        SetEmbeddedToolbar(tbgi);
        if (null != m_tool_bar_control.EmbeddedToolBar)
        {
          for (int i = 0; i < m_tool_bar_control.EmbeddedToolBar.Count; i++)
          {
            var tbi = m_tool_bar_control.EmbeddedToolBar[i];
            if( null != tbi )
              tbi.State = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
          }
        }
        EnsureVisible(m_idActiveTab);
      }
      if (Visible)
      {
        Rhino.UI.Controls.Internal.Utilities.RefreshControl(this);
        UpdateSidebars();
      }
    }

    /// <summary>
    /// For non-sidebar bars, sidebar 1 shows the group named by the active item's SidebarGuid.
    /// </summary>
    public void UpdateSidebars()
    {
      if (null != EmbeddedToolBarGroup)
      {
        var tbgi = EmbeddedToolBarGroup.ActiveGroupItemObject;
        if (null != tbgi && null != DockBar && !DockBar.IsSidebar)
          SetSidebars(tbgi, RhinoXmlUiRuiManager.Sidebar1, tbgi.SidebarGuid);
      }
    }

    internal static void SetSidebars(ToolBarGroupItem tbgi, ToolBarGroupDockBar sidebar, Guid guidGroup)
    {
      // The group is looked up in the item's own file; an unknown GUID leaves the sidebar
      // unchanged.
      if (null == sidebar || null == tbgi)
        return;

      var tg = tbgi.File.ToolBarGroups.ItemFrom(guidGroup);
      if (null == tg)
      {
        return;
      }
      sidebar.GroupControl.EmbeddedToolBarGroup = tg;

      RhinoWindows.Controls.DockBar.RecalcRhinoLayout();
    }

    /// <summary>
    /// Turns a strip position into the group index, or ITEMINDEX_INVALID for negative or
    /// out-of-range positions.
    /// </summary>
    public int IndexFromRemap(int index)
    {
      if (null != m_items && index >= 0 && index < m_items.Count)
        return m_items[index].m_Index;

      return ITEMINDEX_INVALID;
    }

    int ItemIndex(ItemIDs ids)
    {
      return ItemIndex(ids.FileId, ids.m_Group, ids.m_Item);
    }

    /// <summary>
    /// Finds the strip position of a tab by its key; an empty file or item GUID never matches,
    /// while an empty group GUID can.
    /// </summary>
    int ItemIndex(Guid guidFile, Guid guidToolBarGroup, Guid guid)
    {
      if (guidFile != Guid.Empty && guid != Guid.Empty && null != m_items)
      {
        for (int i = 0; i < m_items.Count; i++)
        {
          if(guidFile == m_items[i].FileId && guidToolBarGroup == m_items[i].GroupId && guid == m_items[i].ItemId)
            return i;
        }
      }
      return ITEMINDEX_INVALID;
    }

    #region helpers

    private bool IsPopUp
    {
      // True when hosted directly in a pop-up user control.
      get { return this.Parent is ToolBarGroupPopUpUserControl; }
    }

    public bool IsMRUSideBar
    {
      get { return null != DockBar && RhinoXmlUiRuiManager.SidebarMRUID == DockBar.Id; }
    }

    public bool IsSideBar
    {
      get { return null != DockBar && DockBar.IsSidebar; }
    }

    /// <summary>
    /// Uses a created, docked dock bar; otherwise the group's saved dock location; floating counts
    /// as not docked.
    /// </summary>
    public bool IsDockedVertically
    {
      get
      {
        var dockBar = DockBarCreated;
        try
        {
          if (null != dockBar && !dockBar.IsFloating)
            return dockBar.IsDockedVertically;
        }
        catch (Exception ex)
        {
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }

        if (null != EmbeddedToolBarGroup)
          return !EmbeddedToolBarGroup.IsFloating
                 && (DefaultDockBar.Left == EmbeddedToolBarGroup.DockBarDockLocation || DefaultDockBar.Right == EmbeddedToolBarGroup.DockBarDockLocation);
        
        return false;
      }
    }

    public bool IsDockedHorizontally
    {
      get
      {
        try
        {
          var dockBar = DockBarCreated;
          if (null != dockBar && !dockBar.IsFloating)
            return dockBar.IsDockedHorizontally;
        }
        catch (Exception ex)
        {
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }

        if (null != EmbeddedToolBarGroup)
          return !EmbeddedToolBarGroup.IsFloating
                 && (DefaultDockBar.Top == EmbeddedToolBarGroup.DockBarDockLocation || DefaultDockBar.Bottom == EmbeddedToolBarGroup.DockBarDockLocation);
        
        return false;
      }
    }

    /// <summary>
    /// Walks up the parent chain to the nearest dock bar control, since other windows may sit
    /// between.
    /// </summary>
    private ToolBarGroupDockBarControl DockBarControl
    {
      get
      {
        // We cannot depend on parent to be ID_MdiChildDockContainer
        // because windows might be docked on top of us
        Control c = Parent;
        ToolBarGroupDockBarControl dock_area_root_control = null;
        while (null == dock_area_root_control && null != c)
        {
          dock_area_root_control = c as ToolBarGroupDockBarControl;
          c = c.Parent;
        }
        return dock_area_root_control;
      }
    }

    private ToolBarGroupDockBar DockBar
    {
      get
      {
        var dock_bar_control = DockBarControl;
        return (null == dock_bar_control) ? null : dock_bar_control.DockBar;
      }
    }

    /// <summary>
    /// Accessing Handle creates the window handle if needed; the dock bar is returned only once
    /// that window has a native parent.
    /// </summary>
    private ToolBarGroupDockBar DockBarCreated
    {
      get
      {
        var dockBarControl = DockBarControl;
        return null != dockBarControl && 
          IntPtr.Zero != RhInteropServices.GetParent(dockBarControl.Handle) ? dockBarControl.DockBar : null;
      }
    }

    /// <summary>
    /// Created dock bar first, then the group's saved floating flag, else false.
    /// </summary>
    public bool IsFloating
    {
      get
      {
        try
        {
          var dockBar = DockBarCreated;
          if (null != dockBar)
            return dockBar.IsFloating;
        }
        catch (Exception ex)
        {
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }

        if (null != EmbeddedToolBarGroup)
          return EmbeddedToolBarGroup.IsFloating;
        return false;
      }
    }

    Rectangle TabRectangle
    {
      get { return m_tabs_rect; }
    }

    public List<ToolBarGroupControlItem> ItemRectangles
    {
      get { return m_items; }
    }

    /// <summary>
    /// Changing the location relayouts and repaints; setting the same value does nothing.
    /// </summary>
    public TabLocationKey TabLocation
    {
      get { return m_TabLocation; }
      set
      {
        if (m_TabLocation != value)
        {
          m_TabLocation = value;
          RecalcLayout(true);
        }
      }
    }
    public bool TabIsVertical
    {
      get { return (TabLocation==TabLocationKey.Left || TabLocation==TabLocationKey.Right); }
    }
    public bool TabIsHorizontal
    {
      get { return (TabLocation==TabLocationKey.Bottom || TabLocation==TabLocationKey.Top); }
    }

    public bool DelayRecalc
    {
      get { return m_bDelayRecalc; }
      // Passed on to the child toolbar so both defer layout together.
      set { m_bDelayRecalc = value; if (null != m_tool_bar_control) m_tool_bar_control.DelayRecalc = value; }
    }

    /// <summary>
    /// Minimum sizes for each docking state. Button 24 by 24 with tab height 24 and edge 2 gives a
    /// tab height of 28; floating 24 by 55 before frame decorations; horizontal 48 by 56, or 48 by
    /// 28 with one item; vertical 53 by 52, or 25 wide with one item.
    /// </summary>
    public void CalcControlBarMinSizes(out Size floatingSize, out Size dockedVertSize, out Size dockedHorizontalSize, out int tabHeight)
    {
      floatingSize = Size.Empty;
      dockedVertSize = Size.Empty;
      tabHeight = TabHeight();

      if (tabHeight > 0)
        tabHeight = tabHeight + TopEdgeBorder * 2;

      var metrics = RuiSettings.ToolBarButtonSize(true);
      // A group whose items are all menus reserves no button height.
      if (null != EmbeddedToolBarGroup && null != EmbeddedToolBarGroup.File && m_index_first_tab >= EmbeddedToolBarGroup.Count)
        metrics.Height = 0;

      floatingSize.Width = metrics.Width;
      floatingSize.Height = metrics.Height + tabHeight + 3;

      dockedHorizontalSize = floatingSize;
      dockedHorizontalSize.Height += 1;

      if (tabHeight < 1)
        dockedHorizontalSize.Height += 1;

      var hide = null != EmbeddedToolBarGroup && EmbeddedToolBarGroup.Count == 1 &&
                 EmbeddedToolBarGroup.Count == 1;
      if (hide)
        dockedHorizontalSize.Height -= tabHeight;
      dockedHorizontalSize.Width *= 2;

      dockedVertSize.Width = metrics.Width + (hide ? 1 : (tabHeight + 1));
      if (tabHeight < 1)
        dockedVertSize.Width += 1;

      dockedVertSize.Height = metrics.Height + ((tabHeight > 0) ? metrics.Height + 4 : 0); // add a button height if can maximize on large displays

      floatingSize.Width += ToolBarGroupDockBarControl.FloatingHorizontalAllDecorations - 1;
      floatingSize.Height += ToolBarGroupDockBarControl.FloatingCaptionHeight + ToolBarGroupDockBarControl.FloatingVerticalPadding * 2;
    }

    /// <summary>
    /// Anchors the menu to the side of r facing away from the tabs, or at the pointer when asked,
    /// keeps it on screen horizontally, and near the bottom moves it to r's top, opening upward for
    /// horizontal tabs.
    /// </summary>
    public void ShowContextMenu(ContextMenuStrip menu, Rectangle r, bool bAtMouseLocation)
    {
      m_bMenuShown = false;
      var direction = ToolStripDropDownDirection.BelowRight;
      var location = Cursor.Position;
      // Top tabs open below-right from r.Left, or the pointer X, at two pixels above r.Bottom.
      var pt = new Point(bAtMouseLocation ? location.X : r.Left, r.Bottom - 2);

      if (TabLocation == TabLocationKey.Bottom)
      {
        pt.Y = r.Top + 2;
        direction = ToolStripDropDownDirection.AboveRight;
      }
      else if (TabLocation == TabLocationKey.Left)
      {
        pt.X = r.Right - 2;
        pt.Y = bAtMouseLocation ? location.Y : r.Top;
        direction = ToolStripDropDownDirection.BelowRight;
      }
      else if (TabLocation == TabLocationKey.Right)
      {
        pt.X = r.Left + 2;
        pt.Y = bAtMouseLocation ? location.Y : r.Top;
        direction = ToolStripDropDownDirection.BelowLeft;
      }

      var screen = Screen.FromPoint(pt);
      if(direction==ToolStripDropDownDirection.BelowRight || direction==ToolStripDropDownDirection.AboveRight)
      {
        if (pt.X + menu.Width > screen.Bounds.Right)
          pt.X = screen.Bounds.Right - menu.Width;
      }
      if( direction==ToolStripDropDownDirection.BelowLeft || direction==ToolStripDropDownDirection.AboveLeft)
      {
        if (pt.X < screen.Bounds.Left)
          pt.X = screen.Bounds.Left + menu.Width;
      }

      if (pt.Y + menu.Height > screen.Bounds.Bottom)
      {
        if( !bAtMouseLocation )
          pt.Y = r.Top;
        if (direction == ToolStripDropDownDirection.BelowRight && TabIsHorizontal)
          direction = ToolStripDropDownDirection.AboveRight;
      }

      menu.Show(pt, direction);
      m_bMenuShown = true;
    }
    #endregion

    #region Edit Tab Text
    
    /// <summary>
    /// Reads the text and result, then disposes the editor. On OK with non-empty text that differs
    /// from the label, compared case-sensitively, both the toolbar and the group item are renamed
    /// through modified clones.
    /// </summary>
    private void OnCloseTextBox(object sender, EventArgs e)
    {
      var i = m_iTextBox;
      m_iTextBox = ITEMINDEX_INVALID;

      if (null != m_TextBox)
      {
        var s = m_TextBox.TextString;
        var dialog_result = m_TextBox.DialogResult;

        m_TextBox.Dispose();
        m_TextBox = null;

        if (!string.IsNullOrEmpty(s) && DialogResult.OK == dialog_result && i >= 0)
        {
          var group_item = (null == EmbeddedToolBarGroup) ? null : ItemFromIndex(i);
          if (null != group_item && string.Compare(s, group_item.DisplayString, false) != 0)
          {
            var tb = group_item.ToolBar();
            if (null != tb)
            {
              var tb_copy = tb.Clone();
              if (null != tb_copy)
              {
                tb_copy.TextString = s;
                EmbeddedToolBarGroup.File.ToolBars.ModifyItem(tb.ID, tb_copy);
              }
            }

            var group_item_copy = group_item.Clone();
            if (null != group_item_copy)
            {
              group_item_copy.TextString = s;
              EmbeddedToolBarGroup.ModifyItem(group_item.ID, group_item_copy);
            }
          }
        }
      }
    }

    private ToolBarGroupItem ItemFromIndex(int index)
    {
      // Negative button codes return null.
      if (index >= 0 && index < m_items.Count)
        return m_items[index].Item;
      return null;
    }

    #endregion

    #region Tab Shape

    /// <summary>
    /// Builds the open outline of a tab from the strip baseline: slanted leading edge, far side,
    /// rounded far corner, trailing edge. For (100, 0, 80, 24) with top tabs and radius 3 it runs
    /// (85, 24), (106, 0), (177, 0), arc to (180, 3), (180, 24). Bottom and right tabs are
    /// mirrored, and chevrons use two straight segments.
    /// </summary>
    public GraphicsPath TabEdge(Rectangle rec, bool bChevron)
    {
      var pathLine = new GraphicsPath();

      if (TabIsHorizontal)
      {
        var y_a = (TabLocation == TabLocationKey.Bottom) ? rec.Top : rec.Bottom;
        var y_b = (TabLocation == TabLocationKey.Bottom) ? rec.Bottom : rec.Top;

        if (bChevron)
        {
          pathLine.AddLine(rec.Left, y_a, rec.Left, y_b);
          pathLine.AddLine(rec.Left, y_b, rec.Right, y_b);
        }
        else
        {
          pathLine.AddLine(rec.Left - rec.Height + RoundCornerRadius + RoundCornerDiagonal, y_a, rec.Left + RoundCornerDiagonal, y_b);
          pathLine.AddLine(rec.Left + RoundCornerDiagonal, y_b, rec.Right - RoundCornerRadius, y_b);
          pathLine.AddArc(rec.Right - RoundCornerDiagonal, y_b, RoundCornerDiagonal, RoundCornerDiagonal, 270.0F, 90.0F);
          pathLine.AddLine(rec.Right, y_b + RoundCornerRadius, rec.Right, y_a);
        }
      }
      else
      {
        var x_a = TabLocation == TabLocationKey.Left ? rec.Left : rec.Right;
        var x_b = TabLocation == TabLocationKey.Left ? rec.Right : rec.Left;

        if (bChevron)
        {
          pathLine.AddLine(x_b, rec.Top, x_a, rec.Top);
          pathLine.AddLine(x_a, rec.Bottom, x_b, rec.Bottom);
        }
        else
        {
          pathLine.AddLine(x_b, rec.Top - rec.Width + RoundCornerDiagonal + RoundCornerRadius, x_a, rec.Top + RoundCornerDiagonal);
          pathLine.AddLine(x_a, rec.Top + RoundCornerDiagonal, x_a, rec.Bottom - RoundCornerRadius);
          pathLine.AddArc(x_a, rec.Bottom - RoundCornerDiagonal, RoundCornerDiagonal, RoundCornerDiagonal, 90.0F, 90.0F);
          pathLine.AddLine(x_a + RoundCornerRadius, rec.Bottom, x_b, rec.Bottom);
        }
      }
      return pathLine;
    }
    #endregion // Tab Shape

    #region drop tab into a toolbar group
    public ToolBarControl ToolBarControl
    {
      get { return m_tool_bar_control; }
    }
    #endregion drop tab into a toolbar group

    #region track control state

    /// <summary>
    /// Clears the drag-start tab positions on every listed control and drops the list.
    /// </summary>
    private void HoseVisibleGroupControlRectList()
    {
      if (null != m_VisibleGroupControlRects)
      {
        for (int i = 0; i < m_VisibleGroupControlRects.Count; i++)
        {
          m_VisibleGroupControlRects[i].m_DockBar.GroupControl.m_constrain_original_pos = null;
        }
        m_VisibleGroupControlRects = null;
      }
    }

    /// <summary>
    /// Visible group controls recorded at drag start, searched by ToolBarGroupFromMousePoint; null
    /// after a drag ends.
    /// </summary>
    private List<VisibleGroupControlRects> m_VisibleGroupControlRects = new List<VisibleGroupControlRects>();
    /// <summary>
    /// Lists every visible dock bar of every group in every loaded file, then every visible
    /// sidebar; each entry records that control's current tab rectangles.
    /// </summary>
    void BuildVisibleGroupControlRectList()
    {
      HoseVisibleGroupControlRectList();
      m_VisibleGroupControlRects = new List<VisibleGroupControlRects>();

      if (null != EmbeddedToolBarGroup)
      {
        for (int i = 0; i < RuiEnvironment.FileCollection.Count; i++)
        {
          var file = RuiEnvironment.FileCollection.File(i);
          if (null != file)
          {
            var collection_tbgs = file.ToolBarGroups;
            for (int j = 0; j < collection_tbgs.Count; j++)
            {
              var t_group = collection_tbgs.Item(j);
              
              if (null != t_group && null != t_group.DockBar && t_group.DockBar.IsVisible 
                && null != t_group.DockBar.GroupControl)
                m_VisibleGroupControlRects.Add(new VisibleGroupControlRects(t_group, t_group.DockBar));
            }
          }
        }

        var sidebars = RhinoXmlUiRuiManager.Sidebars;
        if( null != sidebars)
        {
          foreach (var sidebar in sidebars)
          {
            if (null != sidebar && null != sidebar.GroupControl && null != sidebar.GroupControl.EmbeddedToolBarGroup && sidebar.IsVisible)
              m_VisibleGroupControlRects.Add(new VisibleGroupControlRects(sidebar.GroupControl.EmbeddedToolBarGroup, sidebar));
          }
        }
      }
    }
    /// <summary>
    /// Drop target for a drag: the group, its dock bar, and the whole client area of its control in
    /// screen coordinates.
    /// </summary>
    class VisibleGroupControlRects
    {
      public readonly ToolBarGroup m_Group;
      public readonly ToolBarGroupDockBar m_DockBar;
      public Rectangle m_rTabConstrain = Rectangle.Empty;

      public VisibleGroupControlRects(ToolBarGroup group, ToolBarGroupDockBar db)
      {
        m_Group = group;
        m_DockBar = db;
        m_rTabConstrain = db.GroupControl.RectangleToScreen(db.GroupControl.ClientRectangle);
        // Records the target's tab rectangles so TrackOnMouseInTabBar finds slots by their
        // positions at drag start.
        db.GroupControl.m_constrain_original_pos = (db.GroupControl.m_items == null) ? null : new Rectangle[db.GroupControl.m_items.Count];
        for (int i = 0; null != db.GroupControl.m_items && i < db.GroupControl.m_items.Count; i++)
        {
          db.GroupControl.m_constrain_original_pos[i] = db.GroupControl.m_items[i].m_r;
        }
      }
    }

    public Rectangle ChevronRectangle
    {
      get { return m_chevron_rect; }
    }

    #endregion
  }
}
