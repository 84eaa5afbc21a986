// Stand-in for the host SDK's table layout with the host's padding and spacing of that kind.
namespace Rhino.UI.Controls
{
  public class RhinoTableLayout : Eto.Forms.TableLayout
  {
    public RhinoTableLayout(RhinoLayout.PaddingType padding, RhinoLayout.SpacingType spacing)
    {
      Padding = RhinoLayout.Padding(padding);
      Spacing = RhinoLayout.Spacing(spacing);
    }
  }
}
