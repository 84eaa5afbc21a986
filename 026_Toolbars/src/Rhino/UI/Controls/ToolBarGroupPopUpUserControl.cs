/*
 * Shows a toolbar group inside a drop-down pop-up at a screen point. LoadToolBarGroup must run
 * before ShowToolBarGroup: it builds the embedded group control, sizes it, hooks the toolbar's
 * events and creates the pop-up. Nested pop-ups are linked through the control they were opened
 * from: showing a child turns off its parent's AutoClose, and closing a child closes a visible
 * parent. An item click closes the pop-up, and a left press in the caption strip tears the group
 * off into its floating dock bar.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Rhino.UI.Controls.Internal;
using Toolbars;
using ToolBar = Toolbars.ToolBar;

namespace Rhino.UI.Controls
{
  internal sealed class ToolBarGroupPopUpUserControl : UserControl
  {
    private ToolBarGroupControl m_ToolBarGroupControl;
    private ToolBarGroup m_ToolBarGroup;
    /// <summary>
    /// Created by LoadToolBarGroup and exposed as ToolStripDropDown; null until then.
    /// </summary>
    internal MIROZO.WinForms.PopupUserControl m_PopUp;
    /// <summary>
    /// Control inside a parent pop-up that opened this one; PoppedUpParent walks up from it.
    /// </summary>
    private readonly Control m_PoppedUpFromControl;
    /// <summary>
    /// Font of the freshly built group control, rebuilt and applied in ShowToolBarGroup.
    /// </summary>
    private FontFamily m_ToolBarControlFontFamily;
    private float m_ToolBarControlFontSize;
    private IContainer components;
    private System.Drawing.Size m_initial_size = Size.Empty;

    private ToolBarGroupPopUpUserControl()
    {
      InitializeComponent();
    }

    public ToolBarGroupPopUpUserControl(Control poppedUpFrom)
    {
      m_PoppedUpFromControl = poppedUpFrom;

      // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer gives double-buffered
      // painting.
      this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
      InitializeComponent();
    }

    public void LoadToolBarGroup(ToolBarGroup tbg)
    {
      m_ToolBarGroup = tbg;
      BackColor = RhUiColors.FloatingToolBarCaption;

      m_ToolBarGroupControl = new ToolBarGroupControl();

      Font font = m_ToolBarGroupControl.Font;
      if (null != font)
      {
        m_ToolBarControlFontFamily = font.FontFamily;
        m_ToolBarControlFontSize = font.Size;
      }

      m_ToolBarGroupControl.EmbeddedToolBarGroup = tbg;
      var group_item = tbg.ActiveGroupItemObject;
      if (null != group_item)
        m_ToolBarGroupControl.ToolBarControl.EmbeddedToolBar = group_item.ToolBar();

      this.SuspendLayout();

      var sizeContent = m_ToolBarGroupControl.CalculateSizeToContent(false);

      // With a dock bar, its floating size replaces the content size, minus the tab strip and
      // floating decorations in height and two sizing borders in width.
      if (m_ToolBarGroup != null && null != m_ToolBarGroup.DockBar)
      {
        sizeContent = m_ToolBarGroup.DockBar.SizeFloating;
        sizeContent.Height -= ToolBarGroupControl.TabHeight(RuiSettings.FloatingTabDisplayStyle) + ToolBarGroupDockBarControl.FloatingVerticalAllDecorations;
        sizeContent.Width -= SystemInformation.SizingBorderWidth * 2; // * 2 :: left and right edges.
      }

      m_initial_size = sizeContent;
      m_initial_size.Height += 4;
      m_initial_size.Width += 3;

      int captionHeight = ToolBarGroupDockBarControl.FloatingCaptionHeight;
      // A caption height below 2 falls back to the small close button's height plus one.
      if (captionHeight < 2)
        captionHeight = RhUiBitmaps.SmallCloseButtonNormal.Height + 1;

      // Height is content plus caption plus tab strip plus 4, e.g. 100 + 14 + 20 + 4 = 138.
      m_initial_size.Height = sizeContent.Height + captionHeight + ToolBarGroupControl.TabHeight(RuiSettings.FloatingTabDisplayStyle) + 4;

      // The group sits 2 pixels from the left and below the caption; the strip above its top is
      // what OnMouseDown treats as the caption.
      m_ToolBarGroupControl.Location = new Point(2, Math.Max(2, captionHeight));
      m_ToolBarGroupControl.Width = ClientRectangle.Width - (m_ToolBarGroupControl.Location.X * 2);
      m_ToolBarGroupControl.Height = ClientRectangle.Height - (m_ToolBarGroupControl.Location.Y + 2);
      m_ToolBarGroupControl.Visible = true;

      Controls.Add(m_ToolBarGroupControl);
      this.ResumeLayout(false);

      // Changing Size also triggers OnSizeChanged, which re-fits the group control.
      this.Size = InitialSize;
      SetToolBarGroupControlSize();

      ToolBarGroupControl.ToolBarControl.ToolBarItemClicked += ToolBarControl_ToolBarItemClicked;
      ToolBarGroupControl.ToolBarControl.ShowCascadeOrChevronMenu += ToolBarControl_ShowCascadeOrChevronMenu;

      m_PopUp = new MIROZO.WinForms.PopupUserControl(this, false);
      m_PopUp.DropShadowEnabled = false;
      m_PopUp.Leave += new EventHandler(ToolStripDropDown_Leave);
      m_PopUp.Closed += new ToolStripDropDownClosedEventHandler(PopUp_Closed);
      this.Leave += new EventHandler(ToolBarGroupPopUpUserControl_Leave);

      ToolBarGroupControl.RecalcLayout(false, false);
    }

    void ToolBarGroupPopUpUserControl_Leave(object sender, EventArgs e)
    {
      // Writes a trace line with the AutoClose state and tick count to the command line.
      Rhino.RhinoApp.WriteLine("ToolBarGroupPopUpUserControl_Leave::AutoClose::" + m_PopUp.AutoClose + "::TickCount::" + Environment.TickCount);
    }

    void ToolStripDropDown_Leave(object sender, EventArgs e)
    {
      Rhino.RhinoApp.WriteLine("ToolStripDropDown_Leave::AutoClose::" + m_PopUp.AutoClose + "::TickCount::" + Environment.TickCount);
    }

    private void ToolBarControl_ShowCascadeOrChevronMenu(ToolBarControl sender, object menu, bool bShowing, ToolBar cascadeToolBar)
    {
      if (null != ToolStripDropDown)
      {
        // AutoClose stays off while a cascade or chevron menu is open so the pop-up isn't
        // dismissed. On close, the pop-up is closed and re-shown with AutoClose back on.
        if (bShowing)
          ToolStripDropDown.AutoClose = false;
        else
        {
          ToolStripDropDown.Close();
          ToolStripDropDown.AutoClose = true;
          ToolStripDropDown.Show();
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        } // if (components != null)
      } // if (disposing)

      // Handlers are detached only when the pop-up exists, since LoadToolBarGroup attaches them
      // together with creating it.
      if (null != m_PopUp && null != m_ToolBarGroupControl && null != m_ToolBarGroupControl.ToolBarControl)
      {
        m_ToolBarGroupControl.ToolBarControl.ToolBarItemClicked -= ToolBarControl_ToolBarItemClicked;
        m_ToolBarGroupControl.ToolBarControl.ShowCascadeOrChevronMenu -= ToolBarControl_ShowCascadeOrChevronMenu;
      }

      base.Dispose(disposing);
    }

    void ToolBarControl_ToolBarItemClicked(ToolBarControl sender, ToolBarItem item, MouseButtons button)
    {
      try
      {
        // Any item click dismisses the pop-up; failures are reported, not thrown.
        ToolStripDropDown.Close();
      }
      catch (System.Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    private ToolBarGroupPopUpUserControl PoppedUpParent
    {
      get
      {
        // Nearest ancestor of m_PoppedUpFromControl that is a pop-up control; discarded if it or
        // its pop-up has been disposed.
        ToolBarGroupPopUpUserControl parentPopUp = null;

        if (m_PoppedUpFromControl != null)

          for (Control parent = m_PoppedUpFromControl.Parent; null != parent && null == parentPopUp; parent = parent.Parent)
            parentPopUp = parent as ToolBarGroupPopUpUserControl;

        if (null != parentPopUp)
        {
          if (parentPopUp.IsDisposed || null == parentPopUp.m_PopUp || parentPopUp.m_PopUp.IsDisposed)
            parentPopUp = null;
        }

        return parentPopUp;
      }
    }

    public void ShowToolBarGroup(Point ptScreen)
    {
      if (null != ToolStripDropDown)
      {
        if (null != m_PoppedUpFromControl)
        {
          ToolBarGroupPopUpUserControl parentPopUp = PoppedUpParent;
          if (parentPopUp != null)
          {
            // Keeps the parent open while focus moves into this child.
            if (parentPopUp.m_PopUp.AutoClose)
              parentPopUp.m_PopUp.AutoClose = false;
          }
        }

        // A missing family or zero size leaves the current font as it is.
        if (m_ToolBarControlFontFamily != null && m_ToolBarControlFontSize != 0.0f)
          m_ToolBarGroupControl.Font = new Font(m_ToolBarControlFontFamily, m_ToolBarControlFontSize);

        ToolStripDropDown.Show(ptScreen);

        Keys caller_button = Keys.None;
        // Checks left, right, then middle button for a press still held from the opening click; if
        // one is held, the toolbar handles it directly and focus and capture are skipped.
        if (RhInteropServices.GetKeyState(Keys.LButton).IsPressed)
          caller_button = Keys.LButton;
        else if (RhInteropServices.GetKeyState(Keys.RButton).IsPressed)
          caller_button = Keys.RButton;
        else if (RhInteropServices.GetKeyState(Keys.MButton).IsPressed)
          caller_button = Keys.MButton;

        if (Keys.None != caller_button)
        {
          // This shouldn't be necessary, but it can speed things up a tad since no mouse events may occure.
          if (RhInteropServices.GetKeyState(caller_button).IsPressed && null != ToolBarGroupControl && null != ToolBarGroupControl.ToolBarControl)
          {
            ToolBarGroupControl.ToolBarControl.OnPopUpGroupWithMouseDown(caller_button);
            return;
          }
        }

        // Capturing the mouse lets OnMouseDown see presses outside the client area, which close
        // the pop-up.
        this.Focus();
        this.Capture = true;
      }
    }

    void PopUp_Closed(object sender, ToolStripDropDownClosedEventArgs e)
    {
      // Closing a child also closes a visible parent, so a chain of nested pop-ups closes
      // together.
      ToolBarGroupPopUpUserControl parentPopUp = PoppedUpParent;
      if (null != parentPopUp)
      {
        if (parentPopUp.m_PopUp.Visible)
          parentPopUp.m_PopUp.Close();
      }
    }

    public System.Drawing.Size InitialSize
    {
      get { return m_initial_size; }
    }

    public ToolStripDropDown ToolStripDropDown
    {
      get { return m_PopUp; }
    }

    public ToolBarGroupControl ToolBarGroupControl
    {
      get { return m_ToolBarGroupControl; }
    }

    private void SetToolBarGroupControlSize()
    {
      if (null != ToolBarGroupControl)
      {
        // Leaves 2 pixels on each side and fills height from the group's top to 2 pixels above the
        // bottom, then recomputes both layouts.
        ToolBarGroupControl.Width = this.ClientRectangle.Width - (2 * 2);  // Left and right edges
        ToolBarGroupControl.Height = this.ClientRectangle.Height - ToolBarGroupControl.Location.Y - 2;
        ToolBarGroupControl.RecalcLayout(true, false);
        ToolBarGroupControl.ToolBarControl.RecalcLayout(true);
      }
    }

    protected override void OnSizeChanged(System.EventArgs e)
    {
      base.OnSizeChanged(e);

      SetToolBarGroupControlSize();
    }

    public void TearOff(System.Drawing.Point ptScreen, bool bStartDrag)
    {
      // Floating position is offset up by caption and border height and left by border thickness.
      System.Drawing.Point pt = this.PointToScreen(this.Location);
      pt.Y -= (SystemInformation.CaptionHeight + SystemInformation.SizingBorderWidth);
      pt.X -= SystemInformation.HorizontalResizeBorderThickness; // Left edge.

      // The dock bar is read before the pop-up closes, and capture is released before floating it.
      // With bStartDrag a drag starts at ptScreen and focus returns to the active view.
      ToolBarGroupDockBar dockBar = null != m_ToolBarGroup ? m_ToolBarGroup.DockBar : null;
      ToolStripDropDown.Close();
      if (this.Capture)
        this.Capture = false;

      if (null != dockBar)
      {
        dockBar.Float(pt);
        dockBar.Show();

        if (bStartDrag)
        {
          dockBar.StartDrag(ptScreen);
          Utilities.SetFocusToActiveView();
        }
      }
    }

    protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
      base.OnMouseDown(e);

      if (ClientRectangle.Contains(e.Location))
      {
        if (e.Button == MouseButtons.Left)
        {
          // Check for the mouse being in the top "caption", if there is one.
          if (e.Y < ToolBarGroupControl.Location.Y)
          {
            // A left press above the group control's top is in the caption strip and starts a
            // tear-off drag.
            TearOff(this.PointToScreen(e.Location), true);
            return;
          }
        }
      }
      else
      {
        // A press outside the client rectangle, seen through mouse capture, closes an auto-closing
        // pop-up.
        if (null != ToolStripDropDown && ToolStripDropDown.AutoClose)
          ToolStripDropDown.Close();
      }
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
  }
}
