/*
 * Runs the package manager command and provides static helpers built on the Yak package client.
 * Interactively the command opens the package manager UI; in script mode it first asks for a
 * Search option or a hidden Install option, and Install bypasses the UI through
 * InstallPackageFromFile. The unknown-user-data handler asks SearchForPackageByGuid, which gets
 * its client from CreateYakClient, for a matching package. It then either opens the UI with a
 * guid: query or adds the plug-in id to a block list kept in the command's settings.
 * CleanUpUninstalledPackages removes package folders that lack a manifest, logging progress on the
 * UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;

using Eto.Drawing;
using Eto.Forms;
using Eto.Serialization.Xaml;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;


using Yak;


namespace Commands.Commands
{
  /// <summary>
  /// Transparent lets the command run while another command is active; NotUndoable keeps it off the
  /// undo stack.
  /// </summary>
  [Rhino.Commands.CommandStyle(Style.Transparent | Style.NotUndoable)]
  public class PackageManager : Rhino.Commands.Command
  {
    /// <summary>
    /// Plug-in id the unknown-user-data handler compares against and ignores.
    /// </summary>
    static readonly Guid _rpcGuid = new Guid("1f908ff5-4984-45a6-95f0-a81ce979a4d7");

    public override string EnglishName { get { return LOC.COMMANDNAME("PackageManager"); } }
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Passed to the UI unchanged, so it stays null unless a scripted Search supplies a term.
      string search = null;
      if (mode == RunMode.Script)
      {
        var getOption = new GetOption();
        getOption.SetCommandPrompt(Localization.LocalizeString("Choose option", 1947));

        int search_index = getOption.AddOption(Localization.LocalizeCommandOptionValue("Search", 1562));
        // The third argument registers Install as a hidden option, so scripts can choose it
        // although the prompt does not list it.
        int install_index = getOption.AddOption("Install", string.Empty, true);

        getOption.Get();
        if (getOption.CommandResult() != Result.Success)
          return getOption.CommandResult();

        var option = getOption.Option();
        // A null option maps to -1, which matches neither index, so the command falls through to
        // opening the UI.
        if (search_index == (option?.Index ?? -1))
        {
          var rc = RhinoGet.GetString(Localization.LocalizeString("Search term", 1949), true, ref search);
          // Nothing means an empty entry was accepted; it is allowed here so the UI still opens
          // with search left null.
          if (rc != Result.Success && rc != Result.Nothing)
            return rc;
        }
        else if (install_index == (option?.Index ?? -1))
        {
          string file = null;
          // acceptNothing is false, so the prompt does not accept an empty entry as a result.
          var rc = RhinoGet.GetString("Package file", false, ref file);
          if (rc != Result.Success && rc != Result.Nothing)
            return rc;
          // InstallPackageFromFile returns false for an empty path, a name not ending in .yak, or
          // a missing file; exceptions from the install itself are not caught here.
          if (!InstallPackageFromFile(file))
            return Result.Failure;
          return Result.Success;
        }
      }

      // A failure while building the UI is shown in a message box and written to the debug log,
      // and the command still returns Success.
      try
      {
        var pkg_manager = new UI.PackageManager(Settings, search);
      }
      catch (Exception ex)
      {
        // Unwraps one level so the box shows the underlying error rather than a wrapping
        // exception; the stack trace becomes the text and the message becomes the title.
        ex = ex.InnerException ?? ex;
        MessageBox.Show(ex.StackTrace, ex.Message, MessageBoxType.Information);
        Rhino.Runtime.HostUtils.DebugString(ex.ToString());
      }
      return Result.Success;
    }

    /// <summary>
    /// Removes installed packages whose folder has no manifest.
    /// </summary>
    internal static void CleanUpUninstalledPackages()
    {
      // Any exception from the worker is only logged, so the caller never sees a failure.
      try
      {
        CleanUpUninstalledPackagesPrivate();
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.DebugString($"{nameof(CleanUpUninstalledPackages)} threw an exception: {ex}");
      }
    }
    private static void CleanUpUninstalledPackagesPrivate()
    {
      var to_cleanup = new List<string>();
      var plugin_folder = Rhino.Runtime.HostUtils.AutoInstallPlugInFolder(true);
      var packages_folder = new DirectoryInfo(plugin_folder);
      // A missing package folder means there is nothing to clean.
      if (!packages_folder.Exists)
        return;

      var folders = packages_folder.GetDirectories();
      foreach (var folder in folders)
      {
        // A folder without manifest.txt counts as uninstalled, and its folder name is passed to
        // Remove as the package name.
        var manifest = Path.Combine(folder.FullName, "manifest.txt");
        if (!File.Exists(manifest))
          to_cleanup.Add(folder.Name);
      }

      if (to_cleanup.Count < 1)
        return;

      // Each command-line write is marshalled onto the UI thread through
      // Application.Instance.Invoke.
      Application.Instance.Invoke(() => { RhinoApp.WriteLine($"[PackageManager] Cleaning up uninstalled packages..."); });
      // This client gets only a product header, not the repository sources or PackageFolder that
      // CreateYakClient sets.
      var yak = new YakClient(new ProductHeaderValue("yak_cleanup"));
      foreach (var name in to_cleanup)
      { 
        Application.Instance.Invoke(() => { RhinoApp.WriteLine($"[PackageManager] Removing {name}"); });
        // Each removal is tried on its own, so a failing package is reported and the loop goes on
        // with the rest.
        try
        {
          yak.Remove(name);
        }
        catch (Exception ex)
        {
          Application.Instance.Invoke(() => { RhinoApp.WriteLine($"[PackageManager] Something went wrong cleaning up {name}: {ex.Message}"); });
        }
      }
    }

    /// <summary>
    /// Offers to install packages for user data written by unknown plug-ins
    /// </summary>
    internal static void RegisterUnknownPlugInDataEventHandler()
    {
      // Get notified when Rhino encounters userdata it cannot serialize and instantiate.
      PlugIn.UnknownUserData += async (sender, args) => {

        // Skips user data met while the document is still being created; a null document does not
        // cause a skip.
        if (args.Document?.IsCreating ?? false)
          return;

        // Check ourselves to avoid recursion
        if (args.PlugInId == _rpcGuid)
          return;

        // Check user block list
        var settings = CommandsPlugIn.Instance.CommandSettings("PackageManager");
        // Plug-in ids are stored as strings; a No answer below appends to this list, so the same
        // id is not offered again.
        const string blocklistKey = "UnknownUserDataBlockList";
        var blocklist = settings.GetStringList(blocklistKey, new string[0]);
        if (blocklist.Contains(args.PlugInId.ToString()))
          return;

        // Search yak
        string package_name;
        try
        {
          // Null means no single compatible package was found, and the user is not prompted.
          package_name = await SearchForPackageByGuid(args.PlugInId);
          if (null == package_name)
            return;
        }
        catch (Exception ex)
        {
          // The handler is an async lambda on an event, so an exception escaping it would not
          // return to the code raising the event; errors are logged instead.
          Rhino.Runtime.HostUtils.DebugString($"UnknownUserData event handler encountered an unexpected error: {ex}");
          return;
        }

        // Prompt user
        var sb = new StringBuilder();
        sb.Append(Localization.LocalizeString("This file contains userdata written by a plug-in that can be installed with the Package Manager.", 2259));
        // AppendLine with Environment.NewLine ends the line and adds a blank one, separating the
        // paragraphs.
        sb.AppendLine(Environment.NewLine);
        sb.AppendFormat(Localization.LocalizeString("Plug-in ID: {0}", 2260), args.PlugInId);
        sb.AppendLine();
        sb.AppendFormat(Localization.LocalizeString("Package name: {0}", 2261), package_name);
        sb.AppendLine(Environment.NewLine);
        sb.AppendFormat(Localization.LocalizeString("Open the Package Manager to install the '{0}' package?", 2262), package_name);

        // The dialog and the settings update both run on the UI thread.
        Application.Instance.Invoke(() => {
          var res = Dialogs.ShowMessage(sb.ToString(),
                                        Localization.LocalizeString("Package Manager", 2263),
                                        ShowMessageButton.YesNo,
                                        ShowMessageIcon.Question);
          if (ShowMessageResult.Yes == res)
          {
            // Opens the UI already searching guid:<id>, the same query form SearchForPackageByGuid
            // used.
            var pkg_manager = new UI.PackageManager(settings, $"guid:{args.PlugInId}");
          }
          else
          {
            // The list is read again before appending, so entries stored since the earlier read
            // are kept.
            blocklist = settings.GetStringList(blocklistKey, new string[0]);
            blocklist = blocklist.Append(args.PlugInId.ToString()).ToArray();
            settings.SetStringList(blocklistKey, blocklist);
          }
        });
      };
    }

    /// <summary>
    /// Builds one repository for each entry of the semicolon-separated Sources setting, each with
    /// its own HTTP client. PackageFolder is set to the auto-install folder, and name becomes the
    /// product header; callers here pass rhino or rhino_userdata.
    /// </summary>
    internal static YakClient CreateYakClient(string name = "rhino")
    {
        var header = new ProductHeaderValue(name);
        var sources = ApplicationSettings.PackageManagerSettings.Sources.Split(';');
        var repos = new List<IPackageRepository>();
        foreach (var src in sources)
            repos.Add(PackageRepositoryFactory.Create(src, TelteRa.Network.Proxy.CreateHttpClient(), header));
        var client = new YakClient(repos.ToArray())
        {
            PackageFolder = Rhino.Runtime.HostUtils.AutoInstallPlugInFolder(true),
        };
        return client;
    }

    /// <summary>
    /// Searches for a plugin by id
    /// </summary>
    static async Task<string> SearchForPackageByGuid(Guid plugInId)
    {
      // Guid.Empty cannot identify a plug-in, so no search is made.
      if (Guid.Empty == plugInId)
        return null;
      
        var client = CreateYakClient("rhino_userdata");

      // Search yak
      Package[] res;
      try
      { 
        res = await client.Search($"guid:{plugInId}");
      }
      catch(ApiException ex) when(ex.StatusCode == 404)
      {
        // This is our early out if user data found from plugin id that is not in yak
        return null;
      }
      catch (FileNotFoundException)
      {
        // A missing file is treated like a 404: no package.
        return null;
      }
      catch (AggregateException agg_ex)
      {
        // The same two not-found cases can arrive wrapped in an AggregateException; any other
        // inner error is rethrown by throw; with its stack kept.
        var yak_ex = agg_ex.InnerException as ApiException;
        // && binds tighter than ||, so this reads (ApiException with status 404) or
        // FileNotFoundException.
        if (yak_ex != null && yak_ex.StatusCode == 404 ||
            agg_ex.InnerException is FileNotFoundException)
        {
          return null;
        }
        
        // Let higher level code handle it
        throw;
      }

      // A null result, zero matches or several matches all return null; only a single match is
      // offered.
      if (res?.Length != 1)
        return null;

      // Double check versions
      var versions = await client.Version.GetAll(res[0].Name);
      // Keeps only versions with at least one distribution for which IsCompatible(true) holds.
      versions = versions.Where(v => v.Distributions.Where(d => d.IsCompatible(true)).Any()).ToArray();
      if (versions.Length < 1)
      {
        return null;
      }

      // Do they want pre-releases?
      var settings = CommandsPlugIn.Instance.CommandSettings("PackageManager");
      // A null settings object and a missing key both default to false.
      bool prereleases = settings?.GetBool("ShowPreReleases", false) ?? false;
      // FirstOrDefault takes the first version in the order GetAll returned. With prereleases off,
      // a package whose compatible versions are all prereleases yields null.
      var version = prereleases ?
                    versions.FirstOrDefault() :
                    versions.FirstOrDefault(v => !v.Prerelease);
      if(null == version)
      {
        return null;
      }

      return res[0].Name;
    }

    /// <summary>
    /// Installs a local yak package
    /// </summary>
    static bool InstallPackageFromFile(string path)
    {
      if (string.IsNullOrEmpty(path))
        return false;
      // EndsWith is case-sensitive here, so a name ending in .YAK is rejected.
      if (!path.EndsWith(".yak"))
        return false;
      if (!File.Exists(path))
        return false;

      var client = CreateYakClient("rhino");
      // The handler is attached before Install runs, so it receives the installed event.
      client.PackageInstalled += (object sender, PackageInstalledEventArgs e) =>
      {
        if (e is null)
          return;

        RhinoApp.WriteLine($"Successfully installed {e.Name} ({e.Version})");

        // Updates stop here; new installs load each .rhp found at the top level of the package
        // folder.
        if (e.IsUpdate)
          return;

        // Load any plugins
        foreach (var file in Directory.EnumerateFiles(e.Path, "*.rhp", SearchOption.TopDirectoryOnly))
        {
          Guid id;
          PlugIn.LoadPlugIn(file, out id);
        }
      };
      client.Install(path);
      // Returns true once Install returns; the handler's message, not this value, reports a
      // completed install.
      return true;
    }
  }
}
