/*
 * Loads the online package catalog and the local install state when constructed, and exposes them
 * as a filterable PackageInfo collection plus an install command. The constructor reads each
 * catalog query's Result, so it blocks until the listing and every per-package version query have
 * finished. Installation runs asynchronously through a new YakClient and reports progress strings
 * through a Progress<string>. That Progress<string> marshals each string onto the UI thread as
 * ProgressText.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Yak;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;

class OnlinePackagesViewModel : Rhino.UI.ViewModel
{
    private string m_progress_text;
    readonly Progress<string> m_progress_handler;

    public string ProgressText
    {
        get => m_progress_text;
        set => SetProperty(value, ref m_progress_text);
    }
    public PackageInfo SelectedPackageInfo { get; set; }

    public ICommand InstallCommand { get; }

    /// <summary>
    /// Installs SelectedPackageInfo at its SelectedVersion, so SelectedPackageInfo must be set
    /// before the command runs. RestartRequired is raised only after the install task completes
    /// without throwing.
    /// </summary>
    private async Task InstallButtonEvent()
    {
        YakClient packageManager = new Yak.YakClient();
        await packageManager.Install(SelectedPackageInfo.Name, SelectedPackageInfo.SelectedVersion, m_progress_handler);

        RestartRequired = true;
        RaisePropertyChanged(nameof(RestartRequired));
    }

    public bool RestartRequired { get; set; }

    public FilterCollection<PackageInfo> Packages { get; }


    public OnlinePackagesViewModel()
    {
        InstallCommand = new RelayCommand<object>(async obj =>
        {
            try
            {
                await InstallButtonEvent();
            }
            catch (Exception ex)
            {
                // Any install failure, including the exception thrown when SelectedPackageInfo is
                // null, is shown as the progress text instead of escaping the async lambda.
                Application.Instance.Invoke(() => ProgressText = ex.Message);
            }
        });

        // Each reported string is pushed through Application.Instance.Invoke, so ProgressText, and
        // anything bound to it, changes on the UI thread.
        m_progress_handler = new Progress<string>(value =>
        {
            Application.Instance.Invoke(() => ProgressText = value);
        });
        var icon = Icon.FromResource("Commands.Resources.rhp_file@2x.png", GetType().Assembly);

        Packages = new FilterCollection<PackageInfo>();

        YakClient packageManager = new Yak.YakClient();
        var packageList = packageManager.Package.GetAll();

        foreach (var packageEntry in packageList.Result)
        {
            // This adds one extra version query per catalog entry. Entries whose query returns a
            // null result are skipped entirely.
            var versionEntry = packageManager.Version.GetAll(packageEntry.Name);//query API for more details
            if (versionEntry.Result != null)
            {
                // Version is the Number of the first release, or null when the list of releases is
                // empty. The chained assignment also writes that same value back into
                // packageEntry.Version.
                Packages.Add(new PackageInfo
                {
                    Name = packageEntry.Name,
                    Version = packageEntry.Version = (versionEntry.Result.FirstOrDefault() is var result_and_maybe_null && result_and_maybe_null != null) ? versionEntry.Result.FirstOrDefault().Number : null,
                    Url = packageEntry.Url,
                    Description = versionEntry.Result.FirstOrDefault()?.Description,
                    Icon = icon,
                    Versions = versionEntry.Result.Select(v => v.Number).ToList(),
                    YakVersion = versionEntry.Result //released instances of this package
                });
            }
        }

        // Installed packages are matched to catalog entries by exact name, and the installed
        // version is copied across. Catalog entries with no installed match keep InstalledVersion
        // at its default.
        var installedPackages = packageManager.List();
        foreach (var installedPackage in installedPackages)
        {
            foreach (var package in Packages)
            {
                if(installedPackage.Name == package.Name)
                {
                    package.InstalledVersion = installedPackage.Version;

                }
            }
        }
    }
}
