// Stand-in for the node editor SDK's menu text box: a text box item of a context menu.
using System.Windows.Forms;

namespace Grasshopper.GUI
{
  public class GH_MenuTextBox : ToolStripTextBox
  {
    public delegate void KeyDownEventHandler(GH_MenuTextBox sender, KeyEventArgs e);
    public delegate void TextChangedEventHandler(GH_MenuTextBox sender, string text);

    /// <summary>Closes the menu the text box sits in, and the menus that menu drops down from.</summary>
    public void CloseEntireMenuStructure()
    {
      for (ToolStrip strip = Owner; strip is ToolStripDropDown dropDown; strip = dropDown.OwnerItem?.Owner)
        dropDown.Close();
    }
  }
}
