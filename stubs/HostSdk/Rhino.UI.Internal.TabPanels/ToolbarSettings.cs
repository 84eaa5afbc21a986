// Stand-in for the host SDK's toolbar settings as the tab panels name them: the same settings (Rhino.UI.ToolbarSettings).
namespace Rhino.UI.Internal.TabPanels
{
  public class ToolbarSettings : Rhino.UI.ToolbarSettings
  {
  }
}
