// Stand-in for the host SDK's property layout: a table of rows, each a caption (none for a null one) and its control,
// under headings.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class PropertyLayout : TableLayout
  {
    public void AddPropertyRow(string label, Control control, HorizontalAlignment hAlign = HorizontalAlignment.Stretch, bool scaleHeight = false) =>
      Rows.Add(new TableRow(label == null ? null : new Label { Text = label }, new StackLayout { HorizontalContentAlignment = hAlign, Items = { control } }) { ScaleHeight = scaleHeight });

    /// <summary>A row of its own for a heading control across the layout.</summary>
    public void AddHeading(Control heading) => Rows.Add(new TableRow(new TableCell(heading)));

    /// <summary>The space around each row's caption (kept; nothing is drawn here).</summary>
    public Eto.Drawing.Padding LabelPadding { get; set; }
  }
}
