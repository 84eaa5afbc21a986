// Stand-in for the host SDK's modes of an archive file: read or written.
namespace Rhino.FileIO
{
  public enum BinaryArchiveMode
  {
    Unknown,
    Read,
    Write,
    Read3dm,
    Write3dm,
  }
}
