/*
 * Holds a script's user code, extra code and assembly reference paths, and saves and loads them
 * through Grasshopper's archive reader and writer.
 */
using System.Collections.Generic;
using GH_IO;
using GH_IO.Serialization;

namespace ScriptComponents.Legacy
{
	public class ScriptUserData : GH_ISerializable
	{
    public string _source;
    public string _extra;

    public List<string> _references = new List<string>();

    public bool Write(GH_IWriter writer)
    {
      // Empty strings are not written. Read then turns the missing items back into empty strings.
      if (!string.IsNullOrEmpty(_source)) writer.SetString("ScriptSource", _source);
      if (!string.IsNullOrEmpty(_extra)) writer.SetString("AdditionalSource", _extra);

      // The count is written first because Read needs it to know how many indexed "Reference"
      // items to fetch.
      writer.SetInt32("ReferenceCount", _references.Count);
      for (int i = 0; i <= _references.Count - 1; i++)
        writer.SetString("Reference", i, _references[i]);

      return true;
    }
    public bool Read(GH_IReader reader)
    {
      // When there is no "ScriptSource" item, Read falls back to the "Source" string inside a
      // "UserCode" chunk.
      if (reader.ItemExists("ScriptSource"))
        _source = reader.GetString("ScriptSource");
      else if (reader.ChunkExists("UserCode"))
        _source = reader.FindChunk("UserCode").GetString("Source");
      else
        _source = string.Empty;

      if (reader.ItemExists("AdditionalSource"))
        _extra = reader.GetString("AdditionalSource");
      else
        _extra = string.Empty;

      // The list is cleared first, so reading into an existing object replaces its references
      // instead of adding to them.
      _references.Clear();
      if (reader.ItemExists("ReferenceCount"))
      {
        int count = reader.GetInt32("ReferenceCount");
        for (int i = 0; i <= count - 1; i++)
          _references.Add(reader.GetString("Reference", i));
      }
      return true;
    }
  }
}
