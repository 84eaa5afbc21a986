/*
 * A modal dialog for setting up a new toolbar group. The user types a group name and checks the
 * toolbars the group shows; these are listed in the file's order, all unchecked at first.
 * ShowSelectToolBarsDialog shows the form over the owner or the main window. Only on OK does it
 * copy the checked toolbars and the name out, before the form is disposed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Rhino.UI;

namespace Toolbars
{
  /// <summary>
  /// Picks the toolbars of a file that a new toolbar group shows, and the group's name.
  /// </summary>
  internal class SelectToolBars : Form
  {
    /// <summary>On OK, the checked toolbars (in the file's order) and the typed name; otherwise null and empty.</summary>
    public static DialogResult ShowSelectToolBarsDialog(RuiFile file, out List<ToolBar> toolbars, out string newGroupName, IWin32Window owner)
    {
      // Cancel, or any other way of closing, leaves a null list and an empty name.
      toolbars = null;
      newGroupName = string.Empty;
      using (var form = new SelectToolBars(file))
      {
        var rc = form.ShowDialog(owner ?? RhinoWindows.RhinoWinApp.MainWindow);
        if (rc == DialogResult.OK)
        {
          // CheckedItems keeps list order, so the result follows the file's order, not the order
          // of clicking; with nothing checked it is an empty list, not null. The name is passed on
          // as typed, with no check here.
          toolbars = form.listToolBars.CheckedItems.Cast<ToolBar>().ToList();
          newGroupName = form.textBoxName.Text;
        }
        return rc;
      }
    }

    readonly TextBox textBoxName = new TextBox { Name = "textBoxName", Bounds = new Rectangle(10, 25, 300, 20) };
    /// <summary>
    /// CheckOnClick makes a single click toggle an item's box, instead of a first click that only
    /// selects it.
    /// </summary>
    readonly CheckedListBox listToolBars = new CheckedListBox { Name = "listToolBars", Bounds = new Rectangle(10, 55, 300, 200), CheckOnClick = true };

    SelectToolBars(RuiFile file)
    {
      Text = Localization.LocalizeString("Select Toolbars", 487);
      ClientSize = new Size(320, 300);
      var label = new Label { Name = "labelName", Text = Localization.LocalizeString("Group name:", 488), Bounds = new Rectangle(10, 5, 300, 18) };
      foreach (ToolBar toolbar in file.ToolBars)
        listToolBars.Items.Add(toolbar);
      var ok = new Button { Name = "buttonOK", Text = Localization.LocalizeString("OK", 489), DialogResult = DialogResult.OK, Bounds = new Rectangle(150, 265, 75, 25) };
      var cancel = new Button { Name = "buttonCancel", Text = Localization.LocalizeString("Cancel", 490), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(235, 265, 75, 25) };
      Controls.AddRange(new Control[] { label, textBoxName, listToolBars, ok, cancel });
      AcceptButton = ok;
      CancelButton = cancel;
    }
  }
}
