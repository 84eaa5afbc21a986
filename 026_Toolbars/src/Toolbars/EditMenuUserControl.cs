/*
 * Shows one level of a menu tree as a vertical list of owner-drawn rows and edits it in place.
 * When a sub-menu row is selected, it opens a child copy of itself beside that row, so deeper
 * levels cascade to the right. Initialize binds a Menu and calls RecalcLayout, which rebuilds
 * m_MenuItems: one row per menu item, plus a trailing add row keyed by AddItemID. Painting, hit
 * testing and selection all read that list. Mouse clicks set m_idShowMenu, the selected row, which
 * drives the context menus, the rename text box and the child control. Each edit writes to the
 * Menu model, sets IsModified on the owning tab and lays the rows out again.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Rhino.UI;
using Rhino.UI.Generic;
using Rhino.UI.Controls;
using Rhino.Runtime;
using Rhino;
using Toolbars.Properties;

namespace Toolbars
{
  /// <summary>
  /// Everything except the rename text box and the two context menus is drawn by OnPaintBackground
  /// and OnPaint.
  /// </summary>
  sealed class EditMenuUserControl : UserControl
  {
    /// <summary>
    /// With no tab, IsModified always reads false and assignments to it are dropped.
    /// </summary>
    public EditMenuUserControl()
    {
      m_tab = null;
      // AllPaintingInWmPaint with OptimizedDoubleBuffer paints the background and foreground into
      // one buffer. ResizeRedraw repaints whenever RecalcLayout changes Width or Height, so the
      // border lines follow the new size.
      SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
      InitializeComponent();
      // Must come after InitializeComponent creates the text box. With AutoSize off,
      // ShowSubMenuTextBox can set its height to match a row.
      textBoxSubMenu.AutoSize = false;
    }

    /// <summary>
    /// ShowSubMenu passes the same tab to every child, so edits at any depth mark the same tab as
    /// modified.
    /// </summary>
    public EditMenuUserControl(RuiFileEditFromMenusTab tab)
    {
      m_tab = tab;
      SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
      InitializeComponent();
      textBoxSubMenu.AutoSize = false;
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // localize ALL the UI elements in this container
      RhinoWindows.WindowsLocalization.WinFormExtensions.LocalizeControl(this);
    }

    /// <summary>
    /// X coordinate from which a click or hover counts as being on a row's drop-down button.
    /// RecalcLayout sets it to one row height in from the right edge.
    /// </summary>
    int m_iDropDownLeftEdge;
    /// <summary>
    /// X coordinate where the top border line stops when it is drawn leftward from the right edge.
    /// Children get 0, so their top border spans the whole width.
    /// </summary>
    int m_xTopEdge;
    readonly RuiFileEditFromMenusTab m_tab;
    /// <summary>
    /// The menu being edited. It may be null, in which case RecalcLayout produces only the add row.
    /// </summary>
    Menu m_menu;
    /// <summary>
    /// Text area of the rows, to the right of the bitmap column.
    /// </summary>
    Rectangle m_rItems = Rectangle.Empty;
    Rectangle m_rBitmapColumn = Rectangle.Empty;

    /// <summary>
    /// Created on first use by ShowSubMenu. It is added to this control's Parent as a sibling, not
    /// as a child of this control.
    /// </summary>
    EditMenuUserControl m_EditMenuUserControl;
    /// <summary>
    /// Null on the top level. ShowSubMenu reads the parent's selection through it.
    /// </summary>
    EditMenuUserControl m_ParentEditMenu;

    /// <summary>
    /// Rows in display order. After RecalcLayout, the last entry is always the add row.
    /// </summary>
    readonly List<EditMenuItem> m_MenuItems = new List<EditMenuItem>();
    /// <summary>
    /// Row under the pointer, outlined when painted. Guid.Empty means none.
    /// </summary>
    Guid m_idHot = Guid.Empty;
    /// <summary>
    /// Selected row. SelectedItem, the edit menu, the add menu and the child control all key off
    /// this id.
    /// </summary>
    Guid m_idShowMenu = Guid.Empty;
    /// <summary>
    /// Row whose sub-menu name is in the text box. It is kept separately so the commit on hide
    /// targets that row even if the selection has moved.
    /// </summary>
    Guid m_idTextBoxItem = Guid.Empty;
    /// <summary>
    /// Where the left button went down. OnMouseMove measures the drag threshold from here.
    /// </summary>
    Point m_MouseDownPoint = Point.Empty;

    bool m_bMouseOverDropDown;

    bool m_bLeftMouseDown;
    bool m_bInDragMode;

    /// <summary>
    /// Clears hot and selected ids so ids from the previously bound menu cannot match any new row.
    /// </summary>
    public void Initialize(Menu menu, int xTopEdge)
    {
      m_idHot = Guid.Empty;
      m_idShowMenu = Guid.Empty;
      m_menu = menu;
      // Clamped so the top border never ends left of the client area.
      m_xTopEdge = Math.Max(ClientRectangle.Left, xTopEdge);
      RecalcLayout(true);
    }

    /// <summary>
    /// Rebuilds every row rectangle from the menu. With bSizeToContent true, the control also
    /// resizes to fit its widest text and all rows; with false, rows take the current width.
    /// Example: row height 20 and add-text width 150 give a starting width of 170. An item whose
    /// text is 100 wide needs 140. A normal item, a separator and a normal item stack to a total
    /// height of 20 + 20 + 10 + 20 = 70.
    /// </summary>
    public void RecalcLayout(bool bSizeToContent)
    {
      // Bitmap column is the client area inset by one pixel, then cut to BitmapColumnWidth. The
      // items area is the rest, inset one more pixel.
      m_rBitmapColumn = this.ClientRectangle;
      m_rBitmapColumn.Inflate(-1, -1);

      m_rItems = m_rBitmapColumn;
      m_rBitmapColumn.Width = BitmapColumnWidth;
      m_rItems.X += m_rBitmapColumn.Width;
      m_rItems.Width -= m_rBitmapColumn.Width;
      m_rItems.Inflate(-1, -1);

      var textFont = Font ?? SystemFonts.DefaultFont;

      // Starts with the add row's text width plus one row height for its icon, so the add row
      // always fits.
      int screenWidth = bSizeToContent
                                ? TextRenderer.MeasureText(AddItemString, textFont).Width + BitmapItemHeight
                                : m_rItems.Width;

      m_MenuItems.Clear();
      Rectangle r = m_rItems;
      r.Height = BitmapItemHeight;
      // Size-to-content replaces this width per item below.
      r.Width = bSizeToContent ? r.Height : m_rItems.Width;

      // Starts at one row height to reserve room for the add row appended after the loop.
      int iTotalMenuItemHeight = BitmapItemHeight;

      if (m_menu != null)
        for (int i = 0; i < m_menu.Count; i++)
        {
          MenuItem menu_item = m_menu.ItemFrom(i);
          if (bSizeToContent)
          {
            // Temporary row built only to get its display string for measuring. Its text width
            // plus two row heights leaves space for the icon and the arrow. Separators have empty
            // text and measure 2 × height.
            EditMenuItem emi = new EditMenuItem(menu_item, r);
            r.Width = TextRenderer.MeasureText(emi.MenusString, textFont).Width + (r.Height * 2);
          }
          // Separators take half a row height.
          r.Height = menu_item.IsSeparator
            ? BitmapItemHeight / 2
            : BitmapItemHeight;
          m_MenuItems.Add(new EditMenuItem(menu_item, r));
          iTotalMenuItemHeight += r.Height;
          r.Y += r.Height;
          // Tracks the widest row so every row can be widened to match.
          if (bSizeToContent && r.Width > screenWidth)
            screenWidth = r.Width;
        }

      // The Width setter only grows, so this brings every row up to screenWidth without shrinking
      // any.
      for (int i = 0; i < m_MenuItems.Count; i++)
        m_MenuItems[i].Width = screenWidth;

      if (bSizeToContent)
      {
        // Resizes the control by the difference, so the items area ends up exactly screenWidth
        // wide. The same is done vertically for the total row height.
        int delta = screenWidth - m_rItems.Width;
        Width += delta;
        m_rItems.Width += delta;

        delta = iTotalMenuItemHeight - m_rItems.Height;
        Height += delta;
        m_rItems.Height += delta;
        m_rBitmapColumn.Height += delta;
      }

      // Taken after any resize above, so the drop-down area follows the new right edge.
      m_iDropDownLeftEdge = ClientRectangle.Right - BitmapItemHeight;
      r.Height = BitmapItemHeight;
      r.Width = m_rItems.Width;
      // The add row goes directly under the last item at r.Y. It has no MenuItem and is identified
      // only by AddItemID.
      m_MenuItems.Add(new EditMenuItem(AddItemID, r));
    }

    /// <summary>
    /// Returns Guid.Empty when the point is above, below or between no rows.
    /// </summary>
    Guid ItemIDFromPoint(Point pt)
    {
      EditMenuItem ii = ItemFromPoint(pt);
      if (null != ii)
        return ii.ID;
      return Guid.Empty;
    }

    /// <summary>
    /// Hit testing uses only Y. A click in the bitmap column or on the border still selects the row
    /// at that height. Rows are stacked without overlap, so at most one matches.
    /// </summary>
    EditMenuItem ItemFromPoint(Point pt)
    {
      for (int i = 0; i < m_MenuItems.Count; i++)
      {
        Rectangle r = m_MenuItems[i].Rect;
        if (pt.Y >= r.Top && pt.Y < r.Bottom)
          return m_MenuItems[i];
      }
      return null;
    }

    /// <summary>
    /// Guid.Empty never matches, so an unset selection always yields null.
    /// </summary>
    EditMenuItem ItemFromID(Guid guid)
    {
      EditMenuItem rc = null;
      if (guid != Guid.Empty)
      {
        for (int i = 0; null == rc && i < m_MenuItems.Count; i++)
        {
          if (m_MenuItems[i].ID == guid)
            rc = m_MenuItems[i];
        }
      }

      return rc;
    }

    /// <summary>
    /// Returns -1 for Guid.Empty or an id no row has, for example after the row was deleted.
    /// </summary>
    int ItemIndexFromID(System.Guid guid)
    {
      int index = -1;
      if (guid != System.Guid.Empty)
      {
        for (int i = 0; -1 == index && i < m_MenuItems.Count; i++)
        {
          if (m_MenuItems[i].ID == guid)
            index = i;
        }
      }

      return index;
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      base.OnPaintBackground(e);
      // Gives the bitmap column the menu colour against the window-coloured rest of the control.
      e.Graphics.FillRectangle(SystemBrushes.Menu, m_rBitmapColumn);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (DesignMode)
      {
        // In design mode, only a red label is drawn.
        e.Graphics.DrawString("EditMenuUserControl", Fonts.NormalFont, System.Drawing.Brushes.Red, 4, 4);
      }
      else
      {
        Graphics g = e.Graphics;
        Pen pen = SystemPens.WindowFrame;
        Font font = Font;
        // Text is left aligned, vertically centred in its row and kept to one line.
        StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Near;
        format.LineAlignment = StringAlignment.Center;
        format.FormatFlags = StringFormatFlags.NoWrap;

        // Saved here and restored after drawing, so the hint change does not outlast this paint.
        var old_text_rendering_hint = g.TextRenderingHint;
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

        // Width and Height are reduced by one so lines drawn at Right and Bottom land inside the
        // client area.
        Rectangle r = ClientRectangle;
        r.Width--;
        r.Height--;

        g.DrawLine(pen, r.Left, r.Top, r.Left, r.Bottom);
        g.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Bottom);
        g.DrawLine(pen, r.Right, r.Bottom, r.Right, r.Top);
        // The top edge runs from the right corner only as far as m_xTopEdge, leaving the part to
        // its left open.
        g.DrawLine(pen, r.Right, r.Top, m_xTopEdge, r.Top);

        Rectangle rDD = Rectangle.Empty;

        // A muted colour blended between control text and control background. Disposed after the
        // loop together with the format.
        Pen separator_pen = new Pen(RhUiUtils.AlphaBlendColors(SystemColors.ControlText, SystemColors.Control,45));
        for (int i = 0; i < m_MenuItems.Count; i++)
        {
          EditMenuItem item = m_MenuItems[i];
          if (null == item)
            continue;

          Rectangle rItem = item.Rect;
          // The row rectangle is widened leftward over the bitmap column. It is used for the hot
          // outline, the selection outline and icon placement.
          rItem.X = m_rBitmapColumn.Left + 1;
          rItem.Width += m_rBitmapColumn.Width - 1;

          // Draw submenu ticker
          if (item.MenuItem != null && item.MenuItem.IsSubMenu && RhUiBitmaps.SubmenuBitmap != null)
          {
            Rectangle rButtonArea = item.Rect;
            // A square at the row's right end, shrunk by half the size difference to centre the
            // arrow bitmap. Example: row height 20 and bitmap width 8 inflate by -6, so the bitmap
            // sits 6 px in.
            rButtonArea.X = rButtonArea.Right - rButtonArea.Height;
            rButtonArea.Width = rButtonArea.Height;
            rButtonArea.Inflate(-((rButtonArea.Width - RhUiBitmaps.SubmenuBitmap.Width) / 2), -((rButtonArea.Height - RhUiBitmaps.SubmenuBitmap.Height) / 2));
            g.DrawImageUnscaled(RhUiBitmaps.SubmenuBitmap, rButtonArea.Location);
          }

          if (item.ID == m_idShowMenu)
          {
            // The selected row's outline is drawn after the loop, so rows painted later cannot
            // cover it.
            rDD = rItem;
            DrawDropDownArrow(g, item);
          }
          else if (item.ID == m_idHot)
          {
            g.DrawRectangle(SystemPens.ControlDarkDark, rItem);
            DrawDropDownArrow(g, item);
          }

          if (item.MenuItem != null && item.MenuItem.IsSeparator)
          {
            Rectangle r2 = item.Rect;
            // Shrinks the row vertically by half its height less two, leaving a thin line near the
            // middle. Example: height 10 gives -4, so the line is drawn 4 px below the row top.
            r2.Inflate(-3, -(r2.Height - 2) / 2);
            g.DrawLine(separator_pen, r2.Left, r2.Top, r2.Right, r2.Top);
          }
          else
          {
            string sItem = item.MenusString;
            if (string.IsNullOrEmpty(sItem))
              sItem = Localization.LocalizeString("empty", 65);

            Rectangle rectangle_for_text = item.Rect;
            rectangle_for_text.Inflate(-2, 0);

            // Gray text for disabled items and for rows with no MenuItem, which includes the add
            // row.
            g.DrawString(sItem, Fonts.NormalFont, (item.MenuItem == null || !item.MenuItem.IsEnabled)
              ? SystemBrushes.GrayText
              : SystemBrushes.WindowText, rectangle_for_text, format);

            // Icons are drawn for the add row and for non-sub-menu items that have a File.
            // Sub-menu rows show only the arrow.
            if (item.MenuItem == null || (!item.MenuItem.IsSubMenu && item.MenuItem.File != null))
            {
              Bitmap bitmap = item.Bitmap;
              if (null != bitmap)
              {
                Rectangle rb = rItem;
                rb.Width = BitmapColumnWidth;
                // Centres the bitmap in a bitmap-column-wide box at the row's left.
                rb.Inflate(-((rb.Width - bitmap.Width)/2), -((rb.Height - bitmap.Height)/2));

                g.DrawImageUnscaled(bitmap, rb.Location);
              }
            }
          }
        }
        if (!rDD.IsEmpty)
          g.DrawRectangle(SystemPens.ControlText, rDD);
        separator_pen.Dispose();
        format.Dispose();
        g.TextRenderingHint = old_text_rendering_hint;
      }
    }

    void DrawDropDownArrow(Graphics g, EditMenuItem item)
    {
      // Only ordinary items get a drop-down button. Sub-menus use the arrow bitmap instead, and
      // separators get nothing.
      if (item != null && item.MenuItem != null && !item.MenuItem.IsSubMenu && !item.MenuItem.IsSeparator)
      {
        Rectangle r = item.Rect;
        r.X = m_iDropDownLeftEdge;
        r.Width = item.Rect.Right - r.X;
        // One pixel taller so the button's bottom edge overlaps the row border.
        r.Height++;

        System.Windows.Forms.VisualStyles.ComboBoxState state = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
        // The button is drawn hot when the cursor, converted to client coordinates, is inside it.
        if (r.Contains(PointToClient(System.Windows.Forms.Cursor.Position)))
          state = System.Windows.Forms.VisualStyles.ComboBoxState.Hot;
        ComboBoxRenderer.DrawDropDownButton(g, r, state);
      }
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);

      // Cancels any pending drag, so re-entering the control with the button still held does not
      // start one.
      m_bLeftMouseDown = false;

      if (Guid.Empty != m_idHot)
      {
        m_idHot = Guid.Empty;
        Refresh();
      }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      // When in the process of dragging, we can get additional
      // MouseMove events firsts because this thread is processing
      // then. So, make sure we aren't already in "Drag" mode.
      if (m_bLeftMouseDown && !m_bInDragMode)
      {
        // A drag starts only once the pointer has moved beyond the tolerance from the mouse-down
        // point, and only with a selected row.
        EditMenuItem item = SelectedItem;
        if (item != null
          && RhUiUtils.Distance(e.Location, m_MouseDownPoint) > RuiSettings.ToolBarGroupDragTol)
        {
          // Need to destroy the textbo
          if (textBoxSubMenu.Visible)
            textBoxSubMenu.Visible = false;
          // The EditMenuItem itself is the drag data. ExtractDragDropData accepts it only where
          // its parent menu is the target's menu, so drops stay within one level. The call returns
          // after the drop ends, so the flags are cleared next.
          DoDragDrop(item, DragDropEffects.Move | DragDropEffects.Copy);

          m_bLeftMouseDown = m_bInDragMode = false;
        }
        // Returns even below the threshold, so hot tracking pauses while the left button is held.
        return;
      }

      Guid idPrevHot = m_idHot;
      // A change of hot row repaints and returns early, skipping the drop-down hover check below.
      m_idHot = ItemIDFromPoint(e.Location);

      if (idPrevHot != m_idHot)
      {
        Refresh();
        return;
      }

      EditMenuItem item_from_point = ItemFromPoint(e.Location);
      if (item_from_point != null && item_from_point.MenuItem != null && !item_from_point.MenuItem.IsSubMenu && !item_from_point.MenuItem.IsSubMenu)
      {
        // Only a crossing of the drop-down edge repaints, not every move within a row.
        bool isOnDropDown = e.X >= m_iDropDownLeftEdge;
        if (m_bMouseOverDropDown != isOnDropDown)
        {
          m_bMouseOverDropDown = isOnDropDown;
          Refresh();
        }
      }
      else
        m_bMouseOverDropDown = false;
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      m_bMouseOverDropDown = false;
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (e.Button == MouseButtons.Left)
        m_bLeftMouseDown = false;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      // The previous selection is kept, so ShowSubMenu runs only when the selection actually
      // changes.
      Guid guid = m_idShowMenu;
      bool bShowDropDown = false;

      if (e.Button == MouseButtons.Right)
      {
        // A right click off every row leaves the selection unchanged.
        Guid guid_from_point = ItemIDFromPoint(e.Location);
        bShowDropDown = (guid_from_point != Guid.Empty);
        if (bShowDropDown)
          m_idShowMenu = guid_from_point;
      }
      else if (e.Button == MouseButtons.Left)
      {
        m_bLeftMouseDown = true;
        m_MouseDownPoint = e.Location;

        // A left click always replaces the selection, with Guid.Empty when it hits no row. A click
        // past the drop-down edge also opens the edit menu.
        m_idShowMenu = ItemIDFromPoint(e.Location);
        bShowDropDown = e.X >= m_iDropDownLeftEdge;
      }

      if (guid != m_idShowMenu)
        ShowSubMenu();
      else
      {
        // Clicking an already selected row with the left button opens the rename box.
        // ShowSubMenuTextBox acts only for sub-menu rows.
        if (e.Button == MouseButtons.Left)
          ShowSubMenuTextBox();
      }

      // The add row opens the add menu at the pointer, but only when a menu is bound.
      if (m_idShowMenu == AddItemID)
      {
        if (null != m_menu)
          contextMenuStripAdd.Show(this, e.Location);
      }
      else if (bShowDropDown)
      {
        EditMenuItem item = SelectedItem;
        if (item != null)
        {
          Point p = e.Location;
          // A left click anchors the edit menu at the row's top-right corner; a right click
          // anchors it at the pointer.
          if (e.Button == MouseButtons.Left)
          {
            p.X = item.Rect.Right;
            p.Y = item.Rect.Top;
          }
          contextMenuStripEdit.Show(this, p);
        }
      }
    }

    void ShowSubMenuTextBox()
    {
      if (m_idShowMenu != AddItemID)
      {
        EditMenuItem item = SelectedItem;
        if (null != item && null != item.MenuItem)
        {
          // The text box covers the row but ends one row height short of the right edge, leaving
          // the sub-menu arrow visible. It is one pixel taller than the row.
          Rectangle r = item.Rect;
          if (null != item.MenuItem && item.MenuItem.IsSubMenu && item.MenuItem.SubMenu != null)
          {
            textBoxSubMenu.Text = item.MenuItem.SubMenu.TextString;
            textBoxSubMenu.Location = r.Location;
            textBoxSubMenu.Size = r.Size;
            textBoxSubMenu.Height++;
            textBoxSubMenu.Width -= BitmapItemHeight;
            textBoxSubMenu.SelectAll();

            // Records which row is being renamed, so textBoxSubMenu_VisibleChanged commits to it
            // later.
            m_idTextBoxItem = item.ID;
            textBoxSubMenu.Visible = true;
            textBoxSubMenu.Focus();
          }
        }
      }
    }

    void ShowSubMenu()
    {
      // The child is created once and reused. Adding it needs a non-null Parent.
      if (null == m_EditMenuUserControl)
      {
        m_EditMenuUserControl = new EditMenuUserControl(m_tab);
        m_EditMenuUserControl.m_ParentEditMenu = this;
        m_EditMenuUserControl.Visible = false;
        Parent.Controls.Add(m_EditMenuUserControl);
      }

      if (m_EditMenuUserControl.Visible)
        m_EditMenuUserControl.Visible = false;
      // Hiding the text box fires textBoxSubMenu_VisibleChanged, which commits any pending rename
      // before the selection's child is rebuilt.
      textBoxSubMenu.Visible = false;

      Rectangle r = Rectangle.Empty;

      EditMenuItem item = null;
      if (m_idShowMenu != AddItemID)
      {
        item = SelectedItem;
        if (null != item && null != item.MenuItem)
          r = item.Rect;
      }

      // True on the top level, or when the parent has a real row, not the add row, selected.
      bool show_submenu_parent_menu_isnt = (null == m_ParentEditMenu || (m_ParentEditMenu.m_idShowMenu != Guid.Empty && m_ParentEditMenu.m_idShowMenu != AddItemID));

      // r is set only for a selected row that has a MenuItem. In practice, a child is shown only
      // when that row is a sub-menu.
      if (!r.IsEmpty
        && ((null == item && show_submenu_parent_menu_isnt) || (null != item && null != item.MenuItem && item.MenuItem.IsSubMenu)))
      {
        if (m_EditMenuUserControl.Visible)
          m_EditMenuUserControl.Visible = false;
        // Converts the row from this control's coordinates to those of the shared parent, where
        // the child lives.
        r = Parent.RectangleToClient(RectangleToScreen(r));

        // The child opens at the row's right edge, top-aligned, at least two bitmap columns wide
        // and one row tall. Initialize then sizes it to its content with a full top border.
        m_EditMenuUserControl.MinimumSize = new Size(BitmapColumnWidth * 2, r.Height);
        m_EditMenuUserControl.Location = new Point(r.Right, r.Top);
        m_EditMenuUserControl.Initialize((null == item || null == item.MenuItem) ? null : item.MenuItem.SubMenu, 0);
        m_EditMenuUserControl.Visible = true;
      }
      Refresh();
    }

    /// <summary>
    /// Writes any non-blank text box text into the selected sub-menu row's item and sub-menu names,
    /// then hides the text box and the child.
    /// </summary>
    internal void PreChangeMenu()
    {
      if (null != textBoxSubMenu)
      {
        EditMenuItem item = SelectedItem;
        if (null != item 
          && null != item.MenuItem 
          && null != item.MenuItem.SubMenu)
        {
          // Trimmed text that is empty leaves the names unchanged.
          string new_subitem_text = textBoxSubMenu.Text.Trim();
          if (!String.IsNullOrEmpty(new_subitem_text))
          {
            IsModified = true;
            item.MenuItem.TextString = new_subitem_text;
            item.MenuItem.SubMenu.TextString = new_subitem_text;
            item.Update();
          }
        }

        if (textBoxSubMenu.Visible)
          textBoxSubMenu.Visible = false;
      }

      if (null != m_EditMenuUserControl && m_EditMenuUserControl.Visible)
        m_EditMenuUserControl.Visible = false;

    }

    /// <summary>
    /// Any visibility change hides the text box and the child. Since the child also runs this
    /// override when hidden, nested levels close in cascade.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (null != textBoxSubMenu && textBoxSubMenu.Visible)
        textBoxSubMenu.Visible = false;

      if (null != m_EditMenuUserControl && m_EditMenuUserControl.Visible)
        m_EditMenuUserControl.Visible = false;
    }

    private void EditMenuUserControl_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (m_idShowMenu != Guid.Empty)
      {
        // '&' moves the selection to the previous row and '(' to the next. Moves past either end
        // are ignored, and the trailing add row can be reached.
        if (e.KeyChar == '&' || e.KeyChar == '(')
        {
          int index = ItemIndexFromID(m_idShowMenu);
          if (index >= 0)
          {
            int newIndex = index + (e.KeyChar == '&' ? -1 : 1);
            if (newIndex >= 0 && newIndex < m_MenuItems.Count)
            {
              m_idShowMenu = m_MenuItems[newIndex].ID;
              ShowSubMenu();
              Refresh();
            }
          }
        }
      }
    }

    private void toolStripMenuItemProperties_Click(object sender, EventArgs e)
    {
      try
      {
        EditMenuItem item = SelectedItem;
        // Only ordinary items in a menu that has a File can be edited, and only an OK result
        // applies the changes.
        if (null != item 
          && null != item.MenuItem 
          && null != m_menu 
          && null != m_menu.File
          && !item.MenuItem.IsSeparator 
          && !item.MenuItem.IsSubMenu
          && DialogResult.OK == EditMenuItemForm.Edit(this, item.MenuItem))
        {
          IsModified = true;
          item.Update();
          var textFont = Font ?? SystemFonts.DefaultFont;
          // Re-lays out only when the edited text no longer fits. Example: text 150 wide in a 20
          // px row needs 190; if the items area is 170, the control regrows.
          if (TextRenderer.MeasureText(item.MenusString, textFont).Width + (item.Rect.Height * 2) > m_rItems.Width)
          {
            RecalcLayout(true);
            Refresh();
          }
        }
      }
      catch (Exception ex) { HostUtils.ExceptionReport(ex); }
    }

    /// <summary>
    /// Shared by the Enabled, Checked and Demand-load toggles; the sender selects which property to
    /// change. itm.Checked holds the value set in contextMenuStripEdit_Opening, so the new value is
    /// its inverse. The property is written only when that differs from the current value. Example:
    /// for an enabled item, Enabled shows checked; a click computes false, which differs from true,
    /// so the item is disabled.
    /// </summary>
    private void toolStripMenuItemCheckState_Click(object sender, EventArgs e)
    {
      ToolStripMenuItem itm = sender as ToolStripMenuItem;
      if (null != itm)
      {
        EditMenuItem item = SelectedItem;
        if (null != item && null != item.MenuItem)
        {
          bool itmcheckState = item.MenuItem.IsChecked;
          if (toolStripMenuItemEnabled.Equals(sender))
            itmcheckState = item.MenuItem.IsEnabled;
          else if (toolStripMenuItemDemandLoad.Equals(sender))
            itmcheckState = item.MenuItem.IsDemandLoadUpdatePlugIn;
          if ((!itm.Checked) != itmcheckState)
          {
            if (toolStripMenuItemEnabled.Equals(sender))
              item.MenuItem.IsEnabled = !itm.Checked;
            else if (toolStripMenuItemDemandLoad.Equals(sender))
              item.MenuItem.IsDemandLoadUpdatePlugIn = !itm.Checked;
            else
              item.MenuItem.IsChecked = (!itm.Checked);
            IsModified = true;
            item.Update();
            Refresh();
          }
        }
      }
    }

    /// <summary>
    /// Shared by the three type entries. Any sender that is neither the radio nor the check entry
    /// means Normal. Nothing changes when the type already matches.
    /// </summary>
    private void toolStripMenuItemRadioType_Click(object sender, EventArgs e)
    {
      ToolStripMenuItem itm = sender as ToolStripMenuItem;
      if (null != itm)
      {
        EditMenuItem item = SelectedItem;
        if (null != item && null != item.MenuItem)
        {
          MenuItem.kItemType itemType = MenuItem.kItemType.Normal;
          if (toolStripMenuItemRadioItem.Equals(sender))
            itemType = MenuItem.kItemType.Radio;
          else if (toolStripMenuItemCheckItem.Equals(sender))
            itemType = MenuItem.kItemType.Check;
          if (itemType != item.MenuItem.ItemType)
          {
            item.MenuItem.ItemType = itemType;
            IsModified = true;
            item.Update();
            Refresh();
          }
        }
      }
    }

    private void toolStripMenuItemDelete_Click(object sender, EventArgs e)
    {
      EditMenuItem item = SelectedItem;
      if (null != item && null != item.MenuItem)
      {
        // The sub-menu wording replaces the item wording for sub-menu rows. No is the default
        // button.
        string title = Localization.LocalizeString("Delete Menu Item", 66);
        string message = Localization.LocalizeString("Deleting a menu item can't be undone.\n\nDelete menu item now?", 67);
        if(item.MenuItem.IsSubMenu)
        {
            title = Localization.LocalizeString("Delete Sub-Menu" ,68);
            message = Localization.LocalizeString("Deleting a sub-menu can't be undone.\n\nDelete sub-menu now?", 69);
        }
        if (DialogResult.Yes == MessageBox.Show(this, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
        {
          // Hides the text box first so its commit runs while the row still exists, and hides the
          // child so it does not keep showing a deleted sub-menu.
          if (null != textBoxSubMenu && textBoxSubMenu.Visible)
            textBoxSubMenu.Visible = false;
          if (null != m_EditMenuUserControl && m_EditMenuUserControl.Visible)
            m_EditMenuUserControl.Visible = false;
          // m_idShowMenu is not cleared here. After re-layout no row has that id, so SelectedItem
          // returns null.
          if (m_menu.DeleteItem(item.MenuItem.ID))
          {
            IsModified = true;
            RecalcLayout(true);
            Refresh();
          }
        }
      }
    }

    /// <summary>
    /// Also handles the add menu's Closed event. It repaints so hover and drop-down states are
    /// redrawn once the popup is gone.
    /// </summary>
    private void contextMenuStripEdit_Closed(object sender, ToolStripDropDownClosedEventArgs e)
    {
      Refresh();
    }

    private void contextMenuStripEdit_MouseEnter(object sender, EventArgs e)
    {
      Refresh();
    }

    /// <summary>
    /// Enables and checks the entries for the selected row just before the menu opens. The toggle
    /// handlers rely on these Checked values as the current state.
    /// </summary>
    private void contextMenuStripEdit_Opening(object sender, CancelEventArgs e)
    {
      EditMenuItem item = SelectedItem;
      toolStripMenuItemProperties.Enabled = item != null &&
        item.MenuItem != null &&
        item.MenuItem.ItemType != MenuItem.kItemType.Separator &&
        !item.MenuItem.IsSubMenu;

      toolStripMenuItemDelete.Enabled = null != item;

      // The add row, sub-menus and separators get every toggle and type entry disabled, with
      // Normal shown as checked.
      if (item == null || item.MenuItem == null || item.MenuItem.IsSubMenu || item.MenuItem.IsSeparator)
      {
        toolStripMenuItemChecked.Enabled = false;
        toolStripMenuItemEnabled.Enabled = false;
        toolStripMenuItemDemandLoad.Enabled = false;
        toolStripMenuItemChecked.Checked = false;
        toolStripMenuItemEnabled.Checked = false;
        toolStripMenuItemDemandLoad.Checked = false;

        toolStripMenuItemNormal.Checked = true;
        toolStripMenuItemNormal.Enabled = false;
        toolStripMenuItemCheckItem.Checked = false;
        toolStripMenuItemCheckItem.Enabled = false;
        toolStripMenuItemRadioItem.Checked = false;
        toolStripMenuItemRadioItem.Enabled = false;
      }
      else
      {
        toolStripMenuItemChecked.Enabled = true;
        toolStripMenuItemEnabled.Enabled = true;
        toolStripMenuItemDemandLoad.Enabled = true;
        toolStripMenuItemNormal.Enabled = true;
        toolStripMenuItemCheckItem.Enabled = true;
        toolStripMenuItemRadioItem.Enabled = true;

        toolStripMenuItemChecked.Checked = item.MenuItem.IsChecked;
        toolStripMenuItemEnabled.Checked = item.MenuItem.IsEnabled;
        toolStripMenuItemDemandLoad.Checked = item.MenuItem.IsDemandLoadUpdatePlugIn;

        toolStripMenuItemCheckItem.Checked = item.MenuItem.ItemType == MenuItem.kItemType.Check;
        toolStripMenuItemRadioItem.Checked = item.MenuItem.ItemType == MenuItem.kItemType.Radio;
        // Normal is checked when neither Check nor Radio is, or when the type is Normal.
        toolStripMenuItemNormal.Checked =
          !toolStripMenuItemCheckItem.Checked
          && !toolStripMenuItemRadioItem.Checked
          || item.MenuItem.ItemType == MenuItem.kItemType.Normal;

        // A dot image marks whichever of the three types is current.
        toolStripMenuItemCheckItem.Image = toolStripMenuItemCheckItem.Checked
          ? Resources.radio_black_dot
          : null;
        toolStripMenuItemRadioItem.Image = toolStripMenuItemRadioItem.Checked
          ? Resources.radio_black_dot
          : null;
        toolStripMenuItemNormal.Image = toolStripMenuItemNormal.Checked
          ? Resources.radio_black_dot
          : null;
      }
    }

    /// <summary>
    /// Inserts a blank item, then has the dialog fill it in. The local object is disposed right
    /// after insertion, so the rest works on the instance fetched back by index. A cancelled dialog
    /// deletes the item again. IsModified is set before the dialog, so a cancelled dialog still
    /// leaves it set.
    /// </summary>
    void AddOrInsertNewMenuItem(int iInsertAt)
    {
      try
      {
        MenuItem menuItem = new MenuItem();
        menuItem.CreateID();
        menuItem.ItemType = MenuItem.kItemType.Normal;
        int index = m_menu.AddItemAtIndex(menuItem, iInsertAt);
        menuItem.Dispose();
        menuItem = m_menu.ItemFrom(index);
        if (menuItem != null)
        {
          IsModified = true;
          if (DialogResult.OK == EditMenuItemForm.Edit(this, menuItem))
          {
            if (null != m_EditMenuUserControl && m_EditMenuUserControl.Visible)
              m_EditMenuUserControl.Visible = false;
            if (textBoxSubMenu.Visible)
              textBoxSubMenu.Visible = false;
            // Selects the new item, so the next click on it opens its drop-down.
            m_idShowMenu = menuItem.ID;
            RecalcLayout(true);
          }
          else
          {
            if (m_menu.DeleteItem(index))
              IsModified = true;
          }
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    private void toolStripMenuItemMenuItem_Click(object sender, EventArgs e)
    {
      // Used by the add menu; -1 is passed as the position.
      AddOrInsertNewMenuItem(-1);
    }

    private void toolStripMenuItemInsertMenuItem_Click(object sender, EventArgs e)
    {
      EditMenuItem item = SelectedItem;
      if (null != item && null != item.MenuItem)
      {
        // Inserts at the selected row's position in the menu.
        AddOrInsertNewMenuItem(m_menu.IndexOf(item.MenuItem.ID));
      }
    }

    /// <summary>
    /// Separators need no dialog. On success, the selection moves to the add row, and the local
    /// object is disposed either way.
    /// </summary>
    void AddOrInsertNewSeparator(int iInsertAt)
    {
      try
      {
        if (null != m_menu)
        {
          MenuItem menuItem = new MenuItem();
          menuItem.CreateID();
          menuItem.ItemType = MenuItem.kItemType.Separator;
          if (m_menu.AddItemAtIndex(menuItem, iInsertAt) >= 0)
          {
            IsModified = true;
            if (null != m_EditMenuUserControl && m_EditMenuUserControl.Visible)
              m_EditMenuUserControl.Visible = false;
            if (textBoxSubMenu.Visible)
              textBoxSubMenu.Visible = false;
            m_idShowMenu = AddItemID;
            RecalcLayout(true);
          }
          menuItem.Dispose();
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    private void toolStripMenuItemSeparator_Click(object sender, EventArgs e)
    {
      AddOrInsertNewSeparator(-1);
    }

    private void toolStripMenuItemInsertSeparator_Click(object sender, EventArgs e)
    {
      EditMenuItem item = SelectedItem;
      if (null != item && null != item.MenuItem)
      {
        AddOrInsertNewSeparator(m_menu.IndexOf(item.MenuItem.ID));
      }

    }

    /// <summary>
    /// The item gets a unique name derived from the localized "Sub menu". Its sub-menu gets the
    /// same text, and ShowSubMenu opens the child for it at once.
    /// </summary>
    void AddOrInsertNewSubMenu(int iInsertAt)
    {
      try
      {
        if (null != m_menu)
        {
          MenuItem menuItem = new MenuItem();
          menuItem.CreateID();
          menuItem.TextString = m_menu.NewItemName(Localization.LocalizeString("Sub menu", 70));
          menuItem.ItemType = MenuItem.kItemType.Normal;
          Menu submenu = new Menu();
          submenu.CreateID();
          submenu.TextString =  menuItem.TextString;
          menuItem.SubMenu = submenu;

          int index = m_menu.AddItemAtIndex(menuItem, iInsertAt);
          menuItem.Dispose();
          menuItem = m_menu.ItemFrom(index);
          if (menuItem != null)
          {
            IsModified = true;
            if (null != m_EditMenuUserControl && m_EditMenuUserControl.Visible)
              m_EditMenuUserControl.Visible = false;
            if (textBoxSubMenu.Visible)
              textBoxSubMenu.Visible = false;
            m_idShowMenu = menuItem.ID;
            RecalcLayout(true);
            ShowSubMenu();
          }
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    private void toolStripMenuItemSubMenu_Click(object sender, EventArgs e)
    {
      AddOrInsertNewSubMenu(-1);
    }

    private void toolStripMenuItemInsertSubMenu_Click(object sender, EventArgs e)
    {
      EditMenuItem item = SelectedItem;
      if (null != item && null != item.MenuItem)
      {
        AddOrInsertNewSubMenu(m_menu.IndexOf(item.MenuItem.ID));
      }
    }

    /// <summary>
    /// Small bitmap width plus 4 px padding. Example: 16 gives a 20 px column.
    /// </summary>
    public int BitmapColumnWidth { get { return BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Small).Width + 4; } }
    /// <summary>
    /// The taller of the text box's preferred height and the bitmap height plus 2. Example: a 16 px
    /// bitmap gives 18; with a text box at 20, rows are 20 tall.
    /// </summary>
    public int BitmapItemHeight { get { return Math.Max(textBoxSubMenu.PreferredHeight, BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Small).Height + 2); } }
    /// <summary>
    /// A new Guid is built on every call, but it is always equal. The add row's EditMenuItem stores
    /// it as its id.
    /// </summary>
    public static Guid AddItemID { get { return new Guid("{B9A6129B-A048-413d-BEAE-F82AB3A8AF42}"); } }
    public static string AddItemString { get { return Localization.LocalizeString("Click here to add a new item",71); } }
    /// <summary>
    /// Looked up on every access, so it returns null once the selected row is gone after a
    /// relayout.
    /// </summary>
    EditMenuItem SelectedItem { get { return ItemFromID(m_idShowMenu); } }
    EditMenuItem TextBoxItem { get { return ItemFromID(m_idTextBoxItem); } }
    /// <summary>
    /// Reads and writes the owning tab's flag. Without a tab, reads are false and writes do
    /// nothing.
    /// </summary>
    public bool IsModified { get { return null != m_tab && m_tab.IsModified; } set { if (null != m_tab) m_tab.IsModified = value; } }

    private void contextMenuStripAdd_Opening(object sender, CancelEventArgs e)
    {
      
    }

    private void textBoxSubMenu_Leave(object sender, EventArgs e)
    {
    }

    #region Drag and drop

    /// <summary>
    /// Returns the dragged row only if its item's parent menu has this control's menu id, so drags
    /// between levels are rejected as not present.
    /// </summary>
    EditMenuItem ExtractDragDropData(DragEventArgs e)
    {
      EditMenuItem mi = e.Data.GetData(typeof(EditMenuItem)) as EditMenuItem;
      if (null != mi
        && null != mi.MenuItem
        && null != mi.MenuItem.ParentItem
        && mi.MenuItem.ParentItem.ID == m_menu.ID)
        return mi;
      
      return null;
    }

    private void EditMenuUserControl_DragDrop(object sender, DragEventArgs e)
    {
      try
      {
        // The drag has ended, so the mouse flags are reset before anything else.
        m_bInDragMode = m_bLeftMouseDown = false;

        EditMenuItem mi = ExtractDragDropData(e);
        if (mi != null)
        {
          EditMenuItem hit = ItemFromPoint(PointToClient(new Point(e.X, e.Y)));
          // Moves need at least two items. Dropping onto the dragged row itself does nothing.
          if (e.Effect == DragDropEffects.Move && m_menu.Count > 1)
          {
            if (hit == null || hit.ID != mi.ID)
            {
              int idx = -1;
              // A drop on the add row or below all rows moves the item to Count, the end;
              // otherwise it moves to the hit row's index.
              if (hit == null || hit.MenuItem == null)
                idx = m_menu.MoveItemToIndex(m_menu.IndexOf(mi.MenuItem.ID), m_menu.Count);
              else
                idx = m_menu.MoveItemToIndex(m_menu.IndexOf(mi.MenuItem.ID), m_menu.IndexOf(hit.MenuItem.ID));

              if (idx >= 0)
              {
                IsModified = true;
                RecalcLayout(true);
                Refresh();
              }
            }
          }
          else if (e.Effect == DragDropEffects.Copy)
          {
            // A copy gets a new id so it does not collide with the original in the same menu.
            MenuItem newitem = mi.MenuItem.Clone();
            newitem.CreateID();
            if (newitem.SubMenu != null)
            {
              // kind-of messy, until real Guid remapping occurs - I don't feel
              // like hand-crafting this at the moment since there is no deep copy
              // operator - but we should rebuild the stack - so hand crafting the
              // (potentially):
              //
              //    * submenu
              //    * items
              //    * submenu item submenu
              //
              // will all have new Guid identities.
              //
              List<Menu> g_menus = new List<Menu>();
              // The list grows while it is walked by index, so sub-menus nested at any depth get
              // fresh ids along with all their items.
              g_menus.Add(newitem.SubMenu);
              for (int i = 0; i < g_menus.Count; i++)
              {
                g_menus[i].CreateID();
                foreach (MenuItem submenuitem in g_menus[i])
                {
                  submenuitem.CreateID();
                  if (submenuitem.SubMenu != null)
                    g_menus.Add(submenuitem.SubMenu);
                }
              }
            }
            // A unique name based on the original's, so the copy can be told apart.
            newitem.TextString = m_menu.NewItemName(mi.MenuItem.TextString);
            // A copy goes before the hit row, or is appended (-1) when dropped on the add row or
            // empty space.
            if (m_menu.AddItemAtIndex(newitem, hit == null || hit.MenuItem == null ? -1 : m_menu.IndexOf(hit.MenuItem.ID)) >= 0)
            {
              IsModified = true;
              RecalcLayout(true);
              Refresh();
            }
          }
        }
      }
      catch ( Exception ex )
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    private void EditMenuUserControl_DragOver(object sender, DragEventArgs e)
    {
      // Mirrors the checks in DragDrop: Copy when Ctrl is held, Move only with at least two items,
      // otherwise None.
      e.Effect = DragDropEffects.None;
      EditMenuItem mi = ExtractDragDropData(e);
      if (mi != null)
      {
        // Ctrl key held down
        if (8 == (e.KeyState & 8))
        {
          e.Effect = DragDropEffects.Copy;
          return;
        }
        if (m_menu.Count > 1)
          e.Effect = DragDropEffects.Move;
      }
    }

    private void EditMenuUserControl_GiveFeedback(object sender, GiveFeedbackEventArgs e)
    {
    }
    #endregion

    /// <summary>
    /// Every path that hides the text box commits the rename here. Escape empties the text first,
    /// so nothing is committed in that case. The text and row id are then cleared for the next
    /// edit.
    /// </summary>
    private void textBoxSubMenu_VisibleChanged(object sender, EventArgs e)
    {
      if (!textBoxSubMenu.Visible)
      {
        EditMenuItem item = TextBoxItem;
        if ( null != item 
          && null != item.MenuItem 
          && null != item.MenuItem.SubMenu)
        {
          string menu_item_text = textBoxSubMenu.Text.Trim();
          if (!String.IsNullOrEmpty(menu_item_text))
          {
            IsModified = true;
            item.MenuItem.TextString = menu_item_text;
            item.MenuItem.SubMenu.TextString = menu_item_text;
            item.Update();
          }
        }
        textBoxSubMenu.Text = String.Empty;
        m_idTextBoxItem = Guid.Empty;
      }
    }

    private void textBoxSubMenu_KeyDown(object sender, KeyEventArgs e)
    {
      // Return commits without closing the box, then selects the text so further typing replaces
      // it. Multiline with AcceptsReturn lets Return reach this handler.
      if (e.KeyCode == Keys.Return)
      {
        // supressing the key press helps with text edits in Rhino like the command line at the bottom.
        e.SuppressKeyPress = true;
        EditMenuItem item = SelectedItem;
        if (null != item && null != item.MenuItem)
        {
          string menu_item_text = textBoxSubMenu.Text.Trim();
          if (!String.IsNullOrEmpty(menu_item_text))
          {
            IsModified = true;
            item.MenuItem.TextString = menu_item_text;
            item.MenuItem.SubMenu.TextString = menu_item_text;
            item.Update();
            textBoxSubMenu.SelectAll();
          }
        }
      }
      else if (e.KeyCode == Keys.Escape)
      {
        // The text is cleared before hiding, so the commit in textBoxSubMenu_VisibleChanged finds
        // it empty and changes nothing.
        m_idTextBoxItem = Guid.Empty;
        textBoxSubMenu.Text = String.Empty;
        textBoxSubMenu.Visible = false;
      }
    }

    /// <summary>
    /// Builds the rename text box, the edit menu and the add menu, and wires their events. The
    /// three state toggles share one click handler, as do the three type entries. Both popups share
    /// one Closed handler. AllowDrop enables the drag events used for reordering.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.textBoxSubMenu = new System.Windows.Forms.TextBox();
      this.contextMenuStripEdit = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemEnabled = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemChecked = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemDemandLoad = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemNormal = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemRadioItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemCheckItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemProperties = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemInsert = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemInsertMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemInsertSeparator = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemInsertSubMenu = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStripAdd = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemSeparator = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemSubMenu = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStripEdit.SuspendLayout();
      this.contextMenuStripAdd.SuspendLayout();
      this.SuspendLayout();
      // 
      // textBoxSubMenu
      // 
      this.textBoxSubMenu.AcceptsReturn = true;
      this.textBoxSubMenu.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.textBoxSubMenu.Location = new System.Drawing.Point(11, 56);
      this.textBoxSubMenu.Multiline = true;
      this.textBoxSubMenu.Name = "textBoxSubMenu";
      this.textBoxSubMenu.Size = new System.Drawing.Size(100, 20);
      this.textBoxSubMenu.TabIndex = 0;
      this.textBoxSubMenu.TabStop = false;
      this.textBoxSubMenu.Visible = false;
      this.textBoxSubMenu.WordWrap = false;
      this.textBoxSubMenu.VisibleChanged += new System.EventHandler(this.textBoxSubMenu_VisibleChanged);
      this.textBoxSubMenu.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSubMenu_KeyDown);
      this.textBoxSubMenu.Leave += new System.EventHandler(this.textBoxSubMenu_Leave);
      // 
      // contextMenuStripEdit
      // 
      this.contextMenuStripEdit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemEnabled,
            this.toolStripMenuItemChecked,
            this.toolStripMenuItemDemandLoad,
            this.toolStripSeparator3,
            this.toolStripMenuItemNormal,
            this.toolStripMenuItemRadioItem,
            this.toolStripMenuItemCheckItem,
            this.toolStripSeparator1,
            this.toolStripMenuItemProperties,
            this.toolStripSeparator2,
            this.toolStripMenuItemDelete,
            this.toolStripSeparator4,
            this.toolStripMenuItemInsert});
      this.contextMenuStripEdit.Name = "contextMenuStrip1";
      this.contextMenuStripEdit.Size = new System.Drawing.Size(315, 248);
      this.contextMenuStripEdit.Text = "Properties...";
      this.contextMenuStripEdit.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.contextMenuStripEdit_Closed);
      this.contextMenuStripEdit.MouseEnter += new System.EventHandler(this.contextMenuStripEdit_MouseEnter);
      this.contextMenuStripEdit.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripEdit_Opening);
      // 
      // toolStripMenuItemEnabled
      // 
      this.toolStripMenuItemEnabled.Name = "toolStripMenuItemEnabled";
      this.toolStripMenuItemEnabled.Size = new System.Drawing.Size(314, 22);
      this.toolStripMenuItemEnabled.Text = "Enabled";
      this.toolStripMenuItemEnabled.Click += new System.EventHandler(this.toolStripMenuItemCheckState_Click);
      // 
      // toolStripMenuItemChecked
      // 
      this.toolStripMenuItemChecked.Name = "toolStripMenuItemChecked";
      this.toolStripMenuItemChecked.Size = new System.Drawing.Size(314, 22);
      this.toolStripMenuItemChecked.Text = "Checked";
      this.toolStripMenuItemChecked.Click += new System.EventHandler(this.toolStripMenuItemCheckState_Click);
      // 
      // toolStripMenuItemDemandLoad
      // 
      this.toolStripMenuItemDemandLoad.Name = "toolStripMenuItemDemandLoad";
      this.toolStripMenuItemDemandLoad.Size = new System.Drawing.Size(314, 22);
      this.toolStripMenuItemDemandLoad.Text = "Demand load plug-in to handle menu update";
      this.toolStripMenuItemDemandLoad.Click += new System.EventHandler(this.toolStripMenuItemCheckState_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(311, 6);
      // 
      // toolStripMenuItemNormal
      // 
      this.toolStripMenuItemNormal.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemNormal.Name = "toolStripMenuItemNormal";
      this.toolStripMenuItemNormal.Size = new System.Drawing.Size(314, 22);
      this.toolStripMenuItemNormal.Text = "Normal item";
      this.toolStripMenuItemNormal.Click += new System.EventHandler(this.toolStripMenuItemRadioType_Click);
      // 
      // toolStripMenuItemRadioItem
      // 
      this.toolStripMenuItemRadioItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemRadioItem.Name = "toolStripMenuItemRadioItem";
      this.toolStripMenuItemRadioItem.Size = new System.Drawing.Size(314, 22);
      this.toolStripMenuItemRadioItem.Text = "Radio item";
      this.toolStripMenuItemRadioItem.Click += new System.EventHandler(this.toolStripMenuItemRadioType_Click);
      // 
      // toolStripMenuItemCheckItem
      // 
      this.toolStripMenuItemCheckItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemCheckItem.Name = "toolStripMenuItemCheckItem";
      this.toolStripMenuItemCheckItem.Size = new System.Drawing.Size(314, 22);
      this.toolStripMenuItemCheckItem.Text = "Check item";
      this.toolStripMenuItemCheckItem.Click += new System.EventHandler(this.toolStripMenuItemRadioType_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(311, 6);
      // 
      // toolStripMenuItemProperties
      // 
      this.toolStripMenuItemProperties.Image = global::Toolbars.Properties.Resources.properties;
      this.toolStripMenuItemProperties.Name = "toolStripMenuItemProperties";
      this.toolStripMenuItemProperties.Size = new System.Drawing.Size(314, 22);
      this.toolStripMenuItemProperties.Text = "Item Properties...";
      this.toolStripMenuItemProperties.Click += new System.EventHandler(this.toolStripMenuItemProperties_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(311, 6);
      // 
      // toolStripMenuItemDelete
      // 
      this.toolStripMenuItemDelete.Image = global::Toolbars.Properties.Resources.menu_delete;
      this.toolStripMenuItemDelete.Name = "toolStripMenuItemDelete";
      this.toolStripMenuItemDelete.Size = new System.Drawing.Size(314, 22);
      this.toolStripMenuItemDelete.Text = "Delete Item";
      this.toolStripMenuItemDelete.Click += new System.EventHandler(this.toolStripMenuItemDelete_Click);
      // 
      // toolStripSeparator4
      // 
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      this.toolStripSeparator4.Size = new System.Drawing.Size(311, 6);
      // 
      // toolStripMenuItemInsert
      // 
      this.toolStripMenuItemInsert.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemInsertMenuItem,
            this.toolStripMenuItemInsertSeparator,
            this.toolStripMenuItemInsertSubMenu});
      this.toolStripMenuItemInsert.Name = "toolStripMenuItemInsert";
      this.toolStripMenuItemInsert.Size = new System.Drawing.Size(314, 22);
      this.toolStripMenuItemInsert.Text = "Insert";
      // 
      // toolStripMenuItemInsertMenuItem
      // 
      this.toolStripMenuItemInsertMenuItem.Image = global::Toolbars.Properties.Resources.add_menu;
      this.toolStripMenuItemInsertMenuItem.Name = "toolStripMenuItemInsertMenuItem";
      this.toolStripMenuItemInsertMenuItem.Size = new System.Drawing.Size(132, 22);
      this.toolStripMenuItemInsertMenuItem.Text = "Menu item";
      this.toolStripMenuItemInsertMenuItem.Click += new System.EventHandler(this.toolStripMenuItemInsertMenuItem_Click);
      // 
      // toolStripMenuItemInsertSeparator
      // 
      this.toolStripMenuItemInsertSeparator.Image = global::Toolbars.Properties.Resources.menu_separator;
      this.toolStripMenuItemInsertSeparator.Name = "toolStripMenuItemInsertSeparator";
      this.toolStripMenuItemInsertSeparator.Size = new System.Drawing.Size(132, 22);
      this.toolStripMenuItemInsertSeparator.Text = "Separator";
      this.toolStripMenuItemInsertSeparator.Click += new System.EventHandler(this.toolStripMenuItemInsertSeparator_Click);
      // 
      // toolStripMenuItemInsertSubMenu
      // 
      this.toolStripMenuItemInsertSubMenu.Image = global::Toolbars.Properties.Resources.menu_add_sub;
      this.toolStripMenuItemInsertSubMenu.Name = "toolStripMenuItemInsertSubMenu";
      this.toolStripMenuItemInsertSubMenu.Size = new System.Drawing.Size(132, 22);
      this.toolStripMenuItemInsertSubMenu.Text = "Sub menu";
      this.toolStripMenuItemInsertSubMenu.Click += new System.EventHandler(this.toolStripMenuItemInsertSubMenu_Click);
      // 
      // contextMenuStripAdd
      // 
      this.contextMenuStripAdd.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemMenuItem,
            this.toolStripMenuItemSeparator,
            this.toolStripMenuItemSubMenu});
      this.contextMenuStripAdd.Name = "contextMenuStripAdd";
      this.contextMenuStripAdd.Size = new System.Drawing.Size(133, 70);
      this.contextMenuStripAdd.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.contextMenuStripEdit_Closed);
      this.contextMenuStripAdd.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripAdd_Opening);
      // 
      // toolStripMenuItemMenuItem
      // 
      this.toolStripMenuItemMenuItem.Image = global::Toolbars.Properties.Resources.add_menu;
      this.toolStripMenuItemMenuItem.Name = "toolStripMenuItemMenuItem";
      this.toolStripMenuItemMenuItem.Size = new System.Drawing.Size(132, 22);
      this.toolStripMenuItemMenuItem.Text = "Menu item";
      this.toolStripMenuItemMenuItem.Click += new System.EventHandler(this.toolStripMenuItemMenuItem_Click);
      // 
      // toolStripMenuItemSeparator
      // 
      this.toolStripMenuItemSeparator.Image = global::Toolbars.Properties.Resources.menu_separator;
      this.toolStripMenuItemSeparator.Name = "toolStripMenuItemSeparator";
      this.toolStripMenuItemSeparator.Size = new System.Drawing.Size(132, 22);
      this.toolStripMenuItemSeparator.Text = "Separator";
      this.toolStripMenuItemSeparator.Click += new System.EventHandler(this.toolStripMenuItemSeparator_Click);
      // 
      // toolStripMenuItemSubMenu
      // 
      this.toolStripMenuItemSubMenu.Image = global::Toolbars.Properties.Resources.menu_add_sub;
      this.toolStripMenuItemSubMenu.Name = "toolStripMenuItemSubMenu";
      this.toolStripMenuItemSubMenu.Size = new System.Drawing.Size(132, 22);
      this.toolStripMenuItemSubMenu.Text = "Sub menu";
      this.toolStripMenuItemSubMenu.Click += new System.EventHandler(this.toolStripMenuItemSubMenu_Click);
      // 
      // EditMenuUserControl
      // 
      this.AllowDrop = true;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.Controls.Add(this.textBoxSubMenu);
      this.Name = "EditMenuUserControl";
      this.DragOver += new System.Windows.Forms.DragEventHandler(this.EditMenuUserControl_DragOver);
      this.DragDrop += new System.Windows.Forms.DragEventHandler(this.EditMenuUserControl_DragDrop);
      this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.EditMenuUserControl_KeyPress);
      this.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.EditMenuUserControl_GiveFeedback);
      this.contextMenuStripEdit.ResumeLayout(false);
      this.contextMenuStripAdd.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    protected override void Dispose(bool disposing)
    {
      // The container holds the two context menus. The text box is in Controls and goes with the
      // base disposal.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    private System.ComponentModel.IContainer components;
    private TextBox textBoxSubMenu;
    private ContextMenuStrip contextMenuStripEdit;
    private ToolStripMenuItem toolStripMenuItemProperties;
    private ToolStripMenuItem toolStripMenuItemDelete;
    private ContextMenuStrip contextMenuStripAdd;
    private ToolStripMenuItem toolStripMenuItemMenuItem;
    private ToolStripMenuItem toolStripMenuItemSeparator;
    private ToolStripMenuItem toolStripMenuItemSubMenu;
    private ToolStripMenuItem toolStripMenuItemEnabled;
    private ToolStripMenuItem toolStripMenuItemChecked;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripMenuItem toolStripMenuItemRadioItem;
    private ToolStripMenuItem toolStripMenuItemCheckItem;
    private ToolStripMenuItem toolStripMenuItemNormal;
    private ToolStripMenuItem toolStripMenuItemDemandLoad;
    private ToolStripMenuItem toolStripMenuItemInsert;
    private ToolStripMenuItem toolStripMenuItemInsertMenuItem;
    private ToolStripMenuItem toolStripMenuItemInsertSeparator;
    private ToolStripMenuItem toolStripMenuItemInsertSubMenu;
    private ToolStripSeparator toolStripSeparator4;

      #region EditMenuItem (class for menu rows)
    /// <summary>
    /// One row: either a menu item or the add row, which has only an id. It holds the row rectangle
    /// plus a cached display string and bitmap.
    /// </summary>
    class EditMenuItem
    {
      Rectangle m_r;
      readonly MenuItem m_menu_item;
      Bitmap m_bitmap;
      string m_string;
      /// <summary>
      /// Set only for the add row. Other rows take their id from the menu item.
      /// </summary>
      readonly Guid m_id = Guid.Empty;

      public EditMenuItem(MenuItem mi, Rectangle r)
      {
        m_menu_item = mi;
        m_r = r;
        SetString();
      }

      public EditMenuItem(Guid id, Rectangle r)
      {
        m_menu_item = null;
        m_id = id;
        m_r = r;
        SetString();
      }

      /// <summary>
      /// Rebuilds the string and drops the cached bitmap after an edit, so the next paint reflects
      /// it. Does nothing for the add row.
      /// </summary>
      public void Update()
      {
        if (null != MenuItem)
        {
          SetString();
          m_bitmap = null;
        }
      }

      public Guid ID
      {
        get
        {
          if (Guid.Empty != m_id)
            return m_id;
          if (null != m_menu_item)
            return m_menu_item.ID;
          return Guid.Empty;
        }
      }

      public Rectangle Rect { get { return m_r; } }
      public MenuItem MenuItem { get { return m_menu_item; } }
      /// <summary>
      /// Grows only. Example: with width 140, setting 170 gives 170, while setting 100 keeps 140.
      /// </summary>
      public int Width { get { return m_r.Width; } set { m_r.Width = Math.Max(m_r.Width, value); } }

      public string MenusString
      {
        get
        {
          // The add row always shows the localized prompt instead of its cached string.
          return ID == AddItemID ? AddItemString : m_string;
        }
      }

      public Bitmap Bitmap
      {
        get
        {
          // Sub-menus and separators return null. Check and radio items use fixed resources.
          // Normal items use their cached bitmap at the DPI-scaled small size, kept until Update
          // clears it.
          if (ID == AddItemID)
            return Toolbars.Properties.Resources.add;

          if (null != MenuItem && !MenuItem.IsSubMenu)
          {
            if (null == m_bitmap)
            {
              Toolbars.MenuItem.kItemType kt = MenuItem.ItemType;
              if (kt == Toolbars.MenuItem.kItemType.Check)
                m_bitmap = Toolbars.Properties.Resources.menu_check_black_simple;
              else if (kt == Toolbars.MenuItem.kItemType.Radio)
                m_bitmap = Toolbars.Properties.Resources.radio_black_dot;
              else if (kt == Toolbars.MenuItem.kItemType.Normal)
              {
                var size = RhInteropServices.ScaleSizeForDpi(BitmapCollection.SmallBitmapSize);
                m_bitmap = m_menu_item.CachedBitmap(size);
              }
            }
            return m_bitmap;
          }
          return null;
        }
      }

      /// <summary>
      /// Sub-menus show the sub-menu text, then the item text, then a localized "empty". Ordinary
      /// items show their macro's menu text, then the item text, then "empty". Separators and the
      /// add row keep an empty string.
      /// </summary>
      void SetString()
      {
        m_string = string.Empty;

        if (null != MenuItem)
        {
          if (MenuItem.IsSubMenu)
          {
            if (MenuItem.SubMenu != null)
              m_string = MenuItem.SubMenu.TextString;
            if (string.IsNullOrEmpty(m_string))
              m_string = MenuItem.TextString;
            if (string.IsNullOrEmpty(m_string))
              m_string = Localization.LocalizeString("empty", 72);
          }
          else if (!MenuItem.IsSeparator)
          {
            Macro macro = null == MenuItem ? null : MenuItem.Macro;
            if (null != macro)
              m_string = macro.MenuTextString;
            if (string.IsNullOrEmpty(m_string))
              m_string = MenuItem.TextString;
            if (string.IsNullOrEmpty(m_string))
              m_string = Localization.LocalizeString("empty", 73);
          }
        }
      }
    }
    #endregion
  }
}
