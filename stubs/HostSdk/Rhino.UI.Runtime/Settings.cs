// Stand-in for the host SDK's user-interface runtime settings: the delays (in seconds) before a stepper's steps and a
// text box's changes are handed on, kept for the session.
namespace Rhino.UI.Runtime
{
  public static class Settings
  {
    public static double StepEventsDelay { get; set; } = 0.5;

    public static double TextChangingEventsDelay { get; set; } = 0.5;
  }
}
