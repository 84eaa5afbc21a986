// Stand-in for the host SDK's selection filter settings, kept in memory. The host's object prompts here filter by
// the commands' own types only, so the global filter is off by default.
namespace Rhino.ApplicationSettings
{
  public static class SelectionFilterSettings
  {
    public static bool Enabled { get; set; }
  }
}
