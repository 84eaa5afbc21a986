// Stand-in for the node editor's file reader interface: the items a component reads back from a saved definition.
namespace GH_IO.Serialization
{
  public interface GH_IReader
  {
    bool ItemExists(string name);
    bool GetBoolean(string item_name);
  }
}
