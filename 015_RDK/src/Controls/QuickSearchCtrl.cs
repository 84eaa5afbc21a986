/*
 * Paints a button with the rounded standard body over the full client area and draws a closed
 * zigzag outline, like a lightning bolt, on top of it.
 */
#pragma warning disable 1591

using Eto.Drawing;

namespace RDK.Controls
{
internal class QuickSearchCtrl : DrawableCtrl
{
  protected override void Draw(Graphics g)
  {
    Color colForeGround, colBack;
    GetStandardColors(out colBack, out colForeGround);

    var rrect = new RectangleF(ClientSize);
    DrawBody(g, rrect, colBack, colForeGround, 4);

    rrect.Inflate(-3, -3);

    float width = rrect.Width;
    float height = rrect.Height;

    float padleft = 2;
    float padtop = 2.5f;

    // Points are fractions of the rect inset by 3 on each side, offset by fixed padding from the
    // control origin; on a 20x20 control the inset size is 14, so start1x is 2 + 0.41*14 = 7.74.
    float start1x = padleft + width * 0.41f;
    float start1y = padtop + height * 0.05f;
    float end1x = padleft + width * 0.73f;
    float end1y = start1y;

    float start2x = padleft + width * 0.25f;
    float start2y = padtop + height * 0.55f;
    float end2x = padleft + width * 0.6f;
    float end2y = padtop + height * 0.38f;

    float start3x = padleft + width * 0.85f;
    float start3y = end2y;
    float end3x = padleft + width * 0.3f;
    float end3y = padtop + height * 0.97f;

    // The start and end of this pair coincide at the lower-left notch and act as a single vertex.
    float start4x = padleft + width * 0.47f;
    float start4y = start2y;
    float end4x = padleft + width * 0.47f;
    float end4y = start2y;

    var pen = new Pen(colForeGround, 1.5f);

    // Segments run: top edge, left slope, right slope, lower-left notch, lower tail, upper-right
    // notch, and finally the long right edge back to the tail tip.
    g.DrawLine(pen, start1x, start1y, end1x, end1y);
    g.DrawLine(pen, start1x, start1y, start2x, start2y);
    g.DrawLine(pen, end1x, end1y, end2x, end2y);
    g.DrawLine(pen, start2x, start2y, end4x, end4y);
    g.DrawLine(pen, end4x, end4y, end3x, end3y);
    g.DrawLine(pen, end2x, end2y, start3x, start3y);

    g.DrawLine(pen, start3x, start3y, end3x, end3y);
  }
}
}
