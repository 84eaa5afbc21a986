// Stand-in for the host SDK's divider: a line between parts of a panel (it draws nothing here).
namespace Rhino.UI.Controls
{
  public class Divider : Eto.Forms.Drawable
  {
  }
}
