// Stand-in for the node editor's settings: values by key, kept in memory for the session.
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
  public class GH_SettingsServer
  {
    readonly SortedDictionary<string, object> m_values = new SortedDictionary<string, object>();

    public bool GetValue(string key, bool @default) => m_values.TryGetValue(key, out var v) && v is bool b ? b : @default;

    public void SetValue(string key, bool value) => m_values[key] = value;

    public GH_SettingsServer() { }

    /// <summary>A named settings file; the stand-in keeps it in memory for the session.</summary>
    public GH_SettingsServer(string name) { }

    public int GetValue(string key, int @default) => m_values.TryGetValue(key, out var v) && v is int i ? i : @default;

    public void SetValue(string key, int value) => m_values[key] = value;

    public string GetValue(string key, string @default) => m_values.TryGetValue(key, out var v) && v is string s ? s : @default;

    public void SetValue(string key, string value) => m_values[key] = value;

    /// <summary>An entry with no value (its name is what counts).</summary>
    public void SetValue(string key) => m_values[key] = null;

    public int Count => m_values.Count;

    public List<string> EntryNames() => m_values.Keys.ToList();

    /// <summary>The stand-in's settings live in memory: nothing to write.</summary>
    public void WritePersistentSettings() { }

    public IEnumerable<string> Keys => m_values.Keys.ToList();

    public override string ToString() => string.Join(", ", m_values.Select(p => $"{p.Key}={p.Value}"));
  }
}
