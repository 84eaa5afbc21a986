/*
 * A modal dialog that shows a text read-only in a rich text box above a Close button; DisplayText
 * shows it over the given owner, or over the RhinoWinApp main window when the owner is null, and
 * disposes it on return.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Toolbars
{
  /// <summary>
  /// Shows a text, such as a log, read-only in a dialog with a Close button.
  /// </summary>
  internal class RichTextBoxForm : Form
  {
    public static DialogResult DisplayText(IWin32Window owner, string title, string text)
    {
      using (var form = new RichTextBoxForm(title, text))
        return form.ShowDialog(owner ?? RhinoWindows.RhinoWinApp.MainWindow);
    }

    readonly RichTextBox richTextBox = new RichTextBox { Name = "richTextBox", ReadOnly = true, Dock = DockStyle.Fill };
    readonly Button buttonClose = new Button { Name = "buttonClose", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };

    RichTextBoxForm(string title, string text)
    {
      Text = title;
      richTextBox.Text = text;
      buttonClose.Text = Rhino.UI.Localization.LocalizeString("Close", 481);
      ClientSize = new Size(500, 400);
      // Added first so it is docked last and fills only the room the bottom-docked button leaves.
      Controls.Add(richTextBox);
      Controls.Add(buttonClose);
      // The one button is both accept and cancel button, so Escape also closes the dialog, with
      // the button's OK result.
      AcceptButton = CancelButton = buttonClose;
    }
  }
}
