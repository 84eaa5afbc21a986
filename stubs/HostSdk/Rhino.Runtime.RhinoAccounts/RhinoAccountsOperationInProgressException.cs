// Stand-in for the host SDK's exception for a sign-in operation started while another one runs.
using System;
using System.Reflection;

namespace Rhino.Runtime.RhinoAccounts
{
  public class RhinoAccountsOperationInProgressException : Exception
  {
    public RhinoAccountsOperationInProgressException(Assembly assemblyInProgress, Exception innerException)
      : base($"An account operation of {assemblyInProgress?.GetName().Name} is in progress.", innerException)
    {
    }
  }
}
