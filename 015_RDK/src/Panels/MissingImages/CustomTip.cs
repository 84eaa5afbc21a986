/*
 * A borderless, always-on-top window that opens without taking focus or a taskbar entry. It shows
 * word-wrapped, top-left-aligned text inside 5-pixel padding, and its Text property can only be
 * set.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Panels.MissingImages
{
  internal class CustomTip : Form
  {
    private readonly Label m_label;

    public CustomTip()
    {
      ShowInTaskbar = false;
      ShowActivated = false;
      WindowStyle = WindowStyle.None;
      Topmost = true;

      m_label = new Label { Wrap = WrapMode.Word, TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Top };

      var content = new TableLayout { Padding = new Padding(5) };
      content.Rows.Add(new TableRow(m_label));

      Content = content;
    }

    public string Text { set { m_label.Text = value; } }
  }
}
