using Eto.Forms;
using Rhino.UI;

namespace Commands.ViewModels
{
  /// <summary>
  /// The question asked when a named selection of that name exists, written from its caller: add the selected objects
  /// to it (Append), put them in its place (Replace), or Cancel.
  /// </summary>
  class ReplaceSelectionDialog : Dialog<NsDialogResult>
  {
    public ReplaceSelectionDialog(string selectionName)
    {
      Title = Localization.LocalizeString("Named Selections", 2106);
      Result = NsDialogResult.Cancel;
      var append = new Button { Text = Localization.LocalizeString("Append", 2107) };
      append.Click += (sender, args) => Close(NsDialogResult.Append);
      var replace = new Button { Text = Localization.LocalizeString("Replace", 2108) };
      replace.Click += (sender, args) => Close(NsDialogResult.Replace);
      AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 2109) };
      AbortButton.Click += (sender, args) => Close(NsDialogResult.Cancel);
      Content = new TableLayout
      {
        Padding = new Eto.Drawing.Padding(8),
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new Label { Text = string.Format(Localization.LocalizeString("A named selection \"{0}\" exists. Add the selected objects to it, or replace it?", 2110), selectionName) },
          new TableLayout(new TableRow(null, append, replace, AbortButton))
        }
      };
    }
  }
}
