// Stand-in for the host SDK's account secret key: a fresh object per protected block; only the same object equals it.
namespace Rhino.Runtime.RhinoAccounts
{
  public sealed class SecretKey
  {
  }
}
