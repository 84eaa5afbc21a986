// Stand-in for the host SDK's account manager interface: what a library hands the host for sign-in (nothing here calls it).
namespace Rhino.Runtime.RhinoAccounts
{
  public interface IRhinoAccountsManager
  {
  }
}
