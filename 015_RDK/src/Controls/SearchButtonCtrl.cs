/*
 * A search toggle button: while inactive it draws a magnifier, while active it draws the shared
 * close cross, and its tooltip follows the state.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace RDK.Controls
{
internal class SearchButtonCtrl : DrawableCtrl
{
  private bool m_IsActive;

  public bool IsActive
  {
    get => m_IsActive;
    set
    {
      // Only a real change updates the tooltip and repaints.
      if (m_IsActive != value)
      {
        m_IsActive = value;
        UpdateToolTip();
        Invalidate();
      }
    }
  }

  public SearchButtonCtrl()
  {
    UpdateToolTip();
  }

  private void UpdateToolTip()
  {
    ToolTip = m_IsActive ? Localization.LocalizeString("Cancel search", 169) : Localization.LocalizeString("Search", 306);
  }

  protected override void Draw(Graphics g)
  {
    if (m_IsActive)
      DrawCloseImage(g);
    else
      DrawMagnifyImage(g);
  }

  private void DrawMagnifyImage(Graphics g)
  {
    Color colForeGround, colBack;
    GetStandardColors(out colBack, out colForeGround);

    var rrect = new RectangleF(ClientSize);
    DrawBody(g, rrect, colBack, colForeGround, 4);

    // On a 20x20 control, an inset of 5 gives 5..15 and the handle runs from (10,10) to (16,16).
    // The lens box then shifts 2 up-left to 3..13 and is filled with the background, hiding the
    // part of the handle inside the lens.
    float corner = rrect.Width * 0.25f;
    rrect.Inflate(-corner, -corner);

    var e = new PointF(rrect.Right + 1, rrect.Bottom + 1);
    var pen = new Pen(colForeGround, 2.0f);
    g.DrawLine(pen, rrect.Center, e);

    corner = rrect.Width * 0.2f;
    rrect.Offset(-corner, -corner);
    g.FillEllipse(colBack, rrect);
    g.DrawEllipse(pen, rrect);
  }
}
}
