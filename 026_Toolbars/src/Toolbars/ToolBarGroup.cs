/*
 * Models a toolbar group: an ordered set of group items, each pointing at a toolbar by id. The
 * group is read from and written to RUI XML and can be bound to a live dock bar. Until a dock bar
 * exists, visibility, docking side and floating state live in a ToolBarGroupPlacement.
 * CreateDockBar moves that placement into the new dock bar and then clears it, so from then on the
 * properties read and write the dock bar directly. Saving needs WriteItemAttributes before
 * WriteItem, because the first captures the placement that the second emits and then discards.
 */
#pragma warning disable 1591
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Controls.Internal;
using Rhino.UI.Generic;
using Rhino.UI.XML;
using Rhino.Runtime;
using RhinoWindows;
using RhinoWindows.Controls;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Toolbars
{
  /// <summary>
  /// Sub-items are ToolBarGroupItem objects linked to toolbars through ToolBarID. At most one of
  /// them is active, identified by m_guid_active_toolbar.
  /// </summary>
  internal sealed class ToolBarGroup : ItemWithSubItems<ToolBarGroup,ToolBarGroupItem>
  {
    /// <summary>
    /// Only read from and written to the "single_file" attribute; nothing else here uses it.
    /// </summary>
    bool m_single_file;
    /// <summary>
    /// Set by the HideSingleTab setter and persisted as "hide_single_tab"; the HideSingleTab getter
    /// reads RuiSettings instead.
    /// </summary>
    bool m_hide_single_tab;

    /// <summary>
    /// Null until CreateDockBar succeeds, and again after Dispose or ClearDockBarPointer. While it
    /// is set, Visible, DockedAt and IsFloating defer to it rather than to m_placement.
    /// </summary>
    ToolBarGroupDockBar m_dockbar;
    /// <summary>
    /// Holds layout state while no dock bar exists. The getters of Visible, DockedAt and IsFloating
    /// create it on demand when it is null.
    /// </summary>
    ToolBarGroupPlacement m_placement;

    Guid m_guid_active_toolbar = Guid.Empty;
    /// <summary>
    /// The 32-bit and 64-bit ids are stored separately; DockBarId picks the one matching the
    /// running process.
    /// </summary>
    Guid m_guid_dockbar_32_bit = Guid.Empty;
    Guid m_guid_dockbar_64_bit = Guid.Empty;
    /// <summary>
    /// Written as "point_floating" only when non-empty. FillInToolBarGroupPlacement refreshes it
    /// from the dock bar's most recent floating position.
    /// </summary>
    public Point m_point_floating = Point.Empty;

    /// <summary>
    /// These values are independent of DockBarDockLocation; the conversion methods below map
    /// between the two.
    /// </summary>
    internal enum DockLocation { top = 0, left = 1, right = 2, bottom = 3 }

    #region constructor, copy, clone

    public ToolBarGroup()
    {
      m_placement = new ToolBarGroupPlacement();
    }

    public ToolBarGroup(ToolBarGroup src) : base(src)
    {
        CopyFrom(src);
    }

    public override void CopyFrom(ToolBarGroup src)
    {
      BaseCopyFrom(src);

      // The placement is cloned so the copy can change it independently. The dock bar reference
      // below is shared, so both groups refer to the same dock bar object.
      m_placement = null == src.m_placement ? null : src.m_placement.Clone();

      m_guid_active_toolbar = src.m_guid_active_toolbar;
      m_single_file = src.m_single_file;
      m_hide_single_tab = src.m_hide_single_tab;
      m_guid_dockbar_32_bit = src.m_guid_dockbar_32_bit;
      m_guid_dockbar_64_bit = src.m_guid_dockbar_64_bit;
      m_dockbar = src.m_dockbar;
      m_point_floating = src.m_point_floating;
    }

    public override ToolBarGroup Clone()
    {
      return new ToolBarGroup(this);
    }

    public override void Dispose()
    {
      // The field is cleared before teardown, so m_dockbar is already null while the dock bar is
      // being released.
      ToolBarGroupDockBar dockBar = m_dockbar;
      m_dockbar = null;

      // A sidebar-hosted bar is not destroyed; the group is only detached from its control. Any
      // other bar is hosed and then removed natively by the id captured beforehand.
      if (null != dockBar && dockBar.IsSidebar)
      {
        if (dockBar.GroupControl != null)
        {
          dockBar.GroupControl.EmbeddedToolBarGroup = null;
        }
      }
      else if (null != dockBar)
      {
        Guid id = dockBar.Id;
        dockBar.Hose();
        UnsafeNativeMethods.CRhinoUiDockBarManager_UnhookDeleteAndDestroyDockBar(id);
      }

      m_placement = null;
      // Drops any placement left over from a WriteItemAttributes call that was not followed by
      // WriteItem.
      m_write_placement = null;

      base.Dispose();
    }
    #endregion

    /// <summary>
    /// Returns null for a null toolbar, a failed import, or a negative index from AddItemAtIndex. A
    /// toolbar that is already in the group is returned as its existing item, so no duplicate is
    /// added.
    /// </summary>
    public ToolBarGroupItem AddToolBarAtIndex(ToolBar toolBar, int insertAt)
    {
      if (null == toolBar)
      {
        return null;
      }
      // A toolbar from another file is replaced by this file's imported copy. An existing import
      // is reused; otherwise a new import is made.
      if (null != toolBar.File && null != File && toolBar.File.ID != File.ID)
      {
        int import_index = File.ToolBars.IndexOfImportedItem(toolBar.File.ID, toolBar.ID);
        if (import_index < 0)
        {
          ToolBar import_toolbar = File.ImportToolBarFromOtherFile(toolBar);
          if (null == import_toolbar)
          {
            return null;
          }
          toolBar = import_toolbar;
        }
        else
        {
          toolBar = File.ToolBars[import_index];
        }
      }
      ToolBarGroupItem item = ItemFromToolBar(toolBar.ID);
      if (item == null)
      {
        // The temporary item is disposed when the using block ends. The returned item is looked up
        // again through the index that AddItemAtIndex reports.
        using (ToolBarGroupItem temp_item = new ToolBarGroupItem())
        {
          temp_item.CreateID();
          temp_item.TextString = toolBar.TextString;
          temp_item.ToolBarID = toolBar.ID;
          int item_index = AddItemAtIndex(temp_item, insertAt);
          if (item_index >= 0)
          {
            item = ItemFrom(item_index);
          }
        }
      }

      return item;
    }

    public override string DefaultNewNamePrefix
    {
      get { return Localization.LocalizeString("ToolBar group item", 211); }
    }

    /// <summary>
    /// Returns false when no item has the given id. Every field is copied from itemToModify, then
    /// the original id is restored and the import ids are cleared, so the item counts as local.
    /// ItemModified receives a clone of the state before the change.
    /// </summary>
    public override bool ModifyItem(Guid guidItemToModify, ToolBarGroupItem itemToModify)
    {
      ToolBarGroupItem itemModified = ItemFrom(guidItemToModify);
      bool rc = (itemModified != null);
      if (itemModified != null)
      {
        Guid id = itemModified.ID;
        ToolBarGroupItem oldItem = itemModified.Clone();
        itemModified.CopyFrom(itemToModify);
        itemModified.m_Guid = id;
        itemModified.m_ImportedFromFile = Guid.Empty;
        itemModified.m_ImportedFromItem = Guid.Empty;

        if (ItemModified != null)
#pragma warning disable 618
          ItemModified(this, oldItem, itemModified);
#pragma warning restore 618

        // When the active item has just switched to menu display, activation moves to the first
        // item that is not shown as a menu.
        if (!oldItem.DisplayAsMenu && itemModified.DisplayAsMenu && itemModified.ID == ActiveGroupItem)
        {
          MakeFirstNonMenuItemActive();
        }
      }
      return rc;
    }

    /// <summary>
    /// Scans items in order. If the group is empty or every item displays as a menu, it returns
    /// Guid.Empty and leaves ActiveGroupItem unchanged.
    /// </summary>
    public Guid MakeFirstNonMenuItemActive()
    {
      for (int i = 0; i < Count; i++)
      {
        if (!ItemFrom(i).DisplayAsMenu)
        {
          ActiveGroupItem = ItemFrom(i).ID;
          return ActiveGroupItem;
        }
      }
      return Guid.Empty;
    }

    public override string RuiTag
    {
      get
      {
        return "tool_bar_group";
      }
    }

    public override string RuiSubItemTag
    {
      get { return "tool_bar_group_item"; }
    }

    /// <summary>
    /// Returns false when the toolbar is null, when a toolbar from another file has no imported
    /// copy here, or when no item references it.
    /// </summary>
    public bool DeleteItem(ToolBar toolBar)
    {
      if (toolBar == null)
      {
        return false;
      }

      if (this.File != null && toolBar.File != null && toolBar.File.ID != this.File.ID)
      {
        int import_index = File.ToolBars.IndexOfImportedItem(toolBar.File.ID, toolBar.ID);
        if (import_index < 0)
        {
          return false;
        }
        toolBar = File.ToolBars.ItemFrom(import_index);
      }

      ToolBarGroupItem item = ItemFromToolBar(toolBar.ID);
      if (item == null)
      {
        return false;
      }

      return DeleteItem(item.ID);
    }

    /// <summary>
    /// The active id and the deleted id are captured before base.DeleteItem, because the item
    /// cannot be looked up once it is removed.
    /// </summary>
    public override bool DeleteItem(int index)
    {
      Guid id_active = ActiveGroupItem;
      Guid id_delete = Guid.Empty;
      ToolBarGroupItem item = ItemFrom(index);
      if (item != null)
      {
        id_delete = item.ID;
      }

      if (base.DeleteItem(index))
      {
        // If the active item was deleted and no non-menu item remains, MakeFirstNonMenuItemActive
        // leaves the deleted id in place, so it is cleared explicitly.
        if (id_active == id_delete && Guid.Empty == MakeFirstNonMenuItemActive())
        {
          ActiveGroupItem = Guid.Empty;
        }
        // The layout is recalculated only for a visible dock bar that has a group control.
        if (null != DockBar && DockBar.IsVisible && DockBar.GroupControl != null)
        {
          DockBar.GroupControl.RecalcLayout(true, true);
        }

        return true;
      }
      return false;
    }

    #region IO
    /// <summary>
    /// Returns true only when the group holds at least one item after parsing, whatever base.Parse
    /// returned. Empty groups are logged and rejected.
    /// </summary>
    internal override bool Parse(XmlNode node)
    {
       if (base.Parse(node))
      {
        Guid guidDockbar = Guid.Empty;
        // A non-empty "dock_bar_guid" goes through DockBarId, which stores it in the slot for the
        // current bitness. Otherwise both bitness-specific ids are read.
        if (StringParse.GetNodeAttributeGuid(node, "dock_bar_guid", ref guidDockbar) && Guid.Empty != guidDockbar)
        {
          DockBarId = guidDockbar;
        }
        else
        {
          StringParse.GetNodeAttributeGuid(node, "dock_bar_guid32", ref m_guid_dockbar_32_bit);
          StringParse.GetNodeAttributeGuid(node, "dock_bar_guid64", ref m_guid_dockbar_64_bit);
        }

        StringParse.GetNodeAttributeGuid(node, "active_tool_bar_group", ref m_guid_active_toolbar);
        StringParse.GetNodeAttributePoint(node, "point_floating", ref m_point_floating);
        StringParse.GetNodeAttributeBool(node, "hide_single_tab", ref m_hide_single_tab);
        StringParse.GetNodeAttributeBool(node, "single_file", ref m_single_file);
      }
      // Don't read empty groups
      if (Count > 0)
      {
        return true;
      }
      Rhino.RhinoApp.WriteLine(Localization.LocalizeString("Tool-bar group \"" + TextString + "\" had no tool-bars and was ignored when reading.", 339));

      return false;
    }

    internal override void ParseChildNodes(XmlNode node)
    {
      base.ParseChildNodes(node);

      // Handles the placement child node. Existing placement is reused if present. When a dock bar
      // is live, its current bar info is gathered through the placement before the node's values
      // are parsed in.
      if (!string.IsNullOrEmpty(node.Name) && string.Compare(node.Name, ToolBarGroupPlacement.RuiTag, true) == 0)
      {
        ToolBarGroupPlacement placement = Placement ?? new ToolBarGroupPlacement();
        if (null != m_dockbar)
        {
          DockBarInfo info = placement;
          m_dockbar.GetBarInfo(ref info);
        }
        placement.ParseDockBarInfo(node);
        Placement = placement;
      }
    }

    /// <summary>
    /// Both bitness ids are always written; the active item is written only when one is set.
    /// </summary>
    internal override void WriteItemAttributes(XmlWriter writer)
    {
      base.WriteItemAttributes(writer);

      writer.WriteAttributeString("dock_bar_guid32", m_guid_dockbar_32_bit.ToString());
      writer.WriteAttributeString("dock_bar_guid64", m_guid_dockbar_64_bit.ToString());

      if (ActiveGroupItem != Guid.Empty)
      {
        writer.WriteAttributeString("active_tool_bar_group", ActiveGroupItem.ToString());
      }

      // Save docking and floating dock info in the toolbar group file.
      writer.WriteAttributeString("single_file", m_single_file.ToString());          
      writer.WriteAttributeString("hide_single_tab", m_hide_single_tab.ToString());

      // The placement captured here is the one the next WriteItem call emits.
      m_write_placement = Placement ?? new ToolBarGroupPlacement();
      FillInToolBarGroupPlacement(ref m_write_placement, ref m_point_floating);      
      // Floaing point isn't part of the toolbar-group placement information, but should be part of the toolbar-group file.
      if (!m_point_floating.IsEmpty)
      {
        writer.WriteAttributeString("point_floating", Rhino.UI.XML.StringFormat.PointToString(m_point_floating));
      }
    }

    /// <summary>
    /// Does nothing without both a placement and a live dock bar. The floating size is clamped to
    /// the virtual screen, and the bar is forced on screen first.
    /// </summary>
    internal void FillInToolBarGroupPlacement(ref ToolBarGroupPlacement placement, ref Point ptFloating)
    {
      if (null != placement && null != m_dockbar)
      {
        placement.m_size_floating = ToolBarGroupPlacement.ClampToVirtualScreenSize(m_dockbar.CalcDynamicLayout(0, 6));
        DockBar.ForceOnScreen();
        DockBarInfo info = placement;
        // If delayed-float info is available it fills the placement and ptFloating is left
        // unchanged. Otherwise the current bar info is read and ptFloating takes its most recent
        // floating position.
        if (!DockBar.IsDelayFloating || !DockBar.GetDelayFloatInfo(ref info))
        {
          m_dockbar.GetBarInfo(ref info);
          ptFloating = info.MruFloatPos;
        }
      }
    }

    ToolBarGroupPlacement m_write_placement;

    /// <summary>
    /// Emits the placement captured by WriteItemAttributes and then clears it, so a later WriteItem
    /// without a fresh attributes call writes no placement.
    /// </summary>
    internal override void WriteItem(XmlWriter writer)
    {
      base.WriteItem(writer);

      if (m_write_placement != null)
      {
        m_write_placement.WriteItem(writer);
      }
      m_write_placement = null;

    }
    #endregion

    #region Visibility

    public bool Visible
    {
      get
      {
        // Without a dock bar, reading this property can create m_placement as a side effect.
        if (null != m_dockbar)
        {
          return m_dockbar.IsVisible;
        }
        if (null == Placement)
        {
          Placement = new ToolBarGroupPlacement();
        }

        return Placement.Visible;
      }
      set
      {
        // Setting the current value does nothing and leaves the modified flag unchanged.
        if (Visible != value)
        {
          IsModified = true;

          if (null != m_dockbar)
          {
            // For floating toolbar group dock bars, we may need to re-position them on the screen.
            if (value && this.IsFloating)
            {
              IWin32Window win32_window = DockBar.GetDockingFrame();
              if (null != win32_window && win32_window != RhinoWinApp.MainWindow)
              {
                Rectangle floating_rectangle = System.Drawing.Rectangle.Empty;
                RhInteropServices.GetWindowRect(win32_window.Handle, ref floating_rectangle);
                if (NeedToAdjustFloatingDockBar(floating_rectangle))
                {
                  Screen screen = Screen.FromRectangle(floating_rectangle);
                  Point p = floating_rectangle.Location;
                  // Before we re-position, we need to size to content.
                  SizeToContent();
                  // The window rectangle is read again after SizeToContent, so centering uses the
                  // new size.
                  RhInteropServices.GetWindowRect(win32_window.Handle, ref floating_rectangle);

                  // Centers on the screen's working area, never starting left of or above it.
                  // Example: working area X=0, width 1920, window width 400 gives X = max(0,
                  // 960-200) = 760. A window 2400 wide gives -240, clamped to 0.
                  p.X = Math.Max(screen.WorkingArea.X, (screen.WorkingArea.X + (screen.WorkingArea.Width / 2) - (floating_rectangle.Width / 2)));
                  p.Y = Math.Max(screen.WorkingArea.Y, (screen.WorkingArea.Y + (screen.WorkingArea.Height / 2) - (floating_rectangle.Height / 2)));
                  DockBar.Float(p);
                }
              }
            }
            if (value)
            {
              m_dockbar.Show();
            }
            else
            {
              m_dockbar.Hide();
            }
            if (value && this.IsFloating)
            {
              Rhino.UI.Controls.Internal.Utilities.RefreshControl(m_dockbar.DockBarControl);
            }
          }
          else
          {
            // With no dock bar, visibility is only recorded in the placement.
            if (Placement == null)
            {
              Placement = new ToolBarGroupPlacement();
            }

            if (Placement != null)
            {
              Placement.Visible = value;
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns true when the top-left corner lies in no screen's working area, or sits exactly at
    /// the top-left of the first working area that contains it. Otherwise it returns false.
    /// </summary>
    private bool NeedToAdjustFloatingDockBar(Rectangle r)
    {
      bool rc = false;
      foreach (Screen screen in Screen.AllScreens)
      {
        if(screen.WorkingArea.Contains(r.Location))
        {
          Point topLeft = r.Location;
          // A toolbar parked right at the working area's top-left corner gets re-positioned.
          if (topLeft.Equals(screen.WorkingArea.Location))
          {
            return true;
          }
          rc = true;
          break;
        }
      }
      return !rc; 
    }

    /// <summary>
    /// Does nothing unless a dock bar with a group control exists.
    /// </summary>
    public void SizeToContent()
    {
      if (null != DockBar && null != DockBar.GroupControl)
      {
        DockBar.GroupControl.SizeToContent(false);
      }
    }

    /// <summary>
    /// Arguments are the group, the old active id and the new active id. Both active-item setters
    /// raise it.
    /// </summary>
    public event Action<ToolBarGroup, Guid, Guid> ActiveToolBarChanged;

    public Guid ActiveGroupItem
    {
      get { return m_guid_active_toolbar; }
      set
      {
        // Nothing checks that the new id belongs to an item in this group.
        if (value != m_guid_active_toolbar)
        {
          IsModified = true;
          Guid id_old = m_guid_active_toolbar;
          m_guid_active_toolbar = value;

          if (ActiveToolBarChanged != null)
          {
            ActiveToolBarChanged(this, id_old, m_guid_active_toolbar);
          }
        }
      }
    }

    /// <summary>
    /// Linear scan that returns the first item referencing the toolbar, or null.
    /// </summary>
    public ToolBarGroupItem ItemFromToolBar(Guid tbId)
    {
      foreach (ToolBarGroupItem item in this)
      {
        if (item.ToolBarID == tbId)
        {
          return item;
        }
      }
      return null;
    }

    public ToolBarGroupItem ActiveGroupItemObject
    {
      get
      {
        return ItemFrom(m_guid_active_toolbar);
      }
      set
      {
        // Assigning null clears the active item to Guid.Empty.
        Guid id = (value == null) ? Guid.Empty : value.ID;
        if (id != m_guid_active_toolbar)
        {
          IsModified = true;
          Guid id_old = m_guid_active_toolbar;
          m_guid_active_toolbar = id;

          if (ActiveToolBarChanged != null)
          {
            ActiveToolBarChanged(this, id_old, m_guid_active_toolbar);
          }
        }
      }
    }

    public bool HideSingleTab
    {
      get { return RuiSettings.HideSingleTab; }
      set
      {
        if (value != m_hide_single_tab)
        {
          IsModified = true;
          m_hide_single_tab = value;
        }
      }

    }
    #endregion

    /// <summary>
    /// True only while CreateDockBar runs. During that time IsFloating reads the placement instead
    /// of a bar that is not fully set up.
    /// </summary>
    public bool CreatingDockBar { get; private set; }
    /// <summary>
    /// Returns the existing dock bar if there is one. Visible and IsFloating are read while
    /// m_dockbar is still null, so they report placement values. On failure or exception the result
    /// is null and m_dockbar stays unset. IsModified is saved and restored, so creation leaves the
    /// modified flag as it was.
    /// </summary>
    public ToolBarGroupDockBar CreateDockBar()
    {
      if (null != m_dockbar)
      {
        return m_dockbar;
      }

      CreatingDockBar = true;
      bool is_modified = this.IsModified;

      try
      {
        ToolBarGroupDockBarControl control = new ToolBarGroupDockBarControl();

        Guid dock_bar_guid = DockBarId;
        // The stored id is reused unless it is empty or already taken by another dock bar; in that
        // case a new id is generated and stored.
        if (Guid.Empty == dock_bar_guid || RhinoWindows.Controls.DockBar.DockBarIdInUse(dock_bar_guid))
        {
          dock_bar_guid = Guid.NewGuid();
          DockBarId = dock_bar_guid;
        }

        // Layout recalculation is deferred while the group is hidden.
        control.GroupControl.DelayRecalc = !Visible;

        control.GroupControl.EmbeddedToolBarGroup = this;

        ToolBarGroupDockBar dockBar = new ToolBarGroupDockBar(control, dock_bar_guid, TextString, false);

        DockBarCreateOptions createOptions = new DockBarCreateOptions();
        // The bar is created hidden, then floated or docked, then shown only if Visible.
        createOptions.Visible = false;
        createOptions.DockLocation = IsFloating ? DockBarDockLocation.Floating : DockBarDockLocation;
        createOptions.DockStyle = DockBarDockStyle.Any;
        createOptions.FloatPoint = (null == Placement) ? Point.Empty : Placement.FloatPoint;

        if (dockBar.Create(createOptions))
        {
          dockBar.InitialValues();

          // If this ToolBarGroup has a selectable ToolBar (i.e. we're showing the tabs), but none of our child
          // ToolBarGroup tabs have been explicitly selected, then force select the active tab's ToolBar.
          if (dockBar.GroupControl.ToolBarControl.EmbeddedToolBar == null && dockBar.GroupControl.EmbeddedToolBarGroup != null && dockBar.GroupControl.EmbeddedToolBarGroup.ActiveGroupItemObject != null)
          {
            dockBar.GroupControl.ToolBarControl.EmbeddedToolBar = dockBar.GroupControl.EmbeddedToolBarGroup.ActiveGroupItemObject.ToolBar();
          }
          if (IsFloating)
          {
            Point pt = (null == Placement) ? new Point(100, 100) : Placement.MruFloatPos;
            // A saved position of (0,0) counts as never placed. The bar then goes to the center of
            // the working area of the screen containing that point; a working area at (0,0) sized
            // 1920x1040 gives (960,520).
            if (0 == pt.X && 0 == pt.Y)
            {
              // Place floating toolbar group in the center of the screen work area if it hasn't been placed yet.
              Screen screen = Screen.FromPoint(pt);
              Rectangle screenWorkingArea = screen.WorkingArea;
              pt.X = screenWorkingArea.X + screenWorkingArea.Width / 2;
              pt.Y = screenWorkingArea.Y + screenWorkingArea.Height / 2;
            }
            RhinoWindows.Controls.DockBar.Float(dockBar.Id, pt);
          }
          else
          {
            RhinoWindows.Controls.DockBar.Dock(dockBar.Id, DockBarDockLocation);
          }

          if (Visible)
          {
            RhinoWindows.Controls.DockBar.Show(dockBar.Id, true);
          }

          if (null != Placement)
          {
            dockBar.SetBarInfo(Placement);
          }
          // Placement is applied to the bar and then cleared, so later property reads go to the
          // dock bar.
          Placement = null;

          m_dockbar = dockBar;

          // Makes sure the toolbar control shows the active item's toolbar.
          if (null != dockBar.GroupControl && null != dockBar.GroupControl.ToolBarControl)
          {
            ToolBarGroupItem item = ActiveGroupItemObject;
            if (null != item)
            {
              ToolBar activeToolBar = item.ToolBar();
              if (activeToolBar != dockBar.GroupControl.ToolBarControl.EmbeddedToolBar)
              {
                dockBar.GroupControl.ToolBarControl.EmbeddedToolBar = activeToolBar;
              }
            }
          }
        }
        else
        {
          dockBar.Hose();
          control.Dispose();
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }

      CreatingDockBar = false;
      IsModified = is_modified;

      return m_dockbar;
    }

    /// <summary>
    /// Returns false if any exception occurs while building or showing the popup.
    /// </summary>
    public bool PopUpToolBarGroup(ToolBar.PopUpToolBarJustification justify, Point ptScreen, Control poppedUpFrom)
    {
      bool rc = true;
      try
      {
        // If the coordinates are uninitialized, get the cursor position. This is how we popup a toolbar group from
        // <shift+click> in the view.
        if (ptScreen.X == int.MinValue && ptScreen.Y == int.MinValue)
        {
          ptScreen = Cursor.Position;
        }

        ToolBarGroupPopUpUserControl popup = new ToolBarGroupPopUpUserControl(poppedUpFrom);
        popup.LoadToolBarGroup(this);

        Point ptPopup = ptScreen;
        // clip by initial size
        switch (justify)
        {
          case ToolBar.PopUpToolBarJustification.Center:
            ptPopup.X = ptScreen.X - popup.InitialSize.Width / 2;
            ptPopup.Y = ptScreen.Y - popup.InitialSize.Height / 2;
            break;
          case ToolBar.PopUpToolBarJustification.TopRight:
            ptPopup.X = ptScreen.X - popup.InitialSize.Width;
            break;
          case ToolBar.PopUpToolBarJustification.BottomRight:
            ptPopup.X = ptScreen.X - popup.InitialSize.Width;
            ptPopup.Y = ptScreen.Y - popup.InitialSize.Height;
            break;
          case ToolBar.PopUpToolBarJustification.BottomLeft:
            ptPopup.Y = ptScreen.Y - popup.InitialSize.Height;
            break;
        }
        popup.ShowToolBarGroup(ptPopup);
      }
      catch
      {
        rc = false;
      }

      return rc;
    }

    /// <summary>
    /// Returns an empty string for values outside the enum.
    /// </summary>
    static public string DockLocationToString(DockLocation location)
    {
      if(location == ToolBarGroup.DockLocation.top)
      {
        return "top";
      }
      else if(location == ToolBarGroup.DockLocation.left)
      {
        return "left";
      }
      else if(location == ToolBarGroup.DockLocation.right)
      {
        return "right";
      }
      else if(location == ToolBarGroup.DockLocation.bottom)
      {
        return "bottom";
      }
      return string.Empty;
    }

    #region Docking
    // Caller is responsible for setting modified flag true if modified, etc.
    public DockLocation DockedAt
    {
      get
      {
        // Without a dock bar, reading this property can create m_placement.
        if (null != m_dockbar)
        {
          return DockBarDockLocationToDockLocation(m_dockbar.DockLocation);
        }
        if (null == Placement)
        {
          Placement = new ToolBarGroupPlacement();
        }

        return Placement.DockLocation;
      }
      set
      {
        // A live bar is docked immediately; otherwise the side is only stored in the placement.
        if (DockedAt != value)
        {
          IsModified = true;
          if (null != m_dockbar)
          {
            m_dockbar.Dock(DockLocationToDockBarDockLocation(value));
          }
          else
          {
            if (Placement == null)
            {
              Placement = new ToolBarGroupPlacement();
            }

            if (Placement != null)
            {
              Placement.DockLocation = value;
            }
          }
        }
      }
    }

    /// <summary>
    /// Forwards to every non-null item.
    /// </summary>
    public void SynchToolBarItemDisplayStyle()
    {
      for (int i = 0; i < Count; i++)
      {
        ToolBarGroupItem item = ItemFrom(i);
        if (item != null)
        {
          item.SynchToolBarItemDisplayStyle();
        }
      }
    }

    // These are just the toolbar group equivalent of the DockBarDockLocation.
    public static DockLocation DockBarDockLocationToDockLocation(uint location)
    {
      switch (location)
      {
        case (uint)DockBarDockLocation.Left:
          return DockLocation.left;
        case (uint)DockBarDockLocation.Right:
          return DockLocation.right;
        case (uint)DockBarDockLocation.Top:
          return DockLocation.top;
        case (uint)DockBarDockLocation.Bottom:
          return DockLocation.bottom;
        default:
          break;
      }
      return DockLocation.left;
    }
    private static DockLocation DockBarDockLocationToDockLocation(DockBarDockLocation location)
    {
      return DockBarDockLocationToDockLocation((uint)location);
    }
    /// <summary>
    /// Values outside the enum fall back to Left. Floating is never returned.
    /// </summary>
    public static DockBarDockLocation DockLocationToDockBarDockLocation(DockLocation location)
    {
      if(location == ToolBarGroup.DockLocation.top)
      {
        return DockBarDockLocation.Top;
      }
      else if(location == ToolBarGroup.DockLocation.left)
      {
        return DockBarDockLocation.Left;
      }
      else if(location == ToolBarGroup.DockLocation.right)
      {
        return DockBarDockLocation.Right;
      }
      else if(location == ToolBarGroup.DockLocation.bottom)
      {
        return DockBarDockLocation.Bottom;
      }
      return DockBarDockLocation.Left;
    }

    /// <summary>
    /// The getter never yields Floating. Setting Floating or an unknown value sets IsFloating true
    /// and leaves the docked side unchanged.
    /// </summary>
    public DockBarDockLocation DockBarDockLocation
    {
      get { return DockLocationToDockBarDockLocation(DockedAt); }
      set
      {
        switch (value)
        {
          case DockBarDockLocation.Top:
            DockedAt = DockLocation.top;
             break;
          case DockBarDockLocation.Bottom:
            DockedAt = DockLocation.bottom;
            break;
          case DockBarDockLocation.Left:
            DockedAt = DockLocation.left;
            break;
          case DockBarDockLocation.Right:
            DockedAt = DockLocation.right;
            break;
          case DockBarDockLocation.Floating:
          default:
            IsFloating = true;
            break;
        }
      }
    }

    /// <summary>
    /// Reads the live bar except while CreateDockBar runs; otherwise it reads the placement,
    /// creating it if needed.
    /// </summary>
    public bool IsFloating
    {
      get
      {
        if (null != m_dockbar && false == CreatingDockBar)
        {
          return m_dockbar.IsFloating;
        }
        if (null == Placement)
        {
          Placement = new ToolBarGroupPlacement();
        }

        return Placement.Floating;
      }
      set
      {
        if (value != IsFloating)
        {
          IsModified = true;

          if (null != m_dockbar)
          {
            // Toggling is correct here because this branch runs only when the requested state
            // differs from the current one.
            m_dockbar.ToggleDocking();
          }
          else
          {
            if (Placement == null)
            {
              Placement = new ToolBarGroupPlacement();
            }

            Placement.Floating = value;
          }
        }
      }
    }


    /// <summary>
    /// The setter ignores Guid.Empty and the current value. It also renames a live dock bar.
    /// </summary>
    public Guid DockBarId
    {
      get
      {
        return Environment.Is64BitProcess ? m_guid_dockbar_64_bit : m_guid_dockbar_32_bit;
      }
      internal set
      {
        if(value != Guid.Empty && value != DockBarId)
        {
          if (Environment.Is64BitProcess)
          {
            m_guid_dockbar_64_bit = value;
          }
          else
          {              
            m_guid_dockbar_32_bit = value;
          }
          if (null != this.DockBar)
          {
            this.DockBar.Id = value;
          }
        }
      }
    }

    public ToolBarGroupDockBar DockBar
    {
      get { return m_dockbar; }
    }

    /// <summary>
    /// Drops the reference without destroying the bar, so a later Dispose will not tear it down.
    /// </summary>
    public void ClearDockBarPointer()
    {
      m_dockbar = null;
    }

    /// <summary>
    /// Null after CreateDockBar succeeds.
    /// </summary>
    public ToolBarGroupPlacement Placement
    {
      get { return m_placement; }
      set { m_placement = value; }
    }
    #endregion

  }
}
#pragma warning restore 1591
