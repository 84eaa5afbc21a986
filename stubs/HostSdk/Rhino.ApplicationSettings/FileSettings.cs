// Stand-in for the host SDK's file settings: the file search paths (the current folder, then those added).
using System.Collections.Generic;
using System.IO;

namespace Rhino.ApplicationSettings
{
  public static class FileSettings
  {
    static readonly List<string> g_searchPaths = new List<string>();

    /// <summary>The user's local data folder: HostData beside the host program.</summary>
    public static string LocalProfileDataFolder => Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "HostData");

    /// <summary>The host's data folder (the user's and the machine's are the same HostData folder here), made when missing.</summary>
    public static string GetDataFolder(bool currentUser) => Directory.CreateDirectory(LocalProfileDataFolder).FullName;

    /// <summary>The default toolbar file: UI/default.rui in the user's data folder.</summary>
    public static string DefaultRuiFile => Path.Combine(GetDataFolder(true), "UI", "default.rui");

    public static string[] GetSearchPaths() => g_searchPaths.ToArray();

    public static int AddSearchPath(string folder, int index)
    {
      g_searchPaths.Insert(index < 0 || index > g_searchPaths.Count ? g_searchPaths.Count : index, folder);
      return g_searchPaths.IndexOf(folder);
    }

    /// <summary>The full path of a file found as given, or by name in the search paths; null when not found.</summary>
    public static string FindFile(string fileName)
    {
      if (string.IsNullOrEmpty(fileName))
        return null;
      if (File.Exists(fileName))
        return Path.GetFullPath(fileName);
      foreach (var folder in g_searchPaths)
      {
        var path = Path.Combine(folder, Path.GetFileName(fileName));
        if (File.Exists(path))
          return path;
      }
      return null;
    }

    public static void DeleteSearchPath(string name) { }
  }
}
