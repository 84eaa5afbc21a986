// Stand-in for the host SDK's reference to a file by its path.
namespace Rhino.FileIO
{
  public class FileReference
  {
    FileReference(string fullPath) { FullPath = fullPath; }

    public string FullPath { get; }

    public static FileReference CreateFromFullPath(string fullPath) => new FileReference(fullPath);
  }
}
