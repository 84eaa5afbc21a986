// Stand-in for the host SDK's options the host hands to a file import.
namespace Rhino.FileIO
{
  public class FileReadOptions
  {
    public bool BatchMode { get; set; }
    public bool ImportMode { get; set; }
    public bool OpenMode { get; set; }

    public bool InsertMode { get; set; }
  }
}
