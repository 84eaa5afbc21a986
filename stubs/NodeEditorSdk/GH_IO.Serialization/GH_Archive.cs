// Stand-in for the node editor file format's archive: the file a chunk was read from, when it came from a file.
namespace GH_IO.Serialization
{
  public class GH_Archive
  {
    public string Path { get; set; }

    public bool IsPath => !string.IsNullOrEmpty(Path);
  }
}
