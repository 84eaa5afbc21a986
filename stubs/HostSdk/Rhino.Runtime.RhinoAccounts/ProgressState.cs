// Stand-in for the host SDK's sign-in progress states.
namespace Rhino.Runtime.RhinoAccounts
{
  public enum ProgressState
  {
    OpeningBrowser,
    AwaitingLogin,
    ReceivedRedirectCode,
    RedirectedCodeProcessed,
  }
}
