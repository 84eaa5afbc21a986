/*
 * Shows a borderless, non-activating, always-on-top popup with word-wrapped text inside a gray
 * one-pixel frame. Setting Text updates the label and, on Windows only, sets the form size from
 * the measured string plus margins; elsewhere the form relies on AutoSize. Each size change runs
 * EnsureVisible, which finds the screen holding the form's top-left corner and slides the form
 * left if its right edge runs past that screen.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Utilities;
using System;

namespace RDK.Controls
{
  class CustomTip : Form
  {
    private readonly Label m_label;
    private readonly PanelWithBorder m_panel;

    /// <summary>
    /// Drawable that outlines its content in gray; width and height are reduced by one so the
    /// stroke lands on the last pixel row and column, e.g. a 100x50 panel is outlined from (0,0) to
    /// (99,49).
    /// </summary>
    class PanelWithBorder : Drawable
    {
      protected override void OnPaint (PaintEventArgs e)
      {
        base.OnPaint (e);

        Size drawable_size = Size;
        drawable_size.Width--;
        drawable_size.Height--;

        RectangleF rec = new RectangleF (new PointF (0, 0), drawable_size);
        e.Graphics.DrawRectangle (Colors.Gray, rec);
      }
    }

    public string Text
    {
      get { return m_label.Text; }

      set
      {
        m_label.Text = value;
        // On Windows the new Size raises OnSizeChanged, which checks again that the tip fits on
        // its screen.
        CalculateSize ();
      }
    }

    public CustomTip ()
    {
      ShowInTaskbar = false;
      ShowActivated = false;

      // Can help Windows focus issues related to this form
      Topmost = true;
      AutoSize = true;
      Resizable = false;
      Maximizable = false;
      WindowStyle = WindowStyle.None;

      m_label = new Label();
      m_label.Wrap = WrapMode.Word;
      m_label.TextAlignment = TextAlignment.Left;
      m_label.VerticalAlignment = VerticalAlignment.Bottom;

      m_panel = new PanelWithBorder
                {
                  Content = new TableLayout
                            {
                              Padding = new Padding (5),
                              Rows = {new TableRow (m_label)}
                            }
                };

      Content = new TableLayout
                {
                  Rows = {new TableRow (m_panel)}
                };

      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        m_label.TextColor = new Eto.Drawing.Color (0.2f, 0.2f, 0.2f, 1.0f);
      }
    }

    protected override void OnLoadComplete (EventArgs e)
    {
      base.OnLoadComplete (e);
    }

    protected override void OnUnLoad (EventArgs e)
    {
      base.OnUnLoad (e);
    }

    protected override void OnSizeChanged (EventArgs e)
    {
      base.OnSizeChanged (e);

      EnsureVisible (this);
    }

    protected override void OnShown (EventArgs e)
    {
      base.OnShown (e);
    }

    /// <summary>
    /// Measured width plus 12 and height plus 10, truncated to whole pixels, leave room around the
    /// text; e.g. text measuring 180x16 gives a 192x26 form.
    /// </summary>
    private void CalculateSize ()
    {
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        int width = (int)RdkUtilities.MeasureString (m_label.Text, m_label.Font).Width;
        int height = (int)RdkUtilities.MeasureString (m_label.Text, m_label.Font).Height;
        Size = new Size (width + 12, height + 10);
      }
    }

    /// <summary>
    /// Returns the first screen whose bounds strictly contain the point, or null; a point lying
    /// exactly on a screen edge matches no screen.
    /// </summary>
    private Screen GetScreenWherePointIs (Point p)
    {
      foreach (Screen screen in Screen.Screens)
      {
        if (p.X < screen.Bounds.Right)
        {
          if (p.X > screen.Bounds.Left)
          {
            if (p.Y > screen.Bounds.Top)
            {
              if (p.Y < screen.Bounds.Bottom)
                return screen;
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Only ever shifts left, and does nothing when no screen holds the top-left corner. Example: a
    /// screen ending at 1920 and a form at X 1800 that is 200 wide overflow by 80, so the form
    /// moves to X 1720.
    /// </summary>
    private void EnsureVisible (Form ctrl)
    {
      Screen firstScreen = GetScreenWherePointIs (ctrl.Location);

      // Move the dialog left if it crosses over the right side of the 
      // screen
      if (firstScreen != null && ctrl.Location.X + ctrl.Width > firstScreen.Bounds.Right)
      {
        int diff = (int)(ctrl.Location.X + ctrl.Width - firstScreen.Bounds.Right);
        ctrl.Location = new Point (ctrl.Location.X - diff, ctrl.Location.Y);
      }
    } // EnsureVisible
  }
}
