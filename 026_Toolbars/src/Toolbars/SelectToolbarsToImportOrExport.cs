/*
 * Modal checklist dialogs for choosing the toolbars to import or the toolbar groups to export.
 * Both public methods format a localized title from the source and destination names and pass the
 * file's collection to the shared Show. Show fills the list with every item checked, shows the
 * form and, on OK only, returns the checked items as objects. Each public method then casts them
 * back to its own type.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Rhino.UI;

namespace Toolbars
{
  /// <summary>
  /// Picks the toolbars to import from one file into another, or the toolbar groups to export.
  /// Every item starts checked.
  /// </summary>
  internal class SelectToolbarsToImportOrExport : Form
  {
    /// <summary>On OK, the checked toolbars of the source file; otherwise null.</summary>
    public static DialogResult GetImportToolBarList(RuiFile source, string sourceName, string destinationName, out List<ToolBar> toolBars, IWin32Window owner)
    {
      var rc = Show(string.Format(Localization.LocalizeString("Import toolbars from \"{0}\" into \"{1}\"", 491), sourceName, destinationName), source.ToolBars, owner, out var items);
      // items is null when the dialog was not confirmed, and ?. keeps the result null then; on OK
      // with every box cleared it is an empty list instead.
      toolBars = items?.Cast<ToolBar>().ToList();
      return rc;
    }

    /// <summary>On OK, the checked toolbar groups of the file; otherwise null.</summary>
    public static DialogResult GetGroupExportList(RuiFile file, string sourceName, string destinationName, out List<ToolBarGroup> groups)
    {
      // No owner is passed, so Show always places this dialog over the main window.
      var rc = Show(string.Format(Localization.LocalizeString("Export toolbar groups from \"{0}\" to \"{1}\"", 492), sourceName, destinationName), file.ToolBarGroups, null, out var items);
      groups = items?.Cast<ToolBarGroup>().ToList();
      return rc;
    }

    static DialogResult Show(string title, System.Collections.IEnumerable items, IWin32Window owner, out List<object> checkedItems)
    {
      checkedItems = null;
      using (var form = new SelectToolbarsToImportOrExport(title, items))
      {
        var rc = form.ShowDialog(owner ?? RhinoWindows.RhinoWinApp.MainWindow);
        if (rc == DialogResult.OK)
          checkedItems = form.listItems.CheckedItems.Cast<object>().ToList();
        return rc;
      }
    }

    readonly CheckedListBox listItems = new CheckedListBox { Name = "listItems", Bounds = new Rectangle(10, 10, 300, 240), CheckOnClick = true };

    SelectToolbarsToImportOrExport(string title, System.Collections.IEnumerable items)
    {
      Text = title;
      ClientSize = new Size(320, 295);
      // The second argument checks each item as it is added, so OK without changes returns
      // everything: all 5 toolbars of a file that has 5.
      foreach (var item in items)
        listItems.Items.Add(item, true);
      var ok = new Button { Name = "buttonOK", Text = Localization.LocalizeString("OK", 493), DialogResult = DialogResult.OK, Bounds = new Rectangle(150, 260, 75, 25) };
      var cancel = new Button { Name = "buttonCancel", Text = Localization.LocalizeString("Cancel", 494), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(235, 260, 75, 25) };
      Controls.AddRange(new Control[] { listItems, ok, cancel });
      AcceptButton = ok;
      CancelButton = cancel;
    }
  }
}
