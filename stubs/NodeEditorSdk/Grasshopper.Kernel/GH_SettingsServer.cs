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

    public IEnumerable<string> Keys => m_values.Keys.ToList();

    public override string ToString() => string.Join(", ", m_values.Select(p => $"{p.Key}={p.Value}"));
  }
}
