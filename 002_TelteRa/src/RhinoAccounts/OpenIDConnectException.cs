using System;
using RhinoAccounts = TelteRa.RhinoAccounts;
using Localization = Rhino.UI.Localization;

namespace TelteRa.RhinoAccounts
{
  /// <summary>
  /// This is the most general exception for encapsulating an OpenID Connect error. This
  /// <c>Exception</c> is always raised under exceptional circumstances and cannot be
  /// prevented by the developer using this library. In the case the user has entered
  /// incorrect login credentials in the browser, has closed Rhino before finishing
  /// authentication, or other user error, the library throws a
  /// <c>TelteRaAccounts.OpenIDConnectNoAuthException</c> instead.
  /// </summary>
  [Serializable]
  public class RhinoAccountsException : Exception
  {
    public RhinoAccountsException(string message, Exception innerException = null)
      : base(message, innerException)
    { }

    /// <summary>
    /// The number passed with each message is its localization string id, kept distinct per
    /// message.
    /// </summary>
    public RhinoAccountsException(Exception innerException = null)
      : this(Localization.LocalizeString("An error occurred while trying to authenticate with Rhino Accounts.", 8), innerException)
    { }
  }

  /// <summary>
  /// Indicates an error occurred while trying to set up a listener to listen for the
  /// server's response.
  /// </summary>
  [Serializable]
  public class RhinoAccountsCannotListenException : RhinoAccountsException
  {
    public RhinoAccountsCannotListenException(string message, Exception innerException = null)
      : base(message, innerException)
    { }

    public RhinoAccountsCannotListenException(Exception innerException = null)
      : this(Localization.LocalizeString("An error occurred while trying to listen for a request from Rhino Accounts. Please ensure your device's firewall allows Rhino to listen for requests.", 9), innerException)
    { }
  }
  /// <summary>
  /// Indicates an error with proxying the response to a browser.
  /// </summary>
  [Serializable]
  public class RhinoAccountsProxyException : RhinoAccountsException
  {
    public RhinoAccountsProxyException(string message, Exception innerException = null)
      : base(message, innerException)
    { }

    public RhinoAccountsProxyException(Exception innerException = null)
      : this(Localization.LocalizeString("An error occurred while trying to listen for a request from Rhino Accounts. Please ensure your proxy is not used for local addresses.", 15), innerException)
    { }
  }

  [Serializable]
  public class RhinoAccountsInvalidStateException : RhinoAccountsException
  {
    public RhinoAccountsInvalidStateException(string message, Exception innerException = null)
      : base(message, innerException)
    { }

    public RhinoAccountsInvalidStateException(Exception innerException = null)
      : this(Localization.LocalizeString("The response from Rhino Accounts contains an invalid state.", 10), innerException)
    { }
  }

  /// <summary>
  /// Indicates that there was a connection issue in reaching Rhino Accounts.
  /// </summary>
  [Serializable]
  public class RhinoAccountsServerNotReachableException : RhinoAccountsException
  {
    public RhinoAccountsServerNotReachableException(string message, Exception innerException = null)
      : base(message, innerException)
    { }

    /// <summary>
    /// With an inner exception the message names its innermost cause, e.g. the base socket error
    /// text.
    /// </summary>
    public RhinoAccountsServerNotReachableException(Exception innerException = null)
      : this(innerException==null ? Localization.LocalizeString("The Rhino Accounts server could not be reached. Please make sure you are connected to the internet.", 11) : string.Format(Localization.LocalizeString("The Rhino Accounts server could not be reached ({0}). Please make sure you are connected to the internet.", 27), innerException.GetBaseException().Message), innerException)
    { }
  }

  /// <summary>
  /// Raised when there is an issue with an OAuth2 access token or an OpenID Connect ID token.
  /// </summary>
  [Serializable]
  public class RhinoAccountsInvalidTokenException : RhinoAccountsException
  {
    public RhinoAccountsInvalidTokenException(string message, Exception innerException = null)
      : base(message, innerException)
    { }

    public RhinoAccountsInvalidTokenException(Exception innerException = null)
      : this(Localization.LocalizeString("The tokens issued by Rhino Accounts are invalid or malformed.", 12), innerException)
    { }
  }

  [Serializable]
  public class RhinoAccountsInvalidResponseException : RhinoAccountsException
  {
    public RhinoAccountsInvalidResponseException(string message, Exception innerException = null)
      : base(message, innerException)
    { }

    public RhinoAccountsInvalidResponseException(Exception innerException = null)
      : this(Localization.LocalizeString("The response issued by Rhino Accounts is malformed.", 13), innerException)
    { }
  }

  [Serializable]
  public class RhinoAccountsServerException : RhinoAccountsException
  {
    /// <summary>
    /// Builds a server exception from a JSON error body, using "error_description" as the message
    /// when present and copying every field into Data.
    /// </summary>
    public static RhinoAccountsServerException FromRawResponse(string rawJSONResponse)
    {
      RhinoAccountsServerException ret;
      try
      {
        var obj = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(rawJSONResponse);
        // A "null" body deserializes to null and is handled like malformed JSON.
        if (obj == null)
          throw new Newtonsoft.Json.JsonException("Response is null");
        if (obj.ContainsKey("error_description"))
          ret = new RhinoAccountsServerException(obj["error_description"].ToString());
        else
          ret = new RhinoAccountsServerException();
        foreach (var errorPair in obj)
        {
          if (errorPair.Value != null)
          {
            var valueType = errorPair.Value.GetType();
            // Values that cannot be serialized are stored as text so the exception itself stays
            // serializable.
            if (valueType.IsSerializable)
              ret.Data[errorPair.Key] = errorPair.Value;
            else
              ret.Data[errorPair.Key] = errorPair.Value.ToString();
          }
          else
          {
            ret.Data[errorPair.Key] = null;
          }
        }
      }
      catch (Exception ex) when (ex is Newtonsoft.Json.JsonException || ex is ArgumentNullException)
      {
        // Malformed JSON or a null body falls back to the generic message with no Data entries.
        ret = new RhinoAccountsServerException();
      }
      return ret;
    }

    public RhinoAccountsServerException(string message, Exception innerException = null)
      : base(message, innerException)
    { }

    public RhinoAccountsServerException(Exception innerException = null)
      : this(Localization.LocalizeString("The authentication request to Rhino Accounts resulted in a server error.", 14), innerException)
    { }
  }
}
