// Stand-in for the host SDK's plug-in base: the host creates each plug-in class once and calls its load hook.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.PlugIns
{
  public abstract class PlugIn
  {
    internal static readonly List<PlugIn> Loaded = new List<PlugIn>();

    static readonly List<PlugIn> g_created = new List<PlugIn>();

    protected PlugIn() { g_created.Add(this); }

    /// <summary>
    /// The id of the plug-in known by that name: its assembly's name, or its class name less "PlugIn"
    /// (e.g. "IronPython" for IronPythonPlugIn); empty when there is none.
    /// </summary>
    public static Guid IdFromName(string pluginName) =>
      g_created.FirstOrDefault(p => string.Equals(p.Name, pluginName, StringComparison.OrdinalIgnoreCase) ||
        string.Equals(p.GetType().Name, pluginName + "PlugIn", StringComparison.OrdinalIgnoreCase))?.Id ?? Guid.Empty;

    /// <summary>The plug-ins the host has (those it created), by id, with their names.</summary>
    public static Dictionary<Guid, string> GetInstalledPlugIns() => g_created.GroupBy(p => p.Id).ToDictionary(g => g.Key, g => g.First().Name);

    /// <summary>Whether the host has the plug-in, whether it loaded, and whether it is load protected (none is here).</summary>
    public static bool PlugInExists(Guid id, out bool loaded, out bool loadProtected)
    {
      loaded = Loaded.Any(p => p.Id == id);
      loadProtected = false;
      return g_created.Any(p => p.Id == id);
    }

    /// <summary>The plug-in the host created with that id; null when there is none.</summary>
    public static PlugIn Find(Guid pluginId) => g_created.FirstOrDefault(p => p.Id == pluginId);

    /// <summary>The plug-in the host created from that assembly; null when there is none.</summary>
    public static PlugIn Find(System.Reflection.Assembly pluginAssembly) => g_created.FirstOrDefault(p => p.Assembly == pluginAssembly);

    /// <summary>The settings where the plug-in's windows keep their positions.</summary>
    public PersistentSettings WindowPositionSettings { get; } = new PersistentSettings();

    static readonly Dictionary<Guid, PersistentSettings> g_settings = new Dictionary<Guid, PersistentSettings>();

    /// <summary>The settings of the plug-in (or of the host, by its id: the application's own) with that id, kept for the session.</summary>
    public static PersistentSettings GetPluginSettings(Guid pluginId, bool createIfMissing) =>
      Find(pluginId)?.Settings ?? (pluginId == RhinoApp.CurrentRhinoId ? PersistentSettings.RhinoAppSettings
        : g_settings.TryGetValue(pluginId, out var settings) ? settings : g_settings[pluginId] = new PersistentSettings());

    /// <summary>The settings of the plug-in's command of that name (its Command.Settings).</summary>
    public PersistentSettings CommandSettings(string name) => Settings.Child(name);

    /// <summary>Raised when a document holds data of a plug-in the host does not have (this host reads no such data).</summary>
    public static event EventHandler<UnknownUserDataEventArgs> UnknownUserData;

    /// <summary>Loads a plug-in file as the host loads its parts; the host program sets it.</summary>
    internal static Func<string, Guid> LoadFile;

    /// <summary>Loads the plug-in file (a .NET assembly) and registers its plug-in and commands; false when it can't be loaded.</summary>
    public static bool LoadPlugIn(string path, out Guid plugInId)
    {
      plugInId = Guid.Empty;
      try
      {
        plugInId = LoadFile?.Invoke(path) ?? Guid.Empty;
        return plugInId != Guid.Empty;
      }
      catch (Exception e) when (e is BadImageFormatException || e is System.IO.IOException)
      {
        RhinoApp.WriteLine($"Unable to load plug-in {path}: {e.Message}");
        return false;
      }
    }

    /// <summary>The plug-in's own settings folder, made when asked: HostData/Plug-ins/&lt;name&gt;/settings beside the host program.</summary>
    public string SettingsDirectory
    {
      get
      {
        var folder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Plug-ins", Name, "settings");
        System.IO.Directory.CreateDirectory(folder);
        return folder;
      }
    }

    /// <summary>The plug-in's command classes are registered by the host; a plug-in adds run-time ones here.</summary>
    protected virtual void CreateCommands() { }

    /// <summary>The plug-in's commands registered with the host.</summary>
    public Commands.Command[] GetCommands() => Commands.Command.Registered.Values.Where(c => c.PlugIn == this).ToArray();

    /// <summary>Its assembly's GUID, as the host takes it: the assembly's Guid attribute, or one made from the assembly's name where it has none.</summary>
    public Guid Id => Assembly.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false).FirstOrDefault() is System.Runtime.InteropServices.GuidAttribute guid
      ? new Guid(guid.Value) : new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(Name)));

    public string Name => GetType().Assembly.GetName().Name;

    public System.Reflection.Assembly Assembly => GetType().Assembly;

    public PersistentSettings Settings { get; } = new PersistentSettings();

    protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

    internal LoadReturnCode Load(ref string errorMessage)
    {
      CreateCommands();
      return OnLoad(ref errorMessage);
    }

    protected virtual void OnShutdown() { }

    internal void Shutdown() => OnShutdown();

    /// <summary>The plug-in adds its pages to the host's options dialog.</summary>
    protected virtual void OptionsDialogPages(System.Collections.Generic.List<UI.OptionsDialogPage> pages) { }

    internal void AddOptionsDialogPages(System.Collections.Generic.List<UI.OptionsDialogPage> pages) => OptionsDialogPages(pages);

    /// <summary>Raised when the plug-in's settings are saved; this host keeps settings in memory and saves none.</summary>
    public event EventHandler<PersistentSettingsSavedEventArgs> SettingsSaved;

    public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

    protected virtual void ResetMessageBoxes() { }

    /// <summary>The object a plug-in hands to the host and to other plug-ins; null when it has none.</summary>
    public virtual object GetPlugInObject() => null;

    internal void ResetMessages() => ResetMessageBoxes();

    /// <summary>Whether the plug-in has data of its own to save with the document.</summary>
    protected virtual bool ShouldCallWriteDocument(FileIO.FileWriteOptions options) => false;

    protected virtual void WriteDocument(RhinoDoc doc, FileIO.BinaryArchiveWriter archive, FileIO.FileWriteOptions options) { }

    protected virtual void ReadDocument(RhinoDoc doc, FileIO.BinaryArchiveReader archive, FileIO.FileReadOptions options) { }

    internal bool CallShouldWriteDocument(FileIO.FileWriteOptions options) => ShouldCallWriteDocument(options);

    internal void CallWriteDocument(RhinoDoc doc, FileIO.BinaryArchiveWriter archive, FileIO.FileWriteOptions options) => WriteDocument(doc, archive, options);

    internal void CallReadDocument(RhinoDoc doc, FileIO.BinaryArchiveReader archive, FileIO.FileReadOptions options) => ReadDocument(doc, archive, options);
  }
}
