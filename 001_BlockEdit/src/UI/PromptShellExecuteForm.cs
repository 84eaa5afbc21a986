/*
 * Shows a modal OK/Cancel dialog over the given window, or over the host's main window when none
 * is given. After it closes, it hands back the dialog's Result together with whether the
 * do-not-ask-again box was ticked.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Commands;
using Rhino.UI;

namespace BlockEdit.UI
{
  /// <summary>Asks before a linked block's file is opened for editing, with a "do not ask again" box.</summary>
  class PromptShellExecuteForm : Dialog<Result>
  {
    readonly CheckBox m_do_not_ask_again = new CheckBox { Text = Localization.LocalizeString("Do not ask again", 55) };

    PromptShellExecuteForm()
    {
      Title = Localization.LocalizeString("Edit Linked Block", 56);
      // Closing the window without pressing a button keeps Cancel as the result.
      Result = Result.Cancel;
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
          new Label { Text = Localization.LocalizeString("The linked block's file will be opened for editing.\nSave it and close it to update the block.", 59) },
          m_do_not_ask_again,
          new TableRow(null, ok, cancel)
        }
      };
    }

    public static Result ShowForm(Window parent, out bool doNotAskAgain)
    {
      var form = new PromptShellExecuteForm();
      var result = form.ShowModal(parent ?? RhinoEtoApp.MainWindow);
      // Checked is a nullable bool, and comparing it with true turns an unset state into false.
      doNotAskAgain = form.m_do_not_ask_again.Checked == true;
      return result;
    }
  }
}
