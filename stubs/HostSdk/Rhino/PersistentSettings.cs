// Stand-in for the host SDK's persistent settings: kept in memory for the session.
using System.Collections.Generic;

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

    /// <summary>The application's own settings.</summary>
    public static PersistentSettings RhinoAppSettings { get; } = new PersistentSettings();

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
  }
}
