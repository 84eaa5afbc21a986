// Stand-in for the host SDK's assembly resolver: an assembly the runtime cannot find is looked for, by file
// name, in the folders added here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Rhino.Runtime
{
  public static class AssemblyResolver
  {
    static readonly List<string> g_folders = new List<string>();

    public static void AddSearchFolder(string folder)
    {
      if (g_folders.Count == 0)
        AppDomain.CurrentDomain.AssemblyResolve += Resolve;
      if (!g_folders.Contains(folder))
        g_folders.Add(folder);
    }

    /// <summary>Looks for missing assemblies also in the folder of this file.</summary>
    public static void AddSearchFile(string file) => AddSearchFolder(Path.GetDirectoryName(Path.GetFullPath(file)));

    static Assembly Resolve(object sender, ResolveEventArgs args)
    {
      var name = new AssemblyName(args.Name).Name + ".dll";
      foreach (var folder in g_folders)
      {
        var path = Path.Combine(folder, name);
        if (File.Exists(path))
          return Assembly.LoadFrom(path);
      }
      return null;
    }
  }
}
