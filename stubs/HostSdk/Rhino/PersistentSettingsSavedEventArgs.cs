// Stand-in for the host SDK's settings-saved event arguments: the settings saved and whether this host saved them.
using System;

namespace Rhino
{
  public class PersistentSettingsSavedEventArgs : EventArgs
  {
    public PersistentSettingsSavedEventArgs(PersistentSettings plugInSettings, bool savedByThisRhino)
    {
      PlugInSettings = plugInSettings;
      SavedByThisRhino = savedByThisRhino;
    }

    public PersistentSettings PlugInSettings { get; }

    public bool SavedByThisRhino { get; }
  }
}
