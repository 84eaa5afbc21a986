/*
 * A modal list dialog for picking one toolbar (RUI) file. The list holds the RUI environment's
 * open files and then, when asked for and present, its library files. The entry whose file name or
 * alias matches the given name, ignoring case, starts selected; otherwise the first entry does.
 * ChooseOpenCollection shows the form over the owner or the main window and reads the selected
 * entry back as the chosen file, but only on OK.
 */
using System.Drawing;
using System.Windows.Forms;
using Rhino.UI;

namespace Toolbars
{
  /// <summary>
  /// Picks one of the open RUI files (and, when asked, of the macro library files).
  /// </summary>
  internal class RuiFileCollectionChooseOpenForm : Form
  {
    /// <summary>
    /// On OK, the file picked (null when none is); the file named fileName (full name or alias)
    /// starts selected, else the first.
    /// </summary>
    public static DialogResult ChooseOpenCollection(IWin32Window owner, string fileName, bool includeLibraryFiles, out RuiFile file)
    {
      file = null;
      using (var form = new RuiFileCollectionChooseOpenForm(fileName, includeLibraryFiles))
      {
        var rc = form.ShowDialog(owner ?? RhinoWindows.RhinoWinApp.MainWindow);
        if (rc == DialogResult.OK)
          file = form.listFiles.SelectedItem as RuiFile;
        return rc;
      }
    }

    readonly ListBox listFiles = new ListBox { Name = "listFiles", Bounds = new Rectangle(10, 10, 300, 200) };

    RuiFileCollectionChooseOpenForm(string fileName, bool includeLibraryFiles)
    {
      Text = Localization.LocalizeString("Choose Toolbar File", 495);
      ClientSize = new Size(320, 255);
      foreach (RuiFile file in Rhino.UI.RuiEnvironment.FileCollection)
        listFiles.Items.Add(file);
      // The library collection may be null; it is then skipped rather than enumerated.
      if (includeLibraryFiles && null != Rhino.UI.RuiEnvironment.LibraryFileCollection)
      {
        foreach (RuiFile file in Rhino.UI.RuiEnvironment.LibraryFileCollection)
          listFiles.Items.Add(file);
      }
      // The loop does not stop at a match, so when several entries match, the last one ends up
      // selected.
      for (int i = 0; i < listFiles.Items.Count; i++)
      {
        var file = (RuiFile)listFiles.Items[i];
        if (string.Equals(file.FileName, fileName, System.StringComparison.OrdinalIgnoreCase) || string.Equals(file.FileAlias, fileName, System.StringComparison.OrdinalIgnoreCase))
          listFiles.SelectedIndex = i;
      }
      // No match leaves the index at -1, so the first entry is selected instead; an empty list
      // keeps -1.
      if (listFiles.SelectedIndex < 0 && listFiles.Items.Count > 0)
        listFiles.SelectedIndex = 0;
      var ok = new Button { Name = "buttonOK", Text = Localization.LocalizeString("OK", 496), DialogResult = DialogResult.OK, Bounds = new Rectangle(150, 220, 75, 25) };
      var cancel = new Button { Name = "buttonCancel", Text = Localization.LocalizeString("Cancel", 497), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(235, 220, 75, 25) };
      Controls.AddRange(new Control[] { listFiles, ok, cancel });
      AcceptButton = ok;
      CancelButton = cancel;
    }
  }
}
