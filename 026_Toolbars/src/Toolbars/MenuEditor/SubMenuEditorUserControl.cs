/*
 * Draws one level of an editable menu as owner-drawn rows, one per line, with a bitmap column on
 * the left, and lets the user select, rename, insert, delete, reorder and copy those rows.
 * LoadMenu builds m_EditMenuItems from an MRuiCreateMenu tree. For every submenu row it creates a
 * hidden child SubMenuEditorUserControl in the same parent container, which pops out to the right
 * when that row is selected. RecalcLayout gives each row its rectangle and sizes the control, and
 * painting, hit-testing and drag-drop all read those rectangles. Hot, selected and
 * drop-down-hovered rows are tracked by item Guid rather than by index, so list edits don't leave
 * them pointing at the wrong row. Edits set IsModified, which passes a true value up to an
 * enclosing MenuEditorUserControl.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using Toolbars.InteropWrappers;
using Rhino.Runtime;
using Rhino.UI;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Text;
using RhinoWindows.WindowsLocalization;
using Rhino.UI.Controls;
using Drawing = System.Drawing;

namespace Toolbars.MenuEditor
{
  ///<summary>Layout quick menu items in a semi-FlowLayout style manner; one item per line
  /// using the ownerdrawn style</summary>
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
  sealed class SubMenuEditorUserControl : UserControl
  {
    /// <summary>
    /// Set by a left button press and cleared on release, mouse leave or drop; together with
    /// m_MouseDownPoint, OnMouseMove uses it to start a row drag once the pointer has moved past
    /// the drag tolerance.
    /// </summary>
    bool m_bLeftMouseDown;
    /// <summary>
    /// Floating picture of the dragged row, shown while a drag runs; CleanUpMouseDownDragImage
    /// hides and disposes it.
    /// </summary>
    ToolBarControlDragItemImage m_MouseDownDragImage;
    RuiFile m_RuiFile;
    MRuiCreateMenu m_RhinoMenus;
    EditMenuItem m_ParentEditItem;
    /// <summary>
    /// X coordinate where the drop-down arrow zone starts, one LineHeight in from the right edge.
    /// RecalcLayout recomputes it after the width changes, and clicks, hover, the arrow and the
    /// rename box all split rows at this edge.
    /// </summary>
    int m_iDropDownLeftEdge;
    bool m_bModified;
    /// <summary>
    /// When true, clicking the add-item row does not open the add menu.
    /// </summary>
    bool m_bAddItemPlaceHolder;
    /// <summary>
    /// Row whose label is being edited in textBoxSubMenu, or null when no edit is open; the commit
    /// logic writes only to this row.
    /// </summary>
    EditMenuItem m_TextBoxItem;
    /// <summary>
    /// Control one level up, set on each child when it is created; the Left key uses it to move
    /// focus back.
    /// </summary>
    SubMenuEditorUserControl m_ParentSubMenu;
    Point m_MouseDownPoint = Point.Empty;
    /// <summary>
    /// Index of the dragged row when the drag started; OnDragOver compares the hovered index
    /// against it to choose an above or below marker.
    /// </summary>
    int m_iOriginalDragPos = -1;
    /// <summary>
    /// m_iTrackTop and m_iTrackBot hold the row indices that get an insertion marker drawn above or
    /// below; -1 means no marker.
    /// </summary>
    int m_iTrackTop = -1;
    int m_iTrackBot = -1;
    /// <summary>
    /// When not empty, the top border is left open across this width so the control looks joined to
    /// a header.
    /// </summary>
    Rectangle m_rMenuHeaderRectangle = Rectangle.Empty;
    /// <summary>
    /// Readonly, but still assigned in the constructor once the text box height is known.
    /// </summary>
    readonly int m_iLineHeight = 22;
    /// <summary>
    /// Guid.Empty in these three fields means no hot, selected or arrow-hovered row.
    /// </summary>
    Guid m_idHotItem = Guid.Empty;
    Guid m_idSelectedItem = Guid.Empty;
    Guid m_idMouseOverDropDown = Guid.Empty;
    readonly Drawing.Size m_BitmapSize = new Drawing.Size(16, 16);
    readonly List<EditMenuItem> m_EditMenuItems = new List<EditMenuItem>();
    /// <summary>
    /// Identity of this control, used as the menu Guid in NewRhinoUiMenu when the source menu has
    /// no id of its own.
    /// </summary>
    readonly Guid m_ID = Guid.NewGuid();

    public SubMenuEditorUserControl()
    {
      // The control paints everything itself into a double buffer, and ResizeRedraw repaints the
      // whole surface whenever the size changes.
      SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

      InitializeComponent();
      // Make it so quick menus cannot have any fonts smaller than this, to try to preserve UI integrity.
      m_iLineHeight = Math.Max(BitmapSize.Height + 2, textBoxSubMenu.Height);
      // hide the editing text box
      textBoxSubMenu.Visible = false;

      // Provisional value from the initial size; RecalcLayout recomputes it once rows set the real
      // width.
      m_iDropDownLeftEdge = this.ClientRectangle.Right - LineHeight;
      textBoxSubMenu.AutoSize = false;

      // Replaces the fixed name set by InitializeComponent, so each sibling instance in the shared
      // parent's Controls collection gets a distinct name.
      Name = System.Guid.NewGuid().ToString();
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      this.LocalizeControl();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && null != components)
      {
        components.Dispose();
      }

      // Removes the handlers this control added to the RuiFile collections, so those collections
      // stop calling into a disposed control.
      ClearEventHooks();

      m_TextBoxItem = null;
      // m_TextBoxItem is nulled first, and then every row is disposed and the list emptied.
      foreach (EditMenuItem emi in m_EditMenuItems)
      {
        emi.Dispose();
      }
      m_EditMenuItems.Clear();
      CleanUpMouseDownDragImage();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Undoes exactly the three subscriptions LoadMenu makes. LoadMenu calls it before switching
    /// files, so reloading never subscribes twice.
    /// </summary>
    void ClearEventHooks()
    {
      if (null != m_RuiFile)
      {
        m_RuiFile.Macros.ItemModified -= MacroCollection_ItemModified;
        m_RuiFile.Macros.ItemDeleted -= MacroCollection_ItemDeleted;
        // Looks up the small-image collection again; it has to be the same collection LoadMenu
        // subscribed to for the removal to take effect.
        var bitmaps = m_RuiFile.Bitmaps.GetBitmapCollection(BitmapCollections.CollectionImageSize.Small);
        if (null != bitmaps)
        {
          bitmaps.OnSetItemBitmap -= BitmapCollection_OnSetItemBitmap;
        }
      }
    }

    /// <summary>invalidate if a macro this user control is using has its bitmap changed</summary>
    void BitmapCollection_OnSetItemBitmap(BitmapCollection sender, Guid bitmapId)
    {
      bool refresh = false;
      // Stops at the first row whose macro uses the changed bitmap, so at most one Refresh
      // follows.
      for (int i = 0; !refresh && i < m_EditMenuItems.Count; i++)
      {
        EditMenuItem emi = m_EditMenuItems[i];
        if (null != emi)
        {
          Macro macro = emi.Macro;
          refresh = (null != macro && macro.BitmapId == bitmapId);
        }
      }

      if (refresh)
      {
        Refresh();
      }
    }
    /// <summary>invalidate if a macro this user control is using changes</summary>
    void MacroCollection_ItemModified(Rhino.UI.Generic.Collection<Macro> sender, Macro oldItem, Macro newItem)
    {
      // see if any of our menu items need to change to the new macro
      for (int i = 0; i < m_EditMenuItems.Count; i++)
      {
        EditMenuItem emi = m_EditMenuItems[i];
        if (null != emi)
        {
          Macro macro = emi.Macro;
          // Updates only rows whose macro equals the new item and whose shown text differs in a
          // case-sensitive compare. Each changed row triggers a relayout, because a new text width
          // can change the control width.
          if (null != macro && macro.Equals(newItem) && 0 != string.Compare(macro.MenuTextString, emi.MenuItemTextString, false))
          {
            emi.MenuItemTextString = macro.MenuTextString;
            RecalcLayout();
          }
        }
      }
    }
    /// <summary>invalidate if a macro this user control is using is deleted</summary>
    void MacroCollection_ItemDeleted(Rhino.UI.Generic.Collection<Macro> sender, int index, Macro item)
    {
      // for now no big deal if we can't intelligently handle this event, the menu was not
      // started from some toolbar, and theoritically re-entering far-far down menus
      // is an option
    }

    /// <summary>Clear all items in this list and setup anew with loaded values.</summary>
    public void LoadMenu(RuiFile ruiFile, EditMenuItem parentItem, InteropWrappers.MRuiCreateMenu createMenu, bool bAddItemPlaceHolder)
    {
      // The old file must be unhooked before m_RuiFile is replaced, or its handlers could no
      // longer be found to remove.
      ClearEventHooks();
      m_RuiFile = ruiFile;
      if (null != m_RuiFile)
      {
        m_RuiFile.Macros.ItemModified += MacroCollection_ItemModified;
        m_RuiFile.Macros.ItemDeleted += MacroCollection_ItemDeleted;
        var bitmaps = m_RuiFile.Bitmaps.GetBitmapCollection(BitmapCollections.CollectionImageSize.Small);
        if (null != bitmaps)
        {
          bitmaps.OnSetItemBitmap += BitmapCollection_OnSetItemBitmap;
        }
      }

      m_ParentEditItem = parentItem;

      m_EditMenuItems.Clear();

      m_RhinoMenus = createMenu;
      m_bAddItemPlaceHolder = bAddItemPlaceHolder;
      // load menu items
      if (null != RhinoMenus && null != RhinoMenus.m_MenuItems)
      {
        for (int i = 0; i < RhinoMenus.m_MenuItems.Count; i++)
        {
          MRuiCreateMenu menuItem = RhinoMenus.m_MenuItems[i];
          // Rows the filter rejects for this file id get no EditMenuItem at all, so they are
          // neither drawn nor hit-tested.
          if (EditMenuItem.IncludeInBrowser(menuItem, RuiFile.ID))
          {
            EditMenuItem emi = new EditMenuItem(parentItem, this, RuiFile.ID, menuItem, false);
            if (null != menuItem.m_SubMenu)
            {
              // valid submenu, create a user control to own it
              emi.SubMenu = new SubMenuEditorUserControl();
              emi.SubMenu.m_ParentSubMenu = this;
              // set its parent to the child form. this routes key events
              emi.SubMenu.Parent = Parent;
              emi.SubMenu.Visible = false;
              emi.SubMenu.Parent.Controls.Add(emi.SubMenu);
              // Recursion loads the whole subtree, giving each level its own hidden control before
              // this row is added.
              emi.SubMenu.LoadMenu(RuiFile, emi, menuItem.m_SubMenu, bAddItemPlaceHolder);
            }
            m_EditMenuItems.Add(emi);
          }
        }
      }

      // add a special item for use in the menu editing at the very end
      if (Guid.Empty == createMenu.m_idFile || createMenu.m_idFile == ruiFile.ID)
      {
        m_EditMenuItems.Add(new EditMenuItem(parentItem, this, Guid.Empty, null, false));
      }

      // RecalcLayout measures text with a Graphics object made from Handle, so the window handle
      // is created here if it does not exist yet.
      RecalcLayout();
    }

    void RecalcLayout()
    {
      // Rectangles are about to move, so any remembered arrow hover is stale.
      m_idMouseOverDropDown = Guid.Empty;
      Rectangle r = this.ClientRectangle;
      r.Height = LineHeight;
      // Rows start 2 px in from the top-left corner, and h starts at 4 to hold 2 px margins above
      // and below.
      r.Inflate(-2, -2);
      int w = 0;
      int h = 4;
      if (m_EditMenuItems.Count > 0)
      {
        using (Graphics g = Graphics.FromHwnd(Handle))
        {
          TextRenderingHint hint = g.TextRenderingHint;
          g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
          for (int i = 0; i < m_EditMenuItems.Count; i++)
          {
            EditMenuItem emi = m_EditMenuItems[i];
            // Width is the measured text plus 8 plus the bitmap column minus 2. Example: 60 px of
            // text with a 20 px column gives 60+8+18 = 86, and the arrow or submenu glyph adds
            // LineHeight, for example 22, making 108.
            r.Width = (int)Math.Round(g.MeasureString(emi.MenuItemTextString, Font).Width) + 8 + (BitmapColumnWidth - 2);
            if (emi.ShouldDrawDropDownArrow || emi.IsSubMenu)
            {
              r.Width += LineHeight;
            }

            // Separators take half a line. Rows of 22, 11 and 22 give h = 4 + 55 = 59.
            r.Height = emi.IsSeparator ? LineHeight / 2 : LineHeight;

            emi.Rect = r;
            w = Math.Max(w, r.Width);
            h += r.Height;

            r.Y += r.Height;
          }
          g.TextRenderingHint = hint;
        }

        // A second pass widens every row to the widest one, so frames and highlights line up.
        for (int i = 0; i < m_EditMenuItems.Count; i++)
        {
          m_EditMenuItems[i].Rect.Width = w;
        }

        // Adds 4 px for the 2 px margin on each side. With no rows the size is left unchanged, but
        // the drop-down edge is still recomputed below.
        Width = w + 4;
        Height = h;
      }
      m_iDropDownLeftEdge = this.ClientRectangle.Right - LineHeight;
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      base.OnPaintBackground(e);
      PaintBackground(e.Graphics);
    }

    void PaintBackground(Graphics g)
    {
      Rectangle r = this.ClientRectangle;
      // Fills the bitmap column down the full height in the menu colour; rows paint their icons
      // over it.
      r.Width = BitmapColumnWidth;
      g.FillRectangle(SystemBrushes.Menu, r);

      Pen pen = SystemPens.WindowFrame;
      r = this.ClientRectangle;
      // Width and height are shrunk by one so the right and bottom border lines fall inside the
      // client area.
      r.Width--; r.Height--;
      g.DrawLine(pen, r.Left, r.Top, r.Left, r.Bottom);
      g.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Bottom);
      g.DrawLine(pen, r.Right, r.Bottom, r.Right, r.Top);
      // The top edge is drawn in full when there is no header. Otherwise it runs only from the
      // header's width to the right edge, and it is skipped when the header is at least as wide as
      // the control.
      if (MenuHeaderRectangle.IsEmpty)
      {
        g.DrawLine(pen, r.Right, r.Top, r.Left, r.Top);
      }
      else
      {
        if (MenuHeaderRectangle.Width < r.Width)
        {
          g.DrawLine(pen, r.Right, r.Top, r.Left + MenuHeaderRectangle.Width, r.Top);
        }
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // In the designer only a label is drawn, because there are no rows to show.
      if (DesignMode)
      {
        e.Graphics.DrawString("SubMenuEditorUserControl", Fonts.NormalFont, Brushes.Red, 4, 4);
        e.Graphics.DrawString("InDesignMode", Fonts.NormalFont, Brushes.Red, 4, 24);
      }
      else
      {
        PaintNotInDesignMode(e.Graphics);
      }
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    void PaintNotInDesignMode(Graphics g)
    {
      System.Diagnostics.Debug.Assert(null != g);
      try
      {
        // The blended pen draws separators of built-in rows that are not from the edited file;
        // every other separator uses the row's own text pen.
        if (m_EditMenuItems.Count > 0)
        {
          using (Pen pen = new Pen(RhUiUtils.AlphaBlendColors(SystemColors.ControlText, SystemColors.Control, 45)))
          {
            using (StringFormat sf = new StringFormat())
            {
              // Text is vertically centred, never wrapped, and trimmed with an ellipsis when it
              // overflows.
              sf.Alignment = StringAlignment.Near;
              sf.LineAlignment = StringAlignment.Center;
              sf.FormatFlags = StringFormatFlags.NoWrap;
              sf.Trimming = StringTrimming.EllipsisCharacter;
              g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

              // draw the text
              for (int i = 0; i < m_EditMenuItems.Count; i++)
              {
                EditMenuItem emi = m_EditMenuItems[i];
                Rectangle r = emi.Rect;
                // The frame rectangle is pulled in by 1 px at the top, bottom and right so it sits
                // inside the row.
                r.Inflate(0, -1);
                r.Width--;
                if (null != emi.Bitmap)
                {
                  Rectangle bRect = emi.Rect;
                  bRect.X = 1;
                  bRect.Width = BitmapColumnWidth;
                  // Centres the icon in the column. Example: a 20 px column with a 16 px bitmap
                  // insets 2 px each side, so x = 3; a 22 px row with a 16 px bitmap insets 3 px
                  // vertically.
                  bRect.Inflate(-((bRect.Width - emi.Bitmap.Width) / 2), -((bRect.Height - emi.Bitmap.Height) / 2));
                  g.DrawImageUnscaled(emi.Bitmap, bRect.Location);
                }
                // The selected row gets a solid frame and, when it has one, its arrow. An inner
                // dark frame is added only while the control has focus and no row is hot.
                if (emi.ID == m_idSelectedItem)
                {
                  if (emi.ShouldDrawDropDownArrow)
                  {
                    DrawDropDownArrow(g, r);
                  }

                  g.DrawRectangle(SystemPens.ControlText, r);
                  if (m_idHotItem == Guid.Empty && Focused)
                  {
                    Rectangle rr = r;
                    rr.Inflate(-2, -2);
                    g.DrawRectangle(SystemPens.ControlDark, rr);
                  }
                }
                else if (emi.ID == m_idHotItem)
                {
                  if (emi.ShouldDrawDropDownArrow)
                  {
                    DrawDropDownArrow(g, r);
                  }

                  g.DrawRectangle(SystemPens.ControlDark, r);
                }

                Rectangle srect = emi.Rect;
                srect.X += BitmapColumnWidth;
                if (emi.IsSeparator)
                {
                  Rectangle rr = emi.Rect;
                  rr.Inflate(0, -((rr.Height - 2) / 2));
                  rr.X += BitmapColumnWidth;
                  rr.Width -= BitmapColumnWidth;

                  g.DrawLine(emi.IsRhinoItem && !emi.IsFromEditRuiFile ? pen : emi.MenuItemTextPen, rr.Left, rr.Top, rr.Right, rr.Top);
                }
                else
                {
                  g.DrawString(emi.MenuItemTextString, Fonts.NormalFont, emi.MenuItemTextBrush, srect, sf);

                  // submenu draw submenu graphic
                  if (emi.IsSubMenu && null != RhUiBitmaps.SubmenuBitmap)
                  {
                    // The submenu glyph sits in a square of row height at the right end of the row
                    // and is centred inside it.
                    Rectangle aRect = emi.Rect;
                    aRect.X = aRect.Right - aRect.Height;
                    aRect.Width = aRect.Height;

                    aRect.Inflate(-((aRect.Width - RhUiBitmaps.SubmenuBitmap.Width) / 2), -((aRect.Height - RhUiBitmaps.SubmenuBitmap.Height) / 2));
                    g.DrawImageUnscaled(RhUiBitmaps.SubmenuBitmap, aRect.Location);
                  }
                }

                if (!emi.IsEnabled)
                {
                  // Disabled rows get a translucent wash of the back colour over the text area,
                  // from the bitmap column to the drop-down edge.
                  Rectangle rClip = r;
                  rClip.X = ClientRectangle.Left + BitmapColumnWidth;
                  rClip.Width = m_iDropDownLeftEdge - rClip.Left;
                  rClip.Inflate(-1, -1);
                  // Width is recomputed after the inflate moved X in by 1, so the wash still ends
                  // exactly at the drop-down edge.
                  rClip.Width = m_iDropDownLeftEdge - rClip.X;
                  using (Brush brush = new SolidBrush(Color.FromArgb(100, BackColor)))
                  {
                    g.FillRectangle(brush, rClip);
                  }
                }

                // Draws the drag insertion marker above a row at m_iTrackTop or below a row at
                // m_iTrackBot.
                if (i == m_iTrackBot || i == m_iTrackTop)
                {
                  DrawInBetween(g, emi, emi.Rect, (i == m_iTrackTop));
                }
              }
            }
          }
        }
      }
      catch (System.Exception ex)
      {
        // Paint errors are reported through HostUtils instead of being thrown out of the paint
        // path.
        HostUtils.ExceptionReport(ex);
      }
    }

    void DrawInBetween(Graphics g, EditMenuItem emi, Rectangle rItem, bool bDrawAbove)
    {
      // insertion track
      using (Pen pen = new Pen(System.Drawing.Color.FromArgb(255, SystemColors.MenuHighlight)))
      {
        using (Brush brush = new SolidBrush(System.Drawing.Color.FromArgb(255, SystemColors.MenuHighlight)))
        {
          // The marker is centred horizontally. Its line runs at the row top, or 2 px below the
          // row bottom when drawing below.
          int x = rItem.X + (rItem.Width / 2);
          int y = bDrawAbove ? emi.Rect.Top : emi.Rect.Bottom + 2;
          // draw down
          for (int i = 0; i < 7; i++)
          {
            int yy = y + i;
            g.FillRectangle(brush, x - i, yy, (i * 2) + 1, 1);

            yy = y - 2 - i;
            g.FillRectangle(brush, x - i, yy, (i * 2) + 1, 1);
          }
          g.DrawLine(pen, rItem.Left, y - 1, rItem.Right, y - 1);
        }
      }
    }

    void DrawDropDownArrow(Graphics g, Rectangle rItem)
    {
      // draw drop
      Rectangle dropdownRect = rItem;
      // The arrow button covers the row from the drop-down edge to its right side, shifted 1 px
      // right and made 1 px taller.
      dropdownRect.X = m_iDropDownLeftEdge;
      dropdownRect.Width = rItem.Right - dropdownRect.X;
      ++dropdownRect.X;
      ++dropdownRect.Height;
      System.Windows.Forms.VisualStyles.ComboBoxState state = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
      // The hot state comes from the live cursor position, not from m_idMouseOverDropDown, so the
      // arrow also lights up during a repaint that has no mouse event.
      Point pt = PointToClient(System.Windows.Forms.Cursor.Position);
      if (pt.X > m_iDropDownLeftEdge && pt.Y >= rItem.Top && pt.Y <= rItem.Bottom)
      {
        state = System.Windows.Forms.VisualStyles.ComboBoxState.Hot;
      }

      ComboBoxRenderer.DrawDropDownButton(g, dropdownRect, state);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      bool refresh = false;

      EditMenuItem emi = ItemFromPoint(e.Location);
      Guid emiid = (null == emi) ? Guid.Empty : emi.ID;
      // Repaints only when the hot row or the hovered arrow actually changes, which keeps mouse
      // moves from forcing constant redraws.
      if (emiid != m_idHotItem)
      {
        m_idHotItem = (null == emi) ? Guid.Empty : emi.ID;
        refresh = true;
      }

      if (null != emi && emi.ShouldDrawDropDownArrow)
      {
        Guid id = Guid.Empty;
        if (e.X > m_iDropDownLeftEdge)
        {
          id = emi.ID;
        }
        if (id != m_idMouseOverDropDown)
        {
          m_idMouseOverDropDown = id;
          refresh = true;
        }
      }
      else
      {
        if (m_idMouseOverDropDown != Guid.Empty)
        {
          m_idMouseOverDropDown = Guid.Empty;
          refresh = true;
        }
      }

      if (refresh)
      {
        Refresh();
      }

      // A drag starts only for rows from the edited file, with the left button held, once the
      // pointer is farther than RuiSettings.ToolBarGroupDragTol from the press point. DoDragDrop
      // blocks until the drag ends.
      if (m_bLeftMouseDown && null != emi && emi.IsFromEditRuiFile && RhUiUtils.Distance(e.Location, m_MouseDownPoint) > RuiSettings.ToolBarGroupDragTol)
      {
        DoDragDrop(emi);
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (MouseButtons.Left == e.Button)
      {
        m_bLeftMouseDown = false;
      }
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      // Leaving the control cancels any pending drag start, so coming back in without a new press
      // never starts a drag.
      m_bLeftMouseDown = false;
      m_idMouseOverDropDown = Guid.Empty;
      if (m_idHotItem != Guid.Empty)
      {
        m_idHotItem = Guid.Empty;
        Refresh();
      }
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      if (MouseButtons.Left == e.Button)
      {
        // Runs the press logic again so the clicked row is selected before its properties dialog
        // opens; the dialog itself refuses submenu rows and rows from other files.
        OnMouseDown(e);
        toolStripMenuItemProperties_Click(this, EventArgs.Empty);
      }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      bool doLabelEdit = false;
      // The earlier selection is kept so the code can tell a click on an already-selected row,
      // which starts renaming, from a click that selects a new row.
      Guid idCachedPrevSelect = m_idSelectedItem;
      EditMenuItem emi = ItemFromPoint(e.Location);
      if (null != emi)
      {
        // Clicks outside every row leave the selection unchanged.
        SelectMenuItem(emi.ID);
      }
      EditMenuItem selectedEmi = SelectedMenuItem;
      if (MouseButtons.Left == e.Button)
      {
        m_bLeftMouseDown = true;
        m_MouseDownPoint = e.Location;
      }

      // A left or right click on the add-item row opens the add menu, unless the control is in
      // placeholder mode.
      if ((MouseButtons.Left == e.Button || MouseButtons.Right == e.Button) && null != selectedEmi && selectedEmi.IsAddItem)
      {
        if (!AddItemPlaceHolder)
          contextMenuStripAddItem.Show(PointToScreen(e.Location));
      }
      else if ((MouseButtons.Left == e.Button || MouseButtons.Right == e.Button) && null != selectedEmi && selectedEmi.ShouldDrawDropDownArrow && e.X >= m_iDropDownLeftEdge)
      {
        // A click in the arrow zone opens the row menu at the control's right edge, level with the
        // row top; a right click elsewhere on a selected row opens it at the pointer.
        contextMenuStripDropDownArrow.Show(PointToScreen(new Point(ClientRectangle.Right, selectedEmi.Rect.Top)));
      }
      else if (MouseButtons.Right == e.Button && null != selectedEmi)
      {
        contextMenuStripDropDownArrow.Show(PointToScreen(e.Location));
      }
      else if (MouseButtons.Left == e.Button)
      {
        // check for label edit
        if (CanEditLabel(selectedEmi) && e.X < m_iDropDownLeftEdge)
        {
          // Renaming starts only on a second left click on the same submenu row, left of the arrow
          // zone, so the first click selects and the next one edits.
          doLabelEdit = (idCachedPrevSelect == m_idSelectedItem);
        }
      }

      // Every click that does not start a rename hides the text box, and its VisibleChanged
      // handler commits any pending text.
      if (null == selectedEmi || false == doLabelEdit)
      {
        if (textBoxSubMenu.Visible)
        {
          textBoxSubMenu.Visible = false;
        }
      }
      else if (null != selectedEmi && doLabelEdit)
      {
        ShowSubMenuTextBox(selectedEmi);
      }
      // else - you clicked and nothing needs to change visually
    }

    public void SelectMenuItem(Guid idSelect)
    {
      // Selecting the row that is already selected does nothing, so no refresh and no change event
      // follow.
      if (idSelect != m_idSelectedItem)
      {
        // Hiding the text box commits any open rename before the selection moves away from that
        // row.
        textBoxSubMenu.Visible = false;
        EditMenuItem emi = ItemFromID(m_idSelectedItem);
        if (null != emi && null != emi.SubMenu && emi.SubMenu.Visible)
        {
          emi.SubMenu.Visible = false;
        }
        emi = ItemFromID(idSelect);
        // An unknown id clears the selection instead of keeping the old one.
        m_idSelectedItem = (null != emi) ? emi.ID : Guid.Empty;

        if (null != emi && null != emi.SubMenu)
        {
          // Converts the row rectangle to the shared parent's coordinates. The child opens 1 px
          // left of this control's right edge, overlapping the border, with its top level with the
          // row.
          Rectangle r = Parent.RectangleToClient(RectangleToScreen(emi.Rect));
          emi.SubMenu.Location = new Point(this.Bounds.Right - 1, r.Top);
          emi.SubMenu.Visible = true;
        }

        Refresh();

        // The change event fires only when this control sits directly in a MenuEditorUserControl.
        MenuEditorUserControl meuc = UserControlEmbeddedIn;
        if (null != meuc)
        {
          meuc.FireSubMenuSelectedItemChangedEvent(this, emi);
        }
      }
    }

    EditMenuItem SelectedMenuItem
    {
      get
      {
        return ItemFromID(m_idSelectedItem);
      }
    }

    /// <summary>
    /// Runs before the focused text box sees a key, which is why Escape and Delete first check
    /// whether a rename is open.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      EditMenuItem emi = SelectedMenuItem;
      switch (keyData)
      {
        case Keys.Escape:
          if (textBoxSubMenu.Visible)
          {
            // Escape is routed to the text box's own handler, which cancels the rename.
            textBoxSubMenu_KeyDown(textBoxSubMenu, new KeyEventArgs(keyData));
            return true;
          }
          break;

        case Keys.Delete:
          // While renaming, Delete falls through so the text box deletes characters instead of the
          // row.
          if (textBoxSubMenu.Visible)
            break;
          toolStripMenuItemDelete_Click(this, EventArgs.Empty);
          return true;

        case Keys.Up:
        case Keys.PageUp:
          if (null == emi)
          {
            if (null != Parent)
            {
              Parent.Focus();
              return true;
            }
          }
          else
          {
            // Up on the first row clears the selection and hands focus to Parent; PageUp behaves
            // the same way.
            int i = ItemIndexFromID(emi.ID);
            if (i > 0)
            {
              SelectMenuItem(m_EditMenuItems[i - 1].ID);
              Focus();
            }
            else
            {
              SelectMenuItem(Guid.Empty);
              if (null != Parent)
              {
                Parent.Focus();
              }
            }
            return true;
          }
          break;

        case Keys.Down:
        case Keys.PageDown:
          // Down with nothing selected selects the first row. Down on the last row falls through
          // to the base handling.
          if (null == emi)
          {
            if (m_EditMenuItems.Count > 0)
            {
              SelectMenuItem(m_EditMenuItems[0].ID);
              Focus();
              return true;
            }
          }
          else
          {
            int i = ItemIndexFromID(emi.ID);
            if (i < m_EditMenuItems.Count - 1)
            {
              SelectMenuItem(m_EditMenuItems[i + 1].ID);
              Focus();
              return true;
            }
          }
          break;

        case Keys.Right:
          if (!textBoxSubMenu.Visible && null != emi && null != emi.SubMenu)
          {
            // Right moves into the submenu and selects its first row if none is selected there
            // yet; the submenu keeps any earlier selection.
            if (emi.SubMenu.m_idSelectedItem == Guid.Empty)
            {
              emi.SubMenu.SelectMenuItem(emi.SubMenu.m_EditMenuItems.Count < 1 ? Guid.Empty : emi.SubMenu.m_EditMenuItems[0].ID);
            }
            emi.SubMenu.Select();
            this.Refresh();
            emi.SubMenu.Refresh();
            return true;
          }
          break;

        case Keys.Left:
          // Left returns focus one level up. This control's own selection is kept, so its submenu
          // stays open.
          if (!textBoxSubMenu.Visible && null != ParentSubMenu)
          {
            ParentSubMenu.Select();
            this.Refresh();
            ParentSubMenu.Refresh();
            return true;
          }
          break;
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      // Hiding clears hover and selection directly, without SelectMenuItem, so no change event
      // fires.
      if (!Visible)
      {
        m_idHotItem = Guid.Empty;
        m_idSelectedItem = Guid.Empty;
        textBoxSubMenu.Visible = false;
        // The handler is called directly so a pending rename is committed whether or not setting
        // Visible raised the event.
        textBoxSubMenu_VisibleChanged(textBoxSubMenu, e);
        for (int i = 0; i < m_EditMenuItems.Count; i++)
        {
          EditMenuItem emi = m_EditMenuItems[i];
          if (null != emi.SubMenu)
          {
            if (emi.SubMenu.Visible)
            {
              // child submenu forms need this
              emi.SubMenu.Visible = false;
            }
          }
        }
      }
    }

    public RuiFile RuiFile { get { return m_RuiFile; } }
    public MRuiCreateMenu RhinoMenus { get { return m_RhinoMenus; } }
    public int LineHeight { get { return m_iLineHeight; } }
    public Drawing.Size BitmapSize { get { return m_BitmapSize; } }
    /// <summary>
    /// 16 px bitmap plus 4, that is 20 px.
    /// </summary>
    public int BitmapColumnWidth { get { return BitmapSize.Width + 4; } }
    public Rectangle MenuHeaderRectangle { get { return m_rMenuHeaderRectangle; } set { m_rMenuHeaderRectangle = value; } }

    SubMenuEditorUserControl ParentSubMenu
    {
      get
      {
        return m_ParentSubMenu;
      }
    }

    // Context Menu Handlers
    void contextMenuStripDropDownArrow_Opening(object sender, CancelEventArgs e)
    {
      EditMenuItem emi = SelectedMenuItem;
      // Delete, properties and plug-in properties apply only to rows from the edited file, and the
      // two properties items exclude submenu rows; the insert items need only a selected row.
      bool enableModify = (null != emi && emi.IsFromEditRuiFile);
      toolStripMenuItemDelete.Enabled = enableModify;
      toolStripMenuItemProperties.Enabled = (enableModify && !emi.IsSubMenu);
      toolStripMenuItemPlugInProps.Enabled = (enableModify && !emi.IsSubMenu);

      enableModify = (null != emi);
      toolStripMenuItemInsert.Enabled = enableModify;
      toolStripMenuItemInsertSep.Enabled = enableModify;
      toolStripMenuItemInsertSub.Enabled = enableModify;
    }

    void contextMenuStripDropDownArrow_Closed(object sender, ToolStripDropDownClosedEventArgs e)
    {
      Refresh();
    }

    void InsertItemAt(int index)
    {
      InsertItemAt(null, index);
    }

    void InsertItemAt(Macro macro, int index)
    {
      try
      {
        InteropWrappers.MRuiCreateMenu rMenu = new InteropWrappers.MRuiCreateMenu();
        // New rows take the menu's file id, or the edited file's id when the menu has none.
        rMenu.m_idFile = (Guid.Empty == m_RhinoMenus.m_idFile) ? RuiFile.ID : m_RhinoMenus.m_idFile;
        rMenu.m_idMenu = m_RhinoMenus.m_idMenu;
        rMenu.m_iCustomMenuType = 6;
        rMenu.m_bEnabled = true;
        rMenu.m_bIsSeporator = false;
        rMenu.m_bChecked = false;

        EditMenuItem emi = new EditMenuItem(m_ParentEditItem, this, rMenu.m_idFile, rMenu, true);
        if (null != macro)
        {
          emi.Macro = macro;
          emi.MenuItemTextString = macro.MenuTextString;
        }
        // A dropped macro skips the dialog. Otherwise the dialog must return OK, and through ref
        // it can replace emi with an edited item.
        if (null != macro || DialogResult.OK == MenuItemPropertiesForm.Edit(Parent, RuiFile, ref emi))
        {
          // A negative index appends; a drop passes one only when there is no placeholder row.
          if (index < 0)
          {
            m_EditMenuItems.Add(emi);
          }
          else
          {
            m_EditMenuItems.Insert(index, emi);
          }
          RecalcLayout();
          SelectMenuItem(emi.ID);
          Refresh();
          IsModified = true;
        }
        else
        {
          // A cancelled new row was never added to the list, so it is disposed here.
          emi.Dispose();
        }
      }
      catch (System.Exception ex)
      {
          // Switch to MessageBox instead of Rhino command line
        HostUtils.ExceptionReport(ex);
        // The message box shows both the exception message and its stack trace.
        MessageBox.Show(Parent, Rhino.UI.Localization.LocalizeString("General exception caught while inserting item\n\n", 304) + ex.Message + "\n\n" + ex.StackTrace, Rhino.UI.Localization.LocalizeString("Insert Item Exception", 305), MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
    }

    void toolStripMenuItemInsert_Click(object sender, EventArgs e)
    {
      // Inserting at the selected row's index puts the new row above it; with nothing selected
      // nothing happens.
      int index = ItemIndexFromID(m_idSelectedItem);
      if (index >= 0)
      {
        InsertItemAt(index);
      }
    }

    void InsertmSeporatorAt(int index)
    {
      try
      {
        InteropWrappers.MRuiCreateMenu rMenu = new InteropWrappers.MRuiCreateMenu();
        rMenu.m_bIsSeporator = true;
        rMenu.m_idFile = (Guid.Empty == m_RhinoMenus.m_idFile) ? RuiFile.ID : m_RhinoMenus.m_idFile;
        rMenu.m_idMenu = m_RhinoMenus.m_idMenu;
        rMenu.m_iCustomMenuType = 6;
        rMenu.m_bEnabled = true;
        EditMenuItem emi = new EditMenuItem(m_ParentEditItem, this, rMenu.m_idFile, rMenu, true);
        // No dialog opens; the row is turned into a separator by setting its type.
        emi.ItemType = MenuItem.kItemType.Separator;
        if (index < 0)
        {
          m_EditMenuItems.Add(emi);
        }
        else
        {
          m_EditMenuItems.Insert(index, emi);
        }
        RecalcLayout();
        SelectMenuItem(emi.ID);
        Refresh();
        IsModified = true;
      }
      catch (System.Exception ex)
      {
          // Switch to MessageBox instead of Rhino command line
        HostUtils.ExceptionReport(ex);
        MessageBox.Show(Parent, Rhino.UI.Localization.LocalizeString("General exception caught while inserting separator\n\n", 306) + ex.Message + "\n\n" + ex.StackTrace, Rhino.UI.Localization.LocalizeString("Insert Separator Exception", 307), MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
    }

    void toolStripMenuItemInsertSep_Click(object sender, EventArgs e)
    {
      int index = ItemIndexFromID(m_idSelectedItem);
      if (index >= 0)
      {
        InsertmSeporatorAt(index);
      }
    }

    void InsertSubMenuAt(int index)
    {
      try
      {
        InteropWrappers.MRuiCreateMenu rMenu = new InteropWrappers.MRuiCreateMenu();
        rMenu.m_bIsSeporator = false;
        rMenu.m_idFile = (Guid.Empty == m_RhinoMenus.m_idFile) ? RuiFile.ID : m_RhinoMenus.m_idFile;
        // A new submenu starts with empty menu and item ids, and its child menu carries the same
        // localized label.
        rMenu.m_idMenu = Guid.Empty;
        rMenu.m_idMenuItem = Guid.Empty;
        rMenu.m_sMenuString = Rhino.UI.Localization.LocalizeString("Sub Menu", 308);
        rMenu.m_iCustomMenuType = 6;

        rMenu.m_SubMenu = new MRuiCreateMenu();
        rMenu.m_SubMenu.m_sMenuString = rMenu.m_sMenuString;
        rMenu.m_SubMenu.m_bIsSeporator = false;
        rMenu.m_SubMenu.m_idFile = (Guid.Empty == m_RhinoMenus.m_idFile) ? RuiFile.ID : m_RhinoMenus.m_idFile;
        rMenu.m_SubMenu.m_idMenu = Guid.Empty;
        rMenu.m_SubMenu.m_idMenuItem = Guid.Empty;
        rMenu.m_SubMenu.m_iCustomMenuType = 6;

        EditMenuItem emi = new EditMenuItem(m_ParentEditItem, this, rMenu.m_idFile, rMenu, true);

        // add submenu editor so user can then build the submenu 
        emi.SubMenu = new SubMenuEditorUserControl();
        emi.SubMenu.m_ParentSubMenu = this;
        // set parent to parent window to route key messages
        emi.SubMenu.Parent = Parent;
        emi.SubMenu.Visible = false;
        emi.SubMenu.Parent.Controls.Add(emi.SubMenu);
        emi.SubMenu.LoadMenu(RuiFile, m_ParentEditItem, rMenu.m_SubMenu, false);

        if (index < 0)
        {
          m_EditMenuItems.Add(emi);
        }
        else
        {
          m_EditMenuItems.Insert(index, emi);
        }

        RecalcLayout();
        SelectMenuItem(emi.ID);
        Refresh();
        IsModified = true;
        // Opens the rename box on the new submenu at once so it can be named.
        ShowSubMenuTextBox(ItemFromID(emi.ID));
      }
      catch (System.Exception ex)
      {
          // Switch to MessageBox instead of Rhino command line
        HostUtils.ExceptionReport(ex);
        MessageBox.Show(Parent, Rhino.UI.Localization.LocalizeString("General exception caught while inserting sub menu\n\n", 309) + ex.Message + "\n\n" + ex.StackTrace, Rhino.UI.Localization.LocalizeString("Insert Sub Menu Exception", 310), MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
    }

    void toolStripMenuItemInsertSub_Click(object sender, EventArgs e)
    {
      int index = ItemIndexFromID(m_idSelectedItem);
      if (index >= 0)
      {
        InsertSubMenuAt(index);
      }
    }

    void toolStripMenuItemDelete_Click(object sender, EventArgs e)
    {
      try
      {
        int index = ItemIndexFromID(m_idSelectedItem);
        if (index >= 0)
        {
          EditMenuItem emi = m_EditMenuItems[index];
          // Rows not from the edited file cannot be deleted; their submenu, if any, is hidden
          // before removal.
          if (emi.IsFromEditRuiFile)
          {
            if (null != emi.SubMenu)
            {
              emi.SubMenu.Visible = false;
            }

            m_EditMenuItems.RemoveAt(index);
            // Steps back only when the removed row was last; otherwise selection stays at the
            // removed position, which holds the next row, or the placeholder when the last real
            // row was deleted.
            if (index >= m_EditMenuItems.Count)
            {
              index--;
            }

            // Becomes negative only when the list is now empty; the id is cleared directly because
            // the old row no longer exists.
            if (index < 0)
            {
              m_idSelectedItem = Guid.Empty;
            }

            RecalcLayout();

            if (index >= 0)
            {
              // The removed row's id is gone, so this id always differs from it and the change
              // event fires.
              SelectMenuItem(m_EditMenuItems[index].ID);
            }
            Refresh();
            IsModified = true;
          }
        }
      }
      catch (System.Exception ex)
      {
          // Switch to MessageBox instead of Rhino command line
        HostUtils.ExceptionReport(ex);
        MessageBox.Show(Parent, Rhino.UI.Localization.LocalizeString("General exception caught while deleting item\n\n", 311) + ex.Message + "\n\n" + ex.StackTrace, Rhino.UI.Localization.LocalizeString("Delete Item Exception", 312), MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
    }

    void toolStripMenuItemProperties_Click(object sender, EventArgs e)
    {
      EditMenuItem emi = SelectedMenuItem;
      // The dialog can edit the row in place, so layout is recomputed afterwards for a changed
      // label or icon.
      if (null != emi && emi.IsFromEditRuiFile && !emi.IsSubMenu && DialogResult.OK == MenuItemPropertiesForm.Edit(Parent, RuiFile, ref emi))
      {
        RecalcLayout();
        Refresh();
      }
    }
    void toolStripMenuItemPlugInProps_Click(object sender, EventArgs e)
    {
      EditMenuItem emi = SelectedMenuItem;
      if (null != emi && emi.IsFromEditRuiFile && !emi.IsSubMenu && DialogResult.OK == MenuItemPluInProperties.Edit(Parent, RuiFile, ref emi))
      {
        RecalcLayout();
        Refresh();
      }
    }

    void contextMenuStripAddItem_Closed(object sender, ToolStripDropDownClosedEventArgs e)
    {
      Refresh();
    }

    void toolStripMenuItemMenuItem_Click(object sender, EventArgs e)
    {
      // Count-1 puts the new row just above the trailing add-item row. Example: three rows plus
      // the add row give index 3. An empty list gives -1, which appends.
      InsertItemAt(m_EditMenuItems.Count - 1);
    }

    void toolStripMenuItemSeparator_Click(object sender, EventArgs e)
    {
      InsertmSeporatorAt(m_EditMenuItems.Count - 1);
    }

    void toolStripMenuItemSubMenu_Click(object sender, EventArgs e)
    {
      InsertSubMenuAt(m_EditMenuItems.Count - 1);
    }

    bool CanEditLabel(EditMenuItem emi)
    {
      // Only submenu rows from the edited file are renamed inline; other rows are edited through
      // the properties dialog.
      return (null != emi && emi.IsFromEditRuiFile && emi.IsSubMenu);
    }

    void ShowSubMenuTextBox(EditMenuItem item)
    {
      if (CanEditLabel(item))
      {
        m_TextBoxItem = item;
        textBoxSubMenu.Text = item.MenuItemTextString;
        // The box covers the text area of the row, from the bitmap column to the drop-down edge,
        // starting 1 px below the row top.
        textBoxSubMenu.Location = new Point(ClientRectangle.Left + BitmapColumnWidth, item.Rect.Top + 1);
        textBoxSubMenu.Width = m_iDropDownLeftEdge - textBoxSubMenu.Location.X;
        textBoxSubMenu.Height = item.Rect.Height - 1;
        // All text is selected so typing replaces the old label.
        textBoxSubMenu.SelectAll();
        textBoxSubMenu.Visible = true;

        textBoxSubMenu.Select();
        textBoxSubMenu.Focus();
      }
    }

    /// <summary>catch visiblility changing events</summary>
    void textBoxSubMenu_VisibleChanged(object sender, EventArgs e)
    {
      // Hiding the box is the single commit point: Leave, clicks elsewhere, selection changes and
      // drags all hide it, and this handler then saves the text.
      if (!textBoxSubMenu.Visible)
      {
        TextBoxSubMenuTextToEditItem();
        textBoxSubMenu.Text = string.Empty;
        m_TextBoxItem = null;
      }
    }

    /// <summary>losing focus hides the text box</summary>.
    void textBoxSubMenu_Leave(object sender, EventArgs e)
    {
      // Losing focus hides the box and so commits the text through the VisibleChanged handler.
      if (textBoxSubMenu.Visible)
      {
        textBoxSubMenu.Visible = false;
      }
    }

    bool TextBoxSubMenuTextToEditItem()
    {
      if (null != m_TextBoxItem && m_TextBoxItem.IsSubMenu)
      {
        // Text is trimmed. Empty text, or text that matches the old label in a case-sensitive
        // compare, changes nothing and returns false.
        string txt = textBoxSubMenu.Text.Trim();
        if (!string.IsNullOrEmpty(txt) && 0 != string.Compare(txt, m_TextBoxItem.MenuItemTextString, false))
        {
          IsModified = true;
          m_TextBoxItem.IsModified = true;
          m_TextBoxItem.MenuItemTextString = txt;
          RecalcLayout();
          Refresh();
          return true;
        }
      }

      return false;
    }

    void textBoxSubMenu_KeyDown(object sender, KeyEventArgs e)
    {
      if (Keys.Return == e.KeyCode)
      {
        e.SuppressKeyPress = true;
        // Enter closes the box only when the label really changed; empty or unchanged text leaves
        // it open.
        if (TextBoxSubMenuTextToEditItem())
        {
          m_TextBoxItem = null;
          textBoxSubMenu.Text = string.Empty;
          textBoxSubMenu.Visible = false;
          Focus();
        }
      }

      else if (Keys.Escape == e.KeyCode)
      {
        e.SuppressKeyPress = true;
        // m_TextBoxItem is cleared before the box is hidden, so the VisibleChanged commit finds no
        // row and the typed text is dropped.
        m_TextBoxItem = null;
        textBoxSubMenu.Text = string.Empty;
        textBoxSubMenu.Visible = false;
        Refresh();
        Focus();
      }
    }

    public bool IsModified
    {
      get { return m_bModified; }
      set
      {
        // Only a true value reaches the owner; setting false clears this control's flag but not
        // the owner's.
        m_bModified = value;

        // let our owner (the main editor) know we are modified.
        if (value && UserControlEmbeddedIn != null)
        {
          UserControlEmbeddedIn.IsModified = true;
        }
      }
    }

    bool AddItemPlaceHolder
    {
      get
      {
        return m_bAddItemPlaceHolder;
      }
    }

    [Browsable(false)]
    public EditMenuItem ItemFromPoint(Point pt)
    {
      int i = ItemIndexFromPoint(pt);
      if (i >= 0)
      {
        return m_EditMenuItems[i];
      }

      return null;
    }

    [Browsable(false)]
    public Guid ItemIDFromPoint(Point pt)
    {
      EditMenuItem emi = ItemFromPoint(pt);
      if (null == emi)
      {
        return Guid.Empty;
      }

      return emi.ID;
    }

    [Browsable(false)]
    public int ItemIndexFromPoint(Point pt)
    {
      // Returns the first row whose rectangle holds the point; the 2 px margins and the space
      // below the last row give -1.
      for (int i = 0; i < m_EditMenuItems.Count; i++)
      {
        if (m_EditMenuItems[i].Rect.Contains(pt))
        {
          return i;
        }
      }

      return -1;
    }

    [Browsable(false)]
    public EditMenuItem ItemFromIndex(int i)
    {
      if (i >= 0 && i < m_EditMenuItems.Count)
      {
        return m_EditMenuItems[i];
      }
      return null;
    }

    [Browsable(false)]
    public EditMenuItem ItemFromID(Guid id)
    {
      for (int i = 0; i < m_EditMenuItems.Count; i++)
      {
        if (m_EditMenuItems[i].ID == id)
        {
          return m_EditMenuItems[i];
        }
      }

      return null;
    }

    [Browsable(false)]
    public int ItemIndexFromID(Guid id)
    {
      for (int i = 0; i < m_EditMenuItems.Count; i++)
      {
        if (m_EditMenuItems[i].ID == id)
        {
          return i;
        }
      }

      return -1;
    }

    // Second form child popup right-hand sub menu handling
    void SubMenuEditorUserControl_KeyDown(object sender, KeyEventArgs e)
    {
      // Space starts renaming the selected row when it is a renamable submenu and no rename is
      // open.
      if (Keys.Space == e.KeyCode)
      {
        // start edit of label if appropriate. when this form gets the
        // space key down message and doesn't have the text box visible
        if (!textBoxSubMenu.Visible && CanEditLabel(SelectedMenuItem))
        {
          ShowSubMenuTextBox(SelectedMenuItem);
        }
      }
    }

    [Browsable(false)]
    MenuEditorUserControl UserControlEmbeddedIn
    {
      // Null whenever Parent is some other container, which skips change events and the passing up
      // of IsModified.
      get { return Parent as MenuEditorUserControl; }
    }

    public Guid ID
    {
      get { return m_ID; }
    }

    #region DRAG-DROP
    void DoDragDrop(EditMenuItem item)
    {
      // Clears any leftover drag image and markers from an earlier drag.
      CleanUpMouseDownDragImage();

      try
      {
        if (null != item)
        {
          // always turn off text box editor if open
          if (textBoxSubMenu.Visible)
          {
            textBoxSubMenu.Visible = false;
          }

          // Paints the whole control into an off-screen bitmap with the normal paint routines, so
          // the picture matches what is on screen.
          Bitmap bitmap = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
          Graphics g = Graphics.FromImage(bitmap);
          g.Clear(BackColor);
          PaintBackground(g);
          PaintNotInDesignMode(g);
          g.Dispose();

          // Crops the dragged row, dropping its top pixel row, and the full image is disposed
          // afterwards.
          Rectangle r = item.Rect;
          r.Y++;
          r.Height--;

          Bitmap bitmap2 = new Bitmap(r.Width, r.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
          g = Graphics.FromImage(bitmap2);
          g.DrawImage(bitmap, new Rectangle(0, 0, bitmap2.Width, bitmap2.Height), r, GraphicsUnit.Pixel);
          g.Dispose();
          bitmap.Dispose();

          // The floating image opens fully opaque at the cursor, and OnGiveFeedback keeps it there
          // while the drag runs.
          m_MouseDownDragImage = new ToolBarControlDragItemImage(bitmap2);
          SetMouseDownDragImageLocation();
          m_MouseDownDragImage.Opacity = 1.0;
          m_MouseDownDragImage.Show();
          Focus();

          // Records where the row came from, then blocks in the drag loop; cleanup runs once the
          // drop or cancel returns.
          m_iOriginalDragPos = ItemIndexFromID(item.ID);
          DoDragDrop(item, DragDropEffects.Copy | DragDropEffects.Move);

          CleanUpMouseDownDragImage();
          m_bLeftMouseDown = false;
        }
      }
      catch
      {
        CleanUpMouseDownDragImage();
      }
    }

    /// <summary>Call after do drag to make sure it is down</summary>
    void CleanUpMouseDownDragImage()
    {
      // Clears both markers, so nothing stays drawn once a drag has ended.
      m_iTrackTop = m_iTrackBot = -1;
      if (null != m_MouseDownDragImage)
      {
        if (m_MouseDownDragImage.Visible)
        {
          m_MouseDownDragImage.Hide();
        }
        m_MouseDownDragImage.Dispose();
        m_MouseDownDragImage = null;
      }
    }

    void SetMouseDownDragImageLocation()
    {
      if (null != m_MouseDownDragImage)
      {
        Point pt = System.Windows.Forms.Cursor.Position;
        if (System.Windows.Forms.Cursor.Current != null)
        {
          // Places the image to the left of the cursor. Example: cursor at (500,300) with hotspot
          // (0,0) and a 108 px image gives (500-112, 300), that is (388,300).
          pt.X = pt.X - (System.Windows.Forms.Cursor.Current.HotSpot.X + m_MouseDownDragImage.Width + 4);
          pt.Y = pt.Y - (System.Windows.Forms.Cursor.Current.HotSpot.Y);
        }
        m_MouseDownDragImage.Location = pt;
      }
    }

    EditMenuItem ExtractDragDropData(DragEventArgs e)
    {
      // get EditMenuItem reference from the drag data
      EditMenuItem emi = e.Data.GetData(typeof(EditMenuItem)) as EditMenuItem;

      // only items owned by this control can be moved here
      if (null != emi && ReferenceEquals(emi.Owner, this))
      {
        return emi;
      }

      return null;
    }

    Macro ExtractDragDropMacro(DragEventArgs e)
    {
      // get Macro reference from the drag data
      return e.Data.GetData(typeof(Macro)) as Macro;
    }

    /// <summary>handle mini drag-drop reordering/duplicating of items</summary>
    protected override void OnDragOver(DragEventArgs drgevent)
    {
      base.OnDragOver(drgevent);

      // Previous markers are kept so the control repaints only when a marker moves.
      int prevBot = m_iTrackBot;
      int prevTrackTop = m_iTrackTop;

      m_iTrackBot = m_iTrackTop = -1;
      // Starts with no effect and no markers on every pass, so leaving all rows refuses the drop.
      drgevent.Effect = DragDropEffects.None;

      EditMenuItem emi = ExtractDragDropData(drgevent);
      if (null != emi)
      {
        int index = ItemIndexFromPoint(PointToClient(new Point(drgevent.X, drgevent.Y)));

        // 8 = CTRL key held down
        if (index >= 0 && (8 == (drgevent.KeyState & 8)))
        {
          drgevent.Effect = DragDropEffects.Copy;
        }
        else if (index >= 0 && m_EditMenuItems.Count > 1)
        {
          drgevent.Effect = DragDropEffects.Move;
        }

        // A copy marks the top of the target row. A move marks only rows before the last one:
        // below the target when it lies after the origin, above when it lies before, and nowhere
        // on the origin. Example: origin 1 over row 3 marks below row 3.
        if (System.Windows.Forms.DragDropEffects.Copy == drgevent.Effect && index >= 0)
        {
          m_iTrackTop = index;
        }
        else if (index >= 0 && index < m_EditMenuItems.Count - 1)
        {
          if (index > m_iOriginalDragPos)
          {
            m_iTrackBot = index;
          }
          else if (index < m_iOriginalDragPos)
          {
            m_iTrackTop = index;
          }
        }
      }
      else
      {
        Macro macro = ExtractDragDropMacro(drgevent);
        if (null != macro)
        {
          // A macro from outside this control can be copied in, with no marker shown.
          drgevent.Effect = DragDropEffects.Copy;
        }
      }

      if (prevTrackTop != m_iTrackTop || prevBot != m_iTrackBot)
      {
        Refresh();
      }
    }

    protected override void OnDragDrop(DragEventArgs drgevent)
    {
      base.OnDragDrop(drgevent);

      m_bLeftMouseDown = false;

      EditMenuItem emi = ExtractDragDropData(drgevent);
      if (null != emi)
      {
        try
        {
          int dropIndex = ItemIndexFromPoint(PointToClient(new Point(drgevent.X, drgevent.Y)));
          // A drop on the last row is treated as a drop on the row before it, so nothing moves
          // past the add-item row.
          if (dropIndex == m_EditMenuItems.Count - 1)
          {
            dropIndex--;
          }
          EditMenuItem emiHit = ItemFromIndex(dropIndex);

          // A move happens only when the target is a different row.
          if (System.Windows.Forms.DragDropEffects.Move == drgevent.Effect && m_EditMenuItems.Count > 1 && (null == emiHit || emiHit.ID != emi.ID))
          {
            int emiIndex = ItemIndexFromID(emi.ID);
            bool doRecalcSelect = (emiIndex != dropIndex);
            if (doRecalcSelect)
            {
              // never select a drop target in move mode
              SelectMenuItem(Guid.Empty);
            }

            // Example with [a,b,c,d,+]: moving a from 0 to 2 removes first and gives [b,c,a,d,+],
            // so it lands below c. Moving d from 3 to 1 inserts first and then removes index 4,
            // giving [a,d,b,c,+], so it lands above b.
            if (emiIndex < dropIndex)
            {
              m_EditMenuItems.RemoveAt(emiIndex);
              m_EditMenuItems.Insert(dropIndex, emi);
            }
            else if (emiIndex > dropIndex)
            {
              m_EditMenuItems.Insert(dropIndex, emi);
              m_EditMenuItems.RemoveAt(emiIndex + 1);
            }

            if (doRecalcSelect)
            {
              RecalcLayout();
              SelectMenuItem(emi.ID);
              IsModified = true;
            }
          }

          // The copy index is taken fresh from the point, without the last-row adjustment, and the
          // copy is inserted above the hit row.
          if (System.Windows.Forms.DragDropEffects.Copy == drgevent.Effect)
          {
            // context sub menu -- only case currently allowed
            dropIndex = ItemIndexFromPoint(PointToClient(new Point(drgevent.X, drgevent.Y)));
            EditMenuItem newItem = emi.NewCopyOf();
            if (null != newItem)
            {
              // fix new item if contains a subMenu control
              if (null != newItem.RuiCreateMenu.m_SubMenu)
              {
                // valid submenu, create a user control to own it
                newItem.SubMenu = new SubMenuEditorUserControl();
                newItem.SubMenu.m_ParentSubMenu = this;
                // set its parent to the child form. 
                // so child forms don't get key commands
                newItem.SubMenu.Parent = Parent;
                newItem.SubMenu.Visible = false;
                newItem.SubMenu.Parent.Controls.Add(newItem.SubMenu);
                newItem.SubMenu.LoadMenu(RuiFile, m_ParentEditItem, newItem.RuiCreateMenu.m_SubMenu, false);
              }

              m_EditMenuItems.Insert(dropIndex, newItem);
              RecalcLayout();
              SelectMenuItem(newItem.ID);
              IsModified = true;
            }
          }
        }
        catch (System.Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }
      else
      {
        // accept macro
        Macro macro = ExtractDragDropMacro(drgevent);
        if (null != macro)
        {
          // When the drop misses every row the macro goes just above the placeholder, or is
          // appended when there is no placeholder.
          int index = ItemIndexFromPoint(PointToClient(new Point(drgevent.X, drgevent.Y)));
          if (index < 0 && m_EditMenuItems.Count > 0 && m_EditMenuItems[m_EditMenuItems.Count - 1].IsAddItem)
          {
            index = m_EditMenuItems.Count - 1;
          }
          // A dropped macro goes through InsertItemAt, which skips the properties dialog because a
          // macro is given.
          InsertItemAt(macro, index);
        }
      }
    }

    protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
    {
      base.OnGiveFeedback(gfbevent);
      // Runs again and again during the drag, keeping the floating image next to the cursor.
      SetMouseDownDragImageLocation();
    }
    #endregion //DRAGDROP

    public Menu NewRhinoUiMenu()
    {
      // the very lowest level menu in the chain
      Menu menu = new Menu();
      // The menu uses the source menu's id, or this control's own ID when that id is empty.
      menu.TextString = m_RhinoMenus.m_sMenuString;
      if (null != m_RhinoMenus && Guid.Empty != m_RhinoMenus.m_idMenu)
      {
        menu.m_Guid = m_RhinoMenus.m_idMenu;
      }
      else
      {
        menu.m_Guid = ID;
      }
      // NOTE: always skip the last item to the 'add item' special item
      for (int i = 0, count = (m_EditMenuItems.Count - 1); i < count; i++)
      {
        // Rows that return no item are left out of the menu.
        MenuItem mItem = m_EditMenuItems[i].NewRhinoUiMenuItem();
        if (null != mItem)
        {
          menu.AddItem(mItem);
        }
      }

      return menu;
    }

    public void BuildListOfItemsToAddToRhinoMenus(EditMenuItem parent_item, ref List<EditMenuItem> item_list)
    {
      EditMenuItem previousItem = null;
      for (int i = 0; i < m_EditMenuItems.Count; i++)
      {
        EditMenuItem emi = m_EditMenuItems[i];
        // Items go into the list in pairs. For each row from the edited file, the latest preceding
        // other row (null before any) goes in first, then the row itself. Example:
        // [R1,E1,E2,R2,E3] gives (R1,E1), (R1,E2), (R2,E3).
        if (emi.IsFromEditRuiFile)
        {
          item_list.Add(previousItem);
          item_list.Add(emi);
        }
        else
        {
          previousItem = emi;
          // A row not from the edited file becomes the new anchor, and its submenu is searched for
          // edited rows in the same way.
          if (null != emi.SubMenu)
          {
            // only submenu items can exist
            emi.SubMenu.BuildListOfItemsToAddToRhinoMenus(emi, ref item_list);
          }
        }
      }   // end-for-each item
    }

    #region Component Designer generated code
    /// <summary>
    /// Disposed in Dispose; it owns the two context menus and the tooltip.
    /// </summary>
    System.ComponentModel.IContainer components;
    System.Windows.Forms.TextBox textBoxSubMenu;
    System.Windows.Forms.ContextMenuStrip contextMenuStripDropDownArrow;
    System.Windows.Forms.ToolStripMenuItem toolStripMenuItemProperties;
    System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDelete;
    System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    System.Windows.Forms.ToolStripMenuItem toolStripMenuItemInsert;
    System.Windows.Forms.ToolStripMenuItem toolStripMenuItemInsertSep;
    System.Windows.Forms.ToolStripMenuItem toolStripMenuItemInsertSub;
    System.Windows.Forms.ContextMenuStrip contextMenuStripAddItem;
    System.Windows.Forms.ToolStripMenuItem toolStripMenuItemMenuItem;
    System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSeparator;
    System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSubMenu;
    System.Windows.Forms.ToolStripMenuItem toolStripMenuItemPlugInProps;
    System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    System.Windows.Forms.ToolTip toolTip1;

    /// <summary>
    /// Builds the inline rename box and two context menus: one with insert, delete and properties
    /// for rows, and one with the add choices for the add-item row. It wires their handlers and the
    /// key handler, and sets AllowDrop so the drag events reach this control.
    /// </summary>
    void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SubMenuEditorUserControl));
      this.textBoxSubMenu = new System.Windows.Forms.TextBox();
      this.contextMenuStripDropDownArrow = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemInsert = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemInsertSep = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemInsertSub = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemProperties = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemPlugInProps = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStripAddItem = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemSeparator = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemSubMenu = new System.Windows.Forms.ToolStripMenuItem();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.contextMenuStripDropDownArrow.SuspendLayout();
      this.contextMenuStripAddItem.SuspendLayout();
      this.SuspendLayout();
      // 
      // textBoxSubMenu
      // 
      this.textBoxSubMenu.AcceptsReturn = true;
      this.textBoxSubMenu.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      resources.ApplyResources(this.textBoxSubMenu, "textBoxSubMenu");
      this.textBoxSubMenu.Name = "textBoxSubMenu";
      this.textBoxSubMenu.TabStop = false;
      this.textBoxSubMenu.VisibleChanged += new System.EventHandler(this.textBoxSubMenu_VisibleChanged);
      this.textBoxSubMenu.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSubMenu_KeyDown);
      this.textBoxSubMenu.Leave += new System.EventHandler(this.textBoxSubMenu_Leave);
      // 
      // contextMenuStripDropDownArrow
      // 
      this.contextMenuStripDropDownArrow.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemInsert,
            this.toolStripMenuItemInsertSep,
            this.toolStripMenuItemInsertSub,
            this.toolStripSeparator2,
            this.toolStripMenuItemDelete,
            this.toolStripSeparator1,
            this.toolStripMenuItemProperties,
            this.toolStripSeparator3,
            this.toolStripMenuItemPlugInProps});
      this.contextMenuStripDropDownArrow.Name = "contextMenuStripDropDownArrow";
      resources.ApplyResources(this.contextMenuStripDropDownArrow, "contextMenuStripDropDownArrow");
      this.contextMenuStripDropDownArrow.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.contextMenuStripDropDownArrow_Closed);
      this.contextMenuStripDropDownArrow.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripDropDownArrow_Opening);
      // 
      // toolStripMenuItemInsert
      // 
      this.toolStripMenuItemInsert.Image = global::Toolbars.Properties.Resources.add_menu;
      this.toolStripMenuItemInsert.Name = "toolStripMenuItemInsert";
      resources.ApplyResources(this.toolStripMenuItemInsert, "toolStripMenuItemInsert");
      this.toolStripMenuItemInsert.Click += new System.EventHandler(this.toolStripMenuItemInsert_Click);
      // 
      // toolStripMenuItemInsertSep
      // 
      this.toolStripMenuItemInsertSep.Image = global::Toolbars.Properties.Resources.menu_separator;
      this.toolStripMenuItemInsertSep.Name = "toolStripMenuItemInsertSep";
      resources.ApplyResources(this.toolStripMenuItemInsertSep, "toolStripMenuItemInsertSep");
      this.toolStripMenuItemInsertSep.Click += new System.EventHandler(this.toolStripMenuItemInsertSep_Click);
      // 
      // toolStripMenuItemInsertSub
      // 
      this.toolStripMenuItemInsertSub.Image = global::Toolbars.Properties.Resources.menu_add_sub;
      this.toolStripMenuItemInsertSub.Name = "toolStripMenuItemInsertSub";
      resources.ApplyResources(this.toolStripMenuItemInsertSub, "toolStripMenuItemInsertSub");
      this.toolStripMenuItemInsertSub.Click += new System.EventHandler(this.toolStripMenuItemInsertSub_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      // 
      // toolStripMenuItemDelete
      // 
      this.toolStripMenuItemDelete.Image = global::Toolbars.Properties.Resources.menu_delete;
      this.toolStripMenuItemDelete.Name = "toolStripMenuItemDelete";
      resources.ApplyResources(this.toolStripMenuItemDelete, "toolStripMenuItemDelete");
      this.toolStripMenuItemDelete.Click += new System.EventHandler(this.toolStripMenuItemDelete_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // toolStripMenuItemProperties
      // 
      this.toolStripMenuItemProperties.Image = global::Toolbars.Properties.Resources.properties;
      this.toolStripMenuItemProperties.Name = "toolStripMenuItemProperties";
      resources.ApplyResources(this.toolStripMenuItemProperties, "toolStripMenuItemProperties");
      this.toolStripMenuItemProperties.Click += new System.EventHandler(this.toolStripMenuItemProperties_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
      // 
      // toolStripMenuItemPlugInProps
      // 
      this.toolStripMenuItemPlugInProps.Image = global::Toolbars.Properties.Resources.PlugIn16x16;
      this.toolStripMenuItemPlugInProps.Name = "toolStripMenuItemPlugInProps";
      resources.ApplyResources(this.toolStripMenuItemPlugInProps, "toolStripMenuItemPlugInProps");
      this.toolStripMenuItemPlugInProps.Click += new System.EventHandler(this.toolStripMenuItemPlugInProps_Click);
      // 
      // contextMenuStripAddItem
      // 
      this.contextMenuStripAddItem.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemMenuItem,
            this.toolStripMenuItemSeparator,
            this.toolStripMenuItemSubMenu});
      this.contextMenuStripAddItem.Name = "contextMenuStrip1";
      resources.ApplyResources(this.contextMenuStripAddItem, "contextMenuStripAddItem");
      this.contextMenuStripAddItem.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.contextMenuStripAddItem_Closed);
      // 
      // toolStripMenuItemMenuItem
      // 
      this.toolStripMenuItemMenuItem.Image = global::Toolbars.Properties.Resources.add_menu;
      this.toolStripMenuItemMenuItem.Name = "toolStripMenuItemMenuItem";
      resources.ApplyResources(this.toolStripMenuItemMenuItem, "toolStripMenuItemMenuItem");
      this.toolStripMenuItemMenuItem.Click += new System.EventHandler(this.toolStripMenuItemMenuItem_Click);
      // 
      // toolStripMenuItemSeparator
      // 
      this.toolStripMenuItemSeparator.Image = global::Toolbars.Properties.Resources.menu_separator;
      this.toolStripMenuItemSeparator.Name = "toolStripMenuItemSeparator";
      resources.ApplyResources(this.toolStripMenuItemSeparator, "toolStripMenuItemSeparator");
      this.toolStripMenuItemSeparator.Click += new System.EventHandler(this.toolStripMenuItemSeparator_Click);
      // 
      // toolStripMenuItemSubMenu
      // 
      this.toolStripMenuItemSubMenu.Image = global::Toolbars.Properties.Resources.menu_add_sub;
      this.toolStripMenuItemSubMenu.Name = "toolStripMenuItemSubMenu";
      resources.ApplyResources(this.toolStripMenuItemSubMenu, "toolStripMenuItemSubMenu");
      this.toolStripMenuItemSubMenu.Click += new System.EventHandler(this.toolStripMenuItemSubMenu_Click);
      // 
      // toolTip1
      // 
      this.toolTip1.IsBalloon = true;
      // 
      // SubMenuEditorUserControl
      // 
      this.AllowDrop = true;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.Controls.Add(this.textBoxSubMenu);
      this.ForeColor = System.Drawing.SystemColors.MenuText;
      this.Name = "SubMenuEditorUserControl";
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SubMenuEditorUserControl_KeyDown);
      this.contextMenuStripDropDownArrow.ResumeLayout(false);
      this.contextMenuStripAddItem.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
  }
}
