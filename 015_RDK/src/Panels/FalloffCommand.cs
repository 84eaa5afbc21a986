// A menu item of the Lights panel's context menu: sets the falloff of the lights of the row (index as in
// LightsPanel.FallOffIndex).
namespace RDK.Panels
{
  internal class FalloffCommand : Eto.Forms.ButtonMenuItem
  {
    public FalloffCommand(string text, int fallOffIndex, RdkLightsViewModel viewModel, Eto.Forms.GridItem light)
    {
      Text = text;
      FallOffIndex = fallOffIndex;
      ViewModel = viewModel;
      Light = light;
    }

    public int FallOffIndex { get; }

    public RdkLightsViewModel ViewModel { get; }

    public Eto.Forms.GridItem Light { get; }
  }
}
