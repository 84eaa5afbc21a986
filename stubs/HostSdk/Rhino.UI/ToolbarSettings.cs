// Stand-in for the host SDK's toolbar settings: the size of the buttons on panels, kept in memory.
namespace Rhino.UI
{
  public class ToolbarSettings
  {
    public static ToolbarSettings Instance { get; } = new ToolbarSettings();

    public ButtonSettings Buttons { get; } = new ButtonSettings();

    public class ButtonSettings
    {
      /// <summary>The side of a panel's toolbar button, in pixels.</summary>
      public int PanelButtonSize { get; set; } = 24;
    }
  }
}
