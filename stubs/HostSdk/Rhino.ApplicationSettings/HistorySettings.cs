// Stand-in for the host SDK's history settings: whether new objects record history (kept for the session; this host
// replays none).
namespace Rhino.ApplicationSettings
{
  public static class HistorySettings
  {
    public static bool RecordingEnabled { get; set; }
  }
}
