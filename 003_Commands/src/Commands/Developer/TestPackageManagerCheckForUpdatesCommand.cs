/*
 * Checks the installed Yak packages against the configured repositories and posts a notification
 * listing any newer compatible versions, with an Install button that opens the package manager UI.
 * RunCommand starts the check without awaiting it, so the command reports Success before any
 * repository work finishes, and results arrive later through the NotificationCenter. An exception
 * anywhere in the check becomes an error notification, and then no update list is shown.
 */
using Commands.UI;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.Runtime.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Yak;
using Yak.Helpers;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestPackageManagerCheckForUpdatesCommand : Command
  {
    public override string EnglishName => "TestPackageManagerCheckForUpdates";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      CheckForPackageUpdatesAsync();

      return Result.Success;
    }

    private async Task CheckForPackageUpdatesAsync()
    {
      var settings = PlugIn.CommandSettings("PackageManager");
      // If the PackageManager settings are null, pre-releases are treated as off.
      var pre = settings?.GetBool("ShowPreReleases", false) ?? false;
      var updates = new List<Tuple<string, string>>();

      try
      {
        var header = new ProductHeaderValue("rhino_update");
        // Sources is a ';'-separated list. Each entry becomes its own repository, and one client
        // queries all of them.
        var sources = ApplicationSettings.PackageManagerSettings.Sources.Split(';');
        var repos = new List<IPackageRepository>();
        foreach (var source in sources)
        {
          repos.Add(PackageRepositoryFactory.Create(source, header));
        }
        var yak = new YakClient(repos.ToArray());
        // The package folder is the auto-install plug-in folder, so List() reports the packages
        // installed there.
        yak.PackageFolder = HostUtils.AutoInstallPlugInFolder(true);
        var packages = yak.List();
        foreach (var pkg in packages)
        {
          Yak.Version[] versions;
          try
          {
            versions = await yak.Version.GetAll(pkg.Name);
          }
          catch (ApiException)
          {
            throw;
          }

          // Only versions with at least one distribution compatible with this host are kept. A
          // package left with none is skipped.
          versions = versions.Where(v => v.Distributions.Where(d => d.IsCompatible(true)).Any()).ToArray();
          if (versions.Length < 1)
            continue;
          // Takes the first stable version in the order GetAll returned, or the first version of
          // any kind if none is stable. With ShowPreReleases on, the first version is taken
          // regardless.
          var latest = versions.FirstOrDefault(v => !v.Prerelease) ?? versions.FirstOrDefault();
          if (pre)
          {
            latest = versions.FirstOrDefault();
          }

          // Both version strings must parse, or the package is left out silently. For example,
          // installed 1.2.0 against latest 1.3.0 compares below zero, so that name and 1.3.0 are
          // recorded.
          if (VersionNumber.TryParse(pkg.Version, out var installed) && VersionNumber.TryParse(latest.Number, out var check))
          {
            if (installed.CompareTo(check) < 0)
            {
              updates.Add(new Tuple<string, string>(pkg.Name, latest.Number));
            }
          }
        }
      }
      catch (Exception ex)
      {
        var error = new Notification
        {
          SeverityLevel = Notification.Severity.Error,
          Description = "Encountered an error while checking for package updates.",
          Message = $"Encountered an error while checking for package updates.\n\n{ex.Message}",
          Title = "Package Manager",
        };
        NotificationCenter.Notifications.Add(error);
        return;
      }

      if (updates.Count == 0)
        return;

      var title = "Package updates are available to install";
      // The message is the title followed by one "name (version)" line per update.
      var text = new StringBuilder($"{title}:\n");
      foreach (var update in updates)
      {
        text.Append($"\n{update.Item1} ({update.Item2})");
      }

      var notify = new Notification
      {
        Title = "Package Manager",
        Message = text.ToString(),
        Description = title,
        SeverityLevel = Notification.Severity.Message,
        ConfirmButtonTitle = "Install",
      };

      // Only the Accept button, labelled Install, acts: it hides the modal and opens the package
      // manager UI with the same settings.
      notify.ButtonClicked = (btnType) =>
      {
        if (btnType == ButtonType.Accept)
        {
          notify.HideModal();
          var mgr = new UI.PackageManager(settings, null, true);
        }
      };

      NotificationCenter.Notifications.Add(notify);
      notify.ShowModal();
    }
  }
}
