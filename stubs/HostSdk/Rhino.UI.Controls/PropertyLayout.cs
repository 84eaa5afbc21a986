// Stand-in for the host SDK's property layout: a table of rows, each a caption (none for a null one) and its control.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class PropertyLayout : TableLayout
  {
    public void AddPropertyRow(string label, Control control, HorizontalAlignment alignment = HorizontalAlignment.Stretch) =>
      Rows.Add(new TableRow(label == null ? null : new Label { Text = label }, new StackLayout { HorizontalContentAlignment = alignment, Items = { control } }));
  }
}
