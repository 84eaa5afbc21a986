// Stand-in for the host SDK's exception for a sign-in as another account than the one signed in.
using System;

namespace Rhino.Runtime.RhinoAccounts
{
  public class RhinoAccountsAuthTokenMismatchException : Exception
  {
    public RhinoAccountsAuthTokenMismatchException(string currentAccount, string newAccount, Exception innerException = null)
      : base($"You are signed in as {currentAccount}; the sign-in as {newAccount} was refused.", innerException)
    {
    }

    public RhinoAccountsAuthTokenMismatchException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
