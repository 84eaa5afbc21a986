// Stand-in for the host SDK's table layout nested in another, spaced as the layout kind says: rows, or one row of cells.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class RhinoNestedTableLayout : TableLayout
  {
    public RhinoNestedTableLayout(RhinoLayout.SpacingType spacingType, TableRow[] rows)
    {
      Spacing = RhinoLayout.Spacing(spacingType);
      foreach (var row in rows ?? new TableRow[0])
        Rows.Add(row);
    }

    /// <summary>An empty layout, its rows added after.</summary>
    public RhinoNestedTableLayout(RhinoLayout.SpacingType spacingType) : this(spacingType, (TableRow[])null) { }

    public RhinoNestedTableLayout(RhinoLayout.SpacingType spacingType, params Control[] cells) : this(spacingType, new[] { new TableRow(System.Linq.Enumerable.Select(cells, c => new TableCell(c))) }) { }
  }
}
