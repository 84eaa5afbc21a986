// Stand-in for the Eto test application's rich text area section: a panel holding a rich text area.
using Eto.Forms;

namespace Eto.Test.Sections.Controls
{
  public class RichTextAreaSection : Panel
  {
    public RichTextAreaSection()
    {
      Content = new RichTextArea();
    }
  }
}
