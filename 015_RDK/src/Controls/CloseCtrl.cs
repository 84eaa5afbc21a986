/*
 * Drawable button that paints only the shared close-cross image.
 */
#pragma warning disable 1591

using Eto.Drawing;

namespace RDK.Controls
{
internal class CloseCtrl : DrawableCtrl
{
  protected override void Draw(Graphics g)
  {
    DrawCloseImage(g);
  }
}
}
