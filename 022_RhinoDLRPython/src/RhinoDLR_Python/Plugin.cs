/*
 * Hosts the IronPython scripting environment inside Rhino: it unpacks bundled Python libraries and
 * samples into the plug-in's settings folder, keeps search paths and engine options in plug-in
 * settings, and turns Python scripts into Rhino commands. OnLoad runs once per instance and does
 * the startup work in order: macOS folder cleanup, document setup, resource unpacking, event
 * hookup, then engine search-path setup. CreateCommands builds commands from *_cmd.py files under
 * the PythonPlugins folder, and saving a user script can add one more at run time.
 * PythonScriptWithEditor routes its search-path reads and writes through the static plug-in
 * instance, and the Package registry indexes every Package by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.PlugIns;
using ScriptEditor.Model;

namespace RhinoDLR_Python
{
  /// <summary>
  /// Plug-in entry point; most state lives in Rhino plug-in Settings, so the property getters
  /// re-read stored values on each call.
  /// </summary>
  public class IronPythonPlugIn : Rhino.PlugIns.PlugIn
  {
    /// <summary>
    /// Stores itself in the static g_thePlugIn so helper classes such as PythonScriptWithEditor can
    /// reach settings without a reference being passed in.
    /// </summary>
    public IronPythonPlugIn()
    {
      m_onload_called = false;
      m_command_complete = null;

      g_thePlugIn = this;
    }

    /// <summary>
    /// Holds whichever instance was constructed last; it stays null until the first constructor
    /// runs.
    /// </summary>
    private static IronPythonPlugIn g_thePlugIn;
    public static IronPythonPlugIn thePlugIn
    {
      get { return g_thePlugIn; }
    }

    /// <summary>
    /// Guard that makes the body of OnLoad run only once for each instance.
    /// </summary>
    private bool m_onload_called;
    /// <summary>
    /// Builds a new script scope on each call, so callers do not share one engine scope through
    /// this method.
    /// </summary>
    public override object GetPlugInObject()
    {
      return new PythonScriptWithEditor();
    }

    /// <summary>
    /// Single callback slot filled by SetCommandCompleteCallback; a later call replaces the earlier
    /// callback rather than adding to it.
    /// </summary>
    private EventHandler<EventArgs> m_command_complete;

    public string LibDirectory()
    {
      return Path.Combine(this.SettingsDirectory, "lib");
    }

    public string RhinoScriptLibDirectory()
    {
      return Path.Combine(LibDirectory(), "rhinoscript");
    }

    public string SamplesDirectory()
    {
      return Path.Combine(this.SettingsDirectory, "samples");
    }

    public string ConfigDirectory()
    {
      return Path.Combine(this.SettingsDirectory, "config");
    }

    /// <summary>
    /// Climbs three levels above the settings folder, so a settings path R/a/b/S gives R/scripts.
    /// </summary>
    public string UserScriptDirectory()
    {
      DirectoryInfo di = Directory.GetParent(SettingsDirectory);
      di = Directory.GetParent(di.FullName);
      di = Directory.GetParent(di.FullName);
      return Path.Combine(di.FullName, "scripts");
    }

    /// <summary>
    /// Python plugins live in a special directory
    /// </summary>
    public string PlugInScriptsDirectory()
    {
      // Climbs two levels above the settings folder, so a settings path R/a/b/S gives
      // R/a/PythonPlugins.
      DirectoryInfo di = Directory.GetParent(SettingsDirectory);
      di = Directory.GetParent(di.FullName);
      return Path.Combine(di.FullName, "PythonPlugins");
    }

    /// <summary>
    /// Fallback port used when no "HttpPort" setting is stored.
    /// </summary>
    private int m_http_port = 8080;
    public int HttpPort
    {
      get
      {
        int port;
        // A stored setting overwrites the cached field, so a value saved earlier takes effect on
        // the next read.
        if (Settings.TryGetInteger("HttpPort", out port))
          m_http_port = port;
        return m_http_port;
      }
      set
      {
        // Compares with the getter, which re-reads the settings, so setting the value that is
        // already stored writes nothing.
        if (value == HttpPort)
          return;
        m_http_port = value;
        // 8080 is kept by deleting the key: after HttpPort = 8080 the lookup fails and the getter
        // returns the field, 8080; HttpPort = 9000 stores 9000.
        if (value == 8080)
          Settings.DeleteItem("HttpPort");
        else
          Settings.SetInteger("HttpPort", value);
      }
    }

    /// <summary>
    /// AssemblyResolve handler that only looks next to this plug-in's own assembly, turning a full
    /// name into a file name.
    /// </summary>
    private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
      string name = args.Name;
      // A name such as "Eto, Version=..., Culture=..." becomes "Eto.dll"; a name with no comma, or
      // one starting with a comma, resolves to null.
      int i = name.IndexOf(',');
      if (i > 0)
      {
        name = name.Substring(0, i).Trim();
        // Satellite resource assemblies are declined at once, so missing localization files are
        // not searched for on disk.
        if (name.EndsWith(".resources"))
          return null;
        name += ".dll";
        string dir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        dir = Path.Combine(dir, name);
        Rhino.Runtime.HostUtils.DebugString("looking for " + dir);
        if (File.Exists(dir))
        {
          Rhino.Runtime.HostUtils.DebugString("found file, attempting to load");
          // LoadFile loads the exact path found, in the current domain.
          return System.Reflection.Assembly.LoadFile(dir);
        }
        Rhino.Runtime.HostUtils.DebugString("could not find file");
      }
      return null;
    }

    protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string message)
    {
      // It is possible that this OnLoad() is being called more than once.
      // This often happens if debugging in VisualStudio where the RhinoPython
      // plugin is already loaded and then you F5 and load the plugin again
      // See this StackOverflow question for more details:
      // http://stackoverflow.com/questions/19665252/rhino-3d-plugin-onload-invoked-multiple-times
      if (m_onload_called)
        return Rhino.PlugIns.LoadReturnCode.Success;
      // Set before any of the work below, so a failure later in OnLoad still keeps a second call
      // from repeating it.
      m_onload_called = true;

      // The cleanup only runs when the assembly was loaded from a path containing
      // "rhinoceros.app", compared in lower case.
      if (Assembly.Location.ToLower().Contains("rhinoceros.app"))
      {
        // clean up an issue where the plug-in's folder was ending up in the MacPlugIns folder
        DirectoryInfo di = Directory.GetParent(this.SettingsDirectory);
        string path = Path.Combine(di.FullName, "RhinoDLR_Python.rhp");
        // Files are deleted only from the parent of the settings folder, and only when that path
        // contains "macplugins".
        if (File.Exists(path) && path.ToLower().Contains("macplugins"))
        {
          try
          {
            File.Delete(path);

            // Companion files removed together with the .rhp; deletion stops at the first failure,
            // but the catch lets loading go on.
            string[] files = new string[] { "ICSharpCode.TextEditor.dll",
              "RhinoDLR_Python.rhp.mdb", "RhinoPythonHost.dll", "RhinoPythonHost.dll.mdb", "IronPython.dll",
              "IronPython.dll.mdb", "IronPython.Modules.dll", "IronPython.Modules.dll.mdb", "IronPython.Modules.xml",
              "Microsoft.Dynamic.dll", "Microsoft.Dynamic.dll.mdb", "Microsoft.Dynamic.xml", "Microsoft.Scripting.dll",
              "Microsoft.Scripting.dll.mdb", "Microsoft.Scripting.xml", "Microsoft.Scripting.Metadata.dll",
              "Microsoft.Scripting.Metadata.dll.mdb", "Microsoft.Scripting.Metadata.xml" };
            foreach (string file in files)
            {
              string file_path = Path.Combine(di.FullName, file);
              if (File.Exists(file_path))
                File.Delete(file_path);
            }
          }
          catch (Exception ex)
          {
            Rhino.Runtime.HostUtils.ExceptionReport(ex); // log this exception, but keep going
          }
        }
      }

      // Opens the editor in the folder last used for a script, or in the user scripts folder when
      // none is stored.
      Documents.Initialize(ScriptLastSavedOrOpenedDirectory ?? UserScriptDirectory());

      // Make sure the RhinoScriptSyntax scripts have been unpacked
      UnpackScriptResourcesIfVersionIsNewer();

      // Set up event listeners

      // Listen for when a script has been saved and perform any needed updates
      DocumentEvents.OnSaveDocument += OnScriptSaveEvent;

      // Both save and open events update the remembered folder; on save this handler runs after
      // OnScriptSaveEvent because it was added second.
      DocumentEvents.OnSaveDocument += UpdateScriptLastSavedOrOpenedDirectory;
      DocumentEvents.OnOpenDocument += UpdateScriptLastSavedOrOpenedDirectory;

      // In Rhino 6, we need to set up an assembly resolve event handler that reads Eto.dll from disk (which is silly, because the file is
      // actually loaded by Rhino) but it's necessary to work around a Eto/IronPython.dll incompatibility.
      AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

      // Bootstrap the RhinoPython library which sets up IronPython and RhinoCommon python
      // module loading
      RhinoPython.Host.UseFrames = EngineOptionFrames;
      // Stored engine options are pushed to the host before the engine is used; the option setters
      // push later changes straight away.
      RhinoPython.Host.UseTracing = EngineOptionTracing;
      // Reading SearchPaths fills the cached list on first use with defaults plus stored user
      // paths.
      string[] paths = SearchPaths;
      if (paths != null)
      {
        foreach (string path in paths)
        {
          if (Directory.Exists(path))
            Rhino.Runtime.AssemblyResolver.AddSearchFolder(path);
        }
      }
      // Existing folders were first registered with the assembly resolver so .NET assemblies in
      // them can be found, then the same array goes to the engine.
      RhinoPython.Host.Engine.SetSearchPaths(paths);

      return Rhino.PlugIns.LoadReturnCode.Success;
    }

    /// <summary>
    /// Command ids are written before the host shuts down, while GetCommands still returns the live
    /// commands.
    /// </summary>
    protected override void OnShutdown()
    {
      SaveDynamicCommandIds();
      RhinoPython.Host.ShutDown();
    }

    /// <summary>
    /// Cached search paths; every access locks this list, and the setter swaps in a new list while
    /// holding the old one's lock.
    /// </summary>
    private List<string> m_paths = new List<string>();

    public string[] SearchPaths
    {
      get
      {
        lock (m_paths)
        {
          // An empty list is treated as not loaded, so setting an empty array makes the next read
          // rebuild the defaults and stored paths.
          if (m_paths.Count == 0)
          {
            m_paths.AddRange(DefaultSearchPaths);
            string paths;
            if (Settings.TryGetString("SearchPaths", out paths))
            {
              char[] separator = { ';' };
              // The stored list uses the platform path separator: ";" on Windows, ":" on macOS,
              // matching how the setter joins it.
              if (Rhino.Runtime.HostUtils.RunningOnOSX)
                separator = new char[] { ':' };
              string[] path_split = paths.Split(separator);

              m_paths.AddRange(path_split);
            }
          }
          return m_paths.ToArray();
        }
      }
      set
      {
        // never allow a null path array
        if (value == null)
          return;

        lock (m_paths)
        {
          m_paths = new List<string>();
          m_paths.AddRange(value);

          // save the off-default search paths
          var diff = m_paths.Except(DefaultSearchPaths).ToList();
          // Except drops defaults and duplicates, so only user additions are stored; when none are
          // left the key is removed and the return skips the resolver loop below.
          if (diff.Count == 0)
          {
            Settings.DeleteItem("SearchPaths");
            return;
          }
          else
          {
            string sep = Rhino.Runtime.HostUtils.RunningOnOSX ? ":" : ";";
            // Joins the extra paths with the separator: ["C:\a", "C:\b"] on Windows is stored as
            // "C:\a;C:\b".
            string joined = diff.Aggregate((c, n) => c + sep + n);
            Settings.SetString("SearchPaths", joined);
          }

          // add any folders to resolve dlls
          foreach (var path in m_paths)
          {
            if (Directory.Exists(path))
              Rhino.Runtime.AssemblyResolver.AddSearchFolder(path);
          }
        }
      }
    }

    /// <summary>
    /// Search paths plus the unpacked lib/rhinoscript folder, built fresh on each read.
    /// </summary>
    public string[] LibrarySearchPaths
    {
      get
      {
        List<string> list = new List<string>();
        list.AddRange(SearchPaths);
        list.Add(System.IO.Path.Combine(thePlugIn.LibDirectory(), "rhinoscript"));
        return list.ToArray();
      }
    }

    /// <summary>
    /// Three entries: the standard library path, the rhinoscriptsyntax library path and the user
    /// scripts folder.
    /// </summary>
    public string[] DefaultSearchPaths
    {
      get
      {
        return new string[]
          {
            RhinoPython.PythonScriptScope.GetStandardLibPath(),
            RhinoPython.PythonScriptScope.GetRssLibPath(),
            UserScriptDirectory()
          };
      }
    }

    /// <summary>
    /// Only stores the two MRU values; nothing in this class reads them back.
    /// </summary>
    public void SetMruOptions(int filesAtStart, int filesInList)
    {
      Settings.SetInteger("MRU.FilesAtStart", filesAtStart);
      Settings.SetInteger("MRU.FilesInList", filesInList);
    }

    /// <summary>
    /// Defaults to false when no setting is stored.
    /// </summary>
    public bool EngineOptionFrames
    {
      get
      {
        bool frames;
        if (Settings.TryGetBool("EngineOptionFrames", out frames))
          return frames;
        return false;
      }
      // Persists the value and applies it to the running host at once, not only at next load.
      set
      {
        Settings.SetBool("EngineOptionFrames", value);
        RhinoPython.Host.UseFrames = value;
      }
    }

    public bool EngineOptionTracing
    {
      get
      {
        bool tracing;
        if (Settings.TryGetBool("EngineOptionTracing", out tracing))
          return tracing;
        return false;
      }
      set
      {
        Settings.SetBool("EngineOptionTracing", value);
        RhinoPython.Host.UseTracing = value;
      }
    }

    /// <summary>
    /// Defaults to true, so online help is used until a user turns it off.
    /// </summary>
    public bool UseOnlineHelpForRhinoScriptSyntax
    {
      get
      {
        bool use_online;
        if (Settings.TryGetBool("UseOnlineHelpForRhinoscriptSyntax", out use_online))
          return use_online;
        return true;
      }
      set
      {
        Settings.SetBool("UseOnlineHelpForRhinoscriptSyntax", value);
      }
    }

    #region File Watcher Code

    /// <summary>
    /// This event is fired when the editor file watcher is toggled on and off
    /// </summary>
    public event Action<bool> OnWatchFilesChanged;

    /// <summary>
    /// Defaults to true when no "WatchFiles" setting exists.
    /// </summary>
    public bool WatchFiles
    {
      get
      {
        bool watch;
        if (Settings.TryGetBool("WatchFiles", out watch))
          return watch;
        return true;
      }
      set
      {
        // Stores the value and then raises OnWatchFilesChanged with it, even when the value is
        // unchanged.
        Settings.SetBool("WatchFiles", value);
        if (OnWatchFilesChanged != null)
        {
          OnWatchFilesChanged(value);
        }
      }
    }

    #endregion

    /// <summary>
    /// Rewrites library files without touching samples; the error is logged for debugging and then
    /// rethrown to the caller.
    /// </summary>
    public void RestoreRhinoscriptsyntaxFilesToDefault()
    {
      try
      {
        UnpackScriptResources(false);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.DebugString("Exception while unpacking resources: " + ex.Message);
        throw;
      }
    }

    #region Resource Methods

    /// <summary>
    /// Unpacks resources when version.txt differs from the assembly version in either direction, is
    /// missing, or cannot be read or parsed.
    /// </summary>
    private void UnpackScriptResourcesIfVersionIsNewer()
    {
      // Check version number before unpacking scripts & samples
      bool unpack = false;
      string version_file = Path.Combine(SettingsDirectory, "version.txt");
      try
      {
        if (File.Exists(version_file))
        {
          string text = File.ReadAllText(version_file);
          Version version = new Version(text);
          Version this_version = Assembly.GetName().Version;
          if (version != this_version)
            unpack = true;
        }
        else
          unpack = true;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
        // A read or parse failure is reported and then treated like a version mismatch, so
        // resources get unpacked again.
        unpack = true;
      }
      if (!unpack)
        return;

      try
      {
        UnpackScriptResources(true); // unpacks `RhinoDLR_Python.rhinoscriptsyntax.Scripts.*`, includes samples
        // version.txt is written only after unpacking succeeds, so a failed unpack is tried again
        // on the next load.
        string number = Assembly.GetName().Version.ToString();
        // Write current plugin version to file so we can check next time
        File.WriteAllText(version_file, number);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.DebugString("Exception while unpacking resources: " + ex.Message);
      }
    }

    /// <summary>
    /// Unpack `RhinoDLR_Python.rhinoscriptsyntax.Scripts.*`, `RhinoDLR_Python.ghpythonlib.*`
    /// and optionally `RhinoDLR_Python.rhinoscriptsyntax.Scripts.samples.*`
    ///
    /// rhinoscript modules go into LibDirectory()/rhinoscript, ghpythonlib files into
    /// LibDirectory()/ghpythonlib and the remaining python files into LibDirectory().
    /// Samples are unpacked into SamplesDirectory() after removing the existing samples.
    /// </summary>
    private void UnpackScriptResources(bool includeSamples = true)
    {
      // Deletes ghpy_version.txt and wipes the rhinoscript and ghpythonlib folders before writing,
      // so files no longer embedded do not remain.
      if (!Directory.Exists(SettingsDirectory))
        Directory.CreateDirectory(SettingsDirectory);

      string lib_dir = Path.Combine(LibDirectory(), "rhinoscript");
      string ghpythonlib_dir = Path.Combine(LibDirectory(), "ghpythonlib");
      var ghpy_fpath = Path.Combine(SettingsDirectory, "ghpy_version.txt");
      if (File.Exists(ghpy_fpath))
      {
        File.Delete(ghpy_fpath);
      }
      if (Directory.Exists(lib_dir))
      {
        Directory.Delete(lib_dir, true);
      }
      if (Directory.Exists(ghpythonlib_dir))
      {
        Directory.Delete(ghpythonlib_dir, true);
      }
      Directory.CreateDirectory(lib_dir);
      Directory.CreateDirectory(ghpythonlib_dir);

      DirectoryInfo samples_dir_info = null;

      // Samples are replaced as a whole only when requested; the "advanced" subfolder is created
      // up front because sample writes below do not create folders.
      if (includeSamples)
      {
        string samples_dir = SamplesDirectory();
        if (Directory.Exists(samples_dir))
          Directory.Delete(samples_dir, true);
        samples_dir_info = Directory.CreateDirectory(samples_dir);
        samples_dir_info.CreateSubdirectory("advanced");
      }

      var executing_assembly = System.Reflection.Assembly.GetExecutingAssembly();
      var resources = executing_assembly.GetManifestResourceNames();
      if (resources == null)
        return;

      var lib_module_names = new List<string>();
      for (int i = 0; i < resources.Length; i++)
      {
        bool rhinoscriptsyntax_py = false;
        bool rhinoscript_sample_py = false;
        bool lib_py = false;
        bool ghpythonlib_res = false;

        // Branch order matters: rhinoscript modules first, then samples only when requested, then
        // other Scripts *.py files, then ghpythonlib; sample resources never reach the third
        // branch, even when includeSamples is false.
        if (resources[i].StartsWith("RhinoDLR_Python.rhinoscriptsyntax.Scripts.rhinoscript.", StringComparison.InvariantCultureIgnoreCase))
          rhinoscriptsyntax_py = true;
        else if (includeSamples && resources[i].StartsWith("RhinoDLR_Python.rhinoscriptsyntax.Scripts.samples.", StringComparison.InvariantCultureIgnoreCase))
          rhinoscript_sample_py = true;
        else if (resources[i].StartsWith("RhinoDLR_Python.rhinoscriptsyntax.Scripts.", StringComparison.InvariantCultureIgnoreCase) &&
          !resources[i].StartsWith("RhinoDLR_Python.rhinoscriptsyntax.Scripts.samples.", StringComparison.InvariantCultureIgnoreCase) &&
          !resources[i].StartsWith("RhinoDLR_Python.rhinoscriptsyntax.Scripts.rhinoscript.", StringComparison.InvariantCultureIgnoreCase) &&
          resources[i].EndsWith(".py", StringComparison.InvariantCultureIgnoreCase))
          lib_py = true;
        else if (resources[i].StartsWith("RhinoDLR_Python.ghpythonlib.", StringComparison.InvariantCultureIgnoreCase))
          ghpythonlib_res = true;

        // Manifest names use dots for folders, so
        // "RhinoDLR_Python.rhinoscriptsyntax.Scripts.rhinoscript.curve.py" becomes file
        // "curve.py"; other dots in a name stay in the file name.
        if (rhinoscriptsyntax_py || rhinoscript_sample_py || lib_py || ghpythonlib_res)
        {
          var reader = new System.IO.StreamReader(executing_assembly.GetManifestResourceStream(resources[i]));
          string text = reader.ReadToEnd();
          reader.Close();
          string relname = resources[i];
          relname = relname.Replace("RhinoDLR_Python.rhinoscriptsyntax.Scripts.rhinoscript.", "");
          relname = relname.Replace("RhinoDLR_Python.rhinoscriptsyntax.Scripts.samples.", "");
          if (rhinoscriptsyntax_py) // save to rhinoscript dir
          {
            // Files such as "__init__.py" are written but kept out of the star-import list;
            // "curve.py" adds module "curve".
            if (!relname.StartsWith("__"))
              lib_module_names.Add(relname.Replace(".py", ""));
            string path = Path.Combine(lib_dir, relname);
            if (!Directory.Exists(lib_dir))
              Directory.CreateDirectory(lib_dir);
            File.WriteAllText(path, text);
          }
          if (rhinoscript_sample_py)
          {
            string path;
            // A sample named "Advanced.x.py" goes to samples/advanced/x.py; any other sample goes
            // straight into samples.
            if (relname.StartsWith("Advanced."))
            {
              relname = relname.Substring("Advanced.".Length);
              path = Path.Combine(samples_dir_info.FullName, "advanced");
              path = Path.Combine(path, relname);
            }
            else
              path = Path.Combine(samples_dir_info.FullName, relname);
            File.WriteAllText(path, text);
          }
          // Python files from other Scripts subfolders land flat in LibDirectory(), with their
          // remaining dotted name as the file name.
          if (lib_py) // save rest of `*.py`, other stuff
          {
            relname = relname.Replace("RhinoDLR_Python.rhinoscriptsyntax.Scripts.", "");
            File.WriteAllText(Path.Combine(LibDirectory(), relname), text);
          }
          // Every ghpythonlib resource is written, not just *.py files, into
          // LibDirectory()/ghpythonlib.
          if (ghpythonlib_res)
          {
            relname = relname.Replace("RhinoDLR_Python.ghpythonlib.", "");
            File.WriteAllText(Path.Combine(Path.Combine(LibDirectory(), "ghpythonlib"), relname), text);
          }
        }
      }

      // Builds rhinoscriptsyntax.py from one "from rhinoscript.<module> import *" line per
      // collected module; with no modules the existing file is left alone.
      if (lib_module_names.Count > 0)
      {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("# this is not the best python scripting practice, but if you want everything in one big list");
        for (int i = 0; i < lib_module_names.Count; i++)
          sb.AppendLine("from rhinoscript." + lib_module_names[i] + " import *");
        // Appended helper looks a function name up case-insensitively in the module globals and
        // returns its real name and defining module, or None for non-strings and misses.
        sb.AppendLine(@"
def __reverse_module_search(func_name):
    if func_name is None: return None
    if not isinstance(func_name, basestring): return None
    g_lower = dict((k.lower(),(k,v)) for k,v in globals().items())
    f_lower = func_name.lower()
    if f_lower in g_lower:
        f_data = g_lower[f_lower]
        if f_data[1]:
            try:
                full_module_name = f_data[1].__module__
                if full_module_name: return (f_data[0],full_module_name)
            except:
                return None
");
        string path = Path.Combine(LibDirectory(), "rhinoscriptsyntax.py");
        File.WriteAllText(path, sb.ToString());
      }
      // Make sure the user scripts folder exists
      string script_folder = UserScriptDirectory();
      // Also creates the user scripts folder, since it is both a default search path and the place
      // OnScriptSaveEvent watches.
      if (!Directory.Exists(script_folder))
        Directory.CreateDirectory(script_folder);
    }

    /// <summary>
    /// Copies embedded samples to any folder without clearing it first; existing files with the
    /// same name are overwritten and errors are only logged.
    /// </summary>
    public void WriteSamplesTo(string dir)
    {
      try
      {
        if (!Directory.Exists(dir))
          Directory.CreateDirectory(dir);
        string advanced_dir = Path.Combine(dir, "advanced");
        if (!Directory.Exists(advanced_dir))
          Directory.CreateDirectory(advanced_dir);

        var executing_assembly = System.Reflection.Assembly.GetExecutingAssembly();
        var resources = executing_assembly.GetManifestResourceNames();
        if (resources == null)
          return;

        for (int i = 0; i < resources.Length; i++)
        {
          // RhinoDLR_Python.rhinoscriptsyntax.Scripts.samples
          if (resources[i].StartsWith("RhinoDLR_Python.rhinoscriptsyntax.Scripts.samples.", StringComparison.InvariantCultureIgnoreCase))
          {
            var reader = new System.IO.StreamReader(executing_assembly.GetManifestResourceStream(resources[i]));
            string text = reader.ReadToEnd();
            reader.Close();
            string relname = resources[i].Replace("RhinoDLR_Python.rhinoscriptsyntax.Scripts.samples.", "");
            string path;
            // Only a lower-case "advanced." prefix goes into the advanced subfolder here.
            if (relname.StartsWith("advanced."))
            {
              relname = relname.Substring("advanced.".Length);
              path = Path.Combine(advanced_dir, relname);
            }
            else
              path = Path.Combine(dir, relname);
            File.WriteAllText(path, text);
          }
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.DebugString("Exception occurered while unpacking samples - " + ex.Message);
      }
    }
    #endregion

    #region Dynamic Commands

    /// <summary>
    /// Writes one "EnglishName Id" line per scripted command whose script file still exists; when
    /// none qualify, no file is written and any old file stays.
    /// </summary>
    private void SaveDynamicCommandIds()
    {
      Command[] commands = GetCommands();
      if (commands == null || commands.Length < 1)
        return;
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      for (int i = 0; i < commands.Length; i++)
      {
        // only save out script drive commands
        var g = commands[i] as IScriptedCommand;
        // Skips built-in commands and scripted commands whose file has been moved or deleted.
        if (g == null || !File.Exists(g.ScriptPath()))
        {
          continue;
        }

        sb.Append(commands[i].EnglishName);
        sb.Append(" ");
        sb.AppendLine(commands[i].Id.ToString());
      }
      if (sb.Length > 0)
      {
        // Write out the current list of dynamic command IDs to the plug-in's config directory
        string filename = Path.Combine(ConfigDirectory(), "commandids.txt");
        try
        {
          Directory.CreateDirectory(ConfigDirectory());
          File.WriteAllText(filename, sb.ToString());
        }
        catch (Exception ex)
        {
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }
      }
    }

    /// <summary>
    /// For one package folder, uses its "dev" subfolder if present, otherwise the subfolder whose
    /// full path sorts first in a case-insensitive ordinal comparison.
    /// </summary>
    private void BuildDynamicCommandsHelper(string package_directory)
    {
      string command_listing_directory = null;
      string dev_path = Path.Combine(package_directory, "dev");
      if (Directory.Exists(dev_path))
      {
        command_listing_directory = Path.Combine(package_directory, "dev");
      }
      else
      {
        string[] dirs = Directory.GetDirectories(package_directory);
        if (dirs != null && dirs.Length > 0)
        {
          var length = dirs.Length - 1;
          command_listing_directory = dirs[length];
          // Linear scan keeping the smallest path: from [".../2.0", ".../1.0"] it picks ".../1.0".
          for (int i = 0; i < length; i++)
          {
            if (string.Compare(command_listing_directory, dirs[i], StringComparison.OrdinalIgnoreCase) > 0)
              command_listing_directory = dirs[i];
          }
        }
      }
      if (command_listing_directory == null)
        return;
      // Only the top level of the chosen folder is searched for *_cmd.py files.
      string[] files = Directory.GetFiles(command_listing_directory, "*_cmd.py");
      if (files == null || files.Length < 1)
        return;

      for (int i = 0; i < files.Length; i++)
      {
        string full_path = files[i];
        string command_name = Path.GetFileNameWithoutExtension(full_path);
        if (string.IsNullOrWhiteSpace(command_name))
          continue;
        // Drops the "_cmd" suffix: "Move_cmd.py" gives "Move"; names Rhino rejects as command
        // names are skipped.
        command_name = command_name.Substring(0, command_name.Length - "_cmd".Length);
        if (!Command.IsValidCommandName(command_name))
          continue;
        // Each build makes a new Guid, so a command's id differs between sessions.
        Guid id = Guid.NewGuid();
        DynamicCommand cmd = new DynamicCommand(this, id, command_name, full_path);
      }
    }

    /// <summary>
    /// Built-in commands are created first, then commands from the PythonPlugins folder.
    /// </summary>
    protected override void CreateCommands()
    {
      base.CreateCommands();
      BuildDynamicCommands();
    }

    private void BuildDynamicCommands()
    {
      string dir = PlugInScriptsDirectory();
      Rhino.Runtime.HostUtils.DebugString("Building Python dynamic commands");
      Rhino.Runtime.HostUtils.DebugString("  dir = " + dir);
      if (!Directory.Exists(dir))
        return;
      // One try covers the whole loop, so an exception in one package stops the packages after it
      // and is only logged.
      try
      {
        string[] dirs = Directory.GetDirectories(dir);
        if (dirs != null)
        {
          for (int i = 0; i < dirs.Length; i++)
            BuildDynamicCommandsHelper(dirs[i]);
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.DebugString("Exception thrown while building dynamic commands");
        Rhino.Runtime.HostUtils.DebugString(ex.Message);
      }
    }
    #endregion

    #region Script Saved or Last Opened Handling

    /// <summary>
    /// Returns null only when no key is stored; a stored empty string comes back as an empty
    /// string.
    /// </summary>
    public string ScriptLastSavedOrOpenedDirectory
    {
      get
      {
        if (Settings.TryGetString(c_script_last_saved_or_opened_dir_key, out string folder))
        {
          return folder;
        }

        return null;
      }
      set
      {
        // Null is stored as an empty string because the settings store a string value.
        if (value == null)
          value = "";

        if (Settings.TryGetString(c_script_last_saved_or_opened_dir_key, out string old_value))
        {
          // A case-insensitive match skips the write, so "C:\Scripts" and "c:\scripts" count as
          // the same folder.
          if (string.Equals(value, old_value, StringComparison.CurrentCultureIgnoreCase))
            return; // value hasn't changed, no need to update user preference
        }

        Settings.SetString(c_script_last_saved_or_opened_dir_key, value);
      }
    }

    /// <summary>
    /// Records the folder of a saved or opened script; untitled documents and paths with no folder
    /// part are ignored.
    /// </summary>
    private void UpdateScriptLastSavedOrOpenedDirectory(Guid scriptId)
    {
      ScriptEditor.Model.ScriptDocument script_doc = ScriptEditor.Model.Documents.DocumentFromId(scriptId);
      if (script_doc == null)
        return;

      string fullPath = script_doc.FullPath;
      if (string.IsNullOrEmpty(fullPath))
        return;

      string scriptDir = System.IO.Path.GetDirectoryName(fullPath);
      if (string.IsNullOrEmpty(scriptDir))
        return;

      ScriptLastSavedOrOpenedDirectory = scriptDir;
    }
    #endregion

    #region DynamicCommand Saved Listener Handling

    /// <summary>
    /// Adds a Rhino command when a file under the user scripts folder is saved and its source is
    /// recognized as a command definition.
    /// </summary>
    private void OnScriptSaveEvent(Guid script_id)
    {
      ScriptEditor.Model.ScriptDocument script_doc = ScriptEditor.Model.Documents.DocumentFromId(script_id);
      if (script_doc == null)
        return;

      string full_script_path = script_doc.FullPath;
      if (string.IsNullOrEmpty(full_script_path)) // Return if this is an untitled document (not a file)
        return;

      // Check if this is a user script file
      var file = new FileInfo(full_script_path);
      // Prefix match on the folder, so files in subfolders of the scripts folder also count.
      if (!file.DirectoryName.StartsWith(UserScriptDirectory(), StringComparison.OrdinalIgnoreCase))
        return;

      // Process DynamicCommand
      string command_name;
      if (!DynamicCommand.IsCodeDefinition(script_doc.SourceCode, out command_name) || string.IsNullOrEmpty(command_name))
      {
        return;
      }

      // A new DynamicCommand is created only when no command with that name exists yet.
      if (!Command.IsCommand(command_name))
      {
        Guid id = Guid.NewGuid();
        DynamicCommand cmd = new DynamicCommand(this, id, command_name, full_script_path);
      }
    }
    #endregion

    #region Support for running a callback function when a python script is run

    /// <summary>
    /// Replaces any earlier callback; passing null clears it.
    /// </summary>
    public void SetCommandCompleteCallback(EventHandler<EventArgs> callback)
    {
      m_command_complete = callback;
    }

    /// <summary>
    /// Invokes the stored callback, if any, with this plug-in as sender and empty arguments.
    /// </summary>
    public void FireCommandCompleteCallback()
    {
      if (m_command_complete != null)
        m_command_complete(this, EventArgs.Empty);
    }

    #endregion

    #region RhinoscriptSyntax Literals

    /// <summary>
    /// Key used to lookup the last saved or last opened (python scripts) user preference
    /// </summary>
    const string c_script_last_saved_or_opened_dir_key = "ScriptLastSavedOrOpenedDir";

    #endregion
  }

  #region Supporting classes

  /// <summary>
  /// Script scope whose search paths are read from and written to the plug-in's SearchPaths, so
  /// they share one list and one stored setting.
  /// </summary>
  class PythonScriptWithEditor : RhinoPython.PythonScriptScope
  {
    readonly Intellisense m_intellisense;
    public PythonScriptWithEditor()
    {
      m_intellisense = new Intellisense(null);

      // required for now due to the search paths dispatcher call not having been set up.
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
        base.SetSearchPaths((IEnumerable<string>)IronPythonPlugIn.thePlugIn.SearchPaths);
    }

    /// <summary>
    /// Returns null, so this scope offers no editor control.
    /// </summary>
    public override object CreateTextEditorControl(string script, Action<string> helpcallback)
    {
      return null;
    }

    /// <summary>
    /// Variables are set on the intellisense scope, cast to Rhino's PythonScript, not on this
    /// scope.
    /// </summary>
    public override void SetIntellisenseVariable(string name, object value)
    {
      if (m_intellisense != null)
        ((Rhino.Runtime.PythonScript)m_intellisense.Scope).SetVariable(name, value);
    }

    /// <summary>
    /// Reads through the static plug-in instance, which must have been constructed first.
    /// </summary>
    protected override string[] GetSearchPaths()
    {
      return IronPythonPlugIn.thePlugIn.SearchPaths;
    }

    /// <summary>
    /// Writes go to the plug-in setter, which ignores null and persists only non-default paths.
    /// </summary>
    protected override void SetSearchPaths(string[] paths)
    {
      IronPythonPlugIn.thePlugIn.SearchPaths = paths;
    }
  }

  /// <summary>
  /// Node in a module tree: Children link downward and Parent upward, with Package naming the
  /// owning package.
  /// </summary>
  class ModuleItem
  {
    public ModuleItem Parent { get; set; }
    List<ModuleItem> m_Children = new List<ModuleItem>();
    public List<ModuleItem> Children { get { return m_Children; } set { m_Children = value; } }
    ModuleItemType m_Type;
    public ModuleItemType Type { get { return m_Type; } set { m_Type = value; } }
    string m_Path;
    public string Path { get { return m_Path; } set { m_Path = value; } }
    /// <summary>
    /// Packages and modules import their own Path; other items import their Parent's Path; with no
    /// parent the result is just "import ".
    /// </summary>
    public string BuildImportStatement()
    {
      string ret = "import ";
      if (m_Type == ModuleItemType.Package ||
        m_Type == ModuleItemType.Module)
      {
        ret += m_Path;
      }
      else if (Parent != null)
      {
        ret += Parent.Path;
      }
      return ret;
    }
    public string Name { get; set; }
    public string Doc { get; set; }

    public Package Package { get; set; }
    public void Add(ModuleItem item)
    {
      m_Children.Add(item);
    }
  }

  /// <summary>
  /// Base for module trees built by subclasses; Build fills the tree and State tracks progress.
  /// </summary>
  abstract class Package
  {
    string m_name;
    protected Dictionary<string, ModuleItem> m_items = new Dictionary<string, ModuleItem>();
    protected ModuleItem m_root;
    protected ModuleState m_State;

    private EventHandler<ModuleItemAddedEventArgs> m_item_added_ui_update_callback = null;
    /// <summary>
    /// Static name-to-package registry shared by all packages and filled by the constructor.
    /// </summary>
    static readonly System.Collections.Generic.Dictionary<string, Package> m_all_packages = new System.Collections.Generic.Dictionary<string, Package>();
    protected Package(string name)
    {
      m_name = name;
      // Indexer assignment means a later package with the same name replaces the earlier entry
      // instead of throwing.
      m_all_packages[m_name] = this;
    }
    public abstract void Build();
    public abstract string Doc(string moduleName);
    /// <summary>
    /// Returns null for an unknown name instead of throwing.
    /// </summary>
    public static Package FindPackageByName(string name)
    {
      if (!m_all_packages.ContainsKey(name))
        return null;
      return m_all_packages[name];
    }

    public void SetItemAddedCallback(EventHandler<ModuleItemAddedEventArgs> callback)
    {
      m_item_added_ui_update_callback = callback;
    }

    public string Name { get { return m_name; } set { m_name = value; } }
    public ModuleItem Root { get { return m_root; } set { m_root = value; } }

    /// <summary>
    /// Null or empty names, and names not in m_items, give null.
    /// </summary>
    public ModuleItem Find(string moduleName)
    {
      if (String.IsNullOrEmpty(moduleName))
        return null;
      if (m_items.ContainsKey(moduleName))
        return m_items[moduleName];
      return null;
    }
    public int Count
    {
      get
      {
        if (m_items == null)
          return 0;
        return m_items.Keys.Count;
      }
    }

    /// <summary>
    /// Attaches the child to the parent and raises the UI callback; it does not add the child to
    /// m_items, so Find and Count are unaffected.
    /// </summary>
    public void AddItem(ModuleItem parent, ModuleItem child)
    {
      if (parent == null || child == null)
        return;

      parent.Add(child);

      if (m_item_added_ui_update_callback != null)
        m_item_added_ui_update_callback(this, new ModuleItemAddedEventArgs(this, child));
    }

    /// <summary>
    /// True only in the Built state; IsBuilding checks Building, and any other state makes both
    /// false.
    /// </summary>
    public bool IsBuilt
    {
      get { return m_State == ModuleState.Built; }
    }

    public bool IsBuilding
    {
      get { return m_State == ModuleState.Building; }
    }

    public ModuleState State { get { return m_State; } set { m_State = value; } }
  }

  #endregion
}
