using Eto.Forms;
using Rhino.UI;

namespace Commands.ViewModels
{
  /// <summary>
  /// A dialog asking for one line of text, written from its caller: a title, a prompt above a text box holding Value,
  /// OK (true) and Cancel (false).
  /// </summary>
  class StringBoxDialog : Dialog<bool>
  {
    readonly TextBox m_text = new TextBox { ID = "Value" };

    public StringBoxDialog(string title, string prompt, bool multiline)
    {
      Title = title;
      DefaultButton = new Button { Text = Localization.LocalizeString("OK", 2104) };
      DefaultButton.Click += (sender, args) => Close(true);
      AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 2105) };
      AbortButton.Click += (sender, args) => Close(false);
      Content = new TableLayout
      {
        Padding = new Eto.Drawing.Padding(8),
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows = { new Label { Text = prompt }, m_text, new TableLayout(new TableRow(null, DefaultButton, AbortButton)) }
      };
    }

    public string Value
    {
      get => m_text.Text;
      set => m_text.Text = value;
    }
  }
}
