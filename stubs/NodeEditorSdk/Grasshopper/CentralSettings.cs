// Stand-in for the node editor SDK's central settings, kept in memory.
using Grasshopper.Kernel;

namespace Grasshopper
{
  public static class CentralSettings
  {
    static GH_PruderyFilter g_prudery = GH_PruderyFilter.Unfettered;

    public static GH_PruderyFilter PruderyLevel
    {
      get => g_prudery;
      set
      {
        g_prudery = value;
        PruderyLevelChanged?.Invoke();
      }
    }

    public delegate void PruderyLevelChangedEventHandler();
    public static event PruderyLevelChangedEventHandler PruderyLevelChanged;
  }
}
