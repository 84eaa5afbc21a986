/*
 * Wraps one package and its versions as a bindable row and detail model for the package manager
 * lists. The constructor treats the first element of the versions array as the absolute latest,
 * and the first non-prerelease element as the latest release. The versions go into a filter
 * collection that hides prereleases unless IncludePrereleases is set or the prerelease is the
 * installed version. Changing InstalledVersion or IncludePrereleases calls Reset, which refreshes
 * that filter and reselects its first entry, then raises change notifications. Version,
 * VersionUpdate, UpdateAvailable and the icons are computed on each read rather than stored.
 */
using Eto.Drawing;
using Yak;
using Rhino.UI;
using System;
using System.Linq;
using Yak.Helpers;

namespace Commands.ViewModels
{
  class PackageInformation : ViewModel
  {
    private string _installed_version;

    #region Private Backing Fields
    private readonly Yak.Package _package;
    private readonly Yak.Version[] _versions;
    private readonly Yak.Version _latest;
    private readonly Yak.Version _absolute_latest;
    private Yak.Version _selected_version;
    private bool _include_prereleases;
    private Icon _icon_installed = Icon.FromResource("Commands.Resources.checkmark.png", (System.Reflection.Assembly)null);
    private Icon _icon_update_available = Icon.FromResource("Commands.Resources.package-update.png", (System.Reflection.Assembly)null);
    #endregion Private Backing Fields

    public PackageInformation(Yak.Package package, Yak.Version[] versions, Icon ico, bool showPre, string installedVersion = null)
    {
      _package = package;
      _versions = versions;
      _absolute_latest = versions.FirstOrDefault();
      // Example: versions [2.0-beta, 1.5, 1.4] give absolute latest 2.0-beta and latest 1.5. If
      // every version is a prerelease, latest falls back to the first one. An empty array leaves
      // both null.
      _latest = versions.FirstOrDefault(v => !v.Prerelease) ?? _absolute_latest;

      _include_prereleases = showPre;
      _installed_version = installedVersion;

      VersionsFilterCollection = new Eto.Forms.FilterCollection<Yak.Version>(versions);
      // The filter is assigned after the collection is built, so it depends on
      // _include_prereleases and _installed_version already being set above.
      VersionsFilterCollection.Filter = VersionFilter;

      Icon = ico;
    }

    /// <summary>
    /// Example: with prereleases hidden and installed version "1.2.0-rc", the entry 1.2.0-rc stays
    /// visible while other prereleases are hidden.
    /// </summary>
    private bool VersionFilter(Yak.Version o)
    {
      if (_include_prereleases)
        return true;
      // if installed version is a prerelease, allow it to show
      return !o.Prerelease || o.Number == _installed_version;
    }

    public string InstalledVersion
    {
      get => _installed_version;
      set
      {
        SetProperty(value, ref _installed_version);
        // Reset runs before the notifications so that listeners reading VersionUpdate or
        // UpdateAvailable see the refreshed filter.
        Reset();
        RaisePropertyChanged("Version");
        RaisePropertyChanged("UpdateAvailable");
        RaisePropertyChanged("VersionUpdate");
        RaisePropertyChanged("IconUpdate");
        RaisePropertyChanged("IconInstalled");
        RaisePropertyChanged("IsInstalled");

      }
    }

    #region Properties
    public string Name => _package?.Name ?? string.Empty;
    public string Version
    {
      get
      {
        // If there's an installed version just use that
        // as the current "version", might not have internet
        var v = _installed_version;
        // With nothing installed, the shown version is the latest release when prereleases are
        // hidden, otherwise the absolute latest. Either can be null when there are no versions.
        if (v is null)
        {
          if (!IncludePrereleases)
            return _latest?.Number;
          v = _absolute_latest?.Number;
        }
        return v;
      }
    }
    internal Yak.Version LatestVersion => _latest;

    public bool HasAReleaseVersion => _versions.Any(c => !c.Prerelease);

    /// <summary>
    /// Unparseable versions sort below parseable ones. When both are unparseable, they compare as
    /// equal.
    /// </summary>
    private int CompareVersionNumbers(string a, string b)
    {
      Yak.Helpers.VersionNumber.TryParse(a, out var av);
      Yak.Helpers.VersionNumber.TryParse(b, out var bv);
      if (av is null && !(bv is null))
        return -1;
      if (bv is null && !(av is null))
        return 1;
      if (av is null)
        return 0;
      // Only reached when both strings parsed, so the order is VersionNumber's own comparison.
      return av.CompareTo(bv);
    }
    /// <summary>
    /// Example: installed 1.0.0 and first filtered version 1.2.0 gives true. If the filter is
    /// empty, VersionUpdate falls back to the installed version, the comparison is 0, and the
    /// result is false.
    /// </summary>
    public bool UpdateAvailable => IsInstalled && HasVersions && CompareVersionNumbers(_installed_version, VersionUpdate) < 0;

    public bool HasVersions => _versions.Any();

    internal bool IsInstalled => !string.IsNullOrEmpty(_installed_version);

    public int DownloadCount => _package.DownloadCount;

    public Icon Icon { get; internal set; }
    public Icon IconInstalled => IsInstalled ? _icon_installed : null;

    public Icon IconUpdate => UpdateAvailable ? _icon_update_available : null;

    public string Description => LatestVersion?.Description;

    public string VersionUpdate
    {
      get
      {
        // Takes the first version that passes the filter, so the result depends on the order of
        // the versions array.
        return VersionsFilterCollection.FirstOrDefault()?.Number ?? _installed_version;
      }
    }
    public string TruncatedDescription
    {
      get
      {
        var desc = Description;
        if (desc is null)
          return string.Empty;
        // Truncated text is at most 78 characters: 75 characters plus the ellipsis.
        if (desc.Length > 75)
          desc = Description.Substring(0, 75) + "...";

        return desc;
      }
    }

    public Yak.Version SelectedVersion
    {
      // Falls back to the latest release when nothing is selected, including after Reset selects
      // null because the filter is empty.
      get => _selected_version ?? _latest;
      set
      {
        if (_selected_version != value)
        {
          SetProperty(value, ref _selected_version);
        }
      }
    }

    public bool IncludePrereleases
    {
      get => _include_prereleases;
      set
      {
        SetProperty(value, ref _include_prereleases);

        Reset();
        RaisePropertyChanged("Version");
        RaisePropertyChanged("UpdateAvailable");
        RaisePropertyChanged("VersionUpdate");
        RaisePropertyChanged("IconUpdate");
      }
    }

    public Eto.Forms.FilterCollection<Yak.Version> VersionsFilterCollection { get; }

    public bool IsUrlValid
    {
      get
      {
        var url = SelectedVersion?.HomepageUrl;
        if (url == null)
          return false;
        // Only absolute http or https URLs count. Relative paths and other schemes return false.
        return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
      }
    }
    #endregion

    internal void Reset()
    {
      VersionsFilterCollection.Refresh();
      // Refresh must come before FirstOrDefault so the selection is taken from the current filter
      // result.
      SelectedVersion = VersionsFilterCollection.FirstOrDefault();
    }
  }
}
