// A menu item of the Lights panel's context menu: changes the light of the row to another style.
using Rhino.Geometry;

namespace RDK.Panels
{
  internal class LightTypeCommand : Eto.Forms.ButtonMenuItem
  {
    public LightTypeCommand(string text, LightStyle style, RdkLightsViewModel viewModel, Eto.Forms.GridItem light, bool enabled)
    {
      Text = text;
      Style = style;
      ViewModel = viewModel;
      Light = light;
      Enabled = enabled;
    }

    public new LightStyle Style { get; }

    public RdkLightsViewModel ViewModel { get; }

    public Eto.Forms.GridItem Light { get; }
  }
}
