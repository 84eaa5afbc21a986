// Stand-in for a package repository: a folder on this machine holding packages, each a .yak file (a zip with manifest.yml
// at its root, named name-version[-app]-platform.yak where it is for one platform) or a folder with manifest.yml.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Yak
{
  class FolderRepository : IPackageRepository
  {
    static readonly string[] g_platforms = { "any", "win", "mac" };
    readonly string m_folder;

    internal FolderRepository(string folder)
    {
      m_folder = folder;
    }

    public IEnumerable<Version> GetVersions()
    {
      if (!Directory.Exists(m_folder))
        throw new DirectoryNotFoundException($"No package folder \"{m_folder}\".");
      var versions = new Dictionary<string, Version>(StringComparer.OrdinalIgnoreCase);
      var entries = Directory.GetFiles(m_folder, "*.yak").Concat(Directory.GetDirectories(m_folder).Where(d => File.Exists(Path.Combine(d, Manifest.FileName))));
      foreach (var path in entries.OrderBy(p => p, StringComparer.Ordinal))
      {
        var manifest = ReadManifest(path);
        if (manifest == null || !manifest.TryGetValue("name", out var name) || !manifest.TryGetValue("version", out var number) || name == "" || number == "")
          continue;
        var key = name + "\n" + number;
        if (!versions.TryGetValue(key, out var version))
        {
          versions[key] = version = new Version
          {
            Name = name,
            Number = number,
            Authors = manifest.TryGetValue("authors", out var authors) ? authors : "",
            Description = manifest.TryGetValue("description", out var description) ? description : null,
            HomepageUrl = manifest.TryGetValue("url", out var url) ? url : null,
            Icon = manifest.TryGetValue("icon", out var icon) ? icon : null,
            CreatedAt = File.Exists(path) ? File.GetLastWriteTime(path) : Directory.GetLastWriteTime(path),
          };
        }
        var last = Path.GetFileNameWithoutExtension(path).Split('-').Last().ToLowerInvariant();
        version.Distributions.Add(new Distribution(path, File.Exists(path) && g_platforms.Contains(last) ? last : "any"));
      }
      return versions.Values;
    }

    /// <summary>The manifest of a .yak file or package folder; null when it is no zip or has none.</summary>
    static Dictionary<string, string> ReadManifest(string path)
    {
      using (var stream = Open(path, Manifest.FileName))
      {
        if (stream == null)
          return null;
        using (var reader = new StreamReader(stream))
          return Manifest.Read(reader);
      }
    }

    public Stream OpenFile(Distribution distribution, string fileName) => Open(distribution.Path, fileName);

    /// <summary>A copy of a file of a .yak file or package folder; null when it has none of that name.</summary>
    static Stream Open(string path, string fileName)
    {
      if (Directory.Exists(path))
        return File.Exists(Path.Combine(path, fileName)) ? new MemoryStream(File.ReadAllBytes(Path.Combine(path, fileName))) : null;
      try
      {
        using (var zip = ZipFile.OpenRead(path))
        {
          var entry = zip.GetEntry(fileName);
          if (entry == null)
            return null;
          var copy = new MemoryStream();
          using (var stream = entry.Open())
            stream.CopyTo(copy);
          copy.Position = 0;
          return copy;
        }
      }
      catch (InvalidDataException)
      {
        return null;
      }
    }
  }
}
