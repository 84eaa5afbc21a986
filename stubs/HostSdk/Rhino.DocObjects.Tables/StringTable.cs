// Stand-in for the host SDK's document user text: keys with their values, in the order they were set.
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public class StringTable
  {
    readonly List<KeyValuePair<string, string>> m_strings = new List<KeyValuePair<string, string>>();

    internal StringTable() { }

    public int Count => m_strings.Count;

    public string GetKey(int i) => i >= 0 && i < m_strings.Count ? m_strings[i].Key : null;

    public string GetValue(int i) => i >= 0 && i < m_strings.Count ? m_strings[i].Value : null;

    public string GetValue(string key) => m_strings.Find(p => p.Key == key).Value;

    /// <summary>Keeps the value under the key (replacing one there); returns the value it replaced, or null.</summary>
    public string SetString(string key, string value)
    {
      var index = m_strings.FindIndex(p => p.Key == key);
      var old = index >= 0 ? m_strings[index].Value : null;
      if (index >= 0)
        m_strings[index] = new KeyValuePair<string, string>(key, value);
      else
        m_strings.Add(new KeyValuePair<string, string>(key, value));
      return old;
    }

    public void Delete(string key) => m_strings.RemoveAll(p => p.Key == key);

    /// <summary>A value of a section: kept under the key "section\\entry".</summary>
    public string GetValue(string section, string entry) => GetValue(section + "\\" + entry);

    public string SetString(string section, string entry, string value) => SetString(section + "\\" + entry, value);
  }
}
