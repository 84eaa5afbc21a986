// Stand-in for the host SDK's OpenID Connect token interface (no member is called through it).
namespace Rhino.Runtime.RhinoAccounts
{
  public interface IOpenIDConnectToken
  {
  }
}
