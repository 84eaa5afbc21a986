/*
 * A drawable that paints a one-pixel gray horizontal line across its full width at half its
 * height. It repaints whenever Enabled actually changes.
 */
using Eto.Drawing;
using Eto.Forms;

namespace Commands.UI
{
  class LineCtrl : Drawable
  {
    public override bool Enabled
    {
      set
      {
        // Returning early on an unchanged value skips a needless repaint.
        if (Enabled == value)
          return;

        base.Enabled = value;
        this.Invalidate();
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      this.DrawLine(e.Graphics);   
    }

    internal void DrawLine(Graphics g)
    {
        var color = Colors.Gray;
        var pen = new Pen(color, 1f);
        g.DrawLine(pen, 0f, this.Height / 2f, this.Width, this.Height / 2f);
    }
  }
}
