// Stand-in for the node editor file format's chunk: a named, indexed node of a saved definition with its items
// and child chunks, kept in memory (definition files can't be read or written here).
using System.Collections.Generic;

namespace GH_IO.Serialization
{
  public class GH_Chunk
  {
    readonly Dictionary<string, object> m_items = new Dictionary<string, object>();
    readonly List<GH_Chunk> m_chunks = new List<GH_Chunk>();

    public GH_Chunk(string name, int index) { Name = name; Index = index; }

    public string Name { get; }

    public int Index { get; }

    public GH_Chunk CreateChunk(string name) => CreateChunk(name, 0);

    public GH_Chunk CreateChunk(string name, int index)
    {
      var chunk = new GH_Chunk(name, index);
      m_chunks.Add(chunk);
      return chunk;
    }

    public void SetInt32(string name, int value) => m_items[name] = value;

    public void SetString(string name, string value) => m_items[name] = value;

    public void SetBoolean(string name, bool value) => m_items[name] = value;
  }
}
