using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System;
using RhinoWindows;

namespace Rhino.UI.Controls
{
  internal sealed class ToolBarGroupDockBarControl : System.Windows.Forms.Control
  {
    public ToolBarGroupDockBarControl()
    {
      SetStyle(ControlStyles.UserPaint |
               ControlStyles.ResizeRedraw |
               ControlStyles.AllPaintingInWmPaint |
               ControlStyles.OptimizedDoubleBuffer, true);
    }

    /// <summary>
    /// Attaches the dock bar and adds the group control sized to the client area, without making the dock bar visible
    /// </summary>
    /// <param name="dockBar"></param>
    public void InitializeDockBar(ToolBarGroupDockBar dockBar)
    {
      m_DockBar = dockBar;
      // Initialize location, size, visible properties appropriately - but note that
      // your sizes are not effective until you call one of the DockBar::CalcLayout overrides
      SuspendLayout();
      // The group fills the client area until RecalcLayout adjusts it for the gripper frame.
      m_GroupControl.Location = ClientRectangle.Location;
      m_GroupControl.Size = ClientRectangle.Size;
      m_GroupControl.Visible = true;
      Controls.Add(m_GroupControl);
      ResumeLayout(false);
    }

    /// <summary>
    /// Left empty because OnPaint fills the whole client area, which avoids flicker.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      try
      {
        if (GripperVisible)
        {
          int bottomMargin = 0;
          // Tool bar group starts below the first toolbar tab
          if (null != m_GroupControl.ItemRectangles && m_GroupControl.ItemRectangles.Count > 0)
            bottomMargin = m_GroupControl.ItemRectangles[0].m_r.Bottom - 1;
          Rectangle rcompleteRect = ClientRectangle;
          Rectangle rtopRectangle = Rectangle.FromLTRB(0, 0, rcompleteRect.Right, bottomMargin);
          Rectangle rbottomRectangle = Rectangle.FromLTRB(0, bottomMargin, rcompleteRect.Right, rcompleteRect.Bottom);
          e.Graphics.FillRectangle(Toolbars.RhUiBrushes.ActiveCaption, rtopRectangle);
          System.Drawing.Pen pen;
          using (System.Drawing.Brush activeBrush = Toolbars.PaintHelper.ActiveBrush(rcompleteRect, m_GroupControl))
            e.Graphics.FillRectangle(activeBrush, rbottomRectangle);
          pen = Toolbars.RhUiPens.TabEdge;
          // Inset by one pixel; width minus 3 keeps the right and bottom strokes inside the client
          // area.
          e.Graphics.DrawRectangle(pen, 1, 1, rcompleteRect.Width - 3, rcompleteRect.Height - 3);
          e.Graphics.DrawLine(pen, 1, rbottomRectangle.Top, rbottomRectangle.Right, rbottomRectangle.Top);
          return;
        }
        Rectangle rExpand = ClientRectangle;
        // Without the gripper, the entire area (inflated to cover edges) is painted in the tab
        // edge color.
        rExpand.Inflate(1, 1);
        using (System.Drawing.Brush tabEdgeBrush = new SolidBrush(Toolbars.RhUiColors.TabEdge))
        {
          e.Graphics.FillRectangle(tabEdgeBrush, rExpand);
        }
      }
      catch (Exception err)
      {
        // Exceptions are reported rather than allowed to escape the paint handler.
        Rhino.Runtime.HostUtils.ExceptionReport(err);
      }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      RecalcLayout();
    }

    #region Layout Properties

    /// <summary>
    /// Called during OnSize event to re-calculate the group control bounds, which depend on the client rect.
    /// </summary>
    public void RecalcLayout()
    {
      // clear shared buffers
      m_rCaption = new System.Drawing.Rectangle();
      m_rCloseButton = new System.Drawing.Rectangle();

      // Calculate the complete toolbar group location
      // sometimes we get sizes greater than our actual dock bar, but less than our
      // inherited windows hosted/managed controls.
      if (m_GroupControl != null)
      {
        Rectangle groupRect = ClientRectangle;
        if (GripperVisible)
        {
          // we want to fill the area w/ our edges
          groupRect.Offset(2, 1);
          groupRect.Width -= FloatingSizingBorderWidth + 1;
          groupRect.Height -= FloatingSizingBorderWidth + 1;
        }
        m_GroupControl.Location = groupRect.Location;
        m_GroupControl.Size = groupRect.Size;
      }
    }

    /// <summary>
    /// Calculic a caption bar height
    /// </summary>
    public static int PopUpCaptionHeight
    {
      get
      {
        // maintain a little vertical spacing
        return Toolbars.RhUiBitmaps.SmallCloseButtonNormal.Height+1;
      }
    }

    /// <summary>
    /// Vertical padding between the sizing border and the tabs in a floater
    /// </summary>
    public static int FloatingCaptionHeight
    {
      get
      {
        return 0;
      }
    }

    /// <summary>
    /// Sizing border decoration size when floating
    /// </summary>
    public static int FloatingSizingBorderWidth
    {
      get
      {
        // At least 6 pixels, so the border stays grabbable on themes with thin frames.
        return Math.Max(6, SystemInformation.FrameBorderSize.Width);
      }
    }

    /// <summary>
    /// Vertical padding between the sizing border and the tabs
    /// leads to Rhino 2's thick looking floaters
    /// </summary>
    public static int FloatingVerticalPadding
    {
      get
      {
        return 2;// matches floating dock bar's standard non-gripper-mode look and feel
      }
    }

    /// <summary>
    /// Horizontal padding between the sizing border and the tabs 
    /// leads to Rhino 2's thick looking floaters
    /// </summary>
    public static int FloatingHorizontalPadding
    {
      get
      {
        // matches floating toolbar's standard non-gripper-mode look and feel
        return 3;
      }
    }
    /// <summary>
    /// All around gripper mode horizontal padding
    /// </summary>
    public static int FloatingHorizontalAllDecorations
    {
      get
      {
        return FloatingSizingBorderWidth + FloatingHorizontalPadding;
      }
    }

    /// <summary>
    /// All around gripper mode vertical padding
    /// </summary>
    public static int FloatingVerticalAllDecorations
    {
      get
      {
        return FloatingCaptionHeight + FloatingSizingBorderWidth + FloatingVerticalPadding;
      }
    }

    public int CloseButtonWidth {
      get {
        return Toolbars.RhUiBitmaps.SmallCloseButtonNormal.Width;
      }
    }

    /// <summary>
    /// Help function to enable indicating that nothing at all is hit
    /// </summary>
    enum HitTestLocation
    {
      None,
      Bottom,
      Right,
      BottomRight,
      Caption,
      CloseButton
    };

    #endregion

    #region Mouse Events

    protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (GripperVisible && e.Button == System.Windows.Forms.MouseButtons.Left)
      {
        m_StretchMode = HitTest(e.Location);

        Point oldAnchor = m_ptAnchor;
        // now it's set up
        m_ptAnchor = e.Location;
        // Distance from the grab point to the inner frame edge, kept so resizing does not jump the
        // edge to the cursor.
        m_StretchOffset.Width = ClientRectangle.Right - 3 - e.X;
        m_StretchOffset.Height = ClientRectangle.Bottom - 3 - e.Y;

        if (m_StretchMode == HitTestLocation.Caption)
        {
          int iTickPrev = m_iMouseDownTickCount;
          m_iMouseDownTickCount = System.Environment.TickCount;
          if (null != DockBar)
          {
            // Capture is released so the dock bar's own drag loop can take the mouse.
            if (Capture)
              Capture = false;
            bool bCancel = false;
            // A second caption press within the double-click time and inside the double-click box
            // centered on the previous press toggles docking instead of dragging.
            if (m_iMouseDownTickCount - iTickPrev <= System.Windows.Forms.SystemInformation.DoubleClickTime)
            {
              // Need a rect centered at last click point whose size is the system double click size to use ContainsPoint()
              Rectangle rectDoubleClick = new Rectangle(oldAnchor, System.Windows.Forms.SystemInformation.DoubleClickSize);
              rectDoubleClick.Offset(-System.Windows.Forms.SystemInformation.DoubleClickSize.Width / 2, -System.Windows.Forms.SystemInformation.DoubleClickSize.Height / 2);
              bCancel = rectDoubleClick.Contains(e.Location);
            }
            if (bCancel)
              DockBar.ToggleDocking();
            else
            {
              Point ptScreenLoc = PointToScreen(e.Location);
              Refresh();// so the minimum/close buttons look pressed
              System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeAll;
              DockBar.StartDrag(ptScreenLoc);
            }
          }
          // Caption presses are handled right away, so no stretch mode stays active.
          m_StretchMode = HitTestLocation.None;
        }
        else if (m_StretchMode == HitTestLocation.CloseButton)
        {
          Refresh();
        }
      }
    }

    protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (e.Button == System.Windows.Forms.MouseButtons.Left)
      {
        HitTestLocation origStretchMode = m_StretchMode;

        m_StretchMode = HitTestLocation.None;

        // Close acts only when the press and the release both happen over the close button.
        if (origStretchMode == HitTestLocation.CloseButton && m_MouseOverMode == HitTestLocation.CloseButton && null != DockBar)
          DockBar.Hide();
      }
    }

    protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
    {
      base.OnMouseMove(e);

      HitTestLocation storedHitTestLocation = m_MouseOverMode;
      m_MouseOverMode = HitTestLocation.None;

      if (!GripperVisible)
        return;

      m_MouseOverMode = HitTest(e.Location);
      if (m_StretchMode == HitTestLocation.Bottom || m_StretchMode == HitTestLocation.Right || m_StretchMode == HitTestLocation.BottomRight)
      {
        ToolBarGroupDockBar baseDockBar = DockBar;
        if (null != baseDockBar)
        {
          Size size = ClientRectangle.Size;
          if (HitTestLocation.Right == m_StretchMode || HitTestLocation.BottomRight == m_StretchMode)
            size.Width = Math.Max(baseDockBar.MinFloat.Width, e.X - ClientRectangle.Left + m_StretchOffset.Width);
          if (HitTestLocation.Bottom == m_StretchMode || HitTestLocation.BottomRight == m_StretchMode)
            size.Height = Math.Max(baseDockBar.MinFloat.Height, e.Y - ClientRectangle.Top + m_StretchOffset.Height);

          // only attempt to quantize if we're at a different Height (pure width
          // changes are not quantized).
          if (size.Height != ClientRectangle.Height)
          {
            int iToolHeight = RuiSettings.ToolBarButtonSize(true).Height;
            // The size of this toolbargroup may be a non-integral number of toolbars in height.
            // this typically happens when it is floating and was loaded from a previous
            // version of the program with a different {MinFloat + x * iToolHeight}.
            // So during sizing we pull into integral toolbar layout.
            int iHeightDesired = size.Height;
            // Height base is the minimum float height with one button row removed. Example: min
            // 60, button 24, desired 100 gives base 36, multiplier round(64/24)=3, height
            // 36+72=108.
            int iMinFloatHeightButDocks = DockBar.MinFloat.Height - iToolHeight;
            int iMultiplier = (int)(((double)(iHeightDesired - iMinFloatHeightButDocks) / (double)iToolHeight) + .5);
            // At least one row, and never below the minimum float height.
            iMultiplier = Math.Max(1, iMultiplier);
            iHeightDesired = Math.Max(baseDockBar.MinFloat.Height, iMinFloatHeightButDocks + iMultiplier * iToolHeight);
            size.Height = iHeightDesired;
          }
          // ResizeFloating is skipped when the size is unchanged, which avoids needless layout on
          // mouse moves.
          if (size != ClientRectangle.Size)
          {
            baseDockBar.ResizeFloating(size);
            Refresh();
          }
        }
      }
      else if (m_StretchMode == HitTestLocation.CloseButton)
      {
        Cursor = DefaultCursor;
        if (storedHitTestLocation != m_MouseOverMode)
        {
          if (storedHitTestLocation == HitTestLocation.CloseButton || m_MouseOverMode == HitTestLocation.CloseButton)
            Refresh();
        }
      }
      else
      {
        SetCursorFromHitTest(e.Location);
        if (storedHitTestLocation != m_MouseOverMode)
        {
          if (storedHitTestLocation == HitTestLocation.CloseButton || m_MouseOverMode == HitTestLocation.CloseButton)
            Refresh();
        }
      }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      m_MouseOverMode = HitTestLocation.None;
      if (GripperVisible)
        m_MouseOverMode = HitTest(PointToClient(System.Windows.Forms.Cursor.Position));
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      HitTestLocation origHitTestLocation = m_MouseOverMode;
      m_MouseOverMode = HitTestLocation.None;
      if (origHitTestLocation == HitTestLocation.CloseButton)
        Refresh();
      Cursor = DefaultCursor;
    }

    /// <summary>
    /// Sets the cursor based on the specified position.
    /// </summary>
    /// <param name="point">Location of where the mouse currently is.</param>
    private void SetCursorFromHitTest(Point point)
    {
      switch (HitTest(point))
      {
      case HitTestLocation.Bottom:
        Cursor = System.Windows.Forms.Cursors.SizeNS;
        break;

      case HitTestLocation.BottomRight:
        Cursor = System.Windows.Forms.Cursors.SizeNWSE;
        break;

      case HitTestLocation.Right:
        Cursor = System.Windows.Forms.Cursors.SizeWE;
        break;

      case HitTestLocation.Caption:
        Cursor = System.Windows.Forms.Cursors.SizeAll;
        break;

      default:
        Cursor = DefaultCursor;
        break;
      }
    }

    private HitTestLocation HitTest(Point pt)
    {
      if (GripperVisible)
      {
        // Above the group area only the caption or close button can be hit. Below it is the bottom
        // edge, or the corner past its right side.
        if (pt.Y < GroupControl.Bounds.Top)
        {
          if (m_rCloseButton.Contains(pt))
            return HitTestLocation.CloseButton;
          if (m_rCaption.Contains(pt))
            return HitTestLocation.Caption;
        }
        else if (pt.Y >= GroupControl.Bounds.Bottom)
        {
          if (pt.X < GroupControl.Bounds.Right)
            return HitTestLocation.Bottom;
          return HitTestLocation.BottomRight;
        }
        else if (pt.X >= GroupControl.Bounds.Right)
        {
          if (pt.Y >= GroupControl.Bounds.Top)
            return HitTestLocation.Right;
        }
      }
      return HitTestLocation.None;
    }
    #endregion

    /// <summary>
    /// Display a title bar, pin, close buttons, and resizing for floating dock bars (when prefs allow)
    /// </summary>
    bool GripperVisible
    {
      get
      {
        // A self-drawn frame only appears when the floating frame is hidden, the bar floats, and
        // it is not a sidebar.
        return RuiSettings.HideFloatingFrame && null != DockBar && DockBar.IsFloating && !DockBar.IsSidebar;
      }
    }
    public ToolBarGroupDockBar DockBar
    {
      get
      {
        return m_DockBar;
      }
    }
    public Toolbars.ToolBarGroupControl GroupControl
    {
      get
      {
        return m_GroupControl;
      }
    }

    System.Drawing.Point m_ptAnchor = System.Drawing.Point.Empty; // location of the previous left mouse down
    HitTestLocation m_StretchMode; // if != HitTestLocation.None, a stretch or close button press is in progress
    Size m_StretchOffset = Size.Empty;// to where the cursor grabbed the sizing border
    int m_iMouseDownTickCount; // used to track turning a window double click into a mouse down and mouse up event
    HitTestLocation m_MouseOverMode = HitTestLocation.None;
    ToolBarGroupDockBar m_DockBar;
    readonly Toolbars.ToolBarGroupControl m_GroupControl = new Toolbars.ToolBarGroupControl();

    Rectangle m_rCloseButton = Rectangle.Empty;
    Rectangle m_rCaption = Rectangle.Empty;
  }
}
