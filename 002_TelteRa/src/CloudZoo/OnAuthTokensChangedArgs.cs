/*
 * Event arguments carrying an OAuth2 token and an OpenID Connect token, both set once in the
 * constructor and read-only afterwards.
 */
using System;
using TelteRa.RhinoAccounts;

namespace TelteRa.CloudZoo
{
  public class OnAuthTokensChangedArgs : EventArgs
  {
    public OnAuthTokensChangedArgs(OAuth2Token oAuth2Token, OpenIDConnectToken openIdToken)
    {
      OAuth2Token = oAuth2Token;
      OpenIDToken = openIdToken;
    }
    public OAuth2Token OAuth2Token { get; private set; }
    public OpenIDConnectToken OpenIDToken { get; private set; }
  }
}
