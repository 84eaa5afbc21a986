/*
 * Draws a menu-style button: the standard rounded body inset one pixel, then three round-capped
 * horizontal bars at a quarter, half and three quarters of the height.
 */
#pragma warning disable 1591

using Eto.Drawing;

namespace RDK.Controls
{
internal class HamburgerCtrl : DrawableCtrl
{
  protected override void Draw(Graphics g)
  {
    Color colForeGround, colBack;
    GetStandardColors(out colBack, out colForeGround);

    var rrect = new RectangleF(ClientSize);
    rrect.Inflate(-1, -1);
    DrawBody(g, rrect, colBack, colForeGround, 4);

    // Height / 4 is integer division, so a 22-high control still places the bars at 5, 10 and 15.
    float x = Width / 4.5f;
    float y = Height / 4;
    float y2 = (Height / 4) * 2;
    float y3 = (Height / 4) * 3;

    var pen = new Pen(colForeGround, 3.0f) { LineCap = PenLineCap.Round };
    g.DrawLine(pen, x, y, Width - x, y);
    g.DrawLine(pen, x, y2, Width - x, y2);
    g.DrawLine(pen, x, y3, Width - x, y3);
  }
}
}
