/*
 * Toggles one fixed private package server in the PackageManager "Sources" setting, which is a
 * semicolon-separated list of package sources. The current list is printed and split. The server
 * is then removed if present or appended if absent, and the new list is printed and written back
 * to the same setting. The server path differs on macOS.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.Runtime;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestTogglePrivatePackageServer : Command
  {
    public override string EnglishName { get { return "TestTogglePrivatePackageServer"; } }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string privateServer = "\\\\packages.example\\vol4\\yak\\packages";
      if (HostUtils.RunningOnOSX) {
        privateServer = "/Volumes/vol4/yak/packages";
      }
      PersistentSettings settings = PlugIn.GetPluginSettings(RhinoApp.CurrentRhinoId, false);
      PersistentSettings packageManagerSettings = settings.GetChild("Options").GetChild("PackageManager");
      string serversString = packageManagerSettings.GetString("Sources");
      RhinoApp.WriteLine($"Current setting for Sources: {serversString}");

      // Empty entries are dropped, so "a;;b;" gives two servers, a and b.
      List<string> servers = serversString.Split(";".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).ToList();

      RhinoApp.WriteLine($"{servers.Count} servers");
      foreach (var s in servers) {
        RhinoApp.WriteLine($">   {s}");
      }
      RhinoApp.WriteLine($":::");

      string newServersString = "";
      // Matching is exact and case-sensitive, so a differently spelled path counts as absent and
      // gets appended.
      if (servers.Contains(privateServer)) {
        // The filter removes every copy of the server, not just the first.
        var rest = servers.Where((server) => !server.Equals(privateServer));
        foreach (var s in rest) {
          RhinoApp.WriteLine($"<<   {s}");
        }
        newServersString = string.Join(";", rest);
        RhinoApp.WriteLine($"Removed private package server from the PackageManager list");
      } else {
        servers.Add(privateServer);
        foreach (var s in servers) {
          RhinoApp.WriteLine($">>   {s}");
        }
        newServersString = string.Join(";", servers);
        RhinoApp.WriteLine($"Added private package server to the PackageManager list");
      }

      RhinoApp.WriteLine($"New value for Sources: {newServersString}");
      packageManagerSettings.SetString("Sources", newServersString);

      return Result.Success;
    }
  }
}
