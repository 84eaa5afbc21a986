// Stand-in for the host SDK's base of dialogs with OK and Cancel buttons under their content: OK closes it with true,
// Cancel, or closing it any other way, with false.
using Eto.Forms;

namespace Rhino.UI.Forms
{
  public class BaseDialog : Dialog<bool>
  {
    readonly Panel m_content = new Panel();

    public BaseDialog()
    {
      DefaultButton = new Button { Text = "OK" };
      DefaultButton.Click += (sender, e) => Close(true);
      AbortButton = new Button { Text = "Cancel" };
      AbortButton.Click += (sender, e) => Close(false);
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
  }
}
