/*
 * Saves and reads the decals panel splitter position in a "Decals" child of the RDK dialog
 * settings. That child is fetched through AddChild on every get and set.
 */
using Rhino;
using Rhino.UI;
using RDK.Utilities;

namespace RDK.Controls.Definitions
{
  class DecalsPanelSettings
  {
    public static Rhino.PersistentSettings EnsureSettings()
    {
      var rdk_settings = RdkUtilities.EnsureSettingsDialogs();
      return rdk_settings?.AddChild("Decals");
    }
    public static void SetDecalsSplitterPosition(int value)
    {
      var settings = EnsureSettings();
      settings?.SetInteger("SplitterPosition", value);
    }
    public static int GetDecalsSplitterPosition()
    {
      var settings = EnsureSettings();
      // With no settings store the position reads as 0, not as the stored default of 150.
      if (settings == null)
        return 0;
      return settings.GetInteger("SplitterPosition", 150);
    }
  }
}
