/*
 * Builds the right-click menu for a toolbar group control: showing toolbars, adding buttons,
 * separators and tabs, editing or removing the buttons of the embedded toolbar, tab visibility,
 * sizing, properties and locking docked windows. The Guid given to the constructor names the group
 * item under the mouse, and HotItem resolves it for the new button, new separator and properties
 * actions. Edit Button and Size to content are disabled when the group control is missing or
 * unsuited. Opening the menu sets the toolbar control's MenuShown flag; closing clears it,
 * refocuses the active view and refreshes both controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Rhino.UI;

namespace Toolbars
{
  internal sealed class ToolbarContextMenu : ContextMenuStrip
  {

    private Bitmap m_separator_image;
    private readonly ToolBarGroupControl m_group_control;
    private readonly Guid m_mouseover_id = Guid.Empty;

    public ToolbarContextMenu(ToolBarGroupControl groupControl, Guid guidMouseOver)
    {
      m_group_control = groupControl;
      m_mouseover_id = guidMouseOver;

      var sub_items = new ToolStripMenuItem(Localization.LocalizeString("Show Toolbar", 145));
      var items_collector = new ToolBarPopUpListUserControl(null);
      sub_items.DropDown = items_collector.ToolStripDropDown;
      Items.Add(sub_items);

      Items.Add(new ToolStripSeparator());
      Items.Add(Localization.LocalizeString("New Button...", 125), null, OnNewButton);
      Items.Add(Localization.LocalizeString("New Separator", 129), null, OnNewSeparator);

      var submenu = new ToolStripMenuItem(Localization.LocalizeString("Edit Button", 59));
      Items.Add(submenu);

      // Edit Button stays in the menu but is disabled when there is no embedded toolbar to list.
      if (m_group_control == null || m_group_control.ToolBarControl == null || m_group_control.ToolBarControl.EmbeddedToolBar == null )
      {
        submenu.Enabled = false;
      }
      else
      {
        ToolBar tb = m_group_control.ToolBarControl.EmbeddedToolBar;
        // Each toolbar item becomes an entry whose ToolStripItemData keeps the loop index i, so
        // items of other kinds are skipped without shifting the index that OnEditButton later uses
        // on the toolbar.
        for (int i = 0; i < tb.Count; i++)
        {
          string text;
          Image image = null;
          var item = tb[i];
          if (item.IsSeparator)
          {
            text = Localization.LocalizeString("separator", 96);
            image = GetSeparatorImage();
          }
          else if (item.IsButton)
          {
            Guid menu_id, bitmap_id;
            item.GetBitmapMacroId(out menu_id, out bitmap_id);
            text = item.ButtonTextString;
            if (string.IsNullOrWhiteSpace(text))
              text = Localization.LocalizeString("<no button text>", 470);

            // If no RUI file is found for the menu id, the entry has no image.
            RuiFile file = RuiEnvironment.GetRuiFile(menu_id);
            if (file != null)
              image = file.Bitmaps.GetBitmap(bitmap_id, BitmapCollections.CollectionImageSize.Small);
          }
          else
            continue;

          var tsi = submenu.DropDownItems.Add(text, image, OnEditButton);
          var data = new ToolStripItemData(tsi, i);
          tsi.Tag = data;
        }
      }
      Items.Add(new ToolStripSeparator());
      Items.Add(Localization.LocalizeString("New Tab", 164), null, OnNewTab);

      var subshowtabs = new ToolStripMenuItem(Localization.LocalizeString("Show or Hide Tabs", 215));
      var itemslist = new ToolBarPopUpListUserControl(m_group_control == null ? null : m_group_control.EmbeddedToolBarGroup);
      subshowtabs.DropDown = itemslist.ToolStripDropDown;
      Items.Add(subshowtabs);



      Items.Add(new ToolStripSeparator());
      // Size to content is enabled only for a floating group.
      Items.Add(Localization.LocalizeString("Size to content", 165), null, OnSizeToContent).Enabled = m_group_control != null && m_group_control.IsFloating;

      Items.Add(Localization.LocalizeString("Properties...", 258), null, OnProperties);
      Items.Add(new ToolStripSeparator());

      var tsi_lock = new ToolStripMenuItem(Localization.LocalizeString("Lock Docked Windows", 219),null,OnLockDockedToolars);
      Items.Add(tsi_lock);
      // The check mark shows the lock state at the time the menu is built; the handler flips that
      // state.
      tsi_lock.Checked = RhinoWindows.Controls.DockBar.LockDockedWindows;

    }

    private Bitmap GetSeparatorImage()
    {
      // Built once per menu and reused for each separator entry: a 16 by 16 bitmap with a black
      // line from x 3 to 13 at y 8.
      if (m_separator_image == null)
      {
        m_separator_image = new Bitmap(16,16);
        using (var dc = Graphics.FromImage(m_separator_image))
        {
          dc.FillRectangle(Brushes.Transparent, new Rectangle(0, 0, 16, 16));
          dc.DrawLine(Pens.Black, 3, 8, 13, 8);
        }
      }
      return m_separator_image;
    }

    protected override void OnOpened(EventArgs e)
    {
      base.OnOpened(e);
      if (m_group_control != null && m_group_control.ToolBarControl != null)
        m_group_control.ToolBarControl.MenuShown = true;
    }

    protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
    {
      base.OnClosed(e);
      Rhino.UI.Controls.Internal.Utilities.SetFocusToActiveView();
      if (m_group_control != null)
      {
        if (m_group_control.ToolBarControl != null)
          m_group_control.ToolBarControl.MenuShown = false;
        m_group_control.Refresh();
        if (m_group_control.ToolBarControl != null)
          m_group_control.ToolBarControl.Refresh();
      }
    }

    /// <summary>
    /// Returns null when there is no group control or embedded group, or when no group item has the
    /// stored id.
    /// </summary>
    private ToolBarGroupItem HotItem()
    {
      if (m_group_control != null && m_group_control.EmbeddedToolBarGroup != null)
        return m_group_control.EmbeddedToolBarGroup.ItemFrom(m_mouseover_id);
      return null;
    }

    private void OnNewButton(object sender, EventArgs e)
    {
      ToolBarGroupItem item = HotItem();
      if (item != null)
      {
        ToolBar tb = item.ToolBar();
        if (tb != null)
        {
          ToolBarItem tbi = new ToolBarItem();
          // A negative index means the item was not added; otherwise an empty item is placed first
          // and deleted again unless the editor returns OK.
          int new_index = tb.AddItem(tbi);
          if (new_index >= 0)
          {

            ToolBarItem new_tbi = tb.ItemFrom(new_index);
            if (new_tbi != null && DialogResult.OK == ButtonEditor.Edit(null, new_tbi))
            {
              // HotItem returned non-null, so m_group_control is not null here.
              m_group_control.SizeToContent(true);
            }
            else
              tb.DeleteItem(new_index);
          }
          // The local item is disposed in every case; the toolbar works from the one fetched by
          // index.
          tbi.Dispose();
        }
      }
    }

    private void OnNewTab(object sender, EventArgs e)
    {
      if (m_group_control != null && m_group_control.EmbeddedToolBarGroup != null)
      {
        // The value from CreateNewToolBar is used to look up the new toolbar; a null result adds
        // no tab.
        var tb = m_group_control.EmbeddedToolBarGroup.File.ToolBars.ItemFrom(m_group_control.EmbeddedToolBarGroup.File.ToolBars.CreateNewToolBar());
        if (tb != null)
        {
          // The temporary group item only carries the toolbar id and text into AddItem and is
          // disposed at the end of the block; the item that is activated and relabeled is the one
          // fetched back by the returned index.
          using (ToolBarGroupItem tbgi = new ToolBarGroupItem())
          {
            tbgi.ToolBarID = tb.ID;
            tbgi.Text.CopyFrom(tb.Text);
            var tbgroupitem = m_group_control.EmbeddedToolBarGroup.ItemFrom(m_group_control.EmbeddedToolBarGroup.AddItem(tbgi));
            if (tbgroupitem != null)
            {
              m_group_control.EmbeddedToolBarGroup.ActiveGroupItem = tbgroupitem.ID;
              m_group_control.EditTabLabel(tbgroupitem);
            }
          }
        }
      }
    }

    private void OnNewSeparator(object sender, EventArgs e)
    {
      ToolBarGroupItem item = HotItem();
      if (item != null)
      {
        ToolBar tb = item.ToolBar();
        if (tb != null)
        {
          var tbi = new ToolBarItem();
          tbi.ButtonType = ToolbarItemButtonType.Separator;
          // The layout is recalculated only when the separator was added; the local item is
          // disposed either way.
          if (tb.AddItem(tbi) >= 0)
            m_group_control.ToolBarControl.RecalcLayout(true);
          tbi.Dispose();
        }
      }
    }

    private void OnEditButton(object sender, EventArgs e)
    {
      var tsi = sender as ToolStripItem;
      if (tsi != null)
      {
        var data = tsi.Tag as ToolStripItemData;
        if (data != null)
        {
          ToolBar tb = m_group_control.ToolBarControl.EmbeddedToolBar;
          ToolBarItem tbi = tb[data.Index];
          // A click on the close circle, or anywhere on a separator entry, asks to remove the
          // item; a click elsewhere on a button entry opens the button editor. For example,
          // clicking the circle of the entry with Index 4 deletes toolbar item 4 after OK.
          if (data.OverDeleteButton || tbi.IsSeparator)
          {
            if( Dialogs.ShowMessage(
              tbi.IsSeparator ? Localization.LocalizeString("Remove separator from the toolbar?", 130) : Localization.LocalizeString("Remove button from the toolbar?", 411),
              Localization.LocalizeString("Remove", 412),
              ShowMessageButton.OKCancel,
              ShowMessageIcon.Question) == ShowMessageResult.OK  )
            {
              tb.DeleteItem(data.Index);
              m_group_control.Refresh();
            }
          }
          else
            ButtonEditor.Edit(null, tbi);
        }
      }
    }

    private void OnSizeToContent(object sender, EventArgs e)
    {
      if (m_group_control!= null)
        m_group_control.SizeToContent(true);
    }

    private void OnProperties(object sender, EventArgs e)
    {
      ToolBarGroupItem item = HotItem();
      if (item != null)
        ToolBarGroupItemPropertiesForm.Edit(null, item);
    }

    private void OnLockDockedToolars(object sender, EventArgs e)
    {
      // The new value appears as the check mark the next time the menu is built.
      RhinoWindows.Controls.DockBar.LockDockedWindows = !RhinoWindows.Controls.DockBar.LockDockedWindows;
    }
  }
}
