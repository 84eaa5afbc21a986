/*
 * Drives the package manager window by holding the installed and online package lists as filter
 * collections of PackageInformation. It fills them from background tasks and applies collection
 * and UI property changes through Application.Instance.Invoke. The constructor creates the single
 * Yak client, reads the installed packages once and loads the prerelease preference; Populate then
 * starts the loading tasks. Online results are processed in pages of 10, and each package's
 * versions are fetched concurrently and cached by lowercase name. A new search cancels the
 * previous one through the shared CancellationTokenSource. The install and uninstall callbacks
 * update entries in both lists in place.
 */
using Eto.Drawing;
using Rhino;
using Rhino.UI;
using Yak.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VersionNumber = Yak.Helpers.VersionNumber;

namespace Commands.ViewModels
{
  class PackageManagerViewModel : ViewModel
  {
    // ReSharper disable once InconsistentNaming
    private bool m_global_restart_required = false;
    private bool _include_pre_releases = false;

    #region Properties
    private Rhino.PersistentSettings _settings;
    /// <summary>
    /// Setting this also notifies IncludePrereleases, since the settings object is where that
    /// preference is stored.
    /// </summary>
    private Rhino.PersistentSettings Settings
    {
      get => _settings; set
      {
        SetProperty(value, ref _settings);
        RaisePropertyChanged("IncludePrereleases");
      }
    }
    private string _search_term;

    private PackageInformation _selected_package;

    /// <summary>
    /// Keyed by lowercase package name. A null value marks a package with no compatible versions,
    /// so later lookups return null without another network call.
    /// </summary>
    private readonly ConcurrentDictionary<string, PackageInformation> _cache = new ConcurrentDictionary<string, PackageInformation>();

    readonly Yak.YakClient _yak;
    /// <summary>
    /// Readonly and read once by the constructor, so installed-version matching in
    /// GetPackageInformation uses this snapshot.
    /// </summary>
    readonly IEnumerable<Yak.Package> _installed;
    private PackageInformation _selected_online_package;
    private string _error_msg;

    public bool OnlineNoResults { get; set; } = true;
    public bool InstalledNoResults { get; set; } = true;

    /// <summary>
    /// Replaced on every call to the public OnlinePackagesTask overload, so only the newest search
    /// holds a live token.
    /// </summary>
    private CancellationTokenSource _cts = null;
    #endregion Properties

    private bool _spin = true;

    /// <summary>
    /// Caches stock resource icons by resource name so each resource is loaded only once.
    /// </summary>
    private ConcurrentDictionary<string, Icon> _tempIconCache = new ConcurrentDictionary<string, Icon>();

    // Constructor

    public PackageManagerViewModel(PersistentSettings settings, string searchTerm)
    {
      _yak = Commands.PackageManager.CreateYakClient("rhino_package_manager");
      // Subscribed before List is called, using the same client instance that all tasks share.
      _yak.PackageInstalled += Yak_PackageInstalled;
      _installed = _yak.List();

      // Defaults to false when the setting is absent. The IncludePrereleases setter writes it
      // back.
      _include_pre_releases = settings.GetBool("ShowPreReleases", false);

      InstalledPackagesFilterCollection = new Eto.Forms.FilterCollection<PackageInformation>();
      OnlinePackagesFilterCollection = new Eto.Forms.FilterCollection<PackageInformation>();

      _search_term = searchTerm;
      _settings = settings;
    }

    public void Populate(string searchTerm, bool installedOnly)
    {
      // Neither task is awaited. The spinner is stopped by the installed task only when
      // installedOnly is true; otherwise the online task stops it.
      Task.Run(() => InstalledPackagesTask(installedOnly));

      if (!installedOnly)
        Task.Run(() => OnlinePackagesTask(searchTerm));
    }

    // One yak2 client to rule them all (threading issues)
    public Yak.YakClient TheOneYakClient => _yak;

    public string Sources => ApplicationSettings.PackageManagerSettings.Sources;

    private static void Yak_PackageInstalled(object sender, Yak.PackageInstalledEventArgs e)
    {
      // Only fresh installs load plug-ins here. Updates are skipped, and each .rhp directly in the
      // install folder is loaded, but subfolders are not searched.
      if (e is null)
        return;
      if (e.IsUpdate)
        return;
      foreach (var rhp in Directory.EnumerateFiles(e.Path, "*.rhp", SearchOption.TopDirectoryOnly))
      {
        Rhino.PlugIns.PlugIn.LoadPlugIn(rhp, out var _);
      }
    }

    // ReSharper disable once InconsistentNaming
    public bool GlobalRestartRequired
    {
      get
      {
        // The getter re-reads the plug-in wide flag on every access, so the field only mirrors it.
        m_global_restart_required = CommandsPlugIn.PackageManagerApplicationRestartRequired;
        return m_global_restart_required;
      }
      set
      {
        CommandsPlugIn.PackageManagerApplicationRestartRequired = value;
        SetProperty(value, ref m_global_restart_required);
      }
    }

    public bool IncludePrereleases
    {
      get => _include_pre_releases;
      set
      {
        Settings.SetBool("ShowPreReleases", value);

        SetProperty(value, ref _include_pre_releases);

        // The filter is removed first so the loop reaches every installed package, not only the
        // visible ones. It is then reapplied so visibility reflects the new prerelease state.
        InstalledPackagesFilterCollection.Filter = null;
        foreach (var package in InstalledPackagesFilterCollection)
        {
          package.IncludePrereleases = value;
        }

        InstalledPackagesFilterCollection.Filter = PackageFilter;

      }
    }

    public string SearchTerm
    {
      get => _search_term;
      set
      {
        _search_term = value;
        // Only the installed list is refiltered here. The online list changes only through a new
        // OnlinePackagesTask search.
        InstalledPackagesFilterCollection.Refresh();

        RaisePropertyChanged("SearchTerm");

      }
    }

    public PackageInformation InstalledSelectedPackage
    {
      get => _selected_package;
      set
      {
        // Reset is called before the package is stored so its version filter and selection match
        // the current prerelease state when bindings read it.
        value?.Reset();
        SetProperty(value, ref _selected_package);
        InstalledNoResults = value is null;
        Eto.Forms.Application.Instance.Invoke(() => { RaisePropertyChanged("InstalledNoResults"); });
      }
    }

    public PackageInformation OnlineSelectedPackage
    {
      get => _selected_online_package;
      set
      {
        value?.Reset();
        SetProperty(value, ref _selected_online_package);
        OnlineNoResults = value is null;
        Eto.Forms.Application.Instance.Invoke(() => { RaisePropertyChanged("OnlineNoResults"); });
      }
    }
    public bool Spin
    {
      get => _spin;
      set => SetProperty(value, ref _spin);
    }
    public string ErrorMessage
    {
      get => _error_msg;
      set => SetProperty(value, ref _error_msg);
    }
    public Eto.Forms.FilterCollection<PackageInformation> OnlinePackagesFilterCollection { get; set; }
    public Eto.Forms.FilterCollection<PackageInformation> InstalledPackagesFilterCollection { get; set; }

    /// <summary>
    /// Installed packages always pass the prerelease test. Uninstalled packages with only
    /// prereleases are hidden unless prereleases are included. A non-blank search term then
    /// requires a case-insensitive substring match on Name; for example, "kang" matches
    /// "Kangaroo2".
    /// </summary>
    public bool PackageFilter(PackageInformation o)
    {
      bool result = true;

      if (!string.IsNullOrEmpty(o.InstalledVersion))
      {
        result = true;
      }
      else if (!IncludePrereleases && !o.HasAReleaseVersion)
      {
        result = false;
      }

      if (string.IsNullOrWhiteSpace(SearchTerm))
      {
        return result;
      }

      return result && o.Name.ToLowerInvariant().Contains(SearchTerm.ToLowerInvariant());
    }

    #region Tasks
    /// <summary>
    /// Populates InstalledPackagesFilterCollection
    /// </summary>
    /// <param name="stopSpinner"></param>
    /// <returns></returns>
    async Task InstalledPackagesTask(bool stopSpinner)
    {
      IEnumerable<PackageInformation> packages;
      try
      {
        packages = await GetInstalledPackages();
      }
      catch (Exception e)
      {
        Eto.Forms.Application.Instance.Invoke(() => {
          // On failure the spinner stops whatever stopSpinner says, and the installed collection
          // stays empty.
          ErrorMessage = "Failed to fetch packages from source(s): \"" + Sources + "\"\n\n" + e.Message;
          Spin = false;
        });
        return;
      }

      Eto.Forms.Application.Instance.Invoke(() => {
        InstalledPackagesFilterCollection.AddRange(packages);
        // Sorting and filtering are set after AddRange, on the UI thread, and the list is sorted
        // by Name using string.CompareTo.
        InstalledPackagesFilterCollection.Sort = (a, b) => a.Name.CompareTo(b.Name);
        InstalledPackagesFilterCollection.Filter = PackageFilter;

        // Selects the first visible entry. The setter resets it and updates InstalledNoResults.
        InstalledSelectedPackage = InstalledPackagesFilterCollection.FirstOrDefault();
        if (stopSpinner)
        {
          Spin = false;
        }
      });
    }

    /// <summary>
    /// Get the active packages that are currently installed
    /// </summary>
    /// <returns></returns>
    private async Task<IEnumerable<PackageInformation>> GetInstalledPackages()
    {
      var packages = new List<PackageInformation>();

      foreach (var p in _installed)
      {
        // Starts empty and lookup failures are swallowed, so an installed package the server
        // cannot resolve is still listed, just without versions.
        var versions = new Yak.Version[] { };

        try
        {
          versions = await _yak.Version.GetAll(p.Name);
        }
        catch
        { }

        // remove incompatible versions from display
        versions = versions
          .Where(v => v.Distributions.Where(d => d.IsCompatible(true)).Any())
          .ToArray();
        // The Yak.Package object itself is renamed, which changes the name used for GetTempIcon
        // below and by PackageInformation.Name.
        if (versions.Length > 0)
          p.Name = versions[0].Name; // We want the correct capitalization in the package name
        // Passing the installed version keeps that version visible in the filter even when it is a
        // prerelease.
        var package = new PackageInformation(p, versions, null, IncludePrereleases, p.Version);

        var icon = await GetIcon(package.LatestVersion);
        package.Icon = icon ?? GetTempIcon(p.Name, package.LatestVersion?.Description);
        
        packages.Add(package);
      }

      return packages;
    }

    // Cache cancellation token each of async tasks
    internal Task OnlinePackagesTask(string search)
    {
      // Cancelling the previous token makes that search's page loop return at its next
      // cancellation check.
      _cts?.Cancel();
      _cts = new CancellationTokenSource();
      return OnlinePackagesTask(search, _cts.Token);
    }

    /// <summary>
    /// Does a search to the server for the query. Asynchronously requests additional information.
    /// </summary>
    private Task OnlinePackagesTask(string search, CancellationToken ct)
    {
      // A null search falls back to the current SearchTerm, and pages hold 10 packages each.
      string s = search ?? SearchTerm;
      return OnlinePackagesTask(s, 10, ct);
    }

    private async Task OnlinePackagesTask(string search, int perPage, CancellationToken ct)
    {
      // FIRST reset the online collection
      Eto.Forms.Application.Instance.Invoke(() =>
      {
        // Clearing runs before the fetch so results from a previous search do not stay visible
        // while the new one loads.
        Spin = true;
        OnlinePackagesFilterCollection.Clear();
        OnlineSelectedPackage = null;
      });

      IEnumerable<Yak.Package> yackages;
      try
      {
        if (string.IsNullOrWhiteSpace(search))
        {
          // Load a limited number of the latest packages as client side
          // filtering of the entire server list could take several seconds.
          var p = await _yak.Package.GetAll();
          
          yackages = p.Take(500);
        }
        else
        {
          // Will server side search the package name and description
          yackages = await _yak.Search(search);
        }
      }
      catch(Exception ex)
      {
        // ApiException and IOException are expected failures and only produce the message. Every
        // other exception is also reported. Both paths stop the spinner and return.
        if (!(ex is Yak.ApiException || ex is IOException))
        {
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
          RhinoApp.WriteLine(ex.StackTrace);
        }

        Eto.Forms.Application.Instance.Invoke(() =>
        {
          ErrorMessage = Localization.LocalizeString("Failed to fetch packages from source(s)", 2208) + ": \"" + Sources + "\"\n\n" + ex.Message + "\n\n" + Localization.LocalizeString("Are you sure there's a package server/folder here?", 2209);
          Spin = false;
        });
        return;
      }

      // Example: 23 results and perPage 10 give batches starting at 0, 10 and 20, with 10, 10 and
      // 3 packages.
      var total = yackages.Count();
      // Process incrementally: This is where the highest performance gain is
      for (int i = 0; i < total; i += perPage)
      {
        IEnumerable<PackageInformation> packages;
        try
        {
          packages = await GetOnlinePackages(yackages.Skip(i).Take(perPage));
        }
        catch (Exception ex)
        {
          // A failure after cancellation returns silently, so a superseded search never overwrites
          // the UI with an error.
          if (ct.IsCancellationRequested)
            return;
          Eto.Forms.Application.Instance.Invoke(() =>
          {
            ErrorMessage = Localization.LocalizeString("Failed to fetch packages from source(s)", 2208) + ": \"" + Sources + "\"\n\n" + ex.Message;
            Spin = false;
          });
          return;
        }
        // Break early if new search has been requested
        if (ct.IsCancellationRequested)
          return;

        Eto.Forms.Application.Instance.Invoke(() =>
        {
          // Null entries are packages with no compatible versions. Prerelease-only packages appear
          // only when installed or when prereleases are included.
          OnlinePackagesFilterCollection.AddRange(packages.Where(p => p != null && p.HasVersions && (p.HasAReleaseVersion || p.IsInstalled || IncludePrereleases)));
          // Selection is set once per search, from the first batch that adds anything, and later
          // batches keep it.
          if (OnlineSelectedPackage is null)
            OnlineSelectedPackage = OnlinePackagesFilterCollection.FirstOrDefault();
        });
      }

      // Not reached after cancellation or an error. A cancelling search has already set Spin to
      // true for itself.
      Eto.Forms.Application.Instance.Invoke(() => { return Spin = false; });
    } 
    #endregion Tasks

    /// <summary>
    /// Turns an array of Package into list of PackageInformation
    /// </summary>
    /// <param name="yackages"></param>
    /// <returns></returns>
    private async Task<IEnumerable<PackageInformation>> GetOnlinePackages(IEnumerable<Yak.Package> yackages)
    {
      var tasks = new List<Task<PackageInformation>>();

      // Grab all the versions of online packages and filter out dupes
      foreach (var p in yackages)
      {
        tasks.Add(GetPackageInformation(p));
      }

      // If any lookup throws, the whole batch fails and the caller shows the error. Result order
      // matches the input order.
      var results = await Task.WhenAll(tasks);

      return results;
    }

    private async Task<PackageInformation> GetPackageInformation(Yak.Package p)
    {
      // On a cache hit the current prerelease setting is pushed onto the shared instance on the UI
      // thread. A cached null is returned as null.
      if (_cache.TryGetValue(p.Name.ToLowerInvariant(), out PackageInformation pi))
      {
        if (pi != null)
          Eto.Forms.Application.Instance.Invoke(() => pi.IncludePrereleases = IncludePrereleases);
        return pi;
      }

      var versions = new Yak.Version[] { };

      try
      {
        versions = await _yak.Version.GetAll(p.Name);
      }
      catch (Exception e)
      {
        // Server errors (status 500 and above) and IO errors are rethrown unreported. Any other
        // exception, including 4xx API errors, is reported first. Every path rethrows.
        if (e is Yak.ApiException ye && ye.StatusCode > 499)
        {
          // an error has occurred on the server.
          throw;
        }
        if (e is IOException)
        {
          // no internet connection
          throw;
        }

        Rhino.Runtime.HostUtils.ExceptionReport("PackageManager", e);
        throw;
      }

      // Remove incompatible versions from the list
      versions = versions.Where(v => v.Distributions.Where(d => d.IsCompatible(true)).Any()).ToArray();

      if (versions.Length < 1)
      {
        // Caching null keeps repeat searches from fetching versions again for a package with
        // nothing compatible.
        _cache.TryAdd(p.Name.ToLowerInvariant(), null);
        return null;
      }

      // No installed version is passed here. It is set below, after the icon, by matching names
      // case-insensitively against the installed snapshot.
      var package = new PackageInformation(p, versions, null, IncludePrereleases);

      var icon = await GetIcon(package.LatestVersion);
      package.Icon = icon ?? GetTempIcon(p.Name, package.LatestVersion?.Description);
      
      // Check if it's in the installed list
      package.InstalledVersion = _installed.FirstOrDefault(i => i.Name.Equals(package.Name, StringComparison.OrdinalIgnoreCase))?.Version;

      // TryAdd keeps the first entry if a concurrent lookup for the same name already stored one,
      // but this call still returns its own instance.
      _cache.TryAdd(p.Name.ToLowerInvariant(), package);

      return package;
    }

    private async Task<Icon> GetIcon(Yak.Version ver)
    {
      if (ver is null)
        return null;
      async Task<Icon> fetchIconAsync()
      {
        // A fetch is attempted when either IconUrl is non-empty or Icon is non-blank.
        if (!(string.IsNullOrEmpty(ver.IconUrl) && string.IsNullOrWhiteSpace(ver.Icon)))
        {
          try
          {
            Stream stream = await _yak.Version.GetIconAsStream(ver.Name, ver.Number);
            if (stream != null)
            {
              return new Icon(stream);
            }
          }
          catch (Exception e)
          {
            Rhino.Runtime.HostUtils.DebugString($"PackageManager: Error fetching icon for {ver.Name} ({ver.Number})");
            Rhino.Runtime.HostUtils.DebugString($"{e.Message ?? ""}");
            // Yak, file-not-found and not-supported errors are only written to debug output. Any
            // other error is also reported. The method then returns null so the caller falls back
            // to GetTempIcon.
            if (!(e is Yak.YakException || e is FileNotFoundException || e is NotSupportedException))
              Rhino.Runtime.HostUtils.ExceptionReport("PackageManager.Icon", e);
          }
        }

        return null;
      }
      return await fetchIconAsync();
    }

    /// <summary>
    /// Called after a package was installed so the UI can update.
    /// </summary>
    /// <param name="name">the package.name in Yak</param>
    /// <param name="newly_installed_version">newly installed package.version</param>
    public void UpdateNewlyInstalledPackage(string name, string newly_installed_version)
    {
      // Matches names case-insensitively, as do the other lookups in this method and in
      // UpdateUninstalledPackage.
      var online_package = OnlinePackagesFilterCollection.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
      if (online_package != null)
      {
        // install in-place
        online_package.InstalledVersion = newly_installed_version;
      }

      // Move package onto top of Installed packages
      var installed_package = InstalledPackagesFilterCollection.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
      if (installed_package != null)
      {
        // Just update the "has update" flag
        installed_package.InstalledVersion = newly_installed_version;
        return;
      }
      else
      {
        // Add package to filtered list
        if (online_package != null)
        {
          // The same instance is added, so later InstalledVersion changes show in both lists.
          // Nothing is added when the package is absent from the online list.
          InstalledPackagesFilterCollection.Add(online_package);
        }
      }
    }

    public void UpdateUninstalledPackage(string name)
    {
      var online_package = OnlinePackagesFilterCollection.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
      if (online_package != null)
      {
        // uninstall in-place
        online_package.InstalledVersion = null;
      }

      var installed_package = InstalledPackagesFilterCollection.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
      if (installed_package != null)
      {
        // The online entry is kept and only marked not installed, so it still appears in search
        // results.
        InstalledPackagesFilterCollection.Remove(installed_package);
      }
    }

    private Icon GetStockIcon(string resourceName)
    {
      if (_tempIconCache.TryGetValue(resourceName, out Icon ico))
        return ico;
      // Resources are looked up in this class's own assembly.
      ico = Icon.FromResource(resourceName, GetType().Assembly);
      _tempIconCache[resourceName] = ico;
      return ico;
    }

    private Icon GetTempIcon(string packagename, string description)
    {
      // Starts from the generic icon, and the first matching rule wins. The earlier rules use
      // case-sensitive Contains or StartsWith, while the later ones lowercase the name. Example:
      // "Kangaroo2" misses the case-sensitive "kangaroo" rule and every lowercase rule, so it gets
      // the generic icon unless its description contains "grasshop".
      var icon = GetStockIcon("Commands.Resources.rhp_file@2x.png");

      if (packagename.Contains("plankton"))
      {
        icon = GetStockIcon("Commands.Resources.plankton32.png");
      }
      else if (packagename.Contains("kangaroo"))
      {
        icon = GetStockIcon("Commands.Resources.kangaroo32.png");
      }
      else if (packagename.Contains("metahopper"))
      {
        icon = GetStockIcon("Commands.Resources.metahopper32.png");
      }
      else if (packagename.Contains("iris"))
      {
        icon = GetStockIcon("Commands.Resources.iris32.png");
      }
      else if (packagename.Contains("imaging"))
      {
        icon = GetStockIcon("Commands.Resources.imaging-library32.png");
      }
      else if (packagename.Contains("Weaver"))
      {
        icon = GetStockIcon("Commands.Resources.weaverbird32.png");
      }
      else if (packagename.Contains("GhShaderNodes"))
      {
        // Checked before the "Gh" prefix rule so GhShaderNodes gets its own icon instead of the
        // generic one.
        icon = GetStockIcon("Commands.Resources.pm_ShaderGraph.png");
      }
      else if (packagename.Contains("samplepy"))
      {
        icon = GetStockIcon("Commands.Resources.gha32.png");
      }
      else if (packagename.StartsWith("Gh"))
      {
        icon = GetStockIcon("Commands.Resources.gha32.png");
      }
      else if (packagename.ToLower().Contains("icosphere"))
      {
        icon = GetStockIcon("Commands.Resources.pm_icosphere32.png");
      }
      else if (packagename.ToLower().Contains("colorpicker"))
      {
        icon = GetStockIcon("Commands.Resources.pm_colorpicker.ico");
      }
      else if (packagename.ToLower().Contains("waterman"))
      {
        icon = GetStockIcon("Commands.Resources.pm_waterman32.png");
      }
      else if (packagename.ToLower().Contains("paneling"))
      {
        icon = GetStockIcon("Commands.Resources.pm_panelingtools32.png");
      }
      else if (packagename.ToLower().Contains("polyhedra"))
      {
        icon = GetStockIcon("Commands.Resources.pm_polyhedra.ico");
      }
      else if (packagename.ToLower().Contains("rhinofile"))
      { 
        icon = GetStockIcon("Commands.Resources.3dm_file.ico");
      }
      else if (description != null && description.ToLower().Contains("grasshop"))
      {
        icon = GetStockIcon("Commands.Resources.gha32.png");
      }
      return icon;
    }
  }
}
