/*
 * Hosts a borderless, topmost form that shows a multiline text box for in-place editing. The edit
 * is committed with OK when the text box loses focus or on Enter key-down, and is cancelled on
 * Escape key-up. Closing always invokes the caller's handler, which can read TextString and
 * DialogResult.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;

// This class displays a multiline, in-place text editor

namespace Rhino.UI.Controls
{
  #region Form

  internal sealed class InPlaceEditTextBox : Form
  {
    private InPlaceTextBox m_TextBox;
    readonly EventHandler m_OnCloseHandler;

    private InPlaceEditTextBox()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Returning true lets the editor appear without activating itself; focus is requested later in
    /// OnVisibleChanged.
    /// </summary>
    protected override bool ShowWithoutActivation
    {
      get
      {
        return true;
      }
    }


    public InPlaceEditTextBox(string s, EventHandler onCloseDelegate)
    {
      StartPosition = FormStartPosition.Manual;

      m_OnCloseHandler = onCloseDelegate;
      // This must run before the text box is used, because it creates m_TextBox.
      InitializeComponent();
      m_TextBox.Text = s;
      m_TextBox.TextAlign = HorizontalAlignment.Center;
      m_TextBox.LostFocus += m_TextBox_LostFocus;
    }

    public string TextString
    {
      get { return m_TextBox.Text; }
    }

    protected override void OnClosed(EventArgs e)
    {
      // The handler runs before base.OnClosed, so it sees whichever DialogResult the closing path
      // set.
      if (null != m_OnCloseHandler)
        m_OnCloseHandler.Invoke(this, EventArgs.Empty);
      base.OnClosed(e);
    }

    /// <summary>
    /// Clicking away keeps the text rather than discarding it.
    /// </summary>
    void m_TextBox_LostFocus(object sender, EventArgs e)
    {
      DialogResult = DialogResult.OK;
      Close();
    }

    private void InitializeComponent()
    {
      this.AutoScaleMode = AutoScaleMode.Font;
      this.AutoValidate = AutoValidate.EnableAllowFocusChange;
      this.BackColor = System.Drawing.SystemColors.Window;
      ControlBox = false;
      this.DoubleBuffered = true;
      this.ForeColor = System.Drawing.SystemColors.WindowText;
      FormBorderStyle = FormBorderStyle.None;
      MaximizeBox = false;
      MinimizeBox = false;
      this.Name = "InPlaceEditTextBox";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      TopMost = true;

      // resize the form to fit the item
      this.MinimumSize = new System.Drawing.Size(0, 0);
      this.MaximumSize = new System.Drawing.Size(0, 0);

      m_TextBox = new InPlaceTextBox();
      m_TextBox.Name = "m_TextBox";
      m_TextBox.BorderStyle = BorderStyle.FixedSingle;
      m_TextBox.Anchor = (AnchorStyles.Top
            | AnchorStyles.Bottom
            | AnchorStyles.Left
            | AnchorStyles.Right);
      m_TextBox.Location = ClientRectangle.Location;
      m_TextBox.Size = ClientRectangle.Size;
      m_TextBox.Multiline = true;
      m_TextBox.WordWrap = false;
      m_TextBox.AcceptsReturn = true;

      Controls.Add(m_TextBox);
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      if (Visible)
        Focus();

      base.OnVisibleChanged(e);
    }
  }
  #endregion

  #region Text box
  /// <summary>
  /// Provides a derived textbox control that returns OK to parent form
  /// on the return key and Cancel on [Esc].
  /// </summary>
  internal sealed class InPlaceTextBox : TextBox
  {
    protected override void WndProc(ref Message m)
    {
      if (Toolbars.RhInteropServices.WM_KEYDOWN == m.Msg)
      {
        // VK_RETURN
        if (new IntPtr(13) == m.WParam)
        {
          // The text box is added directly to the form's Controls, so Parent is the editor form.
          var parent_form = Parent as InPlaceEditTextBox;
          if (null != parent_form)
          {
            parent_form.DialogResult = DialogResult.OK;
            parent_form.Close();
          }
        }
      }
      else if (Toolbars.RhInteropServices.WM_KEYUP == m.Msg)
      {
        // VK_ESCAPE
        if (new IntPtr(0x1B) == m.WParam)
        {
          var parent_form = Parent as InPlaceEditTextBox;
          if (null != parent_form)
          {
            parent_form.DialogResult = DialogResult.Cancel;
            parent_form.Close();
          }
        }
      }
      // Enter and Escape still reach the base handler after the form closes.
      base.WndProc(ref m);
    }
  }
  #endregion
}
