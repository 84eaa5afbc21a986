/*
 * A placeholder panel showing a word-wrapped, top-left aligned message inside 40 pixels of
 * padding. Callers set the message through the write-only Text property.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Panels.Libraries
{
  class NoItemsPanel : Panel
  {
    private readonly Label m_label;

    public NoItemsPanel()
    {
      m_label = new Label
      {
        Wrap = WrapMode.Word,
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Top
      }; 
      var panel = new TableLayout
      {
        Padding = new Padding(40),
        Rows = {new TableRow(m_label)}
      };
      Content = panel;      
    }

    public string Text
    {
      set
      {
        m_label.Text = value;
      }
    }
  }
}
