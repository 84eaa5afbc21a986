using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Commands
{
  /// <summary>Part 003's package manager over the package client, whose repository is the host's package source folder.</summary>
  public class PackageManagerTests
  {
    static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData");

    [Fact]
    public void ItSearchesItsSourceFolderInstallsAndUninstalls()
    {
      var source = Path.Combine(Data, "PackageSource");
      // A name of its own: a test run beside this one (in the same folder) installs and removes its own package.
      var name = "Widget" + Guid.NewGuid().ToString("N").Substring(0, 6);
      var package = Path.Combine(source, name);
      var installed = Path.Combine(Data, "Packages", name);
      Directory.CreateDirectory(package);
      File.WriteAllText(Path.Combine(package, "manifest.yml"), $"name: {name}\nversion: 1.2.0\nauthors:\n- Ann\n- Bob\ndescription: Makes widgets\n");
      try
      {
        var output = HostSession.Run("-PackageManager Search " + name.ToLowerInvariant(), "Look", "Press Install", "Press Cancel",
          "-PackageManager Install " + Path.Combine(source, "none.yak"));
        Assert.Contains($"  {name} | Makes widgets | v1.2.0\n  1 row(s)\n", output);
        Assert.Contains("Ann, Bob", output);
        Assert.Contains($"Installed {name} (1.2.0)", output);
        Assert.True(File.Exists(Path.Combine(installed, "1.2.0", "manifest.yml")));
        Assert.Contains("PackageManager: Failure", output);

        output = HostSession.Run("-PackageManager Search " + name, "Press Installed", "Select " + name, "Look", "Press Uninstall", "Look", "Press Online", "Look", "Press Cancel");
        Assert.Contains("Online [Installed]", output);
        // Back on the Online tab its search (started in the background by the click) has listed the package.
        Assert.Contains($"  {name} | Makes widgets | v1.2.0\n", output.Substring(output.LastIndexOf("Press Online")));
        Assert.Contains($"Uninstalled {name}", output);
        // The package left the list with its row selected: the side panel shows none.
        var uninstalled = output.IndexOf($"Uninstalled {name}");
        Assert.DoesNotContain("[Uninstall]", output.Substring(uninstalled, output.LastIndexOf("Press Online") - uninstalled));
        Assert.False(Directory.Exists(installed));
      }
      finally
      {
        Directory.Delete(package, true);
        if (Directory.Exists(installed))
          Directory.Delete(installed, true);
      }
    }

    [Fact]
    public void TypingInItsSearchBoxSearchesOnceTheUserPauses()
    {
      var id = Guid.NewGuid().ToString("N").Substring(0, 6);
      var packages = new[] { "Sprinkler" + id, "Widget" + id }.Select(name => Path.Combine(Data, "PackageSource", name)).ToList();
      foreach (var package in packages)
      {
        Directory.CreateDirectory(package);
        File.WriteAllText(Path.Combine(package, "manifest.yml"), $"name: {Path.GetFileName(package)}\nversion: 1.0.0\nauthors:\n- Ann\ndescription: Makes them\n");
      }
      try
      {
        // The box searches once typing pauses (a 750 ms timer); the user's next line comes after that pause.
        var output = HostSession.Run("PackageManager", "Type \"\" sprinkler" + id, "Look", "Press Cancel");
        Assert.Contains($"  Sprinkler{id} | Makes them | v1.0.0\n  1 row(s)\n", output);
      }
      finally
      {
        packages.ForEach(package => Directory.Delete(package, true));
      }
    }
  }
}
