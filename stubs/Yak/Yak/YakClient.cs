// Stand-in for the package client: searches its repositories (folders on this machine), installs a version into its
// package folder (PackageFolder/name/version, with PackageFolder/name/manifest.txt naming the version installed), lists
// and removes what is installed there. Its tasks are done when handed back (the folders are read at once), failed ones
// with their exception.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Yak.Helpers;

namespace Yak
{
  public class YakClient
  {
    const string InstalledFile = "manifest.txt";
    readonly IPackageRepository[] m_repositories;

    public YakClient(params IPackageRepository[] repositories)
    {
      m_repositories = repositories;
      Package = new PackageClient(this);
      Version = new VersionClient(this);
    }

    /// <summary>A client of no repository, for the installed packages only.</summary>
    public YakClient(ProductHeaderValue header) : this(new IPackageRepository[0]) { }

    /// <summary>The task of work done now: its result, or its exception.</summary>
    static Task<T> Done<T>(Func<T> work)
    {
      try
      {
        return Task.FromResult(work());
      }
      catch (Exception e)
      {
        return Task.FromException<T>(e);
      }
    }

    static Task Done(Action work) => Done(() => { work(); return true; });

    /// <summary>Where packages are installed.</summary>
    public string PackageFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "yak", "packages");

    public PackageClient Package { get; }

    public VersionClient Version { get; }

    public event EventHandler<PackageInstalledEventArgs> PackageInstalled;

    /// <summary>Every version of every package the repositories hold, newest first.</summary>
    internal IEnumerable<Version> AllVersions() => m_repositories.SelectMany(r => r.GetVersions())
      .OrderBy(v => v.Name, StringComparer.OrdinalIgnoreCase).ThenByDescending(v => VersionNumber.TryParse(v.Number, out var n) ? n : null);

    static Package PackageOf(IEnumerable<Version> versions) => new Package { Name = versions.First().Name };

    /// <summary>The packages whose name or description holds the text (any case).</summary>
    public Task<Package[]> Search(string query) => Done(() => AllVersions()
      .Where(v => v.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0 || (v.Description ?? "").IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
      .GroupBy(v => v.Name, StringComparer.OrdinalIgnoreCase).Select(PackageOf).ToArray());

    /// <summary>The packages installed in the package folder, with the version of each.</summary>
    public Package[] List()
    {
      if (!Directory.Exists(PackageFolder))
        return new Package[0];
      return Directory.GetDirectories(PackageFolder).Where(d => File.Exists(Path.Combine(d, InstalledFile)))
        .Select(d => new Package { Name = Path.GetFileName(d), Version = File.ReadAllText(Path.Combine(d, InstalledFile)).Trim() })
        .OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToArray();
    }

    /// <summary>Installs a package file (.yak).</summary>
    public void Install(string path)
    {
      if (!File.Exists(path))
        throw new FileNotFoundException($"No package file \"{path}\".", path);
      var version = new FolderRepository(Path.GetDirectoryName(Path.GetFullPath(path))).GetVersions()
        .FirstOrDefault(v => v.Distributions.Any(d => string.Equals(Path.GetFullPath(d.Path), Path.GetFullPath(path), StringComparison.Ordinal)));
      if (version == null)
        throw new YakException($"\"{path}\" is no package: it has no manifest with a name and version.");
      Install(version, version.Distributions.First(d => Path.GetFullPath(d.Path) == Path.GetFullPath(path)));
    }

    /// <summary>Installs that version of the package from the repositories (its first distribution that installs here).</summary>
    public Task Install(string name, string version, IProgress<string> progress) => Done(() =>
    {
      var found = AllVersions().FirstOrDefault(v => v.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && v.Number == version)
        ?? throw new ApiException(404, $"No version {version} of {name} in the package sources.");
      var distribution = found.Distributions.FirstOrDefault(d => d.IsCompatible(true)) ?? throw new YakException($"{name} {version} has no distribution for this platform.");
      progress?.Report($"Installing {found.Name} ({found.Number})...");
      Install(found, distribution);
      progress?.Report($"Installed {found.Name} ({found.Number})");
    });

    void Install(Version version, Distribution distribution)
    {
      var folder = Path.Combine(PackageFolder, version.Name);
      var isUpdate = File.Exists(Path.Combine(folder, InstalledFile));
      if (Directory.Exists(folder))
        Directory.Delete(folder, true);
      var target = Path.Combine(folder, version.Number);
      if (Directory.Exists(distribution.Path))
        Copy(distribution.Path, target);
      else
        ZipFile.ExtractToDirectory(distribution.Path, target);
      File.WriteAllText(Path.Combine(folder, InstalledFile), version.Number);
      PackageInstalled?.Invoke(this, new PackageInstalledEventArgs(version.Name, version.Number, target, isUpdate));
    }

    static void Copy(string from, string to)
    {
      Directory.CreateDirectory(to);
      foreach (var file in Directory.GetFiles(from))
        File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
      foreach (var folder in Directory.GetDirectories(from))
        Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
    }

    /// <summary>Removes the package's folder from the package folder.</summary>
    public void Remove(string name)
    {
      var folder = Path.Combine(PackageFolder, name);
      if (!Directory.Exists(folder))
        throw new YakException($"{name} is not installed.");
      Directory.Delete(folder, true);
    }

    public class PackageClient
    {
      readonly YakClient m_client;

      internal PackageClient(YakClient client) { m_client = client; }

      /// <summary>Every package the repositories hold.</summary>
      public Task<Package[]> GetAll() => Done(() => m_client.AllVersions().GroupBy(v => v.Name, StringComparer.OrdinalIgnoreCase).Select(PackageOf).ToArray());
    }

    public class VersionClient
    {
      readonly YakClient m_client;

      internal VersionClient(YakClient client) { m_client = client; }

      /// <summary>The package's versions, newest first; a package the repositories don't hold: ApiException 404.</summary>
      public Task<Version[]> GetAll(string name) => Done(() =>
      {
        var versions = m_client.AllVersions().Where(v => v.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).ToArray();
        return versions.Length > 0 ? versions : throw new ApiException(404, $"No package {name} in the package sources.");
      });

      /// <summary>The icon file the version's manifest names, from its first distribution; FileNotFoundException when it has none.</summary>
      public Task<Stream> GetIconAsStream(string name, string number) => Done(() =>
      {
        var version = m_client.AllVersions().FirstOrDefault(v => v.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && v.Number == number);
        var distribution = version?.Distributions.FirstOrDefault();
        var stream = distribution == null || string.IsNullOrEmpty(version.Icon) ? null
          : m_client.m_repositories.Select(r => r.OpenFile(distribution, version.Icon)).FirstOrDefault(s => s != null);
        return stream ?? throw new FileNotFoundException($"{name} {number} has no icon.");
      });
    }
  }
}
