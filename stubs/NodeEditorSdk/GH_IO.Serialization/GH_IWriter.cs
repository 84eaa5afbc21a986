// Stand-in for the node editor file format's writer interface: named values of a chunk a component writes into a saved definition.
using System;

namespace GH_IO.Serialization
{
  public interface GH_IWriter
  {
    void SetString(string name, string value);
    void SetBoolean(string name, bool value);
    void SetInt32(string name, int value);
    void SetInt64(string name, long value);
    GH_IWriter CreateChunk(string name, int index);
    void SetDouble(string name, double value);
    void SetSingle(string name, float value);
    void SetDrawingColor(string name, System.Drawing.Color value);
    void SetDecimal(string name, decimal value);
    void SetDate(string name, DateTime value);
    void SetString(string name, int index, string value);
    void SetDrawingPoint(string name, System.Drawing.Point value);
    GH_IWriter CreateChunk(string name);
    void SetPoint3D(string name, int index, GH_IO.Types.GH_Point3D value);
  }
}
