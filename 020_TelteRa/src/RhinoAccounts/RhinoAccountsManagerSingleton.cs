/*
 * Exposes the internal Rhino accounts manager through the public IRhinoAccountsManager interface
 * by forwarding each call. Tuples of concrete token types are rebuilt as tuples of the token
 * interfaces. Token arguments are cast back to the concrete OpenIDConnectToken and OAuth2Token
 * types before being forwarded.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Rhino;
using Rhino.Runtime;
using Rhino.Runtime.RhinoAccounts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace TelteRa.RhinoAccounts
{
  internal class UserIds
  {
    public string UserDeviceId { get; set; }
    public string DeviceId { get; set; }
    public string RhinoAccountId { get; set; }
    public List<string> Emails { get; set; }
  }

  public class RhinoAccountsManagerSingleton : IRhinoAccountsManager
  {
    /// <summary>
    /// The secret key is handed straight to the internal manager; this class adds no checks of its
    /// own.
    /// </summary>
    public void ExecuteProtectedCode(Action<SecretKey> protectedCode) => InternalRhinoAccountsManager.ExecuteProtectedCode(protectedCode);
    public Task ExecuteProtectedCodeAsync(Func<Rhino.Runtime.RhinoAccounts.SecretKey, Task> protectedCode) => InternalRhinoAccountsManager.ExecuteProtectedCodeAsync(protectedCode);
    public async Task<Tuple<IOpenIDConnectToken, IOAuth2Token>> GetAuthTokensAsync(string clientId, string clientSecret, SecretKey secretKey, CancellationToken cancellationToken)
    {
      var resultTuple = await InternalRhinoAccountsManager.GetAuthTokensAsync(clientId, clientSecret, secretKey, cancellationToken).ConfigureAwait(false);
      // Tuple<T1,T2> is not covariant, so a new tuple typed with the interfaces is built from the
      // concrete results.
      return Tuple.Create<IOpenIDConnectToken, IOAuth2Token>(resultTuple.Item1, resultTuple.Item2);
    }

    public async Task<Tuple<IOpenIDConnectToken, IOAuth2Token>> GetAuthTokensAsync(string clientId, string clientSecret, IEnumerable<string> scope, string prompt, int? maxAge, bool showUI, IProgress<RhinoAccoountsProgressInfo> progress, SecretKey secretKey, CancellationToken cancellationToken)
    {
      var resultTuple = await InternalRhinoAccountsManager.GetAuthTokensAsync(clientId, clientSecret, scope, prompt, maxAge, showUI, progress, secretKey, cancellationToken).ConfigureAwait(false);
      return Tuple.Create<IOpenIDConnectToken, IOAuth2Token>(resultTuple.Item1, resultTuple.Item2);
    }

    /// <summary>
    /// The cast throws InvalidCastException for any IOAuth2Token implementation other than
    /// OAuth2Token.
    /// </summary>
    public Task RevokeAuthTokenAsync(IOAuth2Token oauth2Token, SecretKey secretKey, CancellationToken cancellationToken) => InternalRhinoAccountsManager.RevokeAuthTokenAsync((OAuth2Token)oauth2Token, secretKey, cancellationToken);
    public Tuple<IOpenIDConnectToken, IOAuth2Token> TryGetAuthTokens(string clientId, SecretKey secretKey)
    {
      var resultTuple = InternalRhinoAccountsManager.TryGetAuthTokens(clientId, secretKey);
      // A null from the internal manager is passed through as null instead of being wrapped in a
      // tuple.
      if (resultTuple == null)
        return null;

      return Tuple.Create<IOpenIDConnectToken, IOAuth2Token>(resultTuple.Item1, resultTuple.Item2);
    }

    public Tuple<IOpenIDConnectToken, IOAuth2Token> TryGetAuthTokens(string clientId, IEnumerable<string> scope, SecretKey secretKey)
    {
      var resultTuple = InternalRhinoAccountsManager.TryGetAuthTokens(clientId, scope, secretKey);
      if (resultTuple == null)
        return null;

      return Tuple.Create<IOpenIDConnectToken, IOAuth2Token>(resultTuple.Item1, resultTuple.Item2);
    }

    /// <summary>
    /// Both token arguments are cast to their concrete types, so other implementations of the
    /// interfaces throw InvalidCastException here.
    /// </summary>
    public async Task<IOpenIDConnectToken> UpdateOpenIDConnectTokenAsync(IOpenIDConnectToken currentToken, IOAuth2Token oauth2Token, SecretKey secretKey, CancellationToken cancellationToken) => await InternalRhinoAccountsManager.UpdateOpenIDConnectTokenAsync((OpenIDConnectToken)currentToken, (OAuth2Token)oauth2Token, secretKey, cancellationToken);
  }
}
