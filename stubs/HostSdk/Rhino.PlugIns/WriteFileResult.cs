// Stand-in for the host SDK's export result.
namespace Rhino.PlugIns
{
  public enum WriteFileResult
  {
    Cancel = -1,
    Failure = 0,
    Success = 1
  }
}
