/*
 * Two drag-related windows and a tooltip window for toolbar items: a menu item that can be dragged
 * out of its menu to move, copy or link a toolbar item, a borderless floating form that shows the
 * dragged item's bitmap beside the cursor, and one shared tooltip window with left and right
 * mouse-button hints. A press on the menu item asks ToolBarControl.GetMouseDownMode what to do.
 * Edit mode opens the button editor. Move, copy and link modes arm a drag that DragThisItem starts
 * once the pointer passes the drag tolerance or leaves the item. During DoDragDrop, OnGiveFeedback
 * keeps the cursor and the floating image in step with the drop effect. The tooltip is a single
 * static instance, created on the first ShowToolTip and hidden by its timer or by HideToolTip.
 */
#pragma warning disable 1591

using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Drawing;

using Forms=System.Windows.Forms;
using Drawing=System.Drawing;

namespace Toolbars
{
  ///<summary>Represents a selectable ToolBarChevronToolStripMenuItem</summary>

  sealed class ToolBarChevronToolStripMenuItem : ToolStripMenuItem
  {
    public ToolBarChevronToolStripMenuItem(ToolBarControl control, ToolBarItem item, ToolBarItem floatToTop)
    {
      m_ToolBarItem = item;
      m_ToolBarControl = control;
      m_FloatToTop = floatToTop;
    }
    public ToolBarItem MenuItemToolBarItem { get { return m_ToolBarItem; } }
    public ToolBarControl ToolBarControl { get { return m_ToolBarControl; } }

    /// <summary>
    /// Clears the item references before base disposal, then hides and disposes any floating drag
    /// image and resets the drag mode to Invalid; m_ToolBarControl is readonly and is kept.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      m_ToolBarItem = null;
      m_FloatToTop = null;
      base.Dispose(disposing);
      CleanUpMouseDownDragImage();
    }

    /// <summary>
    /// Works as a hook: whenever a key is checked, the modifier cursor is refreshed so Shift/Ctrl
    /// changes show at once; the base class still gives the answer.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
      SetItemCursor();
      return base.IsInputKey(keyData);
    }

    /// <summary>
    /// Reads the live Shift and Ctrl state: both keys give ShiftCtrl, one key gives its own cursor,
    /// and neither gives Default.
    /// </summary>
    private void SetItemCursor()
    {
      bool bShiftKeyIsDown = RhInteropServices.GetKeyState(Keys.ShiftKey).IsPressed;
      bool bControlKeyIsDown = RhInteropServices.GetKeyState(Keys.ControlKey).IsPressed;

      Cursor cursor = Cursors.Default;
      if (bShiftKeyIsDown && bControlKeyIsDown)
        cursor = ToolbarCursors.ShiftCtrl;
      else if (bShiftKeyIsDown)
        cursor = ToolbarCursors.Shift;
      else if (bControlKeyIsDown)
        cursor = ToolbarCursors.Ctrl;

      // default(Cursor) is null, so a null from ToolbarCursors is ignored, and the cursor is
      // assigned only when it differs from the current one.
      if (default(Cursor) != cursor && System.Windows.Forms.Cursor.Current != cursor)
        System.Windows.Forms.Cursor.Current = cursor;
    }

    /// <summary>
    /// Each press records its point and disarms any earlier drag state first. Modes other than the
    /// four listed fall through to base handling without arming.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      m_MouseDownPoint = e.Location;
      m_Button = MouseButtons.None;
      m_bMouseDown = false;

      switch (ToolBarControl.GetMouseDownMode(e))
      {
        // Edit closes the enclosing context menu before opening the editor and returns without
        // calling base, so the press is not handled as a normal click.
        case ToolBarControl.MouseDownMode.Edit:
          CloseTopMenu();
          ButtonEditor.Edit(null, m_ToolBarItem);
          return;
        case ToolBarControl.MouseDownMode.Move:
        case ToolBarControl.MouseDownMode.Copy:
        case ToolBarControl.MouseDownMode.Link:
          // The pressed button is stored because DragThisItem passes it to the drag data object,
          // whose mode decides whether a drag runs at all.
          m_Button = e.Button;
          m_bMouseDown = true;
          break;
      }
      base.OnMouseDown(e);
    }

    /// <summary>
    /// A drag starts only when the pointer moves more than ToolBarGroupDragTol from the press
    /// point. With a tolerance of 3, a 2 px move leaves the item armed and a 4 px move starts the
    /// drag.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs mea)
    {
      bool bHandled = false;

      if (m_bMouseDown)
      {
        if (RhUiUtils.Distance(mea.Location, m_MouseDownPoint) > RuiSettings.ToolBarGroupDragTol)
        {
          // The flag is cleared before the modal drag so moves delivered during it cannot start a
          // second drag. It is restored if no drag ran, so a later move can try again.
          m_bMouseDown = false;
          bHandled = DragThisItem();
          if (!bHandled)
            m_bMouseDown = true;
        }
      }
      // Base move handling and the cursor refresh are skipped only when a drag actually ran.
      if (!bHandled)
      {
        base.OnMouseMove(mea);
        SetItemCursor();
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      m_bMouseDown = false;
      base.OnMouseUp(e);
    }

    /// <summary>
    /// Leaving the item while armed starts the drag at once, whatever the distance moved. Normal
    /// leave handling runs only if the item was not armed or no drag ran.
    /// </summary>
    protected override void OnMouseLeave(EventArgs e)
    {
      bool bWasDown = m_bMouseDown;
      m_bMouseDown = false;
      if (!bWasDown || !DragThisItem())
        base.OnMouseLeave(e);
    }

    /// <summary>
    /// Runs repeatedly while DoDragDrop is active. m_MouseDownMode, set just before the drag, picks
    /// the cursor. Invalid picks none and leaves the default cursors in use.
    /// </summary>
    protected override void OnGiveFeedback(GiveFeedbackEventArgs giveFeedbackEvent)
    {
      base.OnGiveFeedback(giveFeedbackEvent);
      Cursor cursor = null;
      if (ToolBarControl.MouseDownMode.Move == m_MouseDownMode)
        cursor = ToolbarCursors.Move;
      else if (ToolBarControl.MouseDownMode.Copy == m_MouseDownMode)
        cursor = ToolbarCursors.Copy;
      else if (ToolBarControl.MouseDownMode.Link == m_MouseDownMode)
        cursor = ToolbarCursors.Link;
      if (default(Cursor) != cursor && Cursor.Current != cursor)
        Cursor.Current = cursor;
      if (default(Cursor) != cursor)
      {
        // Without this, the system would replace the custom cursor with its own drag cursors.
        giveFeedbackEvent.UseDefaultCursors = false;
        Cursor.Current = cursor;
      }
      SetMouseDownDragImageLocation();
      // When the target accepts the drop, the image is drawn at DragOpacity without a mark.
      // Otherwise it is fully opaque with the red delete symbol, since a move that ends on nothing
      // offers to delete the item.
      if (null != m_MouseDownDragImage)
      {
        bool bDrop = ((giveFeedbackEvent.Effect == DragDropEffects.Move) ||
                      (giveFeedbackEvent.Effect == DragDropEffects.Copy) ||
                      (giveFeedbackEvent.Effect == DragDropEffects.Link)
                    );
        m_MouseDownDragImage.Opacity = bDrop ? RuiSettings.DragOpacity : 1.0;
        m_MouseDownDragImage.PaintDeleteSymbol = !bDrop;
      }
    }

    /// <summary>
    /// Keeps the image's right edge at the left edge of the cursor graphic. With the cursor at
    /// (500,300), a hotspot of (0,0) and an image width of 32, the image goes to (468,300).
    /// </summary>
    private void SetMouseDownDragImageLocation()
    {
      if (null != m_MouseDownDragImage)
      {
        Point pt = System.Windows.Forms.Cursor.Position;
        var currentCursor = Cursor.Current;
        if(currentCursor != null)
        {
          pt.X -= (currentCursor.HotSpot.X + m_MouseDownDragImage.Width);
          pt.Y -= currentCursor.HotSpot.Y;
        }
        m_MouseDownDragImage.Location = pt;
      }
    }

    /// <summary>
    /// Resets the mode so later feedback picks no cursor, and hides the form before disposing it.
    /// Nulling the field makes repeated calls harmless; this runs at drag start, at drag end and in
    /// Dispose.
    /// </summary>
    private void CleanUpMouseDownDragImage()
    {
      m_MouseDownMode = ToolBarControl.MouseDownMode.Invalid;
      if (null != m_MouseDownDragImage)
      {
        if (m_MouseDownDragImage.Visible)
          m_MouseDownDragImage.Hide();
        m_MouseDownDragImage.Dispose();
        m_MouseDownDragImage = null;
      }
    }

    /// <summary>
    /// Returns true only when DoDragDrop completed without an exception. It returns false when the
    /// data object's mode is not Move, Copy or Link, or when anything threw; exceptions are
    /// reported, not rethrown. Callers fall back to normal mouse handling on false.
    /// </summary>
    private bool DragThisItem()
    {
      bool rc = false;
      try
      {
        CleanUpMouseDownDragImage();

        DragAndDropToolBarChevronToolStripMenuItem dataObject = new DragAndDropToolBarChevronToolStripMenuItem(m_Button, m_ToolBarItem);

        switch (dataObject.m_MouseDownMode)
        {
          case ToolBarControl.MouseDownMode.Move:
          case ToolBarControl.MouseDownMode.Copy:
          case ToolBarControl.MouseDownMode.Link:
            {
              try
              {
                System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();
                CloseTopMenu();
                data.SetData(dataObject);

                // Calculate bitmap offset values
                System.Drawing.Point bmpOffset = new System.Drawing.Point(0, 0);

                // Create a bitmap from the item
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(RuiSettings.ToolBarBitmapSize(true).Width, RuiSettings.ToolBarBitmapSize(true).Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                {
                  // SourceCopy writes the background colour straight into the premultiplied
                  // bitmap. SourceOver then lets the icon blend over it.
                  g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                  using (System.Drawing.Brush b = new System.Drawing.SolidBrush(RhUiColors.ControlCollectionStartGradient))
                    g.FillRectangle(b, 0, 0, bmp.Width, bmp.Height);

                  g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

                  Guid iconMacroId;
                  Guid imageMacroId;
                  m_ToolBarItem.GetBitmapMacroId(out iconMacroId, out imageMacroId);
                  // Uses the item's own file when the icon macro id is empty or matches that
                  // file's ID. Otherwise it looks the id up, and falls back to the item's file
                  // when the lookup returns null.
                  var file = iconMacroId == Guid.Empty || iconMacroId == m_ToolBarItem.File.ID ? m_ToolBarItem.File : RuiEnvironment.GetRuiFile(iconMacroId) ?? m_ToolBarItem.File;
                  if (null != file)
                    file.Bitmaps.DrawToolBarItem(g, bmpOffset, imageMacroId);

                 m_MouseDownDragImage = new  ToolBarControlDragItemImage(bmp);

                  // Set item image location
                  SetMouseDownDragImageLocation();
                }

                // The form keeps the bitmap as its BackgroundImage, so the bitmap is disposed here
                // only when no form holds it.
                if (null == m_MouseDownDragImage)
                  bmp.Dispose();
                else
                  m_MouseDownDragImage.Show();


                // Run drag-drop
                m_MouseDownMode = dataObject.m_MouseDownMode;
                // All three effects are offered. The target chooses one, and that choice drives
                // the feedback opacity.
                DragDropEffects revdActions = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link;

                // Blocks until the drop or cancel, and OnGiveFeedback is called throughout.
                DragDropEffects drag_result = DoDragDrop(data, revdActions);
                // A result of None in Move mode means the item was released where nothing accepted
                // it, which is treated as a request to delete it. A parent with fewer than two
                // items refuses, so a toolbar never becomes empty.
                if (DragDropEffects.None == drag_result && m_MouseDownMode == ToolBarControl.MouseDownMode.Move)
                {
                  string strTitle = Localization.LocalizeString("Rhinoceros Toolbars", 190);
                  if (m_ToolBarItem.ParentItem.Count < 2)
                  {
                    Dialogs.ShowMessage(Localization.LocalizeString("Can not delete the last item in a toolbar", 191), strTitle, ShowMessageButton.OK, ShowMessageIcon.Warning);
                  }
                  else
                  {
                    string strPrompt = Localization.LocalizeString("OK to delete toolbar item?", 192);
                    if (ShowMessageResult.Yes == Dialogs.ShowMessage(strPrompt, strTitle, ShowMessageButton.YesNo, ShowMessageIcon.Question))
                    {
                      m_ToolBarItem.ParentItem.DeleteItem(m_ToolBarItem.ID);
                    }
                  }
                }

                // Runs whether or not the user confirmed deletion, and rc is true in both cases
                // because the drag itself ran.
                CleanUpMouseDownDragImage();
                rc = true;
              }
              catch (System.Exception ex) {
                Rhino.Runtime.HostUtils.ExceptionReport(ex);
              }
            }
            break;
        }
      }
      catch (System.Exception ex) {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return rc;
    }

    /// <summary>
    /// When the direct parent is a ContextMenuStrip, closes it. Otherwise climbs from each
    /// drop-down through its OwnerItem's parent and remembers the last ContextMenuStrip met;
    /// because ContextMenuStrip is itself a ToolStripDropDownMenu, the climb continues past it. For
    /// an item in a submenu of a context menu, the submenu leads to the context menu, whose null
    /// OwnerItem ends the loop, and that context menu is closed. Nothing closes if none is found.
    /// </summary>
    private void CloseTopMenu()
    {
      ToolStrip currentParent = GetCurrentParent();
      ContextMenuStrip aCm = currentParent as ContextMenuStrip;
      if (null == aCm)
      {
        while (null != currentParent)
        {
          ToolStripDropDownMenu dropDown = currentParent as ToolStripDropDownMenu;
          currentParent = null;
          if (null != dropDown)
          {
            ToolStripItem item = dropDown.OwnerItem;
            if (null != item)
            {
              currentParent = item.GetCurrentParent();
            }
            ContextMenuStrip cm = currentParent as ContextMenuStrip;
            if (null != cm)
              aCm = cm;
          }
        }
      }
      if (null != aCm)
        aCm.Close();
    }

    public ToolBarItem FloatToTop { get { return m_FloatToTop; } }
    
    private ToolBarItem m_ToolBarItem;
    private ToolBarItem m_FloatToTop;
    private readonly ToolBarControl m_ToolBarControl;

    /// <summary>
    /// Armed flag: true between a Move/Copy/Link press and the drag start, mouse up or leave.
    /// </summary>
    private bool m_bMouseDown;
    private MouseButtons m_Button;
    private ToolBarControlDragItemImage m_MouseDownDragImage;
    private Point m_MouseDownPoint = Point.Empty;
    /// <summary>
    /// Mode of the drag in progress; Invalid whenever no drag is running.
    /// </summary>
    public ToolBarControl.MouseDownMode m_MouseDownMode = ToolBarControl.MouseDownMode.Invalid;
  }

  ///<summary>
  ///A ToolBarControlDragItemImage object represents the form displayed when dragging an item off of a toolbar control.
  ///</summary>
  sealed class ToolBarControlDragItemImage : Forms.Form
  {
    bool m_drag_with_not_symbol = false;

    ///<summary>Initializes a new ToolBarControlDragItemImage instance.</summary>
    ///<param name="bitmap">A System.Drawing.Image object to display.</param>
    public ToolBarControlDragItemImage(Drawing.Image bitmap)
    {
      if (bitmap == null)
        throw new ArgumentNullException("bitmap");
      if (bitmap.Width < 1 || bitmap.Height < 1)
        throw new System.ArgumentException("Width and height must be greater than 0", "bitmap");

      BackgroundImage = bitmap;
      SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
      SetStyle(ControlStyles.Selectable, false);
      InitializeComponent();
      Opacity = RuiSettings.DragOpacity;
      TransparencyKey = TransparentColor;
    }

    /// <summary>
    /// Showing the form does not take focus or activation away from the drag source.
    /// </summary>
    protected override bool ShowWithoutActivation
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Re-applies the image size in case scaling changed the form size before it loaded.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
 	    base.OnLoad(e);
      if (!Size.Equals(BackgroundImage.Size))
      {
        Size = BackgroundImage.Size;
      }
    }

    /// <summary>
    /// Fixed colour used as the transparency key; image pixels of exactly this colour also become
    /// transparent.
    /// </summary>
    private static Drawing.Color TransparentColor
    {
      get
      {
        return Drawing.Color.FromArgb(255, 1, 2, 3);
      }
    }

    #region Paint Drawings
    protected override void OnPaint(PaintEventArgs e)
    {
      if (BackgroundImage == null)
      {
        base.OnPaint(e);
      }
      else
      {
        e.Graphics.Clear(TransparentColor);
        e.Graphics.DrawImage(BackgroundImage, ClientRectangle.Location);
      }

      if (PaintDeleteSymbol)
      {
        // draw all over form with red "don't drop" symbol
        e.Graphics.SmoothingMode = Drawing.Drawing2D.SmoothingMode.AntiAlias;
        RectangleF rect = ClientRectangle;
        // For a 32x32 client area, the radius is 15.5 and the square is 31x31, centred at
        // (15.5,15.5) with its corner truncated to (0,0).
        float radius = ((Math.Min(rect.Width, rect.Height) - 1.0f) * 0.5f);
        rect.Width = radius * 2;
        rect.Height = radius * 2;
        Rhino.Geometry.Point2d center = new Rhino.Geometry.Point2d(rect.X + rect.Width * 0.5f, rect.Y + rect.Height * 0.5f);
        rect.Location = new Drawing.Point((int)(center.X - radius), (int)(center.Y - radius));
        using (Pen pen = new Pen(Drawing.Color.Red, 2.0f))
        {
          // Shrinking by 1 on each side keeps the same centre, giving a 29x29 ellipse at (1,1)
          // inside the 2 px pen.
          rect.Inflate(-1.0f, -1.0f);
          e.Graphics.DrawEllipse(pen, rect);
          // v points from the centre to the top-left corner, about (-0.707,-0.707) once unitized.
          // The line from centre+v*r to centre-v*r is the diagonal slash across the circle.
          Rhino.Geometry.Vector2d v = new Rhino.Geometry.Point2d(rect.Left, rect.Top) - center;
          v.Unitize();

          Rhino.Geometry.Point2d pt0 = center - v * radius, pt1 = center + v* radius;
          e.Graphics.DrawLine(pen, (float)pt0.X, (float)pt0.Y, (float)pt1.X, (float)pt1.Y);
        }
      }
    }
    #endregion

    #region Windows Form Designer generated code
    void InitializeComponent()
    {
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      AutoValidate = Forms.AutoValidate.EnableAllowFocusChange;
      BackColor = System.Drawing.SystemColors.Window;
      ControlBox = false;
      DoubleBuffered = true;
      ForeColor = System.Drawing.SystemColors.WindowText;
      FormBorderStyle = Forms.FormBorderStyle.None;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = Forms.FormStartPosition.Manual;
      Size = this.BackgroundImage.Size;
    }
    #endregion

    /// <summary>
    /// Repaints only when the value changes, so the repeated feedback calls during a drag do not
    /// cause a redraw each time.
    /// </summary>
    public bool PaintDeleteSymbol
    {
      get { return m_drag_with_not_symbol; }
      set
      {
        if (m_drag_with_not_symbol != value)
        {
          m_drag_with_not_symbol = value;
          Refresh();
        }
      }
    }
  }

  ///<summary>
  ///A ButtonToolTip object is a modeless UI window, which displays some extra help
  ///items when you mouse over certain controls on the main Rhinoceros window.
  ///</summary>
  sealed class ButtonToolTip : Forms.Form
  {
    /// <summary>
    /// Single shared instance, created lazily by ShowToolTip; every static member goes through it.
    /// </summary>
    private static ButtonToolTip g_tool_tip_form;

    /// <summary>
    /// False before the first show and whenever the window handle does not exist.
    /// </summary>
    public static bool IsToolTipVisible
    {
      get
      {
        if (null == g_tool_tip_form)
          return false;
        return g_tool_tip_form.IsWindowVisible;
      }
    }

    public static void HideToolTip()
    {
      if (null != g_tool_tip_form)
        g_tool_tip_form.InternalHideToolTip();
    }

    public static void ShowToolTip(string leftText, string rightText, Forms.Control window, Drawing.Rectangle r)
    {
      if (null == g_tool_tip_form)
        g_tool_tip_form = new ButtonToolTip();
      g_tool_tip_form.InternalShowToolTip(leftText, rightText, window, r);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && null != components)
        components.Dispose();
      m_left_bitmap?.Dispose();
      m_left_bitmap = null;
      m_right_bitmap?.Dispose();
      m_right_bitmap = null;
      base.Dispose(disposing);
    }

    /// <summary>
    /// The single-row height is the bottom of the left label plus 3, for example 3+13+3=19. The
    /// double-row height is the whole form height plus 2, measured after InitializeComponent has
    /// sized the form.
    /// </summary>
    ButtonToolTip() : base()
    {
      components = new System.ComponentModel.Container();
      SetStyle(Forms.ControlStyles.ResizeRedraw, true);
      InitializeComponent();

      m_height_single = (m_label_l.Location.Y + m_label_l.Height) + 3;
      m_height_double = Size.Height + 2;
    }

    #region Windows Form Designer generated code

    System.Windows.Forms.Timer m_timer;
    private readonly System.Windows.Forms.Label m_label_l = new System.Windows.Forms.Label();
    private readonly System.Windows.Forms.Label m_label_r= new System.Windows.Forms.Label();
    private readonly System.Windows.Forms.PictureBox m_picture_box_l = new System.Windows.Forms.PictureBox();
    private readonly System.Windows.Forms.PictureBox m_picture_box_r= new System.Windows.Forms.PictureBox();
    /// <summary>
    /// The timer's Tick hides the tip. The right row's positions are saved at the end so a later
    /// two-row show can restore them after a right-only show moved that row up.
    /// </summary>
    void InitializeComponent()
    {
      m_timer = new System.Windows.Forms.Timer(this.components);
      m_timer.Enabled = false;
      m_timer.Tick += new System.EventHandler((e, s) => InternalHideToolTip());

      ((System.ComponentModel.ISupportInitialize)(m_picture_box_l)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(m_picture_box_r)).BeginInit();
      SuspendLayout();
      // 
      // picture_box_l
      // 
      m_picture_box_l.SizeMode = Forms.PictureBoxSizeMode.AutoSize;
      m_left_bitmap = RhUiBitmap.FromResource("left-mouse-button.png");
      m_picture_box_l.Image = m_left_bitmap?.Bitmap;
      m_picture_box_l.Location = new Drawing.Point(3, 5);
      m_picture_box_l.TabStop = false;
      // 
      // label_l
      // 
      m_label_l.AutoSize = true;
      m_label_l.Location = new Drawing.Point(m_picture_box_l.Location.X + m_picture_box_l.Width + 3, 3);
      m_label_l.Size = new Drawing.Size(152, 13);
      m_label_l.TabStop = false;
      m_label_l.Font = Fonts.NormalFont;
      // 
      // picture_box_r
      // 
      m_picture_box_r.SizeMode = Forms.PictureBoxSizeMode.AutoSize;
      m_right_bitmap = RhUiBitmap.FromResource("right-mouse-button.png");
      m_picture_box_r.Image = m_right_bitmap?.Bitmap;
      m_picture_box_r.Location = new Drawing.Point(m_picture_box_l.Location.X, m_label_l.Location.Y + m_label_l.Height + 5);
      m_picture_box_r.TabStop = false;
      // 
      // label_r
      // 
      m_label_r.AutoSize = true;
      m_label_r.Location = new Drawing.Point(m_label_l.Location.X, m_label_l.Location.Y + m_label_l.Height + 3);
      m_label_r.Size = new Drawing.Size(152, 13);
      m_label_r.TabStop = false;
      m_label_r.Font = Fonts.NormalFont;
      // 
      // form1
      // 
      AutoScaleDimensions = new Drawing.SizeF(6F, 13F);
      AutoScaleMode = Forms.AutoScaleMode.Font;
      AutoValidate = Forms.AutoValidate.EnableAllowFocusChange;
      BackColor = CalculateBackColor();
      ClientSize = new Drawing.Size(152 + m_picture_box_l.Width + 9, 35);
      ControlBox = false;
      DoubleBuffered = true;
      ForeColor = Drawing.SystemColors.InfoText;
      FormBorderStyle = Forms.FormBorderStyle.None;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = Forms.FormStartPosition.Manual;
      Controls.Add(m_picture_box_r);
      Controls.Add(m_picture_box_l);
      Controls.Add(m_label_r);
      Controls.Add(m_label_l);
      ((System.ComponentModel.ISupportInitialize)(m_picture_box_l)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(m_picture_box_r)).EndInit();
      ResumeLayout(false);
      PerformLayout();

      m_picture_box_r_location = m_picture_box_r.Location;
      m_label_r_location = m_label_r.Location;
    }

    /// <summary>
    /// Uses the themed tooltip glow colour when visual styles are on. It falls back to
    /// SystemColors.Info otherwise or if the renderer throws.
    /// </summary>
    private Drawing.Color CalculateBackColor()
    {
      Drawing.Color backColor = Drawing.SystemColors.Info;
      try
      {
        if (Forms.Application.RenderWithVisualStyles)
        {
          Forms.VisualStyles.VisualStyleRenderer toolTipRender = new Forms.VisualStyles.VisualStyleRenderer(Forms.VisualStyles.VisualStyleElement.ToolTip.Standard.Normal);
          return toolTipRender.GetColor(Forms.VisualStyles.ColorProperty.GlowColor);
        }
        return backColor;
      }
      catch
      {
        return backColor;
      }
    }
    #endregion

    protected override bool ShowWithoutActivation
    {
      get
      {
        return true;
      }
    }

    #region Paint Drawings
    protected override void OnPaint(Forms.PaintEventArgs e)
    {
      base.OnPaint(e);
      // The -1 keeps the 1 px border inside the client area, because DrawRectangle covers width+1
      // pixels.
      e.Graphics.DrawRectangle(Drawing.SystemPens.InfoText, 0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
    }
    #endregion

    #region Data members

    private readonly System.ComponentModel.IContainer components;
    private RhUiBitmap m_left_bitmap;
    private RhUiBitmap m_right_bitmap;
    /// <summary>
    /// Right-row positions saved after layout; InternalShowToolTip restores them whenever the left
    /// row is present.
    /// </summary>
    private Drawing.Point m_label_r_location;
    private Drawing.Point m_picture_box_r_location;
    private readonly int m_height_single;
    private readonly int m_height_double;

    #endregion

    /// <summary>
    /// Stops any running countdown first so it cannot hide the new content early. Text that is
    /// empty or only whitespace hides that row, and with neither row the tip hides. A right-only
    /// tip moves its row into the left row's slot.
    /// </summary>
    private void InternalShowToolTip(string leftText, string rightText, Forms.Control window, Drawing.Rectangle location)
    {
      m_timer.Stop();
      bool bLeft = !string.IsNullOrWhiteSpace(leftText);
      bool bRight = !string.IsNullOrWhiteSpace(rightText);
      if (!(bLeft || bRight))
      {
        InternalHideToolTip();
        return;
      }
      SuspendLayout();
      m_label_l.Text = leftText;
      m_label_r.Text = rightText;

      m_label_l.Visible = bLeft;
      m_picture_box_l.Visible = bLeft;

      m_label_r.Visible = bRight;
      m_picture_box_r.Visible = bRight;

      m_label_r.Location = bLeft ? m_label_r_location : m_label_l.Location;
      m_picture_box_r.Location = bLeft ? m_picture_box_r_location : m_picture_box_l.Location;

      int maxX = 0;
      if (bLeft)
        maxX = Math.Max(maxX, m_label_l.Width);
      if (bRight)
        maxX = Math.Max(maxX, m_label_r.Width);

      Height = ((bLeft && bRight) ? m_height_double : m_height_single) + 4;
      // The label X, plus the widest visible label, plus the left picture's X, gives a right
      // margin equal to the 3 px left margin.
      Width = m_label_l.Location.X + maxX + m_picture_box_l.Location.X;
      ResumeLayout(false);

      // With no window, r is taken to be in screen coordinates already.
      if (null != window)
        location = window.RectangleToScreen(location);
      Location = new Drawing.Point(location.X, location.Bottom + 5);

      Forms.Screen screen = Forms.Screen.FromRectangle(location);
      // Flips above the target when the tip would pass the screen bottom. With a target top of
      // 1000, a target height of 20 and a tip height of 40, Y goes from 1025 to 965.
      if (Location.Y + Height > screen.Bounds.Bottom)
        Location = new Drawing.Point(Location.X, (Location.Y - Height) - location.Height);
      // Clamps to the right edge first and then to the left edge, so a tip wider than the screen
      // is aligned to the left.
      if (Location.X + Width > screen.Bounds.Right)
        Location = new Drawing.Point(screen.Bounds.Right - Width, Location.Y);
      if (Location.X < screen.Bounds.Left)
        Location = new Drawing.Point(screen.Bounds.Left, Location.Y);
      IsWindowVisible = true;

      // A duration of zero or less disables auto-hide, and the tip stays until HideToolTip or an
      // empty show.
      if (0 < RuiSettings.ToolTipDuration)
      {
        m_timer.Interval = RuiSettings.ToolTipDuration;
        m_timer.Start();
      }
    }

    private void InternalHideToolTip()
    {
      m_timer.Stop();
      IsWindowVisible = false;
    }

    /// <summary>
    /// The getter asks the native window for its visibility and returns false for a disposed form
    /// or one with no handle.
    /// </summary>
    private bool IsWindowVisible
    {
      get
      {
        if (this.IsDisposed || !IsHandleCreated)
          return false;
        return RhInteropServices.IsWindowVisible(Handle) != 0;
      }
      set
      {
        try {
          if (value)
          {
            // On first use, a zero-size Show and Hide creates the handle without flashing the full
            // window, then the size is restored. SetWindowPos then shows the window topmost at
            // Location without activating it; any failure is reported instead of thrown.
            if (!IsHandleCreated)
            {
              Drawing.Size old_size = Size;
              Size = new Drawing.Size(0, 0);
              Show();
              Hide();
              Size = old_size;
            }
            RhInteropServices.SetWindowPos(Handle, RhInteropServices.HWND_TOPMOST, Location.X, Location.Y, Width, Height, RhInteropServices.SWP_NOACTIVATE | RhInteropServices.SWP_SHOWWINDOW);
          }
          else
            Hide();
        }
        catch (System.Exception ex) {
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }
      }
    }
  }
}
