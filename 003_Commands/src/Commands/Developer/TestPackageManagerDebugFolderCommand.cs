/*
 * Flips the UseDebugFolder flag under Options, PackageManager in the application settings, then
 * prints the auto-install plug-in folder so the effect of the toggle is visible.
 */
using Commands.UI;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.Runtime.Notifications;
using Yak;
using Yak.Helpers;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestPackageManagerDebugFolderCommand : Command
  {
    public override string EnglishName => "TestPackageManagerDebugFolder";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var settings = PlugIn.GetPluginSettings(RhinoApp.CurrentRhinoId, false).GetChild("Options").GetChild("PackageManager");
      var key = "UseDebugFolder";
      // A missing key reads as false, so the first run stores true, and each later run inverts the
      // stored value.
      var useDebugFolder = !settings.GetBool(key, false);
      settings.SetBool(key, useDebugFolder);
      RhinoApp.WriteLine("Package Manager install directory: {0}", HostUtils.AutoInstallPlugInFolder(true));
      return Result.Success;
    }
  }
}
