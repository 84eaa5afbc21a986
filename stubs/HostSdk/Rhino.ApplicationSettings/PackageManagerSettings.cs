// Stand-in for the host SDK's package manager settings: Options/PackageManager in the host's own settings. Its package
// sources are folders on this machine (by default HostData/PackageSource beside the host), split by ';'.
namespace Rhino.ApplicationSettings
{
  public static class PackageManagerSettings
  {
    static PersistentSettings Options => PlugIns.PlugIn.GetPluginSettings(RhinoApp.CurrentRhinoId, false).GetChild("Options").GetChild("PackageManager");

    public static string Sources
    {
      get => Options.GetString("Sources");
      set => Options.SetString("Sources", value);
    }

    /// <summary>Packages go to another folder while this is on (TestPackageManagerDebugFolder turns it on and off).</summary>
    internal static bool UseDebugFolder => Options.GetBool("UseDebugFolder", false);
  }
}
