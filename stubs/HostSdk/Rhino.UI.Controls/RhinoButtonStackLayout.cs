// Stand-in for the host SDK's row (or column) of buttons: a stack layout with the spacing type's spacing.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class RhinoButtonStackLayout : StackLayout
  {
    public RhinoButtonStackLayout(Orientation orientation, RhinoLayout.SpacingType spacingType)
    {
      Orientation = orientation;
      Spacing = RhinoLayout.Spacing(spacingType).Width;
    }
  }
}
