// Stand-in for the host SDK's text dot dialog panel, bound to a text dot model (it draws nothing here).
namespace Rhino.UI.Controls
{
  public class TextDotPanel : Eto.Forms.Panel
  {
    public TextDotPanel(bool forCommand) { }
  }
}
