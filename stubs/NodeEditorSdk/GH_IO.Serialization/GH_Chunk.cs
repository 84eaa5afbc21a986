// Stand-in for the node editor file format's chunk: named values kept in memory, readable and writable.
using System;
using System.Collections.Generic;

namespace GH_IO.Serialization
{
  public class GH_Chunk : GH_IWriter, GH_IReader
  {
    readonly Dictionary<string, object> m_items = new Dictionary<string, object>();

    public GH_Chunk(string name) { Name = name; }

    public string Name { get; }

    public void SetString(string name, string value) => m_items[name] = value;
    public void SetBoolean(string name, bool value) => m_items[name] = value;
    public void SetInt32(string name, int value) => m_items[name] = value;
    public void SetDecimal(string name, decimal value) => m_items[name] = value;
    public void SetDate(string name, DateTime value) => m_items[name] = value;

    public bool ItemExists(string name) => m_items.ContainsKey(name);

    T Get<T>(string name)
    {
      if (!m_items.TryGetValue(name, out var v) || !(v is T))
        throw new KeyNotFoundException($"No {typeof(T).Name} item named {name}");
      return (T)v;
    }

    public string GetString(string name) => Get<string>(name);
    public bool GetBoolean(string name) => Get<bool>(name);
    public int GetInt32(string name) => Get<int>(name);
    public decimal GetDecimal(string name) => Get<decimal>(name);
    public DateTime GetDate(string name) => Get<DateTime>(name);

    bool TryGet<T>(string name, ref T value)
    {
      if (m_items.TryGetValue(name, out var v) && v is T t)
      {
        value = t;
        return true;
      }
      return false;
    }

    public bool TryGetString(string name, ref string value) => TryGet(name, ref value);
    public bool TryGetBoolean(string name, ref bool value) => TryGet(name, ref value);
    public bool TryGetInt32(string name, ref int value) => TryGet(name, ref value);
  }
}
