/*
 * A Windows Forms control that edits the top-level menu bar of a Rhino UI file. LoadRuiFile builds
 * the ordered list of top items from Rhino's current main menus and from the file's own menus, and
 * appends a "click here to create" entry. Each top item owns a hidden SubMenuEditorUserControl
 * child, and only the selected item's child is shown below the bar. Mouse, keyboard, context menu,
 * inline text box and drag-drop edits all change that list and the selected, hot and add-item IDs,
 * then call RecalcLayout so each item's Rect is valid again for painting and hit tests.
 * ApplyChanges writes the edited menus and extend-Rhino-menu items back into the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

using Toolbars.InteropWrappers;

namespace Toolbars.MenuEditor
{
  internal sealed partial class MenuEditorUserControl : UserControl
  {
    /// <summary>
    /// Set on left button down and cleared on up, on mouse leave and after a drag. Together with
    /// m_MouseDownPoint, it lets OnMouseMove start a drag once the pointer moves past
    /// RuiSettings.ToolBarGroupDragTol.
    /// </summary>
    private bool m_bLeftMouseDown;
    private Point m_MouseDownPoint = Point.Empty;

    /// <summary>
    /// The 20 is only a start value. The constructor replaces it with the text box height plus 4,
    /// so the inline label editor fits inside the bar.
    /// </summary>
    private readonly int m_iMenuBarHeight = 20;

    /// <summary>
    /// The item whose label the inline text box is editing, or null when no edit is open. It is
    /// cleared before the text box is hidden to cancel an edit, because hiding the box commits
    /// whatever this field points to.
    /// </summary>
    private EditMenuItem m_TextBoxItem;

    /// <summary>
    /// Top items in display order, left to right. Layout, painting, hit tests and index lookups all
    /// walk this list, so its order is the on-screen order.
    /// </summary>
    private readonly List<EditMenuItem> m_EditMenuItems = new List<EditMenuItem>();

    /// <summary>
    /// Guid.Empty means "none" for each of these three IDs. The hot item is the one under the
    /// pointer, the selected item is the one whose submenu is shown, and the third ID marks the add
    /// entry, so new menus can be inserted at its position.
    /// </summary>
    private Guid m_idHotItem = Guid.Empty;
    private Guid m_idSelectedItem = Guid.Empty;
    private Guid m_idClickHereToCreate = Guid.Empty;

    private RuiFile m_RuiFile;
    private MRuiCreateMenu m_RhinoMenus;

    private readonly InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent;

    public MenuEditorUserControl()
    {
      // User painting with double buffering lets OnPaintBackground and OnPaint draw the whole bar,
      // and ResizeRedraw repaints it after a resize.
      this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

      InitializeComponent();

      m_InitializeFormOrUserControlComponent = new InitializeFormOrUserControlComponent(this);

      // Makes sure Dispose always has a container to dispose.
      if (null == components)
        components = new System.ComponentModel.Container();

      // The bar height comes from the designer's text box height, and the box stays hidden until a
      // label edit begins.
      m_iMenuBarHeight = textBoxMenu.Height + 4;
      textBoxMenu.Visible = false;

    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      m_TextBoxItem = null;

      // Every EditMenuItem still in the list is disposed, and the list is emptied, before the base
      // control is disposed.
      foreach (EditMenuItem emi in m_EditMenuItems)
        emi.Dispose();
      m_EditMenuItems.Clear();

      base.Dispose(disposing);
    }


    /// <summary>
    /// Rebuilds all state for a new file. The list and the three IDs are reset, and Rhino's main
    /// menus are read. Then, in order: Rhino top menus accepted by IncludeInBrowser, then the
    /// file's menus not yet seen, then the add entry. The first item is selected and IsModified is
    /// cleared. A null ruiFile skips both passes and leaves only the add entry.
    /// </summary>
    public void LoadRuiFile(RuiFile ruiFile)
    {
      m_RuiFile = ruiFile;

      m_EditMenuItems.Clear();
      m_idClickHereToCreate = Guid.Empty;
      m_idSelectedItem = Guid.Empty;
      m_idHotItem = Guid.Empty;

      m_RhinoMenus = new MRuiCreateMenu();

      // Fills m_RhinoMenus, passed by ref, with Rhino's current main menu tree.
      if (null != m_RhinoMenus)
        RuiUtilities.GetRhinoMainMenus(ref m_RhinoMenus);

      if (null != RhinoMenus && null != RhinoMenus.m_MenuItems && null != ruiFile)
      {
        // load the file's top menus first.
        // don't add other file's menus to the list

        Dictionary<Guid, Menu> menuDictionary = new Dictionary<Guid, Menu>();
        for (int i = 0; i < RhinoMenus.m_MenuItems.Count; i++)
        {
          MRuiCreateMenu mItem = RhinoMenus.m_MenuItems[i];

          // Skips Rhino top menus that EditMenuItem.IncludeInBrowser rejects for this file's ID.
          if (!EditMenuItem.IncludeInBrowser(mItem, ruiFile.ID)) continue;

          // A top menu that comes from the edited file is recorded by its Menu ID, so the second
          // pass does not add the same menu again.
          bool bFromEditRuiFile = mItem.m_idFile == ruiFile.ID;
          if (bFromEditRuiFile)
          {
            Menu m = ruiFile.Menus.ItemFrom(mItem.m_idMenu);
            if (null != m)
              menuDictionary.Add(m.ID, m);
          }

          // A menu with children gets a hidden submenu control. LoadMenu fills it from mItem's
          // children, and it becomes visible only while this item is selected.
          EditMenuItem emi = new EditMenuItem(null, this, RuiFile.ID, mItem, false);
          if (null != mItem.m_MenuItems)
          {
            // recurse into sub menus
            emi.SubMenu = new SubMenuEditorUserControl();
            emi.SubMenu.Parent = this;
            emi.SubMenu.Visible = false;
            this.Controls.Add(emi.SubMenu);
            emi.SubMenu.LoadMenu(RuiFile, emi, mItem, false);
          }

          m_EditMenuItems.Add(emi);
        }

        // now get any new unadded menus in the file and add them, too.
        if (menuDictionary.Count < RuiFile.Menus.Count)
        {
          // Second pass, reached only when fewer file menus were matched than the file holds. Each
          // unmatched file menu is turned into a create-menu record through NewRuiCreateMenu and
          // appended after the Rhino menus.
          for (int i = 0; i < RuiFile.Menus.Count; i++)
          {
            if (!menuDictionary.ContainsKey(RuiFile.Menus.Item(i).ID))
            {
              MRuiCreateMenu m = RuiFile.Menus.Item(i).NewRuiCreateMenu();
              EditMenuItem emi = new EditMenuItem(null, this, RuiFile == null ? Guid.Empty : RuiFile.ID, m, false);
              if (null != m.m_MenuItems)
              {
                // recurse into sub menus
                emi.SubMenu = new SubMenuEditorUserControl();
                emi.SubMenu.Parent = this;
                emi.SubMenu.Visible = false;
                this.Controls.Add(emi.SubMenu);
                emi.SubMenu.LoadMenu(RuiFile, emi, m, false);
              }

              m_EditMenuItems.Add(emi);
            }
          }
        }

      }

      // The add entry has an empty file ID and no create-menu record. Its submenu is loaded from a
      // blank top-level record tied to this file, with the final flag true.
      EditMenuItem emiAdd = new EditMenuItem(null, this, Guid.Empty, null, false);
      emiAdd.SubMenu = new SubMenuEditorUserControl();
      emiAdd.SubMenu.Parent = this;
      emiAdd.SubMenu.Visible = false;
      this.Controls.Add(emiAdd.SubMenu);

      MRuiCreateMenu mAdd = new MRuiCreateMenu();
      if (null != ruiFile)
        mAdd.m_idFile = ruiFile.ID;
      mAdd.m_iCustomMenuType = (int)(CustomMenuTypes.rui_custom_top_level_menu);

      emiAdd.SubMenu.LoadMenu(RuiFile, emiAdd, mAdd, true);

      // With an empty list the add entry is the only item. Otherwise it goes in before the last
      // item: [A,B,C] becomes [A,B,Add,C].
      if (m_EditMenuItems.Count < 1)
        m_EditMenuItems.Add(emiAdd);
      else
        m_EditMenuItems.Insert(m_EditMenuItems.Count - 1, emiAdd);

      // Later inserts look up this ID so that new menus land just before the add entry.
      m_idClickHereToCreate = emiAdd.ID;

      // Selects the first entry. RecalcLayout then places that item's submenu under it and shows
      // it.
      if (m_EditMenuItems.Count > 0)
        m_idSelectedItem = m_EditMenuItems[0].ID;

      RecalcLayout();

      IsModified = false;
    }

    /// <summary>
    /// Lays the items out left to right in the bar. The strip is the client area at bar height,
    /// inset by 2 px on each side. Each item is as wide as its measured text plus 8, so a label
    /// measuring 40.4 px gets width 48 and the next item starts 48 px further right. Only the
    /// selected item's submenu is moved and shown here; hiding the previous one is left to
    /// SelectMenuItem.
    /// </summary>
    private void RecalcLayout()
    {
      Rectangle client = ClientRectangle;
      client.Height = this.MenuBarHeight;
      client.Inflate(-2, -2);

      if (m_EditMenuItems.Count > 0)
      {
        // Measuring needs a Graphics for the window handle. The ClearType hint matches the one
        // PaintNotInDesignMode uses, so measured widths match the drawn text, and the hint is
        // restored afterwards.
        using (Graphics g = Graphics.FromHwnd(Handle))
        {
          System.Drawing.Text.TextRenderingHint saveTextRenderingHint = g.TextRenderingHint;
          g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

          for (int i = 0; i < m_EditMenuItems.Count; i++)
          {
            EditMenuItem emi = m_EditMenuItems[i];

            // scale item to text size and location
            client.Width = (int)Math.Round(g.MeasureString(emi.MenuItemTextString, this.Font).Width) + 8;
            emi.Rect = client;

            if (null != emi.SubMenu)
            {
              // Every submenu learns its header rectangle. The selected item's submenu is placed 2
              // px below the item.
              emi.SubMenu.MenuHeaderRectangle = client;
              if (emi.ID == m_idSelectedItem)
              {
                emi.SubMenu.Location = new Point(emi.Rect.Left, emi.Rect.Bottom + 2);
                emi.SubMenu.Visible = true;
              }
            }

            client.X += client.Width;
          }

          g.TextRenderingHint = saveTextRenderingHint;
        }
      }
    }

    /// <summary>
    /// Clears the control, fills the bar strip with the window colour, and draws one line under the
    /// bar at MenuBarHeight and one along the bottom edge. The Width and Height decrements keep
    /// those lines inside the client area. Outside Rhino, a red marker text is drawn as well.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
      Rectangle headerRectangle = ClientRectangle;

      e.Graphics.Clear(DesignMode ? SystemColors.ControlDark : BackColor);

      headerRectangle.Height = this.MenuBarHeight;
      e.Graphics.FillRectangle(SystemBrushes.Window, headerRectangle);

      headerRectangle = ClientRectangle;
      headerRectangle.Width--;
      headerRectangle.Height--;

      e.Graphics.DrawLine(SystemPens.ControlText,
                              headerRectangle.Left, ClientRectangle.Top + this.MenuBarHeight,
                              headerRectangle.Right, ClientRectangle.Top + this.MenuBarHeight);

      e.Graphics.DrawLine(SystemPens.ControlText, headerRectangle.Left, headerRectangle.Bottom,
                            headerRectangle.Right, headerRectangle.Bottom);

      if (!HostUtils.RunningInRhino)
        e.Graphics.DrawString("In DesignMode - RhinoXmlUiDotNet.Menu_Editor.MenuEditorUserControl",
                                Fonts.NormalFont, Brushes.Red, 2, 2);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      if (DesignMode) PaintInDesignMode(e);
      else PaintNotInDesignMode(e);
    }

    private void PaintInDesignMode(PaintEventArgs e)
    {
      e.Graphics.DrawString("MenuEditor.OnPaint.InDesignMode", Fonts.NormalFont, Brushes.Red, 2, 50);
    }

    /// <summary>
    /// Draws each item's label centred and without wrapping, using an ellipsis if the label is too
    /// long. The hot item gets a dark outline, and the selected item gets a menu-text outline; when
    /// an item is both, the hot colour wins. Any exception is passed to HostUtils.ExceptionReport
    /// instead of escaping the paint call.
    /// </summary>
    private void PaintNotInDesignMode(PaintEventArgs e)
    {
      try
      {
        if (m_EditMenuItems.Count > 0)
        {
          // force font creation
          if (null == Font)
          {
            Font df = SystemFonts.DefaultFont;
          }

          using (StringFormat format = new StringFormat())
          {
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            format.FormatFlags = StringFormatFlags.NoWrap;
            format.Trimming = StringTrimming.EllipsisCharacter;

            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            for (int i = 0; i < m_EditMenuItems.Count; i++)
            {
              EditMenuItem emi = m_EditMenuItems[i];

              bool bIsHotItem = m_idHotItem == emi.ID;

              Rectangle client = emi.Rect;
              client.Inflate(-2, -2);

              if (bIsHotItem || emi.ID == m_idSelectedItem)
                e.Graphics.DrawRectangle(bIsHotItem ? SystemPens.ControlDark : SystemPens.MenuText, client);

              e.Graphics.DrawString(emi.MenuItemTextString, Fonts.NormalFont, emi.MenuItemTextBrush, client, format);

              // The selected item also gets a tab-like frame on its left, top and right edges. The
              // extra pixel of height joins the frame to the line under the bar.
              if (m_idSelectedItem == emi.ID)
              {
                Pen p = SystemPens.WindowFrame;
                Rectangle rectSelected = emi.Rect;
                rectSelected.Height++;

                e.Graphics.DrawLine(p, rectSelected.Left, rectSelected.Bottom, rectSelected.Left, rectSelected.Top);
                e.Graphics.DrawLine(p, rectSelected.Left, rectSelected.Top, rectSelected.Right, rectSelected.Top);
                e.Graphics.DrawLine(p, rectSelected.Right, rectSelected.Top, rectSelected.Right, rectSelected.Bottom);
              }
            }
          }
        }

        e.Graphics.DrawLine(SystemPens.ControlText, ClientRectangle.Left, ClientRectangle.Bottom - 1,
                                ClientRectangle.Right, ClientRectangle.Bottom - 1);

      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Repaints only when the hot item changes. A drag starts for the item under the pointer while
    /// the left button is held, if that item comes from the edited file and the pointer has moved
    /// past the drag tolerance.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      Guid idHotItem = ItemIDFromPoint(e.Location);
      if (idHotItem != m_idHotItem)
      {
        m_idHotItem = idHotItem;
        Refresh();
      }

      EditMenuItem emi = ItemFromID(idHotItem);

      if (m_bLeftMouseDown && null != emi && emi.IsFromEditRuiFile &&
          RhUiUtils.Distance(e.Location, m_MouseDownPoint) > RuiSettings.ToolBarGroupDragTol)
      {
        DoDragDrop(emi);
      }
    }

    /// <summary>
    /// Leaving the control cancels any pending drag and clears the hot highlight.
    /// </summary>
    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      m_bLeftMouseDown = false;

      if (m_idHotItem != Guid.Empty)
      {
        m_idHotItem = Guid.Empty;
        Refresh();
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);

      if (MouseButtons.Left == e.Button)
        m_bLeftMouseDown = false;
    }

    /// <summary>
    /// A click on another item selects it, and a right click on a newly selected item also asks for
    /// the context menu. A left click on the already selected item opens the label editor if it can
    /// be edited. A second right click asks for the context menu again. A click on empty bar space
    /// gives Guid.Empty, which SelectMenuItem ignores, so the selection stays.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      if (MouseButtons.Left == e.Button)
      {
        m_bLeftMouseDown = true;
        m_MouseDownPoint = e.Location;
      }

      if (MouseButtons.Left == e.Button || MouseButtons.Right == e.Button)
      {
        bool bShowContextMenu = false;

        Guid idMouseDown = ItemIDFromPoint(e.Location);

        if (m_idSelectedItem != idMouseDown)
        {
          SelectMenuItem(idMouseDown);
          if (Guid.Empty != idMouseDown && MouseButtons.Right == e.Button)
            bShowContextMenu = true;
        }
        else
          if (MouseButtons.Left == e.Button && m_idSelectedItem == idMouseDown && CanEditLabel(SelectedMenuItem))
          ShowMenuTextBox(SelectedMenuItem);
        else
          if (MouseButtons.Right == e.Button && idMouseDown != Guid.Empty)
          bShowContextMenu = true;

        if (bShowContextMenu)
        {
          EditMenuItem emi = SelectedMenuItem;

          // The context menu appears only for items that come from the edited file and are not the
          // add entry.
          if (null != emi && emi.IsFromEditRuiFile && !emi.IsAddItem)
            contextMenuStripEdit.Show(PointToScreen(e.Location));
        }
      }

      if (null == SelectedMenuItem && textBoxMenu.Visible)
        textBoxMenu.Visible = false;

      // Takes focus so that ProcessCmdKey and the KeyDown handler receive the keys that follow.
      Focus();
    }

    /// <summary>
    /// Selects a top menu
    /// </summary>
    /// <param name="idSelect"></param>
    private void SelectMenuItem(Guid idSelect)
    {
      // Empty IDs and the current selection are ignored. Hiding the text box fires
      // textBoxSubMenu_VisibleChanged, which commits any open label edit before the selection
      // moves. An ID that is not in the list clears the selection.
      if (idSelect != m_idSelectedItem && Guid.Empty != idSelect)
      {
        textBoxMenu.Visible = false;

        EditMenuItem emi = ItemFromID(m_idSelectedItem);
        if (null != emi)
        {
          if (null != emi.SubMenu && emi.SubMenu.Visible)
            emi.SubMenu.Visible = false;
        }

        emi = ItemFromID(idSelect);
        m_idSelectedItem = null == emi ? Guid.Empty : emi.ID;

        if (null != emi)
        {
          if (null != emi.SubMenu)
          {
            // The new selection's submenu is placed 2 px below its header and shown, after the old
            // submenu was hidden.
            emi.SubMenu.Location = new Point(emi.Rect.Left, emi.Rect.Bottom + 2);
            emi.SubMenu.Visible = true;
          }
        }

        Refresh();
      }
    }

    /// <summary>
    /// Recommendation from message and keyboard code on how to handle navigating around
    /// form or usercontrol
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="keyData"></param>
    /// <returns></returns>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Only a selected item that has a submenu counts here, so the Down, Right and Left cases can
      // use SubMenu without a null check.
      EditMenuItem SelectedItem = SelectedMenuItem;
      if (null != SelectedItem && null == SelectedItem.SubMenu)
        SelectedItem = null;

      switch (keyData)
      {
        // While a label is being edited, Escape goes to the text box handler, which cancels the
        // edit.
        case Keys.Escape:
          if (textBoxMenu.Visible)
          {
            textBoxSubMenu_KeyDown(textBoxMenu, new KeyEventArgs(keyData));
            return true; // stop it getting to following escape handler
          }
          break;

        // While editing, Delete is left to the text box. Otherwise it runs the delete handler,
        // which removes nothing unless the selected item comes from the edited file, but the key
        // is consumed either way.
        case Keys.Delete:
          if (textBoxMenu.Visible)
            break;
          toolStripMenuItemDelete_Click(this, EventArgs.Empty);
          return true;

        // Keys.Next is Page Down. Down and Page Down move focus into the open submenu and select
        // its first item, or nothing if the submenu is empty.
        case Keys.Next:
        case Keys.Down:
          if (null != SelectedItem)
          {
            SelectedItem.SubMenu.Select();
            EditMenuItem emi = SelectedItem.SubMenu.ItemFromIndex(0);
            SelectedItem.SubMenu.SelectMenuItem(null != emi ? emi.ID : Guid.Empty);
            SelectedItem.SubMenu.Refresh();
            Refresh();
            return true;
          }
          break;

        // Works when the bar or the open submenu has focus. Moves to the next item unless the
        // selection is already last: index 2 of 5 goes to 3, while index 4 stays put and the key
        // is still consumed.
        case Keys.Right:
          if (!textBoxMenu.Visible && ((null != SelectedItem && SelectedItem.SubMenu.Focused) || Focused) && null != SelectedItem)
          {
            if (null != SelectedItem)
            {
              int i = ItemIndexFromID(SelectedItem.ID);
              if (i < m_EditMenuItems.Count - 1)
              {
                SelectMenuItem(m_EditMenuItems[i + 1].ID);
                Refresh();
              }
            }
            Focus();
            return true;
          }
          break;

        // Mirror of Right. Index 0, or no usable selection (-1), leaves the selection unchanged,
        // but focus still returns to the bar.
        case Keys.Left:
          if (!textBoxMenu.Visible && ((null != SelectedItem && SelectedItem.SubMenu.Focused) || Focused))
          {
            int i = null != SelectedItem ? ItemIndexFromID(SelectedItem.ID) : -1;
            if (i > 0)
            {
              SelectMenuItem(m_EditMenuItems[i - 1].ID);
              Refresh();
            }
            Focus();
            return true;
          }
          break;
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// Only the file's own items and the add entry take label edits; Rhino's own menus are
    /// read-only here.
    /// </summary>
    private bool CanEditLabel(EditMenuItem emi)
    {
      return null != emi && (emi.IsFromEditRuiFile || emi.IsAddItem);
    }

    /// <summary>
    /// Lays the text box over the item's rectangle, inset by 2 px and grown by 1 px. The add entry
    /// starts with empty text, and other items start with their label fully selected, so typing
    /// replaces it.
    /// </summary>
    private void ShowMenuTextBox(EditMenuItem item)
    {
      if (CanEditLabel(item))
      {
        Rectangle r = item.Rect;
        r.Inflate(-2, -2);
        m_TextBoxItem = item;
        textBoxMenu.Text = m_TextBoxItem.IsAddItem ? String.Empty : item.MenuItemTextString;
        textBoxMenu.Location = r.Location;
        textBoxMenu.Width = r.Width + 1;
        textBoxMenu.Height = r.Height + 1;
        textBoxMenu.SelectAll();
        textBoxMenu.Visible = true;
        textBoxMenu.Select();
        textBoxMenu.Focus();
      }
    }

    /// <summary>
    /// Returns true only when something changed. On the add entry, non-empty trimmed text creates a
    /// new top-level file menu with a new menu ID. Otherwise, non-empty text that differs from the
    /// label (a case-sensitive compare) renames the item. Empty or whitespace text changes nothing
    /// and returns false.
    /// </summary>
    private bool TextBoxMenuTextToEditItem()
    {
      if (CanEditLabel(m_TextBoxItem))
      {
        string sText = textBoxMenu.Text.Trim();

        // if it's the "click here" add item, add a new item
        if (!String.IsNullOrEmpty(sText) && m_TextBoxItem.IsAddItem)
        {
          MRuiCreateMenu mItem = new MRuiCreateMenu();
          mItem.m_idFile = RuiFile.ID;
          mItem.m_idMenu = Guid.NewGuid();
          mItem.m_idMenuItem = Guid.Empty;
          mItem.m_sMenuString = sText;
          mItem.m_iCustomMenuType = (int)(CustomMenuTypes.rui_custom_top_level_menu);

          EditMenuItem emi = new EditMenuItem(null, this, RuiFile.ID, mItem, true);
          emi.SubMenu = new SubMenuEditorUserControl();
          emi.SubMenu.Parent = this;
          emi.SubMenu.Visible = false;
          this.Controls.Add(emi.SubMenu);
          emi.SubMenu.LoadMenu(RuiFile, emi, mItem, false);

          // The new menu takes the add entry's index and pushes it right: [A,B,Add,C] becomes
          // [A,B,New,Add,C]. If the add entry is missing, the menu is appended.
          int i = ItemIndexFromID(m_idClickHereToCreate);
          if (i < 0 || i >= m_EditMenuItems.Count)
            m_EditMenuItems.Add(emi);
          else
            m_EditMenuItems.Insert(i, emi);

          IsModified = true;

          // Cleared before SelectMenuItem, which hides the text box. That fires this method again
          // through VisibleChanged, and with a null item the second call does nothing.
          m_TextBoxItem = null;
          RecalcLayout();
          SelectMenuItem(emi.ID);

          return true;
        }
        // if it's a changed name, rename the item
        else
          if (!String.IsNullOrEmpty(sText) && String.Compare(sText, m_TextBoxItem.MenuItemTextString, false) != 0)
        {
          // Both the control and the item are flagged as modified. A repeated call from
          // VisibleChanged finds the text equal to the new label and returns false.
          IsModified = true;
          m_TextBoxItem.IsModified = true;
          m_TextBoxItem.MenuItemTextString = sText;

          RecalcLayout();
          SelectMenuItem(m_TextBoxItem.ID);

          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Every way the text box is hidden (Return, leaving it, selecting another item, starting a
    /// drag) commits the typed text here, unless m_TextBoxItem was cleared first.
    /// </summary>
    private void textBoxSubMenu_VisibleChanged(object sender, EventArgs e)
    {
      if (!textBoxMenu.Visible)
      {
        TextBoxMenuTextToEditItem();
        textBoxMenu.Text = String.Empty;
        m_TextBoxItem = null;
      }
    }

    /// <summary>
    /// Return is suppressed so the multi-line box inserts no line break. The box closes only when
    /// the commit succeeded, so empty or unchanged text keeps it open.
    /// </summary>
    private void textBoxSubMenu_KeyDown(object sender, KeyEventArgs e)
    {
      if (Keys.Return == e.KeyCode)
      {
        e.SuppressKeyPress = true;

        if (TextBoxMenuTextToEditItem())
        {
          m_TextBoxItem = null;
          textBoxMenu.Text = String.Empty;
          textBoxMenu.Visible = false;
          Focus();
        }
      }
      else
        if (Keys.Escape == e.KeyCode)
      {
        // Escape clears the item and the text before hiding the box, so the commit in
        // VisibleChanged finds nothing to apply and the edit is dropped.
        e.SuppressKeyPress = true;

        m_TextBoxItem = null;
        textBoxMenu.Text = String.Empty;
        textBoxMenu.Visible = false;
        Refresh();
        Focus();
      }

    }

    private void textBoxSubMenu_Leave(object sender, EventArgs e)
    {
      if (textBoxMenu.Visible)
        textBoxMenu.Visible = false;
    }

    /// <summary>
    /// Set by every edit and cleared by LoadRuiFile. ApplyChanges returns at once while it is
    /// false.
    /// </summary>
    public bool IsModified { get; set; }

    public int MenuBarHeight
    {
      get { return m_iMenuBarHeight; }
    }

    public RuiFile RuiFile
    {
      get { return m_RuiFile; }
    }

    private MRuiCreateMenu RhinoMenus
    {
      get { return m_RhinoMenus; }
    }

    /// <summary>
    /// Found by a linear search on m_idSelectedItem; null when nothing is selected.
    /// </summary>
    public EditMenuItem SelectedMenuItem
    {
      get { return ItemFromID(m_idSelectedItem); }
    }

    [System.ComponentModel.Browsable(false)]
    public EditMenuItem ItemFromPoint(Point pt)
    {
      // Hit tests use the Rects from the last RecalcLayout, and the first matching item in list
      // order wins. -1, null and Guid.Empty all mean that no item was hit.
      int i = ItemIndexFromPoint(pt);
      if (i >= 0)
        return m_EditMenuItems[i];
      return null;
    }

    [System.ComponentModel.Browsable(false)]
    public Guid ItemIDFromPoint(Point pt)
    {
      EditMenuItem emi = ItemFromPoint(pt);
      return null != emi ? emi.ID : Guid.Empty;
    }

    [System.ComponentModel.Browsable(false)]
    public int ItemIndexFromPoint(Point pt)
    {
      for (int i = 0; i < m_EditMenuItems.Count; i++)
      {
        if (m_EditMenuItems[i].Rect.Contains(pt))
          return i;
      }

      return -1;
    }

    [System.ComponentModel.Browsable(false)]
    public EditMenuItem ItemFromIndex(int i)
    {
      // Returns null for any index outside 0 to Count-1 instead of throwing.
      if (i >= 0 && i < m_EditMenuItems.Count)
        return m_EditMenuItems[i];
      return null;
    }

    [System.ComponentModel.Browsable(false)]
    public EditMenuItem ItemFromID(Guid id)
    {
      for (int i = 0; i < m_EditMenuItems.Count; i++)
      {
        if (m_EditMenuItems[i].ID == id)
          return m_EditMenuItems[i];
      }

      return null;
    }

    [System.ComponentModel.Browsable(false)]
    public int ItemIndexFromID(Guid id)
    {
      for (int i = 0; i < m_EditMenuItems.Count; i++)
      {
        if (m_EditMenuItems[i].ID == id)
          return i;
      }

      return -1;
    }

    private void MenuEditorUserControl_KeyDown(object sender, KeyEventArgs e)
    {
      // Writes each key code, prefixed with the tick count, to the Rhino command line.
      RhinoApp.WriteLine(Environment.TickCount.ToString() + "....MenuEditorUserControl_KeyDown::"
                           + e.KeyCode.ToString() );

      // Space opens the label editor on the selected item when it can be edited and no edit is
      // already open.
      if (Keys.Space == e.KeyCode && !textBoxMenu.Visible && CanEditLabel(SelectedMenuItem))
        ShowMenuTextBox(SelectedMenuItem);
    }

    public delegate void SubMenuSelectedItemChangedEvent(SubMenuEditorUserControl sender, EditMenuItem selected);
    public event SubMenuSelectedItemChangedEvent SubMenuSelectedItemChanged;

    /// <summary>
    /// Lets submenus raise SubMenuSelectedItemChanged through this control. Nothing happens when no
    /// handler is attached.
    /// </summary>
    internal void FireSubMenuSelectedItemChangedEvent(SubMenuEditorUserControl sender, EditMenuItem selected)
    {
      if (null != SubMenuSelectedItemChanged)
        SubMenuSelectedItemChanged(sender, selected);
    }

    //{ context menu item handlers
    private void contextMenuStripEdit_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Insert and Delete are enabled only for the file's own items, never for the add entry or
      // Rhino's menus.
      EditMenuItem emi = SelectedMenuItem;
      bool bEnable = null != emi && emi.IsFromEditRuiFile && !emi.IsAddItem;

      toolStripMenuItemDelete.Enabled = bEnable;
      toolStripMenuItemInsert.Enabled = bEnable;
    }

    /// <summary>
    /// Insert top menu item
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void toolStripMenuItemInsert_Click(object sender, EventArgs e)
    {
      // Inserts a new top-level file menu with a localized default label at the selected item's
      // index, which pushes the selected item one place right (index 1 becomes the new menu, and
      // the old item moves to 2). The new menu is then selected and its label editor opened, so it
      // can be renamed at once.
      EditMenuItem emi = SelectedMenuItem;
      if (null != emi && emi.IsFromEditRuiFile && !emi.IsAddItem)
      {
        int i = ItemIndexFromID(emi.ID);

        MRuiCreateMenu mItem = new MRuiCreateMenu();
        mItem.m_idFile = RuiFile.ID;
        mItem.m_idMenu = Guid.NewGuid();
        mItem.m_idMenuItem = Guid.Empty;
        mItem.m_iCustomMenuType = (int)(CustomMenuTypes.rui_custom_top_level_menu);
        mItem.m_sMenuString = Localization.LocalizeString("Inserted Menu", 300);

        EditMenuItem newEMI = new EditMenuItem(null, this, RuiFile.ID, mItem, true);
        newEMI.SubMenu = new SubMenuEditorUserControl();
        newEMI.SubMenu.Parent = this;
        newEMI.SubMenu.Visible = false;
        this.Controls.Add(newEMI.SubMenu);
        newEMI.SubMenu.LoadMenu(RuiFile, newEMI, mItem, false);

        // If the selected index is not found, the add entry's position is used, and the menu is
        // appended when that is missing too.
        if (i < 0)
          i = ItemIndexFromID(m_idClickHereToCreate);
        if (i < 0 || i >= m_EditMenuItems.Count)
          m_EditMenuItems.Add(newEMI);
        else
          m_EditMenuItems.Insert(i, newEMI);

        IsModified = true;

        RecalcLayout();
        SelectMenuItem(newEMI.ID);  // calls refresh
        // The editor opens only if the selection really moved to the new item.
        if (m_idSelectedItem == newEMI.ID)
          ShowMenuTextBox(SelectedMenuItem);

        Refresh();
      }
    }


    /// <summary>
    /// Delete a userized top menu item
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void toolStripMenuItemDelete_Click(object sender, EventArgs e)
    {
      // Removes the selected item only if it comes from the edited file. Its submenu is taken out
      // of Controls only when it is visible.
      int i = ItemIndexFromID(m_idSelectedItem);

      if (i >= 0)
      {
        EditMenuItem emi = m_EditMenuItems[i];
        if (emi.IsFromEditRuiFile)
        {
          if (null != emi.SubMenu && emi.SubMenu.Visible)
          {
            if (Controls.Contains(emi.SubMenu))
              Controls.Remove(emi.SubMenu);
            emi.SubMenu.Visible = false;
          }

          m_EditMenuItems.RemoveAt(i);
          // Selects whichever item now holds the same index, or the new last item when the last
          // one was removed: deleting index 4 of 5 leaves 4 items and selects index 3.
          // RecalcLayout then shows that item's submenu.
          i = Math.Min(m_EditMenuItems.Count - 1, i);

          if (m_EditMenuItems.Count < 1 || i < 0)
          {
            m_idSelectedItem = Guid.Empty;
          }
          else
          if (i >= 0 || i < m_EditMenuItems.Count)
          {
            m_idSelectedItem = m_EditMenuItems[i].ID;
          }
          else
            m_idSelectedItem = Guid.Empty;

          RecalcLayout();
          IsModified = true;
          Refresh();
        }
      }
    }

    //} *Context menu item handlers

    public bool ApplyChanges()
    {
      // Has two phases in separate try blocks, so a failure in the first is reported and the
      // second still runs. Returns true in every case, and IsModified is left as it is.
      if (null == RuiFile || !IsModified)
        return true;

      List<Menu> listMenus = new List<Menu>();
      List<EditMenuItem> listNewRhinoItems = new List<EditMenuItem>();

      try
      {
        // get the primary menus, ui extensions and rhino extensions
        for (int i = 0; i < m_EditMenuItems.Count; i++)
        {
          // File-owned items are rebuilt as Menu objects from their submenus. Rhino's own menus
          // instead add the file items placed inside them to listNewRhinoItems.
          if (m_EditMenuItems[i].IsFromEditRuiFile)
          {
            Menu newMenu = null != m_EditMenuItems[i].SubMenu ? m_EditMenuItems[i].SubMenu.NewRhinoUiMenu() : null;
            if (null != newMenu)
              listMenus.Add(newMenu);
          }
          else
            if (null != m_EditMenuItems[i].SubMenu)
            m_EditMenuItems[i].SubMenu.BuildListOfItemsToAddToRhinoMenus(m_EditMenuItems[i], ref listNewRhinoItems);
        }

        // delete and replace
        while (RuiFile.Menus.Count > 0)
          RuiFile.Menus.DeleteItem(0);

        // All of the file's menus have just been deleted. Each rebuilt menu is added back, looked
        // up by its returned index, and created.
        foreach (Menu m in listMenus)
        {
          int menuIndex = RuiFile.Menus.AddItem(m);
          Menu addedMenu = RuiFile.Menus.ItemFrom(menuIndex);
          if (null != addedMenu)
            addedMenu.CreateMenu();
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }

      try
      {
        List<MenuItem> listMenuItems = new List<MenuItem>();
        Dictionary<string, string> searchEnglishDictionary = null;
        Rhino.UI.Controls.Internal.Utilities.LocaleToEnglistMenuDictionary();

        // build extend rhino menus list and list of top menu items to add
        for (int i = 1; i < listNewRhinoItems.Count; i += 2)
        {
          // see if we're running in a foreign locale and the string is from
          // an English rhino resources
          if (1 == i && RuiSettings.LanguageIdentifier != 1033)
            searchEnglishDictionary = Rhino.UI.Controls.Internal.Utilities.LocaleToEnglistMenuDictionary();

          // listNewRhinoItems is read as pairs: index i-1 holds the parent and i the new item.
          // With [P0,N0,P1,N1] the loop visits i=1 and i=3. The English lookup table is loaded
          // once, on the first pair, when the language identifier is not 1033.
          EditMenuItem emiNew = listNewRhinoItems[i];
          string sPath = emiNew.PathString;

          EditMenuItem emiParent = listNewRhinoItems[i - 1];
          EditMenuItem emiPriorRhinoItem = null;
          bool bParentIsMenu = false;

          // When the parent is a separator, the owning submenu is scanned from the top down to
          // that separator, keeping the last non-separator Rhino item before it. Without such an
          // item, the parent is cleared below and the new item is treated as top-level.
          if (null != emiParent && emiParent.IsSeparator && null != emiParent.Owner
              && emiParent.Owner is SubMenuEditorUserControl)
          {
            // if we're a separator, we need to look for the last rhino item before us
            // to combine the menu paths. If there is no such item, the separator
            // is ignored
            SubMenuEditorUserControl ownerSubMenu = emiParent.Owner as SubMenuEditorUserControl;
            int iIndex = 0;
            EditMenuItem testItem;
            while ((testItem = ownerSubMenu.ItemFromIndex(iIndex)) != null)
            {
              if ((testItem != null) && !testItem.IsSeparator && testItem.IsRhinoItem)
              {
                emiPriorRhinoItem = testItem;
              }
              if (testItem == emiParent)
              {
                break;
              }
              iIndex++;
            }
          }
          if (null != emiParent && emiParent.IsSeparator && null == emiPriorRhinoItem)
          {
            emiParent = null;
          }

          string sMenuString;

          // A null parent gives the "$top_item$" token. A parent without a create-menu record
          // gives an empty string, so the check below skips that pair and no MenuItem is produced
          // for it.
          if (null == emiParent)
          {
            if (null != searchEnglishDictionary && searchEnglishDictionary.ContainsKey(sPath))
              sPath = searchEnglishDictionary[sPath];

            // new toplevel Rhino menu, use special token for it
            sMenuString = "$top_item$";
          }
          else
          {
            if (null == emiParent.RuiCreateMenu)
            {
              if (null != searchEnglishDictionary && searchEnglishDictionary.ContainsKey(sPath))
                sPath = searchEnglishDictionary[sPath];

              // parent an item in original rui file, just use sPath
              sMenuString = string.Empty;
            }
            else
            {
              bParentIsMenu = true;
              // After a separator, the anchor is the prior Rhino item's string plus a separator
              // token. For example, a prior item "Copy" gives "Copy::$separator_item$".
              if (emiParent.IsSeparator && null != emiPriorRhinoItem && !String.IsNullOrEmpty(emiPriorRhinoItem.RuiCreateMenu.m_sMenuString))
                sMenuString = emiPriorRhinoItem.RuiCreateMenu.m_sMenuString + "::$separator_item$";
              else
                sMenuString = emiParent.RuiCreateMenu.m_sMenuString;
            }
          }

          if (!String.IsNullOrEmpty(sMenuString))
          {
            // The item path and the parent string are joined with "::". For example, path "X" and
            // parent "Edit" give "X::Edit", or just "Edit" when the path is empty. For menu
            // parents, the English lookup is applied to this joined path.
            if (String.IsNullOrEmpty(sPath))
              sPath = sMenuString;
            else
              sPath = sPath + "::" + sMenuString;

            if (bParentIsMenu)
            {
              if (null != searchEnglishDictionary && searchEnglishDictionary.ContainsKey(sPath))
                sPath = searchEnglishDictionary[sPath];
            }

            // The path is stored both on the item's create-menu record and on the new MenuItem's
            // ExtendRhinoMenu.
            emiNew.RuiCreateMenu.m_sExtendRhinoMenuString = sPath;
            MenuItem mi = emiNew.NewRhinoUiMenuItem();

            if (null != mi)
            {
              mi.ExtendRhinoMenu = sPath;
              listMenuItems.Add(mi);
            }
          }
        }

        // remove extend rhinos menus from current rui file
        RuiFile.ExtendRhinoMenus.DeleteExtendedItems();

        // add the new extend rhino items back to the rui file
        foreach (MenuItem mi in listMenuItems)
          RuiFile.ExtendRhinoMenus.ExtendRhinoMenusTopMenu.AddItem(mi);

        // After the file's old extended items are deleted and the new ones added under its top
        // menu, the result is applied to Rhino.
        RuiFile.ExtendRhinoMenus.ExtendRhinoMenuAddToRhino();
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }

      return true;
    }

    //{ DragDrop on Menubar

    private void DoDragDrop(EditMenuItem item)
    {
      // Hiding an open text box commits its edit before the drag starts. DoDragDrop returns only
      // when the drag ends, so clearing the flag afterwards stops the next mouse move from
      // starting another drag.
      try
      {
        if (null != item)
        {
          if (textBoxMenu.Visible)
            textBoxMenu.Visible = false;

          DoDragDrop(item, DragDropEffects.Copy | DragDropEffects.Move);
          m_bLeftMouseDown = false;
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    private EditMenuItem ExtractDragDropData(DragEventArgs e)
    {
      // Only EditMenuItems owned by this control are accepted, so items dragged from a submenu or
      // from elsewhere are ignored.
      EditMenuItem item = e.Data.GetData(typeof(EditMenuItem)) as EditMenuItem;
      if (null != item && item.Owner == this)
        return item;
      return null;
    }

    protected override void OnDragOver(DragEventArgs drgevent)
    {
      base.OnDragOver(drgevent);

      // A drop is refused unless it is over a file-owned item. KeyState bit 8 is the Ctrl key,
      // which requests a copy. A plain drag moves, and only when the bar holds more than one item.
      drgevent.Effect = DragDropEffects.None;

      EditMenuItem i = ExtractDragDropData(drgevent);

      if (null != i)
      {
        EditMenuItem hot = ItemFromPoint(PointToClient(new Point(drgevent.X, drgevent.Y)));
        if (null != hot && hot.IsFromEditRuiFile)
        {
          if ((drgevent.KeyState & 8) == 8)
          {
            drgevent.Effect = DragDropEffects.Copy;
          }
          else
          {
            if (m_EditMenuItems.Count > 1)
              drgevent.Effect = DragDropEffects.Move;
          }
        }
      }
    }

    protected override void OnDragDrop(DragEventArgs drgevent)
    {
      base.OnDragDrop(drgevent);

      m_bLeftMouseDown = false;

      EditMenuItem item = ExtractDragDropData(drgevent);

      if (null != item)
      {
        try
        {
          // A drop on the last entry counts as a drop on the one before it, so nothing lands after
          // the final entry. With 5 items, index 4 becomes 3.
          int hotindex = ItemIndexFromPoint(PointToClient(new Point(drgevent.X, drgevent.Y)));
          if (hotindex == m_EditMenuItems.Count - 1)
          {
            hotindex--;
          }

          EditMenuItem hot = ItemFromIndex(hotindex);

          if (drgevent.Effect == DragDropEffects.Move && m_EditMenuItems.Count > 1)
          {
            if (null == hot || hot.ID != item.ID)
            {
              int dragindex = ItemIndexFromID(item.ID);
              bool dirtyselection = (dragindex != hotindex);

              if (dirtyselection)
              {
                SelectMenuItem(Guid.Empty);
              }

              // Moving right removes first and then inserts: [A,B,C,D,E] with A dropped at 2 gives
              // [B,C,A,D,E]. Moving left inserts first and then removes the old slot, now shifted
              // by one: D from 3 dropped at 1 gives [A,D,B,C,E].
              if (dragindex < hotindex)
              {
                m_EditMenuItems.RemoveAt(dragindex);
                m_EditMenuItems.Insert(hotindex, item);
              }
              else
                if (dragindex > hotindex)
                {
                  m_EditMenuItems.Insert(hotindex, item);
                  m_EditMenuItems.RemoveAt(dragindex + 1);
                }

              if (dirtyselection)
              {
                RecalcLayout();
                SelectMenuItem(item.ID);
                IsModified = true;
              }
            }
          }
          else
            if (drgevent.Effect == DragDropEffects.Copy)
          {
            // don't use hot here, the copy/control key might have been pressed after the fact
            hotindex = ItemIndexFromPoint(PointToClient(new Point(drgevent.X, drgevent.Y)));

            // The copy gets its own hidden submenu, loaded from its copied create-menu record, and
            // is inserted before the target item. It is then selected and the bar is flagged as
            // modified.
            EditMenuItem newItem = item.NewCopyOf();
            if (null != newItem)
            {
              newItem.SubMenu = new SubMenuEditorUserControl();
              newItem.SubMenu.Parent = this;
              newItem.SubMenu.Visible = false;
              this.Controls.Add(newItem.SubMenu);

              newItem.SubMenu.LoadMenu(RuiFile, newItem, newItem.RuiCreateMenu, false);
              m_EditMenuItems.Insert(hotindex, newItem);

              IsModified = true;

              m_TextBoxItem = null;
              RecalcLayout();
              SelectMenuItem(newItem.ID);
            }
          }
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }
    }

    //} *DragDrop on Menubar
  }
}
