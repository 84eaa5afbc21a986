/*
 * Side panel shown when a search finds nothing; it centers the caption passed to the constructor
 * inside a vertical stack that fills the panel.
 */
using Eto.Drawing;
using Eto.Forms;

namespace Commands.UI
{
  class NoSearchResultsSidePanel : Panel
  {
    public NoSearchResultsSidePanel(string lblcaption)
    {
      var stack_layout = new StackLayout();
      var label = new Label {Text = lblcaption,TextAlignment = Eto.Forms.TextAlignment.Center, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      stack_layout.Orientation = Orientation.Vertical;

      stack_layout.Items.Add(new StackLayoutItem(label, Eto.Forms.HorizontalAlignment.Center, true));

      Content = stack_layout;
    }
  }
}
