/*
 * Draws a small button with a downward arrow. On macOS the arrow is a filled triangle in the
 * system text color, with no border. On other platforms the button gets top, bottom and right
 * border lines and an open chevron. Changing BorderColor or Enabled redraws it.
 */
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using RDK.Utilities;

namespace RDK.Controls
{
  class ButtonDrawable : DrawableCtrl
  {
    private Color m_BorderColor;
    /// <summary>
    /// Hot is only read while drawing, and setting it doesn't call Invalidate, so the caller must
    /// request a repaint.
    /// </summary>
    public bool Hot { get; set; } = false;
    public Color BorderColor
    {
      get => m_BorderColor;

      set
      {
        if (m_BorderColor == value)
          return;

        m_BorderColor = value;

        Invalidate();
      }
    }

    public ButtonDrawable()
    {
      BorderColor = RdkUtilities.BorderColor_MacWin();
      BackgroundColor = RdkUtilities.PanelBackgroundColor_MacWin();

      // This runs after the shared panel color is set, so on macOS it overrides that color.
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
        BackgroundColor = SystemColors.Control;
    }

    public override bool Enabled
    {
      set
      {
        if (Enabled == value)
          return;

        base.Enabled = value;

        Invalidate();
      }
    }

    protected override void Draw(Graphics g)
    {
      //Draw down arrow.

      float arrowHeight = 5;
      float arrowTriBase = 5;
      float halfWidth = Width / 2;
      // With a width of 20, halfWidth is 10 and the 5-unit base spans 7.5 to 12.5.
      float arrowLeft = halfWidth - arrowTriBase / 2;
      float arrowRight = halfWidth + arrowTriBase / 2;
      float arrowTop = Height / 2 - arrowHeight / 2;
      float arrowBottom = Height / 2 + arrowHeight / 2;

      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        PointF[] pts = new PointF[3];

        // LHS
        pts[0] = new PointF(arrowLeft, arrowTop);

        // RHS
        pts[1] = new PointF(arrowRight, arrowTop);

        // Bottom
        pts[2] = new PointF(halfWidth, arrowBottom);

        //Don't want border on Mac PopButtons. We need the
        //right color for text controls here.
        g.FillPolygon(SystemColors.ControlText, pts);
      }
      else
      {
        // Subtracting 1 keeps the lines on the last visible pixel, and the left edge is left open.
        float w = ClientSize.Width - 1;
        float h = ClientSize.Height - 1;

        g.DrawLine(m_BorderColor, 0,0, w,0);
        g.DrawLine(m_BorderColor, 0,h, w,h);
        g.DrawLine(m_BorderColor, w,0, w,h);

        Color arrowColor = RdkUtilities.TextDisabledColor();
        if (Rhino.Runtime.HostUtils.RunningInDarkMode && Hot)
          arrowColor = Colors.Black;
        Pen p = new Pen(arrowColor, 1);
        // Both strokes meet two units above arrowBottom, which forms an open V.
        g.DrawLine(p, halfWidth , arrowBottom - 2, arrowLeft, arrowTop);
        g.DrawLine(p, halfWidth , arrowBottom - 2, arrowRight, arrowTop);
      }
    }
  }
}
