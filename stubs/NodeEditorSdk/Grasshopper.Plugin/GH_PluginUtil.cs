// Stand-in for the node editor's loader hooks called by its host plug-in.
namespace Grasshopper.Plugin
{
  public static class GH_PluginUtil
  {
    /// <summary>Loads the editor's library. Its component libraries are the ones the host handed over at its start.</summary>
    public static bool LoadGrasshopper(ref string errorMessage)
    {
      Instances.IsLoaded = true;
      return true;
    }

    /// <summary>Saves the editor settings: they are kept in memory for the session, so there is nothing to write.</summary>
    public static void SaveSettings() { }

    public static void UnloadGrasshopper()
    {
      Instances.UnloadEditor();
      Instances.IsLoaded = false;
    }
  }
}
