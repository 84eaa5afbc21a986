// Stand-in for the host SDK's dictionary of values kept with the document (by key; the renderer's own settings).
using System.Collections.Generic;

namespace Rhino.Collections
{
  public class ArchivableDictionary
  {
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    public bool TryGetInteger(string key, out int value) => TryGet(key, out value);

    public bool TryGetDouble(string key, out double value) => TryGet(key, out value);

    bool TryGet<T>(string key, out T value)
    {
      var found = m_values.TryGetValue(key, out var v) && v is T;
      value = found ? (T)v : default;
      return found;
    }
  }
}
