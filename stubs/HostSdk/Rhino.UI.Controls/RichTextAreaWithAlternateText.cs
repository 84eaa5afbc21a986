// Stand-in for the host SDK's rich text area with alternate text: a rich text area, and the text it shows instead while
// it is empty (drawn by nothing here).
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class RichTextAreaWithAlternateText : Panel
  {
    public RichTextAreaWithAlternateText()
    {
      Content = RichTextArea;
    }

    public RichTextArea RichTextArea { get; } = new RichTextArea();

    public string AlternateText { get; set; }

    public bool ShowAlternateText { get; set; }

    public bool HideAlternateTextWhenValueChanges { get; set; }

    public bool SelectAllOnGotFocus { get; set; }

    public bool ReadOnly
    {
      get => RichTextArea.ReadOnly;
      set => RichTextArea.ReadOnly = value;
    }
  }
}
