// Stand-in for the node editor file format's message kind: how bad a problem met while reading a definition is.
namespace GH_IO.Serialization
{
  public enum GH_Message_Type
  {
    error,
  }
}
