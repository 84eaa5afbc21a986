// Stand-in for the host SDK's image button: a button showing an image in place of text (it draws nothing here).
namespace Rhino.UI.Controls
{
  public class ImageButton : Eto.Forms.Button
  {
  }
}
