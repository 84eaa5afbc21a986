// Stand-in for the host SDK's status bar: its progress meter keeps its range and position (it draws nothing).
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
  }
}
