// Stand-in for the host SDK's sign-in progress report: a state, its text and the caller's metadata (such as the sign-in address).
using System.Collections.Generic;

namespace Rhino.Runtime.RhinoAccounts
{
  public class RhinoAccoountsProgressInfo
  {
    public RhinoAccoountsProgressInfo(ProgressState state, Dictionary<object, object> metadata = null)
    {
      State = state;
      Metadata = metadata ?? new Dictionary<object, object>();
    }

    public ProgressState State { get; }

    public Dictionary<object, object> Metadata { get; }

    public string Description
    {
      get
      {
        switch (State)
        {
          case ProgressState.OpeningBrowser: return "Opening your web browser to log in...";
          case ProgressState.AwaitingLogin: return "Your web browser opened to log in. Waiting for you to log in...";
          case ProgressState.ReceivedRedirectCode: return "Logging in...";
          default: return "Finishing...";
        }
      }
    }
  }
}
