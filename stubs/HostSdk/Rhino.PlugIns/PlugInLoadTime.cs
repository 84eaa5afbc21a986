// Stand-in for the host SDK's plug-in load times (this host loads every plug-in at its start).
namespace Rhino.PlugIns
{
  public enum PlugInLoadTime
  {
    Disabled = 0,
    AtStartup = 1,
    WhenNeeded = 2,
    WhenNeededIgnoreDockingBars = 6,
    WhenNeededOrOptionsDialog = 10,
    WhenNeededOrTabbedDockBar = 18,
  }
}
