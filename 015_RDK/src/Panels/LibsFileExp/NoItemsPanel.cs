/*
 * A panel that shows one word-wrapped, centred message, bottom-aligned inside a table layout
 * padded by 40 on each side.
 */
using Eto.Forms;
using Eto.Drawing;
using RDK.Controls.BreadCrumb;

namespace RDK.Panels.LibsFileExp
{
  class NoItemsPanel : Panel
  {
    readonly Label m_label;

    /// <summary>
    /// Write-only; assigning forwards straight to the label.
    /// </summary>
    public string Text { set => m_label.Text = value; }

    public NoItemsPanel()
    {
      m_label = new Label()
      {
        Wrap = WrapMode.Word,
        TextAlignment = TextAlignment.Center,
        VerticalAlignment = VerticalAlignment.Bottom
      };

      var layout = new TableLayout
      {
        Padding = new Padding(40)
      };

      layout.Rows.Add(new TableRow(m_label));

      Content = layout;
    }


  }
}
