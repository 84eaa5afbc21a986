// Stand-in for the node editor's file writer interface: the items a component writes into a saved definition.
namespace GH_IO.Serialization
{
  public interface GH_IWriter
  {
    void SetBoolean(string item_name, bool item_value);
  }
}
