// Stand-in for the host SDK's persistent settings: kept in memory for the session. The application's own hold its
// options' defaults (Options/PackageManager/Sources: HostData/PackageSource beside the host, a folder of packages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino
{
  public class PersistentSettings
  {
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    readonly Dictionary<string, object> m_defaults = new Dictionary<string, object>();

    /// <summary>The stored value (a value kept as text, as the advanced settings grid writes it, read back as the asked type),
    /// or the default; the default asked for is remembered as the setting's default and type.</summary>
    T Get<T>(string key, T defaultValue)
    {
      m_defaults[key] = defaultValue;
      if (!m_values.TryGetValue(key, out var v))
        return defaultValue;
      if (v is T t)
        return t;
      if (typeof(T) == typeof(string) && !(v is PersistentSettings))
        return (T)(object)PersistentSettingsConverter.ToString(v);
      return v is string text && PersistentSettingsConverter.TryParse(text, typeof(T), out var parsed) ? (T)parsed : defaultValue;
    }

    readonly Dictionary<string, PersistentSettings> m_children = new Dictionary<string, PersistentSettings>();

    /// <summary>The child settings of that name, made when missing.</summary>
    public PersistentSettings AddChild(string key) => m_children.TryGetValue(key, out var child) ? child : m_children[key] = new PersistentSettings();

    public bool GetBool(string key, bool defaultValue) => Get(key, defaultValue);

    public void SetBool(string key, bool value) => m_values[key] = value;

    public int GetInteger(string key, int defaultValue) => Get(key, defaultValue);

    public void SetInteger(string key, int value) => m_values[key] = value;

    /// <summary>The stored value clamped to the limits, or the default.</summary>
    public int GetInteger(string key, int defaultValue, int lowerBound, int upperBound) => System.Math.Max(lowerBound, System.Math.Min(upperBound, GetInteger(key, defaultValue)));

    /// <summary>The stored value kept on the side of the bound it names (at or above a lower one), or the default.</summary>
    public int GetInteger(string key, int defaultValue, int bound, bool boundIsLower) =>
      boundIsLower ? System.Math.Max(bound, GetInteger(key, defaultValue)) : System.Math.Min(bound, GetInteger(key, defaultValue));

    public T GetEnumValue<T>(string key, T defaultValue) where T : struct => Get(key, defaultValue);

    public void SetEnumValue<T>(string key, T value) where T : struct => m_values[key] = value;

    /// <summary>Set when the settings are to be reset at the next start: they are not written at exit (settings here are
    /// never written: each start begins with the defaults).</summary>
    internal bool ResettingDontWrite { get; set; }

    /// <summary>The application's own settings.</summary>
    public static PersistentSettings RhinoAppSettings { get; } = HostSettings();

    static PersistentSettings HostSettings()
    {
      var settings = new PersistentSettings();
      settings.AddChild("Options").AddChild("PackageManager").SetString("Sources", System.IO.Path.Combine(ApplicationSettings.FileSettings.LocalProfileDataFolder, "PackageSource"));
      return settings;
    }

    /// <summary>The type of the value kept under the key.</summary>
    public bool TryGetSettingType(string key, out Type type)
    {
      type = m_values.TryGetValue(key, out var value) && !(value is PersistentSettings) ? value.GetType() : null;
      return type != null;
    }

    public string[] GetStringList(string key, string[] defaultValue) => Get(key, defaultValue);

    public void SetStringList(string key, string[] value) => m_values[key] = value;

    public KeyValuePair<string, string>[] GetStringDictionary(string key, KeyValuePair<string, string>[] defaultValue) => Get(key, defaultValue);

    public void SetStringDictionary(string key, KeyValuePair<string, string>[] value) => m_values[key] = value;

    public System.Drawing.Color GetColor(string key, System.Drawing.Color defaultValue) => Get(key, defaultValue);

    public void SetColor(string key, System.Drawing.Color value) => m_values[key] = value;

    public System.Drawing.Size GetSize(string key, System.Drawing.Size defaultValue) => Get(key, defaultValue);

    public void SetSize(string key, System.Drawing.Size value) => m_values[key] = value;

    public System.Drawing.Point GetPoint(string key, System.Drawing.Point defaultValue) => Get(key, defaultValue);

    public void SetPoint(string key, System.Drawing.Point value) => m_values[key] = value;

    public System.Drawing.Rectangle GetRectangle(string key, System.Drawing.Rectangle defaultValue) => Get(key, defaultValue);

    public void SetRectangle(string key, System.Drawing.Rectangle value) => m_values[key] = value;

    public Guid GetGuid(string key, Guid defaultValue) => Get(key, defaultValue);

    public void SetGuid(string key, Guid value) => m_values[key] = value;

    public double GetDouble(string key, double defaultValue) => Get(key, defaultValue);

    public void SetDouble(string key, double value) => m_values[key] = value;

    public Geometry.Point3d GetPoint3d(string key, Geometry.Point3d defaultValue) => Get(key, defaultValue);

    public void SetPoint3d(string key, Geometry.Point3d value) => m_values[key] = value;

    public string GetString(string key, string defaultValue) => Get(key, defaultValue);

    public void SetString(string key, string value) => m_values[key] = value;

    bool TryGet<T>(string key, out T value)
    {
      value = default(T);
      if (!m_values.TryGetValue(key, out var v) || v is PersistentSettings)
        return false;
      if (v is T t)
      {
        value = t;
        return true;
      }
      if (typeof(T) == typeof(string))
      {
        value = (T)(object)PersistentSettingsConverter.ToString(v);
        return true;
      }
      if (!(v is string text) || !PersistentSettingsConverter.TryParse(text, typeof(T), out var parsed))
        return false;
      value = (T)parsed;
      return true;
    }

    public bool TryGetBool(string key, out bool value) => TryGet(key, out value);

    public bool TryGetInteger(string key, out int value) => TryGet(key, out value);

    /// <summary>The value as text, whatever its type (the form the advanced settings grid shows and edits).</summary>
    public bool TryGetString(string key, out string value) => TryGet(key, out value);

    /// <summary>The value as text (the default's when only read with a default); a key of neither throws, as the host's does.</summary>
    public string GetString(string key) => TryGetString(key, out var value) ? value
      : m_defaults.TryGetValue(key, out var d) && !(d is PersistentSettings) ? PersistentSettingsConverter.ToString(d) : throw new KeyNotFoundException(key);

    /// <summary>The keys of the values kept here and of those read with a default (not of child settings).</summary>
    public ICollection<string> Keys => m_values.Where(kv => !(kv.Value is PersistentSettings)).Select(kv => kv.Key)
      .Union(m_defaults.Where(kv => !(kv.Value is PersistentSettings) && !(m_values.TryGetValue(kv.Key, out var v) && v is PersistentSettings)).Select(kv => kv.Key)).ToList();

    /// <summary>The keys of the child settings.</summary>
    public ICollection<string> ChildKeys => m_children.Keys.Concat(m_values.Where(kv => kv.Value is PersistentSettings).Select(kv => kv.Key)).ToList();

    public bool TryGetChild(string key, out PersistentSettings value)
    {
      value = m_children.TryGetValue(key, out var child) ? child : m_values.TryGetValue(key, out var v) ? v as PersistentSettings : null;
      return value != null;
    }

    public PersistentSettings GetChild(string key) => TryGetChild(key, out var child) ? child : throw new KeyNotFoundException(key);


    /// <summary>The type of the default the setting was last read with, else of its stored value.</summary>
    public Type GetSettingType(string key) =>
      m_defaults.TryGetValue(key, out var d) && d != null ? d.GetType() : m_values.TryGetValue(key, out var v) ? v?.GetType() : null;

    /// <summary>No setting is read-only here: the host's read-only settings come from its own registry of defaults.</summary>
    public bool GetSettingIsReadOnly(string key) => false;

    /// <summary>Whether the setting was marked for the settings editor to leave out.</summary>
    public bool GetSettingIsHiddenFromUserInterface(string key) => m_hidden.Contains(key);

    readonly HashSet<string> m_hidden = new HashSet<string>();

    /// <summary>The default the setting was last read with, as text.</summary>
    public bool TryGetDefault(string key, out string value)
    {
      var found = m_defaults.TryGetValue(key, out var d);
      value = found ? PersistentSettingsConverter.ToString(d) : null;
      return found;
    }

    /// <summary>The default the setting was last read with, when it was one of that type.</summary>
    public bool TryGetDefault(string key, out int value)
    {
      var found = m_defaults.TryGetValue(key, out var d) && d is int;
      value = found ? (int)d : 0;
      return found;
    }

    public bool TryGetDefault(string key, out bool value)
    {
      var found = m_defaults.TryGetValue(key, out var d) && d is bool;
      value = found && (bool)d;
      return found;
    }

    public void DeleteItem(string key) => m_values.Remove(key);

    /// <summary>The settings of the plug-in (or of the host, by its id).</summary>
    public static PersistentSettings FromPlugInId(Guid pluginId) => PlugIns.PlugIn.GetPluginSettings(pluginId, false);

    public uint GetUnsignedInteger(string key, uint defaultValue) => Get(key, defaultValue);

    public void SetUnsignedInteger(string key, uint value) => m_values[key] = value;


    /// <summary>The settings kept under a key (a command's, in its plug-in's settings), made when first asked.</summary>
    internal PersistentSettings Child(string key) => Get<PersistentSettings>(key, null) ?? (PersistentSettings)(m_values[key] = new PersistentSettings());

    public void DeleteChild(string key) => m_children.Remove(key);

    /// <summary>Whether the host's settings editor leaves these settings out; this host has no settings editor.</summary>
    public bool HiddenFromUserInterface { get; set; }

    /// <summary>Marks one setting for the host's settings editor (the advanced settings grid) to leave out.</summary>
    public void HideSettingFromUserInterface(string key) => m_hidden.Add(key);

    public bool TryGetStringList(string key, out string[] value) => TryGet(key, out value);

    public bool TryGetGuid(string key, out System.Guid value) => TryGet(key, out value);

    public bool TryGetColor(string key, out System.Drawing.Color value) => TryGet(key, out value);
  }
}
