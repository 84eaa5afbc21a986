// Stand-in for the host SDK's options of writing a model file.
namespace Rhino.FileIO
{
  public class File3dmWriteOptions
  {
  }
}
