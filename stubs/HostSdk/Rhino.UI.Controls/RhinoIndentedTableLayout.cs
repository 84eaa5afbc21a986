// Stand-in for the host SDK's indented table layout: its rows set in from the left, spaced as the layout kind says.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class RhinoIndentedTableLayout : TableLayout
  {
    public RhinoIndentedTableLayout(RhinoLayout.SpacingType spacingType)
    {
      Spacing = RhinoLayout.Spacing(spacingType);
      Padding = new Eto.Drawing.Padding(RhinoLayout.Spacing(RhinoLayout.SpacingType.Paragraph).Width, 0, 0, 0);
    }
  }
}
