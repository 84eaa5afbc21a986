/*
 * Eto drawable that paints a 2-pixel black X inset from its edges, switches to the highlight
 * background while the pointer is over it, and repaints when its enabled state changes. Param
 * holds a string, empty by default.
 */
using Eto.Forms;
using Eto.Drawing;

namespace RDK.RenderContent
{
  class ParamButton : Drawable
  {
    public string Param;

    public ParamButton()
    {
      Param = "";
      BackgroundColor = SystemColors.Control;
    }
    public override bool Enabled
    {
      set
      {
        // Only a real change repaints.
        if (Enabled != value)
        {
          base.Enabled = value;
          Invalidate();
        }
      }
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      BackgroundColor = SystemColors.Highlight;
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      BackgroundColor = SystemColors.Control;
    }
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawLine(e.Graphics);
    }

    internal void DrawLine(Graphics g)
    {
      Pen pen = new Pen(Colors.Black, 2);

      const float SPACE = 4.0f;
      RectangleF size = new RectangleF(ClientSize);
      // For a 20×20 control the strokes run from (4, 4) to (15, 15) and from (4, 15) to (15, 4).
      g.DrawLine(pen, 0 + SPACE, 0 + SPACE, size.Width - SPACE - 1, size.Height - SPACE - 1);
      g.DrawLine(pen, 0 + SPACE, size.Height - SPACE - 1, size.Width - SPACE - 1, 0 + SPACE);
    }
  }
}
