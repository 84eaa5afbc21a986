using Rhino.Display;

namespace Commands.Commands.Developer
{
  /// <summary>
  /// The screen widgets overlay TestScreenWidgets turns on and off: a display conduit, drawn while it is enabled.
  /// </summary>
  class ScreenWidgetDisplay : DisplayConduit
  {
    public bool IsEnabled => Enabled;

    public void Enable(bool enable) => Enabled = enable;
  }
}
