/*
 * Edits the top-level menus of a RuiFile as a hand-drawn menu bar. RecalcLayout builds one
 * MenuBarItem rectangle per menu plus a trailing "add" item; the paint code draws these and the
 * mouse handlers hit-test them. Clicking an item selects it (m_idShowMenu) and opens an
 * EditMenuUserControl beneath it, and clicking the selected item again opens an inline TextBox;
 * hiding that TextBox commits a rename or a new menu. The context menu inserts or deletes menus,
 * and drag and drop moves or copies them within the bar. Every edit sets IsModified, and OnApply
 * then rebuilds the live menus in the host window. Initialize must supply the file before the
 * mouse handlers do anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Rhino;
using Rhino.UI.Controls;
using Toolbars.InteropWrappers;

namespace Toolbars
{
  internal class RuiFileEditFromMenusTab : UserControl
  {
    /// <summary>
    /// Double buffering with all painting in WM_PAINT keeps the redraws triggered by hover changes
    /// from flickering.
    /// </summary>
    public RuiFileEditFromMenusTab()
    {
      IsModified = false;
      
      //
      // used to draw in the paint events
      this.SetStyle( ControlStyles.UserPaint
                     | ControlStyles.ResizeRedraw
                     | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.OptimizedDoubleBuffer, true);

      InitializeComponent();
      // With AutoSize off, ShowMenuTextBox can set the TextBox height to fit inside an item
      // rectangle instead of the font-driven single-line height.
      textBoxMenu.AutoSize = false;
    }

    /// <summary>
    /// Stores the file and lays out the bar under a wait cursor. Exceptions are reported to the
    /// host rather than rethrown, and the cursor reset after the try/catch runs either way.
    /// </summary>
    public void Initialize(RuiFile file )
    {
      try {
        System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
        this.Cursor = Cursors.WaitCursor;

        m_RuiFile = file;

        RecalcLayout();
      }
      catch( System.Exception e) {
        Rhino.Runtime.HostUtils.ExceptionReport(e);
      }

      System.Windows.Forms.Cursor.Current = Cursors.Default;
      this.Cursor = this.DefaultCursor;
    }

    /// <summary>
    /// Only runs when something was edited and the file has at least one menu. The first pass
    /// removes each menu's current entry from its parent HMENU by position, and the second pass
    /// builds it again. The menu bar is redrawn only if either pass reported a change.
    /// </summary>
    public void OnApply()
    {
      try
      {
        if (IsModified && m_RuiFile != null && m_RuiFile.Menus.Count > 0)
        {
          bool madeChange = false;
          //Walk the menu structure to delete old menus
          foreach (Menu menu in m_RuiFile.Menus)
          {
            IntPtr parent;
            int subMenuIndex;
            //DeleteMenu will not return zero if there was a menu to be deleted
            if (menu.ParentHMenuAndSubMenuIndex(out parent, out subMenuIndex)
              && 0 < RhInteropServices.DeleteMenu(parent, (uint)subMenuIndex, RhInteropServices.MF.BYPOSITION))
            {
              madeChange = true;
            }
          }

          // Populate asks each child to create the menu
          foreach (Menu menu in m_RuiFile.Menus)
          {
            if (menu.CreateMenu())
            {
              madeChange = true;
            }
          }

          if (madeChange)
          {
            //This won't fix the 'partner' rhino icon in the upper left corner if we add the first menu or remove the only menu.
            RhInteropServices.DrawMenuBar(RuiUtilities.MainMenu());
          }
        }
      }
      catch(System.Exception e) {
        Rhino.Runtime.HostUtils.ExceptionReport(e);
      }
    }

    /// <summary>
    /// Lays out items left to right. The strip is MenuBarHeight + 4 tall, and items sit 2 pixels
    /// below its top. Each menu item is its text width plus one item height wide, so with a height
    /// of 24 and text 40 wide the item is 64 wide and the next starts 64 further right. The add
    /// item follows a 2-pixel gap with two heights of padding. If nothing is selected, the first
    /// menu, or the add item when there are no menus, becomes the selection.
    /// </summary>
    public void RecalcLayout()
    {
      m_MenuBarItems.Clear();
      m_rMenuBar = ClientRectangle;
      m_rMenuBar.Height = MenuBarHeight + 4;
      Rectangle r = ClientRectangle;
      r.Y += 2;
      r.Height = MenuBarHeight;
      Font font = this.Font ?? System.Drawing.SystemFonts.DefaultFont;
      if( File != null ) {
        r.Width = 150;
        for( int i=0; i<File.Menus.Count; i++ ) {
          Menu menu = File.Menus.Item(i);
          if( m_idShowMenu == Guid.Empty )
            m_idShowMenu = menu.ID;
          string name = menu.TextString;
          if( string.IsNullOrEmpty(name) )
            name = Rhino.UI.Localization.LocalizeString("empty", 173);
          r.Width = TextRenderer.MeasureText(name, font).Width + r.Height;
          m_MenuBarItems.Add(new MenuBarItem(menu,r));
          r.X += r.Width;
        }
        if( m_idShowMenu == Guid.Empty ) {
          m_idShowMenu = AddItemID;
        }
      }
      r.X += 2;
      r.Width = TextRenderer.MeasureText(AddItemString, font).Width + r.Height + r.Height;
      m_MenuBarItems.Add(new MenuBarItem(AddItemID,r));
      // Re-places the edit control under the possibly moved selection without repainting; callers
      // refresh themselves.
      ShowEditMenuUserControl(false);
    }

    /// <summary>
    /// Returns Guid.Empty when the point is on no item.
    /// </summary>
    private Guid ItemIDFromPoint(Point pt)
    {
      MenuBarItem item = ItemFromPoint(pt);
      return item != null ? item.ID : Guid.Empty;
    }

    /// <summary>
    /// Linear search where the first match wins; an empty Guid returns null without scanning.
    /// </summary>
    private MenuBarItem ItemFromID(Guid guid)
    {
      MenuBarItem rc = null;
      if( guid != Guid.Empty ) {
        for( int i = 0; rc == null && i<m_MenuBarItems.Count; i++ ) {
          if(m_MenuBarItems[i].ID == guid)
            rc = m_MenuBarItems[i];
        }
      }
      return rc;
    }

    /// <summary>
    /// The strip test comes first, so points in the edit-control area below the bar never match an
    /// item.
    /// </summary>
    private MenuBarItem ItemFromPoint(Point pt)
    {
      if( m_rMenuBar.Contains(pt))
        for( int i = 0; i<m_MenuBarItems.Count; i++ ) {
          if( m_MenuBarItems[i].Rect.Contains(pt) )
            return m_MenuBarItems[i];
        }
      return null;
    }

    //Shared between overridden and designer version of OnLoad

    private void LoadOutsizeDesigner()
    {
      if (!DesignMode)
      {
        RecalcLayout();
      }
    }

    /// <summary>
    /// In design mode only the strip rectangle is sized, and item layout is skipped.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (DesignMode)
      {
        m_rMenuBar = ClientRectangle;
        m_rMenuBar.Height = MenuBarHeight + 4;
      }
      else
      {
        LoadOutsizeDesigner();
      }
    }

    /// <summary>
    /// While the left button is held, moving farther than ToolBarGroupDragTol from the press point
    /// starts a drag carrying the selected item, not the one under the pointer. DoDragDrop blocks
    /// until the drop ends, and the flags are then cleared. Otherwise the handler tracks the
    /// hovered item and repaints only when it changes.
    /// </summary>
    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove(e);
      if( m_bLeftMouseDown && !m_bInDragMode ) {
        MenuBarItem item = SelectedItem;
        if (null != item && RhUiUtils.Distance(e.Location, m_MouseDownPoint) > RuiSettings.ToolBarGroupDragTol) {
          if( textBoxMenu.Visible ) textBoxMenu.Visible = false;
          DoDragDrop(item, DragDropEffects.Copy|DragDropEffects.Move);
          m_bLeftMouseDown = m_bInDragMode = false;
        }
      } else {
        Guid guid = m_idHot;
        m_idHot = ItemIDFromPoint(e.Location);
        if( guid != m_idHot )
          Refresh();
      }
    }

    /// <summary>
    /// Clearing the press flag keeps a drag from starting when the pointer re-enters with the
    /// button released. Clearing hover removes the outline.
    /// </summary>
    protected override void OnMouseLeave( EventArgs e )
    {
      base.OnMouseLeave(e);
      m_bLeftMouseDown = false;

      if( Guid.Empty != m_idHot ) {
        m_idHot = Guid.Empty;
        Refresh();
      } 
    }

    /// <summary>
    /// Only a left release ends the pending press, and only once a file is loaded.
    /// </summary>
    protected override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp(e);
      if (null != m_RuiFile && e.Button == System.Windows.Forms.MouseButtons.Left)
        m_bLeftMouseDown = false;
    }

    /// <summary>
    /// Hiding the TextBox first commits any pending text through textBoxMenu_VisibleChanged. A
    /// click on the selected item opens the TextBox; a click on another item selects it and moves
    /// the edit control. A right click on another item therefore selects it before the context menu
    /// opens, so Insert and Delete act on it. mbi is looked up before the empty selection is
    /// restored, so a click that misses every item leaves it null and opens no TextBox.
    /// </summary>
    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown(e);
      
      if( null != m_RuiFile ) {
        
        if( textBoxMenu.Visible ) textBoxMenu.Visible = false;
      
        if ( e.Button == System.Windows.Forms.MouseButtons.Left) {
          m_bLeftMouseDown = true;
          m_MouseDownPoint = e.Location;
        }

        if ( e.Button == System.Windows.Forms.MouseButtons.Left ||
             e.Button == System.Windows.Forms.MouseButtons.Right ) {
          
          Guid oldIDShowMenu = m_idShowMenu;
          m_idShowMenu = ItemIDFromPoint(e.Location);

          MenuBarItem mbi = ItemFromID(m_idShowMenu);

          // <hack> need to return things to normal after a click of no interest, even if Error
          if( m_idShowMenu == Guid.Empty ) m_idShowMenu = oldIDShowMenu;

          if( oldIDShowMenu == m_idShowMenu ) {
            if( mbi != null && e.Button == System.Windows.Forms.MouseButtons.Left && !textBoxMenu.Visible )
              ShowMenuTextBox(true);
          } else {
            if( m_EditMenuUserControl != null )
              m_EditMenuUserControl.PreChangeMenu();
            ShowEditMenuUserControl(true);
          }

          if( e.Button == System.Windows.Forms.MouseButtons.Right && !textBoxMenu.Visible) {
            MenuBarItem item = SelectedItem;
            if( null != item && item.ID != AddItemID) {
              contextMenuStripEdit.Show( this, e.Location);
            }
          }
        }
      }
    }

    /// <summary>
    /// Hiding first commits the previous edit. The TextBox is then fitted 3 pixels inside the
    /// selected item and 5 pixels smaller; for the add item it starts empty and gray.
    /// m_bTextBoxModified is cleared after Text is set, because setting Text raises TextChanged.
    /// With bShow false the TextBox is positioned but stays hidden.
    /// </summary>
    protected void ShowMenuTextBox( bool bShow )
    {
      if( textBoxMenu.Visible ) textBoxMenu.Visible = false;
      MenuBarItem item = SelectedItem;
      if( null != item ) {
        if( !item.Rect.IsEmpty ) {
          if( item.Menu != null ) {
            textBoxMenu.ForeColor = SystemColors.WindowText;
            textBoxMenu.Text = item.Menu.TextString;
          } else {
            textBoxMenu.ForeColor = SystemColors.GrayText;
            textBoxMenu.Text = string.Empty;
          }
          textBoxMenu.Location = new Point( item.Rect.X+3, item.Rect.Y+3 );
          textBoxMenu.Width = item.Rect.Width-5;
          textBoxMenu.Height = item.Rect.Height-5;
          m_idTextBox = item.ID;
          m_bTextBoxModified = false;
          if( !m_bSuppressTextBoxDisplay & bShow) {
            textBoxMenu.Visible = true;
            textBoxMenu.SelectAll();
            textBoxMenu.Focus();
          }
        }
      }
    }

    /// <summary>
    /// The edit control is created once and kept as a child. It is placed below the strip at the
    /// selected item's left edge, at least as large as the item, and told the item's right edge in
    /// its own coordinates. For the add item it is initialized with a null menu; with no selection
    /// it stays hidden.
    /// </summary>
    protected void ShowEditMenuUserControl( bool bRefresh )
    {
      if( m_EditMenuUserControl == null ) {
        m_EditMenuUserControl = new EditMenuUserControl(this);
        if( m_EditMenuUserControl != null ) {
          m_EditMenuUserControl.Visible = false;
          Controls.Add(m_EditMenuUserControl);
        }
      }
      ShowMenuTextBox(false);
      if( m_EditMenuUserControl != null ) {
        if( m_EditMenuUserControl.Visible ) m_EditMenuUserControl.Visible = false;
        MenuBarItem item = SelectedItem;
        if( null != item ) {
          if( !item.Rect.IsEmpty ) {
            m_EditMenuUserControl.MinimumSize = item.Rect.Size;
            m_EditMenuUserControl.Location = new Point( item.Rect.Left, m_rMenuBar.Bottom);
            m_EditMenuUserControl.Initialize( item.Menu, m_EditMenuUserControl.RectangleToClient(RectangleToScreen(item.Rect)).Right);
            m_EditMenuUserControl.Visible = true;
          }
        }

        if(bRefresh)
          Refresh();
      }
    }

    /// <summary>
    /// Fills the whole control in the dialog color and the strip in the window color; OnPaint draws
    /// on top.
    /// </summary>
    protected override void OnPaintBackground( PaintEventArgs e )
    {
      Graphics g = e.Graphics;
      g.Clear( SystemColors.Control );
      g.FillRectangle(SystemBrushes.Window, m_rMenuBar);
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      base.OnPaint(e);

      if( DesignMode ) {
        e.Graphics.FillRectangle(SystemBrushes.ControlDark, ClientRectangle);
        e.Graphics.DrawString("RuiFileEditFromMenusTab", Rhino.UI.Fonts.NormalFont, Brushes.Red, 4.0f, 4.0f);
      } else {
        PaintOutsideDesigner(e);
      }
    }

    /// <summary>
    /// Outlines the hovered item, but not the selected one, and draws the text of every menu. The
    /// add item is painted last in gray. The selection is drawn as a tab: left, top and right lines
    /// run from the strip bottom, leaving it open toward the edit control, plus an outline inset by
    /// 2. The text rendering hint is restored afterward.
    /// </summary>
    protected void PaintOutsideDesigner( PaintEventArgs e )
    {
      Graphics g = e.Graphics;
      StringFormat format = new StringFormat();
      format.Alignment = StringAlignment.Center;
      format.LineAlignment = StringAlignment.Center;
      format.FormatFlags = StringFormatFlags.NoWrap;
      System.Drawing.Text.TextRenderingHint hintSave = g.TextRenderingHint;
      g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

      Rectangle selectionRect = Rectangle.Empty;
      Rectangle addRect = Rectangle.Empty; // felt special enough to reserve for painting last

      for( int i = 0; i<m_MenuBarItems.Count; i++ ) {
        MenuBarItem item = m_MenuBarItems[i];
        if( null != item && item.ID == AddItemID) {
          addRect = item.Rect; // see above
        } else if( null != item ) {
          if( item.ID == m_idShowMenu )
            selectionRect = item.Rect;
          else if( item.ID == m_idHot )
            g.DrawRectangle(SystemPens.ControlDarkDark, item.Rect);
          string name = item.TextString;
          if( string.IsNullOrEmpty(name) )
            name = Rhino.UI.Localization.LocalizeString("empty", 174);
          g.DrawString(name, Rhino.UI.Fonts.NormalFont, SystemBrushes.WindowText, item.Rect, format);
        }
      }
      if( !addRect.IsEmpty ) {
        if(m_idShowMenu == AddItemID)
          selectionRect = addRect;
        else if( m_idHot == AddItemID)
          g.DrawRectangle(SystemPens.ControlDark,  addRect);
        g.DrawString(AddItemString, Rhino.UI.Fonts.NormalFont, SystemBrushes.GrayText, addRect, format);
      }

      if( !selectionRect.IsEmpty ) {
        g.DrawLine(SystemPens.WindowFrame, selectionRect.Left, m_rMenuBar.Bottom, selectionRect.Left, selectionRect.Top);
        g.DrawLine(SystemPens.WindowFrame, selectionRect.Left, selectionRect.Top, selectionRect.Right, selectionRect.Top);
        g.DrawLine(SystemPens.WindowFrame, selectionRect.Right, selectionRect.Top, selectionRect.Right, m_rMenuBar.Bottom);
        selectionRect.Inflate(-2, -2);
        g.DrawRectangle(SystemPens.WindowFrame, selectionRect);
      }

      g.TextRenderingHint = hintSave;
      format.Dispose();
    }

    /// <summary>
    /// Relayout only once a file is loaded, so an empty control keeps no stale items.
    /// </summary>
    protected override void OnSizeChanged( EventArgs e )
    {
      base.OnSizeChanged(e);
      if( null != m_RuiFile )
        RecalcLayout();
    }

    /// <summary>
    /// Escape clears m_idTextBox and the modified flag before hiding, so the commit in
    /// VisibleChanged finds no item and discards the text. Return is swallowed so AcceptsReturn
    /// adds no newline, and hiding commits the text. Any other key turns the gray add-item
    /// placeholder color back to normal.
    /// </summary>
    private void textBoxMenu_KeyDown(object sender, KeyEventArgs e)
    {
      if( e.KeyCode == Keys.Escape ) {
        m_idTextBox = Guid.Empty;
        m_bTextBoxModified = false;
        ShowMenuTextBox(false);
      } else if( e.KeyCode == Keys.Return ) {
        e.SuppressKeyPress = true;
        m_bSuppressTextBoxDisplay = true;
        ShowMenuTextBox(false);
        m_bSuppressTextBoxDisplay = false;
      } else {
        textBoxMenu.ForeColor = SystemColors.WindowText;
      }
    }

    /// <summary>
    /// Also fires on programmatic Text changes, which ShowMenuTextBox resets afterward.
    /// </summary>
    private void textBoxMenu_TextChanged(object sender, EventArgs e)
    {
      m_bTextBoxModified = true;
    }

    private void textBoxMenu_KeyPress(object sender, KeyPressEventArgs e)
    {
    }

    /// <summary>
    /// Every hide commits, whether by Escape, Return, a click elsewhere or a relayout. Trimmed
    /// non-empty text on the add item appends a new menu with a fresh ID and selects it; on an
    /// existing menu it renames only if the text differs. Whitespace-only text is dropped. The
    /// TextBox state is reset in every case.
    /// </summary>
    private void textBoxMenu_VisibleChanged(object sender, EventArgs e)
    {
      if( !textBoxMenu.Visible ) {
        MenuBarItem item = ItemFromID(m_idTextBox);
        if( null != item && m_bTextBoxModified ) {
          string text = textBoxMenu.Text.Trim();
          if( !string.IsNullOrEmpty(text) ) {
            if( item.ID == AddItemID ) {
              Menu menu = new Menu();
              menu.CreateID();
              menu.TextString = text;
              if( 0 <= m_RuiFile.Menus.AddItem(menu) ) {
                IsModified = true;
                m_idShowMenu = menu.ID;
                RecalcLayout();
                this.Refresh();
              }
            } else if( item.Menu != null && text != item.TextString ) {
              item.Menu.TextString = text;
              IsModified = true;
              RecalcLayout();
              this.Refresh();
            }
          }
        }
        textBoxMenu.Text = string.Empty;
        m_idTextBox = Guid.Empty;
        m_bTextBoxModified = false;
      }
    }

    private void textBoxMenu_Leave(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Wraps either a Menu, taking its ID from the menu, or a synthetic entry with a fixed ID and
    /// no menu, used for the add item. An explicit ID wins over the menu's.
    /// </summary>
    private class MenuBarItem
    {
      private readonly Rectangle m_r;
      private readonly Menu m_Menu;
      private readonly Guid m_id = Guid.Empty;
      public MenuBarItem(Menu m, Rectangle r)
      {
        m_Menu = m;
        m_r = r;
      }
      public MenuBarItem(Guid id, Rectangle r)
      {
        m_Menu = null;
        m_id = id;
        m_r = r;
      }

      public Rectangle Rect { get { return m_r; } }
      public Menu Menu { get { return m_Menu; } }
      public Guid ID 
      { 
        get 
        {
          if( m_id != Guid.Empty ) return m_id;
          if( null != m_Menu ) return m_Menu.ID;
          return Guid.Empty;
        }
      }

      public string TextString
      {
        get 
        {
          if( null != m_Menu ) 
            return m_Menu.TextString;
          return Rhino.UI.Localization.LocalizeString("Type here", 176);
        }
      }
    }

    private RuiFile File { get { return m_RuiFile; } }
    /// <summary>
    /// A new Guid on each call, but equal by value, so comparisons against it hold.
    /// </summary>
    private Guid AddItemID { get { return new Guid("{B9A6129B-A048-413d-BEAE-F82AB3A8AF42}");  } }
    public string AddItemString { get { 
      return Rhino.UI.Localization.LocalizeString("Click here to add", 175);
    } }

    /// <summary>
    /// One and a half times the height of sample text, but at least the TextBox's preferred height
    /// + 2. For text 16 high that is 24; with a preferred height of 20, Max(22, 24) gives 24.
    /// </summary>
    private int MenuBarHeight { get { 
      Font font = this.Font ?? System.Drawing.SystemFonts.DefaultFont;
      int h = TextRenderer.MeasureText("AjqW", font).Height;
      h += h/2;
      return System.Math.Max(this.textBoxMenu.PreferredHeight + 2, h);
    } }

    /// <summary>
    /// Set by every edit here and read by OnApply.
    /// </summary>
    public bool IsModified { get; set; }

    private RuiFile m_RuiFile;

    /// <summary>
    /// The strip area, used both to hit-test and to bound painting and drops.
    /// </summary>
    Rectangle m_rMenuBar = Rectangle.Empty;
    /// <summary>
    /// The hovered item, or Guid.Empty.
    /// </summary>
    Guid m_idHot = Guid.Empty;

    /// <summary>
    /// The selected item's ID, which may be AddItemID.
    /// </summary>
    Guid m_idShowMenu = Guid.Empty;

    /// <summary>
    /// Holds the file's menus in order, followed by the add item.
    /// </summary>
    readonly List<MenuBarItem> m_MenuBarItems = new List<MenuBarItem>();

    EditMenuUserControl m_EditMenuUserControl;

    // pseudo List Box
    Guid m_idTextBox = Guid.Empty;
    /// <summary>
    /// True once the TextBox text changed since it was last prepared; only then does hiding commit.
    /// </summary>
    private bool m_bTextBoxModified;
    /// <summary>
    /// When set, ShowMenuTextBox prepares the TextBox without showing it.
    /// </summary>
    private bool m_bSuppressTextBoxDisplay;

    private Point m_MouseDownPoint = Point.Empty;
    private bool m_bLeftMouseDown = false;
    private bool m_bInDragMode = false;
    
    /// <summary>
    /// Null when nothing is selected or the selected ID is no longer in the layout.
    /// </summary>
    private MenuBarItem SelectedItem { get {
      return ItemFromID(m_idShowMenu);
    } }

    /// <summary>
    /// Asks first, defaulting to No. For a middle item, the item is removed from the bar and its
    /// slot's new occupant is selected: [A,B,C,Add] deleting B selects C, and [A,B,Add] deleting B
    /// selects Add. Deleting the first item leaves the selection empty, so RecalcLayout picks the
    /// first remaining menu.
    /// </summary>
    private void toolStripMenuItemDelete_Click(object sender, EventArgs e)
    {
      MenuBarItem item = SelectedItem;

      // next 2 filter out the empty
      if (null != item && item.ID != AddItemID && item.Menu != null )
      { 
        if (DialogResult.Yes == MessageBox.Show( this,
          Rhino.UI.Localization.LocalizeString("Deleting a menu can't be undone.\n\nDelete menu now?", 177),
          Rhino.UI.Localization.LocalizeString("Delete Menu", 178),
          MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
          )
        {
          int mbi_index = -1;
          for (int i = 0; mbi_index < 0 && i < m_MenuBarItems.Count; i++)
          {
            if (m_MenuBarItems[i].ID == item.ID)
              mbi_index = i;
          }

          m_idShowMenu = Guid.Empty; // suppresses some processing in RecalcLayout next

          if (mbi_index > 0 && mbi_index < m_MenuBarItems.Count - 1)
          {
            // if you remove before call to RecalcLayout, it picks wrong item as the new Show item
            m_MenuBarItems.RemoveAt(mbi_index);
            if (m_MenuBarItems.Count > 0)
              m_idShowMenu = m_MenuBarItems[Math.Max(0, Math.Min(m_MenuBarItems.Count - 1, mbi_index))].ID;
          }

          if (m_RuiFile.Menus.DeleteItem(item.ID))
            IsModified = true;

          RecalcLayout();
          this.Refresh();
        }
      }
    }

    /// <summary>
    /// The new menu gets a generated name and is inserted at the selected menu's index, before it.
    /// It is then selected and its TextBox opened for naming.
    /// </summary>
    private void toolStripMenuItemInsert_Click(object sender, EventArgs e)
    {
      MenuBarItem item = SelectedItem;
      if (null != item ) {
        Menu menu = new Menu();
        menu.CreateID();
        menu.TextString = m_RuiFile.Menus.NewItemName(string.Empty);
        if( 0 <= m_RuiFile.Menus.AddItemAtIndex(menu, m_RuiFile.Menus.IndexOf(item.Menu.ID))) {
          IsModified = true;
          m_idShowMenu = menu.ID;
          RecalcLayout();
          this.Refresh();
          ShowMenuTextBox(true);
        }
      }
    }

    /// <summary>
    /// Accepts only MenuBarItem data that carries a menu, so the add item can't be dropped.
    /// </summary>
    private MenuBarItem ExtractDragDropData(DragEventArgs e)
    {
      MenuBarItem rc = e.Data.GetData(typeof(MenuBarItem)) as MenuBarItem;
      if (null != rc && null != rc.Menu)
        return rc;
      return null;
    }

    /// <summary>
    /// Drops are allowed only over the strip. KeyState bit 8 is the Ctrl key, which selects Copy;
    /// Move needs at least two menus.
    /// </summary>
    private void RuiFileEditFromMenusTab_DragOver(object sender, DragEventArgs e)
    {
      e.Effect = DragDropEffects.None;
      MenuBarItem item = ExtractDragDropData(e);
      Point ptClientCoords = PointToClient(new System.Drawing.Point(e.X, e.Y));
      if (null != item && m_rMenuBar.Contains(ptClientCoords))
      {
        if ((e.KeyState & 8) == 8)
          e.Effect = DragDropEffects.Copy; // Ctrl Key means Copy
        else if (m_RuiFile.Menus.Count > 1)
        {
          e.Effect = DragDropEffects.Move;
        }
      }
    }

    /// <summary>
    /// A move goes to the target's index, or to the end when dropped on the add item or empty
    /// strip; dropping on itself does nothing. A copy clones the menu and, walking submenus through
    /// a list that grows as it is read, gives new IDs to the clone, to every item beneath it and to
    /// each menu holding items. The copy gets a fresh name and is inserted before the target or
    /// appended (-1), then selected.
    /// </summary>
    private void RuiFileEditFromMenusTab_DragDrop(object sender, DragEventArgs e)
    {
      try
      {
        m_bInDragMode = m_bLeftMouseDown = false;
        Point ptClientCoords = PointToClient(new System.Drawing.Point(e.X, e.Y));
        MenuBarItem source = ExtractDragDropData(e);
        if (null != source && m_rMenuBar.Contains(ptClientCoords))
        {

          MenuBarItem target = ItemFromPoint(ptClientCoords);
          if (e.Effect == DragDropEffects.Move && m_RuiFile.Menus.Count > 1)
          {
            if (null == target || target.ID != source.ID)
            {
              int result;
              if (null == target || null == target.Menu)
                result = m_RuiFile.Menus.MoveItemToIndex(m_RuiFile.Menus.IndexOf(source.ID), m_RuiFile.Menus.Count);
              else
                result = m_RuiFile.Menus.MoveItemToIndex(m_RuiFile.Menus.IndexOf(source.ID), m_RuiFile.Menus.IndexOf(target.Menu.ID));
              if (result >= 0)
              {
                IsModified = true;
                RecalcLayout();
                this.Refresh();
              }
            }
          }
          else if (e.Effect == DragDropEffects.Copy) // menu copy
          {
            Menu menusource = source.Menu.Clone();
            menusource.CreateID();
            List<Menu> menus = new List<Menu>();
            menus.Add(menusource);
            for (int i = 0; i < menus.Count; i++)
            {
              foreach (MenuItem mi in menus[i])
              {
                menus[i].CreateID();
                mi.CreateID();
                if (null != mi.SubMenu)
                  menus.Add(mi.SubMenu);
              }
            }

            menusource.TextString = m_RuiFile.Menus.NewItemName(source.Menu.TextString);
            if (0 <= m_RuiFile.Menus.AddItemAtIndex(menusource, (target == null || null == target.Menu) ? -1 : m_RuiFile.Menus.IndexOf(target.Menu.ID)))
            {
              IsModified = true;
              m_idShowMenu = menusource.ID;
              RecalcLayout();
              this.Refresh();
            }
          }
        }
      }
      catch( System.Exception ex ) 
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    private void RuiFileEditFromMenusTab_GiveFeedback(object sender, GiveFeedbackEventArgs e)
    {
    }

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TextBox textBoxMenu;
    private System.Windows.Forms.ContextMenuStrip contextMenuStripEdit;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDelete;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemInsert;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;

    /// <summary>
    /// The components container owns the context menu strip.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// AllowDrop is required for the DragOver and DragDrop handlers wired here to be raised. Layout
    /// and text come from the resource file.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RuiFileEditFromMenusTab));
      this.textBoxMenu = new System.Windows.Forms.TextBox();
      this.contextMenuStripEdit = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemInsert = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStripEdit.SuspendLayout();
      this.SuspendLayout();
      // 
      // textBoxMenu
      // 
      this.textBoxMenu.AcceptsReturn = true;
      this.textBoxMenu.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.textBoxMenu, "textBoxMenu");
      this.textBoxMenu.Name = "textBoxMenu";
      this.textBoxMenu.TabStop = false;
      this.textBoxMenu.VisibleChanged += new System.EventHandler(this.textBoxMenu_VisibleChanged);
      this.textBoxMenu.TextChanged += new System.EventHandler(this.textBoxMenu_TextChanged);
      this.textBoxMenu.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxMenu_KeyDown);
      this.textBoxMenu.Leave += new System.EventHandler(this.textBoxMenu_Leave);
      this.textBoxMenu.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxMenu_KeyPress);
      // 
      // contextMenuStripEdit
      // 
      this.contextMenuStripEdit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemInsert,
            this.toolStripSeparator1,
            this.toolStripMenuItemDelete});
      this.contextMenuStripEdit.Name = "contextMenuStripEdit";
      resources.ApplyResources(this.contextMenuStripEdit, "contextMenuStripEdit");
      // 
      // toolStripMenuItemInsert
      // 
      this.toolStripMenuItemInsert.Image = Toolbars.Properties.Resources.add_top_menu;
      this.toolStripMenuItemInsert.Name = "toolStripMenuItemInsert";
      resources.ApplyResources(this.toolStripMenuItemInsert, "toolStripMenuItemInsert");
      this.toolStripMenuItemInsert.Click += new System.EventHandler(this.toolStripMenuItemInsert_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // toolStripMenuItemDelete
      // 
      this.toolStripMenuItemDelete.Image = Toolbars.Properties.Resources.menu_delete;
      this.toolStripMenuItemDelete.Name = "toolStripMenuItemDelete";
      resources.ApplyResources(this.toolStripMenuItemDelete, "toolStripMenuItemDelete");
      this.toolStripMenuItemDelete.Click += new System.EventHandler(this.toolStripMenuItemDelete_Click);
      // 
      // RuiFileEditFromMenusTab
      // 
      this.AllowDrop = true;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.textBoxMenu);
      this.Name = "RuiFileEditFromMenusTab";
      this.DragOver += new System.Windows.Forms.DragEventHandler(this.RuiFileEditFromMenusTab_DragOver);
      this.DragDrop += new System.Windows.Forms.DragEventHandler(this.RuiFileEditFromMenusTab_DragDrop);
      this.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.RuiFileEditFromMenusTab_GiveFeedback);
      this.contextMenuStripEdit.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
