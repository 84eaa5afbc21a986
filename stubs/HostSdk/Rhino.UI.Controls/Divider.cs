// Stand-in for the host SDK's divider: a line between parts of a panel, in its colour (it draws nothing here).
namespace Rhino.UI.Controls
{
  public class Divider : Eto.Forms.Drawable
  {
    public Eto.Drawing.Color Color { get; set; }
  }
}
