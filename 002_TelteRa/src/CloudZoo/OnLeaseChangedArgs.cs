/*
 * Event arguments pairing a lease token with the OAuth2 and OpenID Connect tokens passed alongside
 * it. All three are fixed at construction and exposed through read-only properties.
 */
using System;
using TelteRa.RhinoAccounts;

namespace TelteRa.CloudZoo
{
  public class OnLeaseChangedArgs : EventArgs
  {
    public OnLeaseChangedArgs(LeaseToken leaseToken, OAuth2Token oauth2Token, OpenIDConnectToken openIdToken)
    {
      LeaseToken = leaseToken;
      OAuth2Token = oauth2Token;
      OpenIDToken = openIdToken;
    }
    public LeaseToken LeaseToken { get; private set; }
    public OAuth2Token OAuth2Token { get; private set; }
    public OpenIDConnectToken OpenIDToken { get; private set; }
  }
}
