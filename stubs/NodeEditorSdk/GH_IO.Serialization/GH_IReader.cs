// Stand-in for the node editor file format's reader interface: named values of a chunk a component reads back from a saved definition.
using System;

namespace GH_IO.Serialization
{
  public interface GH_IReader
  {
    bool ItemExists(string name);
    bool ChunkExists(string name, int index);
    string GetString(string name);
    bool GetBoolean(string name);
    int GetInt32(string name);
    double GetDouble(string name);
    float GetSingle(string name);
    System.Drawing.Color GetDrawingColor(string name);
    decimal GetDecimal(string name);
    DateTime GetDate(string name);
    bool TryGetString(string name, ref string value);
    bool TryGetBoolean(string name, ref bool value);
    bool TryGetInt32(string name, ref int value);
    bool TryGetInt64(string name, ref long value);
    GH_IReader FindChunk(string name, int index);
    string GetString(string name, int index);
    System.Drawing.Point GetDrawingPoint(string name);
    bool ChunkExists(string name);
    GH_IReader FindChunk(string name);
    GH_Archive Archive { get; }
    GH_IO.Types.GH_Point3D GetPoint3D(string name, int index);
    void AddMessage(string message, GH_Message_Type type);
  }
}
