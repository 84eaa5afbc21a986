// Stand-in for the host SDK's command dialog: a modal Eto dialog whose content sits above its OK and Cancel buttons.
// OK closes it with Success; Cancel, or closing it any other way, with Cancel. Shown alone, Cancel is its default button too.
using Eto.Forms;
using Rhino.Commands;

namespace Rhino.UI.Forms
{
  public class CommandDialog : Dialog<Result>
  {
    readonly Panel m_content = new Panel();

    readonly Button m_ok = new Button { Text = "OK" };

    public CommandDialog()
    {
      Result = Result.Cancel;
      DefaultButton = m_ok;
      m_ok.Click += (sender, e) => Close(Result.Success);
      AbortButton = new Button { Text = "Cancel" };
      AbortButton.Click += (sender, e) => Close(Result.Cancel);
      base.Content = new TableLayout
      {
        Rows = { new TableRow(m_content) { ScaleHeight = true }, new TableLayout(new TableRow(null, m_ok, AbortButton)) }
      };
    }

    /// <summary>The dialog's own content, above its buttons.</summary>
    public new Control Content
    {
      get => m_content.Content;
      set => m_content.Content = value;
    }

    public bool ShowHelpButton { get; set; }

    /// <summary>Which of its buttons the dialog shows.</summary>
    public enum ShowButtons
    {
      Ok = 1,
      Cancel = 2
    }

    public ShowButtons Buttons
    {
      get => (m_ok.Visible ? ShowButtons.Ok : 0) | (AbortButton.Visible ? ShowButtons.Cancel : 0);
      set
      {
        m_ok.Visible = (value & ShowButtons.Ok) != 0;
        AbortButton.Visible = (value & ShowButtons.Cancel) != 0;
        // A dialog that shows its Cancel button alone has that one button: it is its default button too.
        DefaultButton = m_ok.Visible ? m_ok : AbortButton;
      }
    }

    /// <summary>Raised when its help button is pressed.</summary>
    public event System.EventHandler HelpButtonClick;

    /// <summary>Whether the default button has the focus when the dialog shows (no focus here).</summary>
    public bool FocusDefaultButtonOnLoad { get; set; }

    /// <summary>Whether bindings update their view model as they change (they always do here).</summary>
    public bool UpdateSourceOnApply { get; set; }

    /// <summary>Whether the dialog keeps its position for the next time it opens.</summary>
    public bool SavePosition { get; set; }
  }
}
