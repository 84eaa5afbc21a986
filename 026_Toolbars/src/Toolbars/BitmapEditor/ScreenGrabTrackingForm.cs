/*
 * Draws a borderless frame that outlines the screen area being grabbed. The background matches
 * TransparencyKey, so only the one-pixel magenta border is seen, and the window does not take
 * activation. DragSize sets the frame's size each time it is assigned and again when the form is
 * shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Toolbars.BitmapEditor
{
  partial class ScreenGrabTrackingForm : Form
  {
    Size m_DragSize = Size.Empty;

    public ScreenGrabTrackingForm()
    {
      this.SetStyle(ControlStyles.Selectable, false);
      InitializeComponent();
    }
    protected override CreateParams CreateParams
    {
      get
      {
        var createParams = base.CreateParams;
        // Showing this frame does not take focus away from the mask form underneath.
        createParams.ExStyle |= 0x08000000; // WS_EX_NOACTIVATE
        return createParams;
      }
    }
    public Size DragSize
    {
      get { return m_DragSize; }
      set
      {
        m_DragSize = value;
        CheckSize();
      }
    }
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      e.Graphics.DrawRectangle(Pens.Magenta, 0, 0, Width - 1, Height - 1);
    }
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      if (Visible)
        CheckSize();
    }
    /// <summary>
    /// An empty DragSize leaves the current size alone, and the form repaints only when its size
    /// actually changes.
    /// </summary>
    protected void CheckSize()
    {
      if (!DragSize.IsEmpty)
      {
        if (!Size.Equals(DragSize))
        {
          Size = DragSize;
          Refresh();
        }
      }
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
