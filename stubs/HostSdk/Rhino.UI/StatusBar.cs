// Stand-in for the host SDK's status bar: its progress meter and panes keep what they are given (it draws nothing).
namespace Rhino.UI
{
  public static class StatusBar
  {
    static int g_lower, g_upper, g_position;

    public static int ShowProgressMeter(int lowerLimit, int upperLimit, string label, bool embedLabel, bool showPercentComplete)
    {
      g_lower = lowerLimit;
      g_upper = upperLimit;
      g_position = lowerLimit;
      return 1;
    }

    /// <summary>Moves the meter to the position (absolute) or by it; the previous position.</summary>
    public static int UpdateProgressMeter(int position, bool absolute)
    {
      var previous = g_position;
      g_position = System.Math.Max(g_lower, System.Math.Min(g_upper, absolute ? position : g_position + position));
      return previous;
    }

    public static void HideProgressMeter() => g_position = g_lower;

    /// <summary>The distance and number panes keep the value shown last.</summary>
    static double g_distance, g_number;

    public static void SetDistancePane(double distance) => g_distance = distance;

    public static void SetNumberPane(double number) => g_number = number;
  }
}
