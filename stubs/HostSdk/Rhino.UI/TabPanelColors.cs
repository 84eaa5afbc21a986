// Stand-in for the host SDK's tab-panel colours: the colours the host's docked panels are drawn in (its light theme).
namespace Rhino.UI
{
  public static class TabPanelColors
  {
    public static Eto.Drawing.Color BackgroundColor => Eto.Drawing.Color.FromArgb(240, 240, 240);
    public static Eto.Drawing.Color EdgeColor => Eto.Drawing.Color.FromArgb(160, 160, 160);
  }
}
