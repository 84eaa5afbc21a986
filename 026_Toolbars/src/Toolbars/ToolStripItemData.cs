/*
 * Attaches to one entry of a drop-down menu and tracks whether the mouse is away (0), over the
 * entry (1) or over a close circle at its right end (2), then paints that circle with a white
 * cross. A change of state invalidates the entry so DrawCloseCircle repaints it, and Index records
 * which toolbar item the entry stands for.
 */
using System.Drawing;
using System.Windows.Forms;
using Rhino.UI;

namespace Toolbars
{
  internal sealed class ToolStripItemData
  {
    private readonly ToolStripItem m_item;
    private int m_mouse_over_state;

    public ToolStripItemData(ToolStripItem tsi, int index)
    {
      m_item = tsi;
      Index = index;
      tsi.MouseMove += MouseMove;
      tsi.MouseLeave += (sender, e) => MouseOverState = 0;
      tsi.Paint += DrawCloseCircle;
    }

    public int Index { get; private set; }

    private int MouseOverState
    {
      get { return m_mouse_over_state; }
      set
      {
        // Repaints only on a real change, so moving within one zone causes no repaint.
        if (value != m_mouse_over_state)
        {
          m_mouse_over_state = value;
          m_item.Invalidate();
        }
      }
    }

    public bool OverDeleteButton
    {
      get
      {
        return MouseOverState == 2;
      }
    }

    private void MouseMove(object sender, MouseEventArgs e)
    {
      // At DpiScale 1 with the item's right edge at 200, the zone runs from 200-5-12 = 183 to 195,
      // the same span as the circle drawn by DrawCloseCircle.
      var center = m_item.Bounds.Right - OffsetFromRight() - CircleRadius()*2;
      
      var x1 = center;
      var x2 = x1 + CircleRadius()* 2;

      if (e.X >= x1 && e.X <= x2)
        MouseOverState = 2;
      else
      {
        MouseOverState = 1;
      }
    }

    private static int CircleRadius()
    {
      return (int) (6*RhInteropServices.DpiScale);
    }

    private static int OffsetFromRight()
    {
      return (int)(5* RhInteropServices.DpiScale);
    }

    private void DrawCloseCircle(object sender, PaintEventArgs e)
    {
      Pen pen = null;
      int margin = CircleRadius();
      // For a clip rectangle with top 0 and height 22 the circle center sits at y 10; nothing is
      // drawn while the state is 0.
      int center_y = ((e.ClipRectangle.Height/2)+e.ClipRectangle.Top) -1;
      int center_x = e.ClipRectangle.Right - margin - OffsetFromRight();
      if (MouseOverState > 0)
      {
        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        var rec = Rectangle.FromLTRB(center_x - margin,  center_y - margin,  center_x + margin,  center_y + margin);
        pen = new Pen(Color.White, 2.0f);

        if (MouseOverState == 1)
        {
          using (var br = new SolidBrush(Color.FromArgb(70,Color.Firebrick)))
          {
            e.Graphics.FillEllipse(br, rec);
          }
        }
        else
        {
          e.Graphics.FillEllipse(Brushes.Firebrick, rec);
        }
      }

      if (pen != null)
      {
        // At DpiScale 1 the cross arms reach 6-3 = 3 pixels from the center in each direction.
        var pad = (int)(3*RhInteropServices.DpiScale);
        e.Graphics.DrawLine(pen, center_x - (margin - pad), center_y - (margin - pad), center_x + (margin - pad), center_y + (margin - pad));
        e.Graphics.DrawLine(pen, center_x - (margin - pad), center_y + (margin - pad), center_x + (margin - pad), center_y - (margin - pad));
        pen.Dispose();
      }
    }

  }
}
