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

    T Get<T>(string key, T defaultValue) => m_values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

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

    /// <summary>The application's own settings.</summary>
    public static PersistentSettings RhinoAppSettings { get; } = HostSettings();

    static PersistentSettings HostSettings()
    {
      var settings = new PersistentSettings();
      settings.AddChild("Options").AddChild("PackageManager").SetString("Sources", System.IO.Path.Combine(ApplicationSettings.FileSettings.LocalProfileDataFolder, "PackageSource"));
      return settings;
    }

    /// <summary>The child settings of that name; KeyNotFoundException when there is none.</summary>
    public PersistentSettings GetChild(string key) => m_children.TryGetValue(key, out var child) ? child : throw new KeyNotFoundException(key);

    public bool TryGetChild(string key, out PersistentSettings child) => m_children.TryGetValue(key, out child);

    public ICollection<string> ChildKeys => m_children.Keys;

    /// <summary>The keys of the values kept (not of the child settings).</summary>
    public ICollection<string> Keys => m_values.Where(v => !(v.Value is PersistentSettings)).Select(v => v.Key).ToList();

    /// <summary>The type of the value kept under the key.</summary>
    public bool TryGetSettingType(string key, out Type type)
    {
      type = m_values.TryGetValue(key, out var value) && !(value is PersistentSettings) ? value.GetType() : null;
      return type != null;
    }

    /// <summary>The value kept under the key, as text; KeyNotFoundException when there is none.</summary>
    public string GetString(string key) => m_values.TryGetValue(key, out var value) && !(value is PersistentSettings)
      ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : throw new KeyNotFoundException(key);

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
      var found = m_values.TryGetValue(key, out var v) && v is T;
      value = found ? (T)v : default(T);
      return found;
    }

    public bool TryGetBool(string key, out bool value) => TryGet(key, out value);

    public bool TryGetInteger(string key, out int value) => TryGet(key, out value);

    public bool TryGetString(string key, out string value) => TryGet(key, out value);

    public void DeleteItem(string key) => m_values.Remove(key);

    /// <summary>The settings kept under a key (a command's, in its plug-in's settings), made when first asked.</summary>
    internal PersistentSettings Child(string key) => Get<PersistentSettings>(key, null) ?? (PersistentSettings)(m_values[key] = new PersistentSettings());

    public void DeleteChild(string key) => m_children.Remove(key);

    /// <summary>Whether the host's settings editor leaves these settings out; this host has no settings editor.</summary>
    public bool HiddenFromUserInterface { get; set; }

    /// <summary>Marks one setting for the host's settings editor to leave out; this host has no settings editor.</summary>
    public void HideSettingFromUserInterface(string key) { }

    /// <summary>The plug-in's default for a key: no defaults are given to this host, so none.</summary>
    public bool TryGetDefault(string key, out int value) { value = 0; return false; }

    public bool TryGetDefault(string key, out bool value) { value = false; return false; }

    public bool TryGetDefault(string key, out string value) { value = null; return false; }

    public bool TryGetStringList(string key, out string[] value) => TryGet(key, out value);

    public bool TryGetGuid(string key, out System.Guid value) => TryGet(key, out value);

    public bool TryGetColor(string key, out System.Drawing.Color value) => TryGet(key, out value);
  }
}
