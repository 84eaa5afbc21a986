// Stand-in for the host SDK's OAuth2 access token interface (no member is called through it).
namespace Rhino.Runtime.RhinoAccounts
{
  public interface IOAuth2Token
  {
  }
}
