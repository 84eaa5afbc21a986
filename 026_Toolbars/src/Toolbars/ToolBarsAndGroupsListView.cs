/*
 * Lists toolbars and toolbar groups from the loaded files in an owner-drawn, single-column list;
 * each row has a check box, an icon and text, and keeps its ToolBar or ToolBarGroup in Tag.
 * LoadShowFiles fills it with each file's toolbars and groups, checking a group when it is
 * visible. LoadAddOrRemoveToGroup fills it with toolbars for editing one group, held in the
 * private Group property that the membership checks read. MouseClickAction routes a left click
 * either to toggling a group's visibility or to adding or removing a toolbar from Group, and the
 * row is redrawn when that reports a change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Rhino.UI;

namespace Toolbars
{
  /// <summary>
  /// Custom ListView for listing and managing ToolBars (and ToolBarGroups),
  /// with support for ToolBar imported from a ParentFile.
  /// </summary>
  internal sealed class ToolBarsAndGroupsListView : ListView
  {
    /// <summary>
    /// Mouse Left button click handling.
    /// </summary>
    internal enum MouseClickActionType
    {
      /// <summary>
      /// Don't handle left click.
      /// </summary>
      Nothing,

      /// <summary>
      /// Toggle ToolBarGroup visibility.
      /// </summary>
      ToggleVisibleState,

      /// <summary>
      /// Add or remove ToolBar from Group.
      /// </summary>
      AddOrRemove
    }

    private IContainer components;
    private ColumnHeader columnHeaderToolBars;

    /// <summary>
    /// Toolbars of Group in group order, captured by LoadAddOrRemoveToGroup; AddToolBarToGroup uses
    /// this list to count which earlier members are still present.
    /// </summary>
    public readonly List<ToolBar> GroupToolBarList = new List<ToolBar>();

    /// <summary>
    /// Parallel to GroupToolBarList, with the same length and order, except that a member imported
    /// from another file is replaced by its source toolbar, so a click on the source row can find
    /// the member's original slot.
    /// </summary>
    public readonly List<ToolBar> GroupRemapToolBarList = new List<ToolBar>();

    public ToolBarsAndGroupsListView()
    {
      DoubleBuffered = true;
      ResizeRedraw = true;
      Font = SystemFonts.MenuFont;
      InitializeComponent();
    }

    public MouseClickActionType MouseClickAction { get; set; }

    public bool MouseOverSelect { get; set; }

    /// <summary>
    /// Each file becomes a ListViewGroup only when more than one file is passed; with a single file
    /// the rows are ungrouped. The default file is shown under a localized name instead of its
    /// alias.
    /// </summary>
    public void LoadShowFiles(RuiFile[] fileList)
    {
      // A null Group sends ToolBarInSourceGroup down its false path, so nothing is grayed in this
      // mode.
      Group = null;
      Items.Clear();

      foreach (var file in fileList)
      {
        var group_alias = file.FileAlias;

        if (file.FileName.Equals(Rhino.ApplicationSettings.FileSettings.DefaultRuiFile, StringComparison.InvariantCultureIgnoreCase))
        {
          group_alias = Rhino.UI.Localization.LocalizeString("Rhino Toolbars", 216);
        }

        ListViewGroup group = null;
        if (fileList.Length > 1)
        {
          group = new ListViewGroup(group_alias, HorizontalAlignment.Left);
          Groups.Add(group);
        }

        foreach (var obj in file.GetSortedToolbarAndGroupList())
        {
          var item_text = RuiFile.TextFromObject(obj);

          // Objects with no text are skipped and get no row.
          if (item_text != null)
          {
            var group_item = obj as ToolBarGroup;
            if (group_item != null && group_item.Count > 1)
            {
              // Tack on the number of tabs for this group
              item_text = item_text + " " + string.Format(Rhino.UI.Localization.LocalizeString("({0} tabs)", 217), group_item.Count);
            }

            var item = new ListViewItem(item_text, group);
            item = Items.Add(item);
            item.ToolTipText = item_text;
            item.Tag = obj;

            // Only group rows get a check state; plain toolbar rows stay unchecked.
            if (group_item != null)
            {
              item.Checked = group_item.Visible;
            }
          }
        }
      }

      columnHeaderToolBars.Width = ClientSize.Width;
    }

    /// <summary>
    /// Toggles visibility for a group row. A plain toolbar row is first torn off into a group of
    /// its own, and the row's Tag is replaced with that group so later clicks toggle it directly.
    /// Returns true whenever either argument is non-null, and the caller treats that as a need to
    /// redraw.
    /// </summary>
    public bool OnClickedOnToggleVisible(ListViewItem item, ToolBarGroup toolBarGroup, ToolBar toolBar)
    {
      if (toolBarGroup == null && toolBar == null)
        return false;

      if (toolBarGroup == null)
      {
        toolBarGroup = toolBar.File.ToolBarGroups.TearOffToolBar(toolBar.ID);

        if (toolBarGroup != null)
        {
          item.Tag = toolBarGroup;
        }
      }

      if (toolBarGroup != null)
      {
        toolBarGroup.Visible = !toolBarGroup.Visible;
        item.Checked = toolBarGroup.Visible;
      }

      return true;
    }

    /// <summary>
    /// Snapshots the group's toolbars into both lists before scanning the files, because the scan
    /// rewrites GroupRemapToolBarList in place. Group items whose ToolBar() is null are left out of
    /// both lists.
    /// </summary>
    public void LoadAddOrRemoveToGroup(ToolBarGroup @group)
    {
      Group = group;
      Items.Clear();
      GroupToolBarList.Clear();
      GroupRemapToolBarList.Clear();

      foreach (ToolBarGroupItem item in Group)
      {
        ToolBar tb = item.ToolBar();

        if (tb != null)
        {
          GroupToolBarList.Add(tb);
          GroupRemapToolBarList.Add(tb);
        }
      }

      var files = RuiEnvironment.FileCollection.GetSortedList();
      foreach (var file in files)
      {
        var group_alias = file.FileAlias;

        if (file.FileName.Equals(Rhino.ApplicationSettings.FileSettings.DefaultRuiFile, StringComparison.InvariantCultureIgnoreCase))
        {
          group_alias = Rhino.UI.Localization.LocalizeString("Rhino Toolbars", 218);
        }

        var lv_group = files.Length > 1 ? new ListViewGroup(group_alias, HorizontalAlignment.Left) : null;
        if (lv_group != null)
        {
          Groups.Add(lv_group);
        }

        var toolbars = file.ToolBars.GetSortedList();

        if (toolbars != null)
        {
          foreach (var tb in toolbars)
          {
            // A toolbar whose import source file and source toolbar both resolve gets no row of
            // its own. If it is a member of Group, its remap slot now points at the source:
            // members [A, B'], where B' imports B, give a remap list of [A, B]. Any other toolbar
            // falls through and is listed.
            var source_file = RuiEnvironment.FileCollection.File(tb.ImportedFromFile);

            if (source_file != null)
            {
              var source_tb = source_file.ToolBars.ItemFrom(tb.ImportedFromItem);

              if (source_tb != null)
              {
                int gl_index = GroupToolBarList.IndexOf(tb);

                if (gl_index < 0)
                {
                  continue;
                }
                GroupRemapToolBarList[gl_index] = source_tb;
                continue;
              }
            }

            var item = new ListViewItem(tb.TextString, lv_group);
            item = Items.Add(item);

            // Current members are shown checked and grayed.
            if (ToolBarInSourceGroup(tb))
            {
              item.Checked = true;
              item.ForeColor = SystemColors.GrayText;
            }

            item.ToolTipText = item.Text;
            item.Tag = tb;
          }
        }
      }
    }

    public bool ItemInSourceGroup(ListViewItem item)
    {
      var toolBar = ToolBarFromItem(item);
      return ToolBarInSourceGroup(toolBar);
    }

    /// <summary>
    /// Looks in Group's file for a toolbar imported from this toolbar's file and ID. When one
    /// exists, membership is tested by that copy's ID; otherwise it is tested by the toolbar's own
    /// ID. Returns false when either the toolbar or Group is null.
    /// </summary>
    public bool ToolBarInSourceGroup(ToolBar toolBar)
    {
      ToolBarGroupItem group_item = null;

      if (toolBar != null && Group != null)
      {
        var index = Group.File.ToolBars.IndexOfImportedItem(toolBar.File.ID, toolBar.ID);
        var import_toolbar = Group.File.ToolBars.ItemFrom(index);

        if (import_toolbar != null)
        {
          group_item = Group.ItemFromToolBar(import_toolbar.ID);
        }
        else
        {
          group_item = Group.ItemFromToolBar(toolBar.ID);
        }
      }
      return group_item != null;
    }

    /// <summary>
    /// Removes the toolbar if it is already a member and adds it otherwise. The check mark is then
    /// reread from the group, so it matches the group even when the change did not succeed.
    /// </summary>
    private bool OnClickedOnAddOrRemove(ListViewItem item, ToolBar toolBar)
    {
      var rc = false;

      if (toolBar != null && ToolBarInSourceGroup(toolBar))
      {
        rc = RemoveToolBarFromGroup(toolBar);
      }
      else if (toolBar != null)
      {
        rc = AddToolBarToGroup(toolBar);
      }

      item.Checked = ItemInSourceGroup(item);
      return rc;
    }

    private bool RemoveToolBarFromGroup(ToolBar toolBar)
    {
      if (Group == null)
        return false;
      return Group.DeleteItem(toolBar);
    }

    private bool AddToolBarToGroup(ToolBar toolBar)
    {
      if (Group == null)
        return false;

      // Position in the original member order, found through the remap list so that a source
      // toolbar maps to its imported copy's slot. A toolbar that was never in the group gives -1,
      // which is passed on as is.
      var new_toolBarIndex = GroupRemapToolBarList.IndexOf(toolBar);

      if (new_toolBarIndex >= 0)
      {
        // Count the existing members of the toolbar group to get the correct insert
        var search_index = new_toolBarIndex;
        new_toolBarIndex = 0;
        // Counts the members before that slot that are still in the group. Example: with original
        // order [A, B, C] where B and C were removed, re-adding C gives search_index 2; A is
        // present and B is not, so C is inserted at 1.
        for (var i = 0; i < search_index; i++)
        {
          if (Group.ItemFromToolBar(GroupToolBarList[i].ID) != null)
          {
            new_toolBarIndex++;
          }
        }
      }

      var newItem = Group.AddToolBarAtIndex(toolBar, new_toolBarIndex);
      if (newItem == null)
        return false;

      // The newly added toolbar becomes the group's active item.
      Group.ActiveGroupItem = newItem.ID;
      return true;
    }

    /// <summary>
    /// Measures by adding numberOfItems placeholder rows, then takes the last row's bottom plus the
    /// border (outer height minus client height) and clears the list. numberOfItems must be at
    /// least 1, since the last row is indexed. Row height follows the current Font, so set the font
    /// before calling this.
    /// </summary>
    public void SetHeightToNumberOfItems(int numberOfItems)
    {
      for (var i = 0; i < numberOfItems; ++i)
      {
        Items.Add("I");
      }
      var borderheight = Bounds.Height - ClientRectangle.Height; // For top and bottom border >blue< rectangle!!!
      Height = Items[Items.Count - 1].Bounds.Bottom + borderheight;
      Items.Clear();
    }

    private Font m_bold_font;

    /// <summary>
    /// The bold font is created once, on first request, and released in Dispose.
    /// </summary>
    private Font ItemFont(bool itemChecked)
    {
      if (itemChecked)
      {
        return m_bold_font ?? (m_bold_font = new Font(SystemFonts.MenuFont, FontStyle.Bold));
      }
      return SystemFonts.MenuFont;
    }

    private ToolBarGroup Group
    {
      get;
      set;
    }

    public ToolBar ToolBarFromItem(ListViewItem lvi)
    {
      if (lvi == null)
        return null;
      return lvi.Tag as ToolBar;
    }

    public ToolBarGroup ToolBarGroupFromItem(ListViewItem lvi)
    {
      if (lvi == null)
        return null;
      return lvi.Tag as ToolBarGroup;
    }

    /// <summary>
    /// Acts only on left clicks, and only on rows whose Tag is a ToolBar or a ToolBarGroup.
    /// </summary>
    private void ToolBarsListView_MouseClick(object sender, MouseEventArgs e)
    {
      if (MouseClickAction == MouseClickActionType.Nothing || e.Button != MouseButtons.Left)
      {
        return;
      }

      var hitTest = HitTest(e.Location);

      if (hitTest.Item != null)
      {
        var group = ToolBarGroupFromItem(hitTest.Item);
        var toolBar = ToolBarFromItem(hitTest.Item);

        if (group != null || toolBar != null)
        {
          var redraw = false;

          switch (MouseClickAction)
          {
            case MouseClickActionType.ToggleVisibleState:
              // In hover-select mode a click anywhere on the row toggles; otherwise only a click
              // at or left of the check box's right edge does.
              if (MouseOverSelect)
              {
                redraw = OnClickedOnToggleVisible(hitTest.Item, group, toolBar);
              }
              else
              {
                Rectangle rcBounds, rcImage, rcCheck, rcText;
                GetDrawRectangles(hitTest.Item, out rcBounds, out rcImage, out rcCheck, out rcText);
                if (e.X <= rcCheck.Right)
                {
                  redraw = OnClickedOnToggleVisible(hitTest.Item, group, toolBar);
                }
              }
              break;
            case MouseClickActionType.AddOrRemove:
              redraw = OnClickedOnAddOrRemove(hitTest.Item, toolBar);
              break;
            default:
              break;
          }

          if (redraw)
          {
            // Repaints only the clicked row.
            RedrawItems(hitTest.Item.Index, hitTest.Item.Index, true);
          }
        }
      }
    }

    /// <summary>
    /// In hover mode the row under the pointer becomes selected and focused, and DrawItem then
    /// paints it with the menu highlight.
    /// </summary>
    private void ToolBarsListView_MouseMove(object sender, MouseEventArgs e)
    {
      if (MouseOverSelect)
      {
        var hitTest = HitTest(e.Location);
        if (hitTest.Item != null)
        {
          hitTest.Item.Focused = hitTest.Item.Selected = true; //just focusing the item doesn't visibly change it
        }
      }
    }

    private void ToolBarsListView_DrawItem(object sender, DrawListViewItemEventArgs e)
    {
      // Default drawing stays on until the end, so any early return below leaves the row to the
      // ListView's own painting.
      e.DrawDefault = true;

      var toolBar = ToolBarFromItem(e.Item);

      if (toolBar == null)
      {
        // May be a ToolBarGroup
        var group = ToolBarGroupFromItem(e.Item);

        if (group != null)
        {
          // A group row takes its icon from the toolbar of its active item; a group with no active
          // item falls back to default drawing.
          var active_group_item = group.ActiveGroupItemObject;
          if (active_group_item != null)
          {
            toolBar = active_group_item.ToolBar();
          }
        }
      }

      if (toolBar == null || e.Item == null)
      {
        return;
      }

      Rectangle rcBounds, rcImage, rcCheck, rcText;
      GetDrawRectangles(e.Item, out rcBounds, out rcImage, out rcCheck, out rcText);

      if (e.Item.Selected)
      {
        // A selected row gets a vertical gradient fill and an outline, both drawn one pixel inside
        // the row bounds.
        rcBounds.Inflate(-1, -1);
        using (Brush brush = new LinearGradientBrush(rcBounds, ProfessionalColors.MenuItemSelectedGradientBegin, ProfessionalColors.MenuItemSelectedGradientEnd, LinearGradientMode.Vertical))
          e.Graphics.FillRectangle(brush, rcBounds);
        e.Graphics.DrawRectangle(SystemPens.MenuHighlight, rcBounds);
      }

      // The check box is drawn flat, with the checked state added for checked rows.
      var state = ButtonState.Flat;

      if (e.Item.Checked)
      {
        state |= ButtonState.Checked;
      }

      ControlPaint.DrawCheckBox(e.Graphics, rcCheck, state);

      DrawItemImage(e.Graphics, toolBar, rcImage);

      // Draw the text in the rectangle

      if (!string.IsNullOrWhiteSpace(e.Item.Text))
      {
        using (var sf = new StringFormat())
        {
          sf.Alignment = StringAlignment.Near;
          sf.LineAlignment = StringAlignment.Center;
          sf.Trimming = StringTrimming.EllipsisCharacter;
          e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
          ItemFont(e.Item.Checked);
          rcText.Inflate(-2, 0); // inflate by negative width, zero height
          rcText.Inflate(-2, 0); // inflate by another negative width
          e.Graphics.DrawString(e.Item.Text, Rhino.UI.Fonts.NormalFont, SystemBrushes.MenuText, rcText, sf);
        }
      }

      e.DrawDefault = false;
    }

    /// <summary>
    /// Splits a row, from left to right, into a check box whose height comes from a system metric
    /// and is centred vertically, a CheckMargin gap, an icon cell as wide as the DPI-scaled small
    /// bitmap, and text filling the rest. Both the painter and the click handler use it, so the
    /// click target matches what is drawn.
    /// </summary>
    private void GetDrawRectangles(ListViewItem item, out Rectangle bounds, out Rectangle imageRectangle, out Rectangle checkRectangle, out Rectangle textRectangle)
    {
      var checkRectangleHeight = UnsafeNativeMethods.GetSystemMetrics(71);

      bounds = item.GetBounds(ItemBoundsPortion.Entire);

      var yOffset = bounds.Top + bounds.Height / 2 - checkRectangleHeight / 2;

      checkRectangle = Rectangle.FromLTRB(bounds.Left, yOffset, checkRectangleHeight, yOffset + checkRectangleHeight);

      var sizeimageRectangle = RhInteropServices.ScaleSizeForDpi(BitmapCollection.SmallBitmapSize);

      imageRectangle = new Rectangle(checkRectangle.Right + CheckMargin, bounds.Top, sizeimageRectangle.Width, bounds.Height);

      textRectangle = new Rectangle(imageRectangle.Right, bounds.Top, bounds.Right - imageRectangle.Right, bounds.Height);
    }

    /// <summary>
    /// Two pixels scaled by DPI; at a scale of 1.5 this gives 3.
    /// </summary>
    private int CheckMargin
    {
      get
      {
        // ConextMenu icon to checkbox margin 2 pixles
        return (int)(RhInteropServices.DpiScale * 2.0);
      }
    }

    /// <summary>
    /// Draws the toolbar's small bitmap at the cell's left, centring it vertically only when it is
    /// shorter than the cell. Nothing is drawn when the toolbar or its bitmap is null.
    /// </summary>
    private static void DrawItemImage(Graphics g, ToolBar toolBar, Rectangle imageRectangle)
    {
      if (toolBar == null)
        return;
      var bitmap = toolBar.File.Bitmaps.GetBitmap(toolBar.BitmapId, BitmapCollections.CollectionImageSize.Small);
      if (bitmap == null)
        return;

      // Center in image rectangle
      var pt = imageRectangle.Location;
      if (bitmap.Height < imageRectangle.Height)
      {
        pt.Y += (imageRectangle.Height - bitmap.Height) / 2;
      }
      g.DrawImageUnscaled(bitmap, pt);
    }

    /// <summary>
    /// Keeps the single column as wide as the client area so the rows span the full width.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      columnHeaderToolBars.Width = ClientSize.Width;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
        // The bold font is owned by this control, so it is released together with the components.
        if (m_bold_font != null)
        {
          m_bold_font.Dispose();
          m_bold_font = null;
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new Container();
      columnHeaderToolBars = new ColumnHeader();

      SuspendLayout();

      Columns.AddRange(new ColumnHeader[] { columnHeaderToolBars });
      FullRowSelect = true;
      HeaderStyle = ColumnHeaderStyle.None;
      HideSelection = false;
      MultiSelect = false;
      OwnerDraw = true;
      Size = new Size(336, 541);
      View = View.Details;
      DrawItem += ToolBarsListView_DrawItem;
      MouseClick += ToolBarsListView_MouseClick;
      MouseMove += ToolBarsListView_MouseMove;

      ResumeLayout(false);
    }
  }
}
