// Stand-in for the node editor file format's interface of objects that write and read themselves.
using GH_IO.Serialization;

namespace GH_IO
{
  public interface GH_ISerializable
  {
    bool Write(GH_IWriter writer);
    bool Read(GH_IReader reader);
  }
}
