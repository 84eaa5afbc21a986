// Stand-in for the node editor SDK's menu text box: a text box item of a context menu.
using System.Windows.Forms;

namespace Grasshopper.GUI
{
  public class GH_MenuTextBox : ToolStripTextBox
  {
    public delegate void KeyDownEventHandler(GH_MenuTextBox sender, KeyEventArgs e);
    public delegate void TextChangedEventHandler(GH_MenuTextBox sender, string text);
  }
}
