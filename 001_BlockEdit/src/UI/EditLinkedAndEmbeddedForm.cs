/*
 * A modal Eto dialog asks how a linked-and-embedded block is to be edited. ShowForm builds it for
 * the definition and shows it over the given window, or over the host's main window when none is
 * given. After the dialog closes, ShowForm reads the first radio button into linkedFile and
 * returns Success for OK or Cancel for Cancel and the abort key.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;

namespace BlockEdit.UI
{
  /// <summary>
  /// For a linked-and-embedded block: edit the linked file, or make the block embedded and edit it in place.
  /// </summary>
  class EditLinkedAndEmbeddedForm : Dialog<Result>
  {
    /// <summary>
    /// Kept as a field so ShowForm can read the choice after the dialog has closed. The second
    /// button joins its group through the constructor and need not be kept.
    /// </summary>
    readonly RadioButton m_linked_file;

    EditLinkedAndEmbeddedForm(InstanceDefinition idef)
    {
      Title = Localization.LocalizeString("Edit Linked and Embedded Block", 60);
      // Closing the window without pressing OK leaves Cancel as the result.
      Result = Result.Cancel;
      m_linked_file = new RadioButton { Text = Localization.LocalizeString("Edit the linked file", 61), Checked = true };
      var embedded = new RadioButton(m_linked_file) { Text = Localization.LocalizeString("Make the block embedded and edit it in place", 62) };
      var ok = new Button { Text = Localization.LocalizeString("OK", 57) };
      ok.Click += (sender, e) => Close(Result.Success);
      var cancel = new Button { Text = Localization.LocalizeString("Cancel", 58) };
      cancel.Click += (sender, e) => Close(Result.Cancel);
      DefaultButton = ok;
      AbortButton = cancel;
      Content = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows =
        {
          new Label { Text = string.Format(Localization.LocalizeString("\"{0}\" is linked to\n{1}", 63), idef.Name, idef.SourceArchive) },
          m_linked_file,
          embedded,
          new TableRow(null, ok, cancel)
        }
      };
    }

    /// <summary><paramref name="linkedFile"/> tells whether the linked file is to be edited.</summary>
    public static Result ShowForm(Window parent, RhinoDoc doc, InstanceDefinition idef, out bool linkedFile)
    {
      // On a null document or definition, linkedFile is still true and Failure is returned, so
      // callers must test the result first.
      linkedFile = true;
      if (doc == null || idef == null)
        return Result.Failure;
      var form = new EditLinkedAndEmbeddedForm(idef);
      var result = form.ShowModal(parent ?? RhinoEtoApp.MainWindow);
      linkedFile = form.m_linked_file.Checked;
      return result;
    }
  }
}
