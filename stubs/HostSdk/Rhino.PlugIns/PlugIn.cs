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

    /// <summary>Loads the plug-in file (a .NET assembly) and registers its plug-in and commands; an error when it can't be loaded.</summary>
    public static LoadPlugInResult LoadPlugIn(string path, out Guid plugInId)
    {
      plugInId = Guid.Empty;
      try
      {
        plugInId = LoadFile?.Invoke(path) ?? Guid.Empty;
        return plugInId != Guid.Empty ? LoadPlugInResult.Success : LoadPlugInResult.ErrorUnknown;
      }
      catch (Exception e) when (e is BadImageFormatException || e is System.IO.IOException)
      {
        RhinoApp.WriteLine($"Unable to load plug-in {path}: {e.Message}");
        return LoadPlugInResult.ErrorUnknown;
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

    public static string[] GetInstalledPlugInNames() => GetInstalledPlugIns().Values.ToArray();

    /// <summary>What the host knows of the plug-in with that id; null when it has none.</summary>
    public static PlugInInfo GetPlugInInfo(Guid pluginId) => Find(pluginId) is PlugIn plugIn ? new PlugInInfo(plugIn) : null;

    static readonly HashSet<Guid> g_load_protected = new HashSet<Guid>();

    /// <summary>Keeps whether the plug-in loads (true) or is kept from loading at the next start (false).</summary>
    public static void SetLoadProtection(Guid pluginId, bool loadSilently)
    {
      if (loadSilently)
        g_load_protected.Remove(pluginId);
      else
        g_load_protected.Add(pluginId);
    }

    /// <summary>Whether the plug-in is kept from loading; false for a plug-in the host does not have.</summary>
    public static bool GetLoadProtection(Guid pluginId, out bool loadSilently)
    {
      loadSilently = !g_load_protected.Contains(pluginId);
      return Find(pluginId) != null;
    }

    internal static bool IsLoadProtected(Guid pluginId) => g_load_protected.Contains(pluginId);

    /// <summary>Loads the plug-in with that id: true when it is loaded (the host loads its plug-ins at start).</summary>
    public static bool LoadPlugIn(Guid pluginId, bool loadQuietly, bool forceLoad) => Loaded.Any(p => p.Id == pluginId);

    /// <summary>The plug-in adds its pages to the host's document properties dialog.</summary>
    protected virtual void DocumentPropertiesDialogPages(RhinoDoc doc, System.Collections.Generic.List<UI.OptionsDialogPage> pages) { }

    internal void AddDocumentPropertiesDialogPages(RhinoDoc doc, System.Collections.Generic.List<UI.OptionsDialogPage> pages) => DocumentPropertiesDialogPages(doc, pages);

    /// <summary>The plug-in adds its pages to the host's object properties panel.</summary>
    protected virtual void ObjectPropertiesPages(UI.ObjectPropertiesPageCollection collection) { }

    internal void AddObjectPropertiesPages(UI.ObjectPropertiesPageCollection collection) => ObjectPropertiesPages(collection);

    internal void Shutdown() => OnShutdown();

    /// <summary>The plug-in adds its pages to the host's options dialog.</summary>
    protected virtual void OptionsDialogPages(System.Collections.Generic.List<UI.OptionsDialogPage> pages) { }

    internal void AddOptionsDialogPages(System.Collections.Generic.List<UI.OptionsDialogPage> pages) => OptionsDialogPages(pages);

    /// <summary>Raised when the plug-in's settings are saved; this host keeps settings in memory and saves none.</summary>
    public event EventHandler<PersistentSettingsSavedEventArgs> SettingsSaved;

    /// <summary>Writes the settings waiting to be saved; this host keeps settings in memory, so none wait.</summary>
    public static void FlushSettingsSavedQueue() { }

    /// <summary>Tells each loaded plug-in its settings were saved (by this host), so it can read them again.</summary>
    public static void RaiseOnPlugInSettingsSavedEvent()
    {
      foreach (var plugIn in Loaded.ToList())
        plugIn.SettingsSaved?.Invoke(plugIn, new PersistentSettingsSavedEventArgs(plugIn.Settings, true));
    }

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


    public static Rhino.PlugIns.PlugInInfo GetPlugInInfo(object key) => default;

    /// <summary>The loaded plug-in with that id; null when none is.</summary>
    public static PlugIn GetLoadedPlugIn(Guid id) => Find(id);
  }
}
