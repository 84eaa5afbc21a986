/*
 * Event arguments carrying only a lease token, which is set once in the constructor.
 */
using System;

namespace TelteRa.CloudZoo
{
  public class OnLeaseUpdateFailedArgs : EventArgs
  {
    public OnLeaseUpdateFailedArgs(LeaseToken leaseToken)
    {
      LeaseToken = leaseToken;
    }
    public LeaseToken LeaseToken { get; private set; }
  }
}
