// Stand-in for the host SDK's StringBoxDialog: a modal dialog asking for one line of text under a prompt; OK gives
// true and the text typed in Value, Cancel false.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class StringBoxDialog : Dialog<bool>
  {
    readonly TextBox m_text = new TextBox();

    public StringBoxDialog(string title, string prompt, bool arg2)
    {
      Title = title;
      DefaultButton = new Button { Text = "OK" };
      DefaultButton.Click += (sender, e) => Close(true);
      AbortButton = new Button { Text = "Cancel" };
      AbortButton.Click += (sender, e) => Close(false);
      Content = new TableLayout(new TableRow(new Label { Text = prompt }, m_text), new TableRow(null, DefaultButton, AbortButton));
    }

    public string Value
    {
      get => m_text.Text;
      set => m_text.Text = value;
    }
  }
}
