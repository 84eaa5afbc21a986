/*
 * Builds and shows the drop-down menus that list the toolbar buttons and group tabs a toolbar
 * control cannot display, and lets a toolbar be dragged out of such a menu. ToolBarAndGroupMenu
 * fills one shared ContextMenuStrip, either from a group's items or from a toolbar's items
 * starting at an index. Linked toolbars become nested submenus, and repeat expansions are capped.
 * Clicking an item either edits the button, activates a group tab, or runs the item's macro.
 * CleanUp must run before each fill and after each click, because it disposes the old items and
 * resets the state that tracks which toolbars were expanded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Toolbars
{
  /// <summary>
  /// Drag-and-drop payload that pairs a toolbar item with the mouse button that started the drag.
  /// </summary>
  internal sealed class DragAndDropToolBarChevronToolStripMenuItem
  {
    public DragAndDropToolBarChevronToolStripMenuItem(MouseButtons button, ToolBarItem item)
    {
      // The mode is worked out once, here, from a synthetic event that carries only the button, so
      // later drop handling does not need the original mouse event.
      m_MouseDownMode = ToolBarControl.GetMouseDownMode(new MouseEventArgs(button, 0, 0, 0, 0));
      m_Button = button;
      m_ToolBarItem = item;
    }

    public MouseButtons m_Button;
    public ToolBarItem m_ToolBarItem;
    public ToolBarControl.MouseDownMode m_MouseDownMode = ToolBarControl.MouseDownMode.Invalid;

    /// <summary>
    /// Gives null when the drag data is not of this type, so callers can use it to test what kind
    /// of drag is under way.
    /// </summary>
    internal static DragAndDropToolBarChevronToolStripMenuItem FromDragEventArgs(DragEventArgs drgevent)
    {
      return drgevent.Data.GetData(typeof(DragAndDropToolBarChevronToolStripMenuItem)) as DragAndDropToolBarChevronToolStripMenuItem;
    }


  }

  /// <summary>
  /// A thin grip row at the top of a menu. Pressing it tears the toolbar out into its own floating
  /// group and starts a drag, so that the new group follows the mouse.
  /// </summary>
  sealed class TearOffMenuToolStripMenuItem : ToolStripMenuItem
  {
    readonly ToolBar m_ToolBar;
    readonly ToolBarControl m_ToolBarControl;
    private ToolBarGroup m_HotTrackGroup = null;
    readonly Cursor m_Cursor = Cursors.SizeAll;
    public TearOffMenuToolStripMenuItem(ToolBarControl control, ToolBar toolbar)
    {
      this.Name = "tear_me_off";
      this.AutoSize = false;
      this.DisplayStyle = ToolStripItemDisplayStyle.None;
      // A fixed 10-pixel height with no text or image, so only the two lines drawn in OnPaint
      // show.
      this.Height = 10;
      m_ToolBarControl = control;
      m_ToolBar = toolbar;
    }
    
    public ToolBarControl TBControl { get { return m_ToolBarControl; } }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Graphics g = e.Graphics;
      Rectangle rect = ContentRectangle;
      rect.Inflate(-2, -3);
      using (Pen p = new Pen(RhUiUtils.AlphaBlendColors(ForeColor, BackColor, 45)))
      {
        g.DrawLine(p, rect.Left, rect.Top, rect.Right, rect.Top);
        g.DrawLine(p, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
      }

    }
    #region Event Handlers

    protected override void OnMouseDown(MouseEventArgs e)
    {
      m_HotTrackGroup = null;
      // The whole menu chain is closed first, so the popup does not stay on screen over the
      // floating toolbar during the drag.
      ContextMenuStrip popMenu = GetTopLevelContextMenuStrip();
      if (popMenu != null)
        popMenu.Close();
      // TearOffToolBar can give a group without a dock bar. Such a group cannot be floated, so the
      // hot-track group is dropped and no drag starts.
      m_HotTrackGroup = m_ToolBar.File.ToolBarGroups.TearOffToolBar(m_ToolBar.ID);
      if (m_HotTrackGroup == null)
        return;
      if (m_HotTrackGroup.DockBar == null)
      {
        m_HotTrackGroup = null;
        return;
      }
      // Positions the bar relative to the cursor, but Float is then called again with the raw
      // cursor position. During the drag, OnGiveFeedback reapplies the offset.
      SetMouseDownDragImageLocation();
      m_HotTrackGroup.DockBar.Float(Cursor.Position);
      m_HotTrackGroup.IsFloating = true;
      m_HotTrackGroup.Visible = true;
      // Blocks until the drag ends. Meanwhile OnGiveFeedback runs repeatedly and moves the
      // floating bar.
      DoDragDrop(this, DragDropEffects.Move); // Initiate the drag and drop operation.
    }
    protected override void OnMouseUp(MouseEventArgs e)
    {
    }

    protected override void OnMouseMove(MouseEventArgs mea)
    {
      base.OnMouseMove(mea);
      Cursor.Current = m_Cursor;
    }
    
    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      Cursor.Current = m_Cursor;
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      Cursor.Current = Cursors.Default;
    }
    /// <summary>
    /// Called throughout the drag. It turns off the default drag cursors so the size-all cursor
    /// stays, and it moves the torn-off bar to track the pointer.
    /// </summary>
    protected override void OnGiveFeedback(GiveFeedbackEventArgs giveFeedbackEvent)
    {
      base.OnGiveFeedback(giveFeedbackEvent);
      giveFeedbackEvent.UseDefaultCursors = false;
      Cursor.Current = m_Cursor;
      SetMouseDownDragImageLocation();
    }
    #endregion

    #region Utils
    /// <summary>
    /// This can return null.
    /// </summary>
    /// <returns>The correct context menu strip</returns>
    ContextMenuStrip GetTopLevelContextMenuStrip()
    {
      // Walks up from this item's strip through each drop-down's owner item and keeps the last
      // ContextMenuStrip it meets, so the outermost context menu is returned, not the nearest
      // submenu. The result is null when no ContextMenuStrip is in the chain.
      ToolStrip current = this.GetCurrentParent();
      ContextMenuStrip popupMenu = current as ContextMenuStrip;
      if (popupMenu == null)
      {
        while (current != null)
        {
          ToolStripDropDownMenu currentAsMenu = current as ToolStripDropDownMenu;
          // Clearing current here ends the walk once a strip is not a drop-down menu or has no
          // owner item.
          current = null;
          if (currentAsMenu != null)
          {
            ToolStripItem ownerItem = currentAsMenu.OwnerItem;
            if (ownerItem != null)
              current = ownerItem.GetCurrentParent();
            ContextMenuStrip contextMenuStrip = current as ContextMenuStrip;
            if (contextMenuStrip != null)
              popupMenu = contextMenuStrip;
          }
        }
      }
      return popupMenu;
    }

    void SetMouseDownDragImageLocation()
    {
      // Does nothing until OnMouseDown has set a group that has a dock bar.
      if (m_HotTrackGroup != null && m_HotTrackGroup.DockBar != null)
      {
        Point pt = Cursor.Position;
        Point delta = Point.Empty;
        // Shifts the float point up and left by the window frame and caption sizes, so the cursor
        // lands on the floating bar's title area. For example, a cursor at (500, 300) with a
        // 4-pixel border, 1-pixel focus and 23-pixel caption floats the bar at (496, 276).
        delta.X = pt.X - SystemInformation.HorizontalResizeBorderThickness;
        delta.Y = pt.Y - (SystemInformation.VerticalFocusThickness + SystemInformation.CaptionHeight);
        m_HotTrackGroup.DockBar.Float(delta);
      }
    }
    #endregion
  }

	/// <summary>
	/// Owns the single chevron menu shared by every toolbar control. The menu contents, the control
	/// that opened it and the expansion bookkeeping are all per-showing state, and CleanUp resets
	/// them.
	/// </summary>
	sealed class ToolBarAndGroupMenu
	{
    /// <summary>
    /// Static, so the DragDrop handler is attached to the chevron menu only once, however many
    /// times the menu is shown.
    /// </summary>
    private static bool m_bSetDragDropEvent = true;

    #region Static

    static readonly ToolBarAndGroupMenu m_ToolBarAndGroupMenu = new ToolBarAndGroupMenu();
    internal static ToolBarAndGroupMenu MainMenu { get { return m_ToolBarAndGroupMenu; } }
    
    #endregion
    
    #region Members

    /// <summary>
    /// Counts how often each toolbar ID has been expanded as a submenu during one fill.
    /// ToolBarPreviouslyAdded reads it to stop endless expansion of toolbars that link back to each
    /// other.
    /// </summary>
    readonly Dictionary<Guid, int> m_toolbars_in_menu = new Dictionary<Guid, int>();
    /// <summary>
    /// ID of the toolbar the current fill started from. Guid.Empty means no fill is in progress,
    /// and the next AddItems call treats its toolbar as the root.
    /// </summary>
    Guid m_GuidFistTB = Guid.Empty;
    /// <summary>
    /// Polls while the menu is open so that mouse capture can be handed from the toolbar control to
    /// the menu. It is created once and then started and stopped by the Opened and Closed handlers.
    /// </summary>
    Timer m_focus_timer;
    ToolBarControl m_Control;
    ToolBarGroup m_ToolBarGroup;
    readonly ContextMenuStrip m_chevron_menu = new ContextMenuStrip();
    
    #endregion

    #region Constructor

    public ToolBarAndGroupMenu()
    {
      m_chevron_menu.Opened += ChevronMenu_Opened;
      m_chevron_menu.Closed += ChevronMenu_Closed;
      CreateFocusTimer();
    }
    #endregion

    #region Properties

    internal ContextMenuStrip Menu { get { return m_chevron_menu; } }
    #endregion

    #region Methods
    /// <summary>
    /// Lists every item of a group control's embedded group, for the chevron of a
    /// ToolBarGroupControl. The argument check is outside the try block, so a null control or group
    /// reaches the caller as an exception. Any other failure is only reported.
    /// </summary>
    public void ShowGroupControlChevronMenu(ToolBarGroupControl gc, Rectangle rChevron)
    {
      if (gc == null || gc.EmbeddedToolBarGroup == null)
        throw new ArgumentNullException("gc");
      try
      {
        // Auto-close is turned off on a popup host so that it does not close when focus moves into
        // the chevron menu.
        var ubar = gc.Parent as Rhino.UI.Controls.ToolBarGroupPopUpUserControl;
        if (ubar != null)
          ubar.ToolStripDropDown.AutoClose = false;
        
        CleanUp();
        m_Control = gc.ToolBarControl;
        m_ToolBarGroup = gc.EmbeddedToolBarGroup;

        for (int i = 0; i < gc.EmbeddedToolBarGroup.Count; i++)
        {
          // Items are read in the control's remapped display order, while ItemRectangles is
          // indexed by the display position i.
          Rhino.UI.ToolBarGroupItem item = gc.EmbeddedToolBarGroup.ItemFrom(gc.IndexFromRemap(i));
          if (item != null)
          {
            string name = item.DisplayString;
            if (String.IsNullOrEmpty(name))
              name = "Unnamed";

            // Get the toolbar now.
            ToolBar tb = item.ToolBar();

            // Items shown as menus become submenus that hold their toolbar's buttons. Every other
            // item becomes a plain entry whose click selects that group tab.
            if (tb != null && item.DisplayAsMenu)
            {

              ToolStripMenuItem menuItem = new ToolStripMenuItem();
              menuItem.Text = tb.TextString;
              if (tb.BitmapId != Guid.Empty)
                menuItem.Image = (tb.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, tb.BitmapId) as Image) ?? global::Toolbars.Properties.Resources.error_small;
              if (String.IsNullOrEmpty(menuItem.Text))
                menuItem.Text = Rhino.UI.Localization.LocalizeString("Unnamed", 187);

              m_chevron_menu.Items.Add(menuItem);
              menuItem.Tag = tb;
              // The first AddItems call of this fill makes this toolbar the root. Later toolbars
              // in the loop are checked against the expansion counts.
              AddItems(menuItem.DropDownItems, 0, true, gc.ToolBarControl, tb, ChevronMenu_Click, null, false);
            }
            else
            {
              ToolStripItem menuItem = m_chevron_menu.Items.Add(name, tb == null ? null : gc.EmbeddedToolBarGroup.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, tb.BitmapId) as Image, ChevronMenu_Click);
              // Dim any item already shown in the control
              Rectangle rItem = gc.ItemRectangles[i].m_r;
              // The entry is dimmed only if its tab lies wholly inside the control and neither top
              // corner is under the chevron, which means the tab is already visible.
              if (gc.ClientRectangle.Contains(rItem))
              {
                if (
                  !gc.ChevronRectangle.Contains(rItem.Location) &&
                  !gc.ChevronRectangle.Contains(rItem.Right, rItem.Top)
                )
                {
                  menuItem.ForeColor = RhUiUtils.AlphaBlendColors(menuItem.BackColor, menuItem.ForeColor, 100);
                }
              }
              // ChevronMenu_Click recognises a group entry by this tag.
              menuItem.Tag = item;
              if (tb != null)
              {
                if (Guid.Empty != tb.BitmapId)
                  menuItem.Image = tb.File.Bitmaps.CachedExtractedBitmap( BitmapCollections.CollectionImageSize.Small, tb.BitmapId);
                if (menuItem.Image == null)
                  menuItem.Image = global::Toolbars.Properties.Resources.error_small;
              }
            }
          }
        }

            
            gc.ShowContextMenu(m_chevron_menu, gc.RectangleToScreen(rChevron), false);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Shows a toolbar's buttons from iStartAt onward, for example the buttons hidden past a
    /// toolbar's chevron. It returns without showing anything when iStartAt is past the last
    /// button. floatToTop, when given, is rewritten by a click so that it takes on the chosen
    /// macro.
    /// </summary>
    public void DisplayToolBarControlMenu(bool bAllowTearingOff, ToolBarGroupControl group, ToolBarControl control, ToolBar toolbar, ToolBarItem floatToTop, Rectangle rect, int iStartAt)
    {
      CleanUp();
      if (control == null)
        throw new ArgumentNullException("control");

      if (toolbar == null)
        throw new ArgumentNullException("toolbar");

      if (iStartAt >= toolbar.Count)
        return;

      try
      {
        // Resetting the root ID makes the AddItems call below treat this toolbar as the start of
        // the fill.
        m_GuidFistTB = Guid.Empty;
        // (9408) Can not have this as a tear off menu.  We have no where to put this toolbar
        TearOffMenuToolStripMenuItem tearOffMenu = bAllowTearingOff ? new TearOffMenuToolStripMenuItem(control, toolbar) : null;
        if (tearOffMenu != null)
          m_chevron_menu.Items.Add(tearOffMenu);
        AddItems(this.m_chevron_menu.Items, iStartAt, true, control, toolbar, ChevronMenu_Click, floatToTop, bAllowTearingOff);
        // Index 0 is the tear-off row, so its width is matched to the first real item.
        if (tearOffMenu != null && m_chevron_menu.Items.Count > 1)
          tearOffMenu.Width = m_chevron_menu.Items[1].Width;
        // The expansion bookkeeping is only needed while filling. It is reset here so that a later
        // fill starts fresh.
        m_toolbars_in_menu.Clear();

        m_GuidFistTB = Guid.Empty;
        if (m_chevron_menu.Items.Count > 0)
        {
          m_Control = control;
          // No group control.. all on its own.
          if (group == null)
          {
            Rectangle rControlScreenRect = control.RectangleToScreen(rect);
            Screen thisScreen = Screen.FromRectangle(rControlScreenRect);
            Point loc = new Point(rect.X, rect.Y + rect.Height);
            ToolStripDropDownDirection dropDirection = ToolStripDropDownDirection.BelowRight;

            // The menu drops below the rectangle by default and flips above it when it would pass
            // the screen's bottom edge. For example, with a screen bottom of 1080, a rectangle at
            // screen Y 1050 with height 20, and a menu 200 high, 1270 > 1080 gives AboveRight with
            // the location moved to rect.Y.
            if (rControlScreenRect.Y + rControlScreenRect.Height + m_chevron_menu.Height > thisScreen.Bounds.Bottom)
            {
              dropDirection = ToolStripDropDownDirection.AboveRight;
              loc.Y = rect.Y;
            }
            // When the menu would pass the right edge, it opens leftward from the rectangle's
            // right side and keeps whichever vertical direction was chosen above.
            if (rControlScreenRect.X + m_chevron_menu.Width > thisScreen.Bounds.Right)
            {
              dropDirection = (loc.Y == rect.Y) ? ToolStripDropDownDirection.AboveLeft : ToolStripDropDownDirection.BelowLeft;
              loc.X = rect.X + rect.Width;
            }
            if (m_bSetDragDropEvent)
            {
              m_bSetDragDropEvent = false;
              m_chevron_menu.DragDrop += new DragEventHandler(ChevronMenu_DragDrop);
            }
            CreateFocusTimer();
            control.FireShowCascadeOrChevronMenuEvent(m_chevron_menu, true, toolbar);
            // On a popup toolbar host, the menu is shown relative to the host instead of the
            // control itself.
            Control host = control.Parent as Rhino.UI.Controls.ToolBarPopUpUserControl;
            m_chevron_menu.Show(host == null ? control : host, loc, dropDirection);

            
          }
          else
          {
            group.ShowContextMenu(m_chevron_menu, rect, false);
            
          }
          control.MenuShown = true;
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    void CreateFocusTimer()
    {
      if (m_focus_timer == null)
      {
        // Setting Enabled and then calling Stop leaves the timer idle. Every tick is 100 ms, and
        // the Opened handler starts it.
        m_focus_timer = new Timer { Enabled = true };
        m_focus_timer.Stop();
        m_focus_timer.Interval = 100;
        m_focus_timer.Tick += FocusTimer_Tick;
      }
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// Stops the capture polling and tells the owning control that the menu is gone, passing no
    /// toolbar.
    /// </summary>
    void ChevronMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
    {
      if (m_focus_timer != null)
      {
        m_focus_timer.Stop();
        m_focus_timer.Enabled = false;
      }
      if (m_Control != null)
      {
        m_Control.MenuShown = false;
        m_Control.FireShowCascadeOrChevronMenuEvent(sender, false, null);
      }
    }

    void ChevronMenu_Opened(object sender, EventArgs e)
    {
      if (m_focus_timer != null)
      {
        m_focus_timer.Enabled = true;
        m_focus_timer.Start();
      }
      if (m_Control != null)
        m_Control.MenuShown = true;
    }

    
 /// <summary>
 /// Once the open menu is under the cursor but does not hold the mouse capture, the toolbar
 /// control's capture is released so that the menu gets mouse input. The timer then stops until the
 /// next opening.
 /// </summary>
 void FocusTimer_Tick(object sender, EventArgs e)
    {
        if (m_chevron_menu.Visible)
        {
                if (m_chevron_menu.Bounds.Contains(Cursor.Position))
                {
                    if (!m_chevron_menu.Capture)
                    {
                        if (m_Control != null && (m_Control.Capture))
                            m_Control.Capture = false;
                        m_focus_timer.Stop();
                        m_focus_timer.Enabled = false;
                    }
                }
        }
    }
    
    void ChevronMenu_DragDrop(object sender, DragEventArgs e)
    {
      throw new Exception("The method or operation is not implemented.");
    }
    #endregion

    #region Implementation

    /// <summary>
    /// Appends a toolbar's items from startingAt to a collection. Unlinked buttons add their left
    /// and right macros. A linked button becomes a submenu that recursively holds the linked
    /// toolbar, optionally with a tear-off row.
    /// </summary>
    public void AddItems(ToolStripItemCollection collection, int startingAt, bool bIncludeBitmaps, ToolBarControl tbc, ToolBar toolbar, EventHandler eventHandler, ToolBarItem floatToTop, bool bAllowTearingOff)
    {
      // If we disable at runtime this can happen.
      if (m_GuidFistTB == Guid.Empty)
      {
        m_GuidFistTB = toolbar.ID;
        m_toolbars_in_menu.Clear();
      }
      else if (ToolBarPreviouslyAdded(toolbar))
        return;

      // A null item is skipped without a placeholder.
      for (int i = startingAt; i < toolbar.Count; i++)
      {
        ToolBarItem tb_item = toolbar[i];
        if (tb_item != null)
        {
          if (tb_item.LinkStyle == ToolbarItemLinkStyle.Unlinked)
          {
            AddMenuItem(tbc, toolbar, tb_item, tb_item.LeftMacro, false, collection, bIncludeBitmaps, eventHandler, floatToTop);
            AddMenuItem(tbc, toolbar, tb_item, tb_item.RightMacro, true, collection, bIncludeBitmaps, eventHandler, floatToTop);
          }
          else
          {
            ToolBar subTB = tb_item.LinkedToolBar;
            if (subTB != null)
            {
              // Test that this is not the same as the parent
              if (!ToolBarPreviouslyAdded(subTB))
              {
                ToolBarChevronToolStripMenuItem menuItem = new ToolBarChevronToolStripMenuItem(tbc, tb_item, null);
                menuItem.Text = subTB.TextString;
                if (subTB.BitmapId != Guid.Empty)
                  menuItem.Image = (subTB.File.Bitmaps.GetBitmap(subTB.BitmapId, BitmapCollections.CollectionImageSize.Small) as Image) ?? global::Toolbars.Properties.Resources.error_small;
                if (String.IsNullOrEmpty(menuItem.Text))
                  menuItem.Text = Rhino.UI.Localization.LocalizeString("Unnamed", 188);

                collection.Add(menuItem);
                menuItem.Tag = subTB;
                TearOffMenuToolStripMenuItem tearOffMenu = bAllowTearingOff ? new TearOffMenuToolStripMenuItem(tbc, subTB) : null;
                if (tearOffMenu != null)
                  menuItem.DropDownItems.Add(tearOffMenu);

                AddItems(menuItem.DropDownItems, 0, bIncludeBitmaps, tbc, subTB, eventHandler, null, bAllowTearingOff);
                if (tearOffMenu != null && menuItem.DropDownItems.Count > 1)
                  tearOffMenu.Width = menuItem.DropDownItems[1].Width;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns true for the root toolbar or for a toolbar that has already been counted more than
    /// five times. Otherwise it records one more use and returns false, so calling it is not free
    /// of side effects.
    /// </summary>
    bool ToolBarPreviouslyAdded(ToolBar toolbar)
    {
      Guid id = toolbar.ID;
      if (m_GuidFistTB.Equals(id))
        return true;

      int val;
      if (m_toolbars_in_menu.TryGetValue(toolbar.ID, out val))
      {
        // only allow the toolbar to be added a limited number of times.
        if (val > 5)
          return true;

        m_toolbars_in_menu[toolbar.ID] = val + 1;
      }
      else
        m_toolbars_in_menu.Add(toolbar.ID, 1);

      return false;
    }

    /// <summary>
    /// Picks the first non-empty text among the macro's menu text, the item's button text, the
    /// macro's button text and the item's ToString. When all are empty, it uses a localized
    /// "unnamed".
    /// </summary>
    string CalculateDisplayString(ToolBarItem item, Macro m)
    {
      string str = m.MenuTextString;
      if (String.IsNullOrEmpty(str))
        str = item.ButtonTextString;
      if (String.IsNullOrEmpty(str))
        str = m.ButtonTextString;
      if (String.IsNullOrEmpty(str))
        str = item.ToString();
      if (String.IsNullOrEmpty(str))
        str = Rhino.UI.Localization.LocalizeString("unnamed", 189);
      return str;
    }

    
    /// <summary>
    /// Adds a menu item to the collection.
    /// </summary>
    /// <param name="macro">The macro for this instance.</param>
    /// <param name="rightMacro">Indicates whether this is the right click macro. True indicates it is.</param>
    void AddMenuItem(ToolBarControl toolbarControl, ToolBar toolbar, ToolBarItem item, Macro macro, bool rightMacro, ToolStripItemCollection collection, bool includeBitmaps, EventHandler eventHandler, ToolBarItem floatToTop)
    {
      ToolStripItem menuItem = null;
      if (macro == null)
      {
        if (!rightMacro && item.IsSeparator)
        {
          menuItem = new ToolStripSeparator();
          collection.Add(menuItem);
        }
        else
          return;
      }
      else
      {
        string str = CalculateDisplayString(item, macro);
        Guid idBitmap = item.BitmapId;
        // The item's own bitmap takes precedence, and the macro's bitmap is used when the item has
        // none.
        if (Guid.Empty == idBitmap)
          idBitmap = macro.BitmapId;

        if (item.IsSeparator)
        {
          if (!rightMacro)
          {
            menuItem = new ToolStripSeparator();
            collection.Add(menuItem);
          }
        }
        else
        {
          ToolBarChevronToolStripMenuItem tsmi = new ToolBarChevronToolStripMenuItem(toolbarControl, item, floatToTop);
          tsmi.Text = str;
          if (includeBitmaps)
            tsmi.Image = toolbar.File.Bitmaps.GetBitmap(idBitmap, BitmapCollections.CollectionImageSize.Small);
          tsmi.Click += eventHandler;
          // ChevronMenu_Click reads the macro back from this tag to run it.
          tsmi.Tag = macro;
          if (collection.Add(tsmi) >= 0)
            menuItem = tsmi;
        }
      }
      if (menuItem != null && macro != null)
        menuItem.Tag = macro;
    }

    /// <summary>
    /// Menu items that belong to a control on a form open the button editor. Otherwise, a group
    /// entry becomes the active tab, and a macro entry, which must come from a chevron item, runs
    /// its script. Every click ends with CleanUp, which disposes all of the menu's items.
    /// </summary>
    void ChevronMenu_Click(object sender, EventArgs e)
    {
      ToolStripItem item = sender as ToolStripItem;
      ToolBarChevronToolStripMenuItem c = sender as ToolBarChevronToolStripMenuItem;
      if (c != null && c.ToolBarControl != null && c.ToolBarControl.ParentForm != null)
      {
        if (c.MenuItemToolBarItem != null)
        {
          ButtonEditor.Edit(c.ToolBarControl, c.MenuItemToolBarItem);
        }
      }
      else if (item != null && item.Tag != null)
      {
        // Is this a toolbar item?
        Rhino.UI.ToolBarGroupItem tbgitem = item.Tag as Rhino.UI.ToolBarGroupItem;
        if (tbgitem != null)
        {
          // don't set it if it has a menu.  It is trouble with the DDBs
          if (!tbgitem.DisplayAsMenu && m_ToolBarGroup != null)
            m_ToolBarGroup.ActiveGroupItem = tbgitem.ID;
        }
        else
        {
          Macro m = item.Tag as Macro;
          if (m != null && c != null)
          {
            // (3887) Add to top
            if (c.FloatToTop != null && c.FloatToTop.ParentItem != null)
            {
              // The floatToTop button is replaced by a copy whose left macro is the clicked one,
              // so the chosen command moves onto the visible button.
              ToolBarItem tbi = new ToolBarItem(c.FloatToTop);
              tbi.LeftMacroId = m.ID;
              c.FloatToTop.ParentItem.ModifyItem(c.FloatToTop.ID,tbi);
            }
            Rhino.UI.Controls.Internal.Utilities.RunScript(m_Control, m, false);
          }
        }
      }
      CleanUp();
    }
    /// <summary>
    /// Disposes every item in the menu, with submenus handled first, and forgets the control and
    /// group the menu was opened for.
    /// </summary>
    void CleanUp()
    {
      for (int i = 0; i < m_chevron_menu.Items.Count; i++)
        CleanUp(m_chevron_menu.Items);
      m_chevron_menu.Items.Clear();
      m_Control = null;
      m_ToolBarGroup = null;
    }
    void CleanUp(ToolStripItemCollection collection)
    {
      // The collection is walked from the end and each submenu is emptied before its owner is
      // disposed. Image and Tag are cleared so the disposed items keep no references to bitmaps,
      // toolbars or macros.
      for (int i = collection.Count - 1; i >= 0; i--)
      {
        ToolStripMenuItem tsmi = collection[i] as ToolStripMenuItem;
        if (tsmi != null)
          CleanUp(tsmi.DropDownItems);
        collection[i].Image = null;
        collection[i].Tag = null;
        collection[i].Dispose();
      }
      collection.Clear();
      // Emptying any collection also resets the root ID and the expansion counts, so the next fill
      // starts from a new root.
      m_GuidFistTB = Guid.Empty;
      if (m_toolbars_in_menu.Count > 0)
        m_toolbars_in_menu.Clear();
    }
    #endregion
  }
}
