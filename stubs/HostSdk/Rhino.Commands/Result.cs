// Stand-in for the host SDK's command result.
namespace Rhino.Commands
{
  public enum Result
  {
    Success = 0,
    Cancel = 1,
    Nothing = 2,
    Failure = 3,
    UnknownCommand = 4,
    CancelModelessDialog = 5,
    ExitRhino = 0x0fffffff
  }
}
