// Stand-in for the node editor file format's loose chunk: named values (and nested chunks) in memory, written
// and read back as a saved definition's chunk is.
using System;
using System.Collections.Generic;

namespace GH_IO.Serialization
{
  public class GH_LooseChunk : GH_IReader, GH_IWriter
  {
    readonly Dictionary<string, object> m_items = new Dictionary<string, object>();
    readonly Dictionary<string, GH_LooseChunk> m_chunks = new Dictionary<string, GH_LooseChunk>();

    public GH_LooseChunk(string name)
    {
      Name = name;
    }

    public string Name { get; }

    public GH_Archive Archive => null;

    static string Key(string name, int index) => name + "(" + index + ")";

    T Get<T>(string name) => m_items.TryGetValue(name, out var value) ? (T)value : throw new KeyNotFoundException(name);

    bool TryGet<T>(string name, ref T value)
    {
      if (!(m_items.TryGetValue(name, out var item) && item is T typed))
        return false;
      value = typed;
      return true;
    }

    public bool ItemExists(string name) => m_items.ContainsKey(name);
    public string GetString(string name) => Get<string>(name);
    public string GetString(string name, int index) => Get<string>(Key(name, index));
    public bool GetBoolean(string name) => Get<bool>(name);
    public int GetInt32(string name) => Get<int>(name);
    public double GetDouble(string name) => Get<double>(name);
    public float GetSingle(string name) => Get<float>(name);
    public System.Drawing.Color GetDrawingColor(string name) => Get<System.Drawing.Color>(name);
    public System.Drawing.Point GetDrawingPoint(string name) => Get<System.Drawing.Point>(name);
    public decimal GetDecimal(string name) => Get<decimal>(name);
    public DateTime GetDate(string name) => Get<DateTime>(name);
    public bool TryGetString(string name, ref string value) => TryGet(name, ref value);
    public bool TryGetBoolean(string name, ref bool value) => TryGet(name, ref value);
    public bool TryGetInt32(string name, ref int value) => TryGet(name, ref value);
    public bool TryGetInt64(string name, ref long value) => TryGet(name, ref value);
    public GH_IReader FindChunk(string name, int index) => m_chunks.TryGetValue(Key(name, index), out var chunk) ? chunk : null;
    public bool ChunkExists(string name) => m_chunks.ContainsKey(name);
    public bool ChunkExists(string name, int index) => m_chunks.ContainsKey(Key(name, index));
    public GH_IReader FindChunk(string name) => m_chunks.TryGetValue(name, out var chunk) ? chunk : null;
    public GH_IO.Types.GH_Point3D GetPoint3D(string name, int index) => Get<GH_IO.Types.GH_Point3D>(Key(name, index));
    /// <summary>A loose chunk belongs to no archive that would collect reading messages.</summary>
    public void AddMessage(string message, GH_Message_Type type) { }

    public void SetString(string name, string value) => m_items[name] = value;
    public void SetString(string name, int index, string value) => m_items[Key(name, index)] = value;
    public void SetBoolean(string name, bool value) => m_items[name] = value;
    public void SetInt32(string name, int value) => m_items[name] = value;
    public void SetInt64(string name, long value) => m_items[name] = value;
    public void SetDouble(string name, double value) => m_items[name] = value;
    public void SetSingle(string name, float value) => m_items[name] = value;
    public void SetDrawingColor(string name, System.Drawing.Color value) => m_items[name] = value;
    public void SetDrawingPoint(string name, System.Drawing.Point value) => m_items[name] = value;
    public void SetDecimal(string name, decimal value) => m_items[name] = value;
    public void SetDate(string name, DateTime value) => m_items[name] = value;
    public void SetPoint3D(string name, int index, GH_IO.Types.GH_Point3D value) => m_items[Key(name, index)] = value;

    public GH_IWriter CreateChunk(string name)
    {
      var chunk = new GH_LooseChunk(name);
      m_chunks[name] = chunk;
      return chunk;
    }

    public GH_IWriter CreateChunk(string name, int index)
    {
      var chunk = new GH_LooseChunk(name);
      m_chunks[Key(name, index)] = chunk;
      return chunk;
    }
  }
}
