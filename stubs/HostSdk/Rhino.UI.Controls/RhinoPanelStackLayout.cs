// Stand-in for the host SDK's panel stack layout: a stack layout spaced as the host's panels are.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class RhinoPanelStackLayout : StackLayout
  {
    public RhinoPanelStackLayout(Orientation orientation)
    {
      Orientation = orientation;
      Spacing = RhinoLayout.Spacing().Height;
      HorizontalContentAlignment = HorizontalAlignment.Stretch;
    }
  }
}
