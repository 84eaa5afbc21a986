using System.Drawing;
using System.Windows.Forms;
using Rhino.UI;

namespace Toolbars
{
  /// <summary>
  /// Warns that a macro is shared by other toolbar buttons and menu items before it is changed:
  /// Yes changes it for all of them, No saves the change as a new macro, Cancel goes back.
  /// </summary>
  internal class ToolBarItemEditorOverwriteWarning : Form
  {
    public ToolBarItemEditorOverwriteWarning(string macroName, int toolBarButtonCount, int menuItemCount)
    {
      Text = Localization.LocalizeString("Macro Is Shared", 482);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      ClientSize = new Size(420, 130);
      var label = new Label
      {
        Name = "labelWarning",
        Bounds = new Rectangle(10, 10, 400, 70),
        Text = string.Format(Localization.LocalizeString("The macro \"{0}\" is used by {1} toolbar button(s) and {2} menu item(s).\nChange it for all of them (Yes) or save the change as a new macro (No)?", 483), macroName, toolBarButtonCount, menuItemCount)
      };
      var yes = new Button { Name = "buttonYes", Text = Localization.LocalizeString("Yes", 484), DialogResult = DialogResult.Yes, Bounds = new Rectangle(170, 95, 75, 25) };
      var no = new Button { Name = "buttonNo", Text = Localization.LocalizeString("No", 485), DialogResult = DialogResult.No, Bounds = new Rectangle(250, 95, 75, 25) };
      var cancel = new Button { Name = "buttonCancel", Text = Localization.LocalizeString("Cancel", 486), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(330, 95, 75, 25) };
      Controls.AddRange(new Control[] { label, yes, no, cancel });
      CancelButton = cancel;
    }
  }
}
