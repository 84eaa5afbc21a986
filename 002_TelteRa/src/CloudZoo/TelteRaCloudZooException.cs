/*
 * Defines serializable exceptions rooted in TelteRaCloudZooException, with one subclass per kind
 * of license-server failure: unreachable server, invalid lease token, missing auth token, remotely
 * voided lease and server error. Each type has a constructor taking an explicit message, one that
 * falls back to a localized default message, and a serialization constructor that rebuilds it from
 * SerializationInfo. TelteRaCloudZooServerException can also be built from a raw JSON response
 * body, which supplies its message and Data.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Rhino.UI;
using Newtonsoft.Json;

namespace TelteRa.CloudZoo
{
  [Serializable]
  public class TelteRaCloudZooException : Exception
  {
    public TelteRaCloudZooException(String message, Exception innerException = null)
      : base(message, innerException) {}

    public TelteRaCloudZooException(Exception innerException = null)
      : base(Localization.LocalizeString("An error occurred with the request to TelteRa's license servers.", 2), innerException) {}

    /// <summary>
    /// Lets runtime serialization rebuild the exception. Each subclass forwards its info and
    /// context here.
    /// </summary>
    public TelteRaCloudZooException(SerializationInfo info, StreamingContext context) : base (info, context) {}
  }

  [Serializable]
  public class TelteRaCloudZooServerNotReachableException : TelteRaCloudZooException
  {
    public TelteRaCloudZooServerNotReachableException(String message, Exception innerException = null)
      : base(message, innerException) { }

    /// <summary>
    /// Without an inner exception the plain localized text is used. With one, the innermost
    /// exception's message goes into the parentheses: for example, an inner exception wrapping
    /// another whose message is "No such host is known" puts that message in the text.
    /// </summary>
    public TelteRaCloudZooServerNotReachableException(Exception innerException = null)
      : base(innerException == null
               ? Localization.LocalizeString(
                 "TelteRa's license servers could not be reached. Please make sure you are connected to the internet.", 3)
               : String.Format(
                 Localization.LocalizeString(
                   "TelteRa's license servers could not be reached ({0}). Please make sure you are connected to the internet.", 26),
                 innerException.GetBaseException().Message),
             innerException)
    { }

    public TelteRaCloudZooServerNotReachableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }

  [Serializable]
  public class TelteRaCloudZooInvalidLeaseTokenException : TelteRaCloudZooException
  {
    public TelteRaCloudZooInvalidLeaseTokenException(String message, Exception innerException = null)
      : base(message, innerException) { }

    public TelteRaCloudZooInvalidLeaseTokenException(Exception innerException = null)
      : base(Localization.LocalizeString("The license lease token is invalid or malformed.", 4), innerException) { }

    public TelteRaCloudZooInvalidLeaseTokenException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }
  }

  [Serializable]
  public class TelteRaCloudZooMissingAuthTokenException : TelteRaCloudZooException
  {
    public TelteRaCloudZooMissingAuthTokenException(String message, Exception innerException = null)
      : base(message, innerException) { }

    public TelteRaCloudZooMissingAuthTokenException(Exception innerException = null)
      : base(Localization.LocalizeString("Your Rhino account login has expired.", 5), innerException) { }

    public TelteRaCloudZooMissingAuthTokenException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }
  }

  [Serializable]
  public class TelteRaCloudZooLeaseRemotelyVoidedException : TelteRaCloudZooException
  {
    public TelteRaCloudZooLeaseRemotelyVoidedException(String message, Exception innerException = null)
      : base(message, innerException) { }

    public TelteRaCloudZooLeaseRemotelyVoidedException(Exception innerException = null)
      : base(Localization.LocalizeString("The lease was voided remotely by the TelteRa License Servers.", 16), innerException) { }

    public TelteRaCloudZooLeaseRemotelyVoidedException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }
  }

  [Serializable]
  public class TelteRaCloudZooServerException : TelteRaCloudZooException
  {
    public static TelteRaCloudZooServerException FromRawResponse(String rawJSONResponse)
    {
      TelteRaCloudZooServerException exception;
      try
      {
        // A null input makes Newtonsoft throw ArgumentNullException. The JSON literal null
        // deserializes to null and is turned into a JsonException below. Malformed JSON also
        // throws a JsonException subtype. Every one of these lands in the catch and produces the
        // default server-error exception.
        var json = JsonConvert.DeserializeObject<Dictionary<String, Object>>(rawJSONResponse);
        if (json == null)
          throw new JsonException("Response is null");

        if (json.ContainsKey("Description"))
          exception = new TelteRaCloudZooServerException(json["Description"]?.ToString());
        else
          exception = new TelteRaCloudZooServerException();

        // Every top-level field is copied into Data, Description included, and a value whose
        // runtime type isn't serializable is stored as its string form. For example,
        // {"Description":"Busy","Retry":5} gives the message "Busy", Data["Description"] as "Busy"
        // and Data["Retry"] as a boxed Int64 5.
        foreach (var errorPair in json)
          if (errorPair.Value != null)
            exception.Data[errorPair.Key] = (errorPair.Value.GetType().IsSerializable ? errorPair.Value : errorPair.Value.ToString());
          else
            exception.Data[errorPair.Key] = null;
      }
      catch (Exception ex) when (ex is JsonException || ex is ArgumentNullException)
      {
        exception = new TelteRaCloudZooServerException();
      }
      return exception;
    }

    public TelteRaCloudZooServerException(String message, Exception innerException = null)
      : base(message, innerException) { }

    public TelteRaCloudZooServerException(Exception innerException = null)
      : base(Localization.LocalizeString("The request to TelteRa's license servers resulted in a server error.", 7), innerException) { }

    public TelteRaCloudZooServerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
