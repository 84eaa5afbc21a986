// Stand-in for the update-service client's caller: the user the request is made for.
namespace TelteRaUpdateClient
{
  public class CallerId
  {
    CallerId(string user) { User = user; }

    public string User { get; }

    public static CallerId ForCurrentUser() => new CallerId(System.Environment.UserName);
  }
}
