// Stand-in for the host SDK's command dialog: a modal Eto dialog whose content sits above its OK and Cancel buttons.
// OK closes it with Success; Cancel, or closing it any other way, with Cancel.
using Eto.Forms;
using Rhino.Commands;

namespace Rhino.UI.Forms
{
  public class CommandDialog : Dialog<Result>
  {
    readonly Panel m_content = new Panel();

    public CommandDialog()
    {
      Result = Result.Cancel;
      DefaultButton = new Button { Text = "OK" };
      DefaultButton.Click += (sender, e) => Close(Result.Success);
      AbortButton = new Button { Text = "Cancel" };
      AbortButton.Click += (sender, e) => Close(Result.Cancel);
      base.Content = new TableLayout
      {
        Rows = { new TableRow(m_content) { ScaleHeight = true }, new TableLayout(new TableRow(null, DefaultButton, AbortButton)) }
      };
    }

    /// <summary>The dialog's own content, above its buttons.</summary>
    public new Control Content
    {
      get => m_content.Content;
      set => m_content.Content = value;
    }

    public bool ShowHelpButton { get; set; }

    /// <summary>Whether the default button has the focus when the dialog shows (no focus here).</summary>
    public bool FocusDefaultButtonOnLoad { get; set; }

    /// <summary>Whether the dialog keeps its position for the next time it opens.</summary>
    public bool SavePosition { get; set; }
  }
}
