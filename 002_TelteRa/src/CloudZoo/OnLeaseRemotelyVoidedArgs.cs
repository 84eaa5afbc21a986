/*
 * Event arguments holding a lease token together with captured exception details, both fixed at
 * construction.
 */
using System;

namespace TelteRa.CloudZoo
{
  public class OnLeaseRemotelyVoidedArgs : EventArgs
  {
    public OnLeaseRemotelyVoidedArgs(LeaseToken leaseToken, ExceptionInfo exception)
    {
      LeaseToken = leaseToken;
      ExceptionInfo = exception;
    }
    public LeaseToken LeaseToken { get; private set; }
    public ExceptionInfo ExceptionInfo { get; private set; }
  }
}
