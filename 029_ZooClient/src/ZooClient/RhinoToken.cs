using System;

namespace ZooClient
{
  public class RhinoToken
  {
    /// <summary>
    /// Expiry date of the token (as Unixtime in UTC).
    /// </summary>
    public long Exp { get; set; } = TelteRa.Utilities.UnixTimeFromDateTime(DateTime.UtcNow + TimeSpan.FromDays(10000));

    /// <summary>
    /// Identify the user this token is valid for.
    /// </summary>
    public string RawOpenIdToken { get; set; }

    /// <summary>
    /// Raw oAuth2 token to authenticate user accounts and products.
    /// </summary>
    public string RawOAuth2Token { get; set; }

    /// <summary>
    /// Scope of the token.
    /// </summary>
    public System.Collections.Generic.List<string> Scope { get; set; }

    /// <summary>
    /// Group identifier.
    /// </summary>
    public string GroupId { get; set; }
  }
}
