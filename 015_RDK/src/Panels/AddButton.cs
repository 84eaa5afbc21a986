/*
 * Draws a square add button with a one-pixel frame and a centered plus sign, whose color comes
 * from RdkUtilities.AddButtonColor according to whether the pointer is over it. Mouse enter and
 * leave toggle that hover flag and invalidate, so OnPaint redraws with the new color, and a mouse
 * release raises AddButtonClicked.
 */
using Eto.Forms;
using Rhino.UI;
using Eto.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RDK.Utilities;

namespace RDK.Panels
{
  public class AddButton : Drawable
  {
    public event PropertyChangedEventHandler AddButtonClicked;

    private bool m_mouse_on_top = false;

    public AddButton(int size)
    {
      Height = size;
      Width = Height;
      // Each side gets 4 extra pixels beyond size, so a size of 20 gives a 24 by 24 control.
      Height += 4;
      Width += 4;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Eto.Forms.Control"/> is enabled.
    /// </summary>
    public override bool Enabled
    {
      set
      {
        if (Enabled != value)
        {
          base.Enabled = value;
          Invalidate();
        }
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      // The event argument's property name is this fixed string, not the caller's member name.
      OnAddButtonClicked("OnAddButtonClicked");
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      m_mouse_on_top = false;
      Invalidate();
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      m_mouse_on_top = true;
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawLine(e.Graphics);
    }

    internal void DrawLine(Graphics g)
    {
      var col = RdkUtilities.AddButtonColor(m_mouse_on_top);

      Pen p = new Pen(col, 1.0f);

      var rc = new RectangleF(ClientSize);

      g.DrawLine(p, 1.0f, 1.0f, rc.Width, 1.0f);
      g.DrawLine(p, 1.0f, rc.Height - 1.0f, rc.Width, rc.Height - 1.0f);
      g.DrawLine(p, 1.0f, 1.0f, 1.0f, rc.Height);
      g.DrawLine(p, rc.Width - 1.0f, 1.0f, rc.Width - 1.0f, rc.Height);

      p = new Pen(col, 2.0f);
      // The plus arms cover the middle half of each side: in a 24 by 24 area the vertical arm runs
      // from y 6 to y 18 at x 12.
      g.DrawLine(p, rc.Width / 2.0f, rc.Height / 4.0f, rc.Width / 2.0f, rc.Height - (rc.Height / 4.0f));
      g.DrawLine(p, rc.Width / 4.0f, rc.Height / 2.0f, rc.Width - (rc.Width / 4.0f), rc.Height / 2.0f);
    }

    private void OnAddButtonClicked([CallerMemberName] string memberName = null)
    {
      AddButtonClicked?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
  }
}
