/*
 * Wraps a raw JWT lease string. The constructor decodes its claims into read-only properties,
 * turns Unix-time claims into DateTime values, and rethrows decoding or format failures as
 * TelteRaCloudZooInvalidLeaseTokenException. Only RawToken, Version, State and the
 * last-update-failure fields are serialized; on deserialization the JsonConstructor rebuilds the
 * claim properties from RawToken. IsValid validates again with the client lease public key, an
 * expected audience and the current device's id. Equality and hashing rest on RawToken, Version
 * and, optionally, the last failure id.
 */
using System;
using Jose;
using Newtonsoft.Json;
using Rhino.UI;

namespace TelteRa.CloudZoo
{
  /// <summary>
  /// Release has the same value as v1, so the two compare as one version.
  /// </summary>
  public enum CloudZooVersion { v0 = 0, v1 = 1, Release = v1 }
  public class LeaseToken
  {
    public enum LeaseState
    {
      Active = 0,
      PendingActive = 1,
      Inactive = 2,
      PendingInactive = 3,
      RemotelyVoided = 4
    }

    [JsonIgnore] public string Id { get; private set; }
    [JsonIgnore] public DateTime? Iat { get; private set; }
    [JsonIgnore] public DateTime? Exp { get; private set; }
    [JsonIgnore] public DateTime? RenewableUntil { get; private set; }
    [JsonIgnore] public string Iss { get; private set; }
    [JsonIgnore] public string Aud { get; private set; }
    public string RawToken { get; private set; }

    [JsonIgnore] public Guid ProductId { get; private set; }
    [JsonIgnore] public string ProductTitle { get; private set; }
    [JsonIgnore] public string ProductVersion { get; private set; }
    [JsonIgnore] public string ProductType { get; private set; }
    [JsonIgnore] public string BorrowerId { get; private set; }
    [JsonIgnore] public string GroupId { get; private set; }

    public Guid? LastUpdateFailureId { get; private set; }
    public DateTime? LastUpdateFailureTime { get; private set; }
    public ExceptionInfo LastUpdateExceptionInfo { get; private set; }

    public CloudZooVersion Version { get; private set; }
    public LeaseState State { get; private set; }

    [JsonConstructor]
    public LeaseToken(string rawToken, CloudZooVersion version = CloudZooVersion.v0, LeaseState state = LeaseState.Active, Guid? lastUpdateFailureId = null, DateTime? lastUpdateFailureTime = null, ExceptionInfo lastUpdateExceptionInfo = null)
    {
      try
      {
        // Called with a null key and a false flag, unlike IsValid. The returned dictionary
        // supplies every claim read below.
        var decodedJson = Utilities.ValidateJWT(rawToken, null, false, null, null, null);
        // productId is read without a key check. A value that isn't a GUID raises FormatException,
        // which the catch turns into the invalid-token exception.
        ProductId = new Guid(decodedJson["productId"]?.ToString());
        ProductTitle = decodedJson.ContainsKey("productTitle") ? decodedJson["productTitle"]?.ToString() : null;
        ProductVersion = decodedJson.ContainsKey("productVersion") ? decodedJson["productVersion"]?.ToString() : null;
        ProductType = decodedJson.ContainsKey("productType") ? decodedJson["productType"]?.ToString() : null;
        GroupId = decodedJson.ContainsKey("groupId") ? decodedJson["groupId"]?.ToString() : null;
        BorrowerId = decodedJson.ContainsKey("borrowerId") ? decodedJson["borrowerId"]?.ToString() : null;
        Id = decodedJson.ContainsKey("id") ? decodedJson["id"]?.ToString() : null;
        // Time claims are unboxed as Int64 seconds since the Unix epoch. A missing key or a null
        // value leaves the property null and skips the conversion.
        Iat = ((decodedJson.ContainsKey("iat") && decodedJson["iat"] != null) ? (DateTime?)(Utilities.DateTimeFromUnixTime((Int64)decodedJson["iat"])) : null);
        Exp = ((decodedJson.ContainsKey("exp") && decodedJson["exp"] != null) ? (DateTime?)(Utilities.DateTimeFromUnixTime((Int64)decodedJson["exp"])) : null);
        RenewableUntil = ((decodedJson.ContainsKey("renewableUntil") && decodedJson["renewableUntil"] != null) ? (DateTime?)(Utilities.DateTimeFromUnixTime((Int64)decodedJson["renewableUntil"])) : null);
        Iss = decodedJson.ContainsKey("iss") ? decodedJson["iss"]?.ToString() : null;
        Aud = decodedJson.ContainsKey("aud") ? decodedJson["aud"]?.ToString() : null;
        RawToken = rawToken;
        Version = version;
        State = state;
        LastUpdateFailureId = lastUpdateFailureId;
        LastUpdateFailureTime = lastUpdateFailureTime;
        LastUpdateExceptionInfo = lastUpdateExceptionInfo;
      }
      catch (Exception e) when (e is JoseException || e is FormatException)
      {
        // Only JoseException and FormatException are wrapped; other exception types propagate
        // unchanged.
        throw new TelteRaCloudZooInvalidLeaseTokenException(e);
      }
    }

    [JsonIgnore] public bool IsValid
    {
      get
      {
        try
        {
          // Unlike the constructor, this call passes the public key, a true flag, an expected
          // audience and the current device id. Any JoseException or FormatException makes the
          // token report invalid instead of throwing.
          Utilities.ValidateJWT(RawToken, Secrets.ClientLeasePublicKey, true, "https://license-audience.example", Utilities.GetCurrentDevice().Id.ToString(), null);
          return true;
        }
        catch (Exception e) when (e is JoseException || e is FormatException)
        {
          return false;
        }
      }
    }

    public override bool Equals(Object obj)
    {
      // The plain override also requires the last failure ids to match.
      return Equals(obj, true);
    }

    /// <summary>
    /// With ignoreVolatileFields false, tokens that differ only in their last failure id still
    /// compare equal.
    /// </summary>
    public bool Equals(Object obj, bool ignoreVolatileFields)
    {
      var otherLeaseToken = obj as LeaseToken;
      // The flag is reused as the final condition. With true it becomes whether both failure ids
      // match (null matches null); with false it is forced true, so the ids are skipped.
      if (ignoreVolatileFields)
        ignoreVolatileFields = otherLeaseToken != null && Object.Equals(otherLeaseToken.LastUpdateFailureId, LastUpdateFailureId);
      else
        ignoreVolatileFields = true;
      return
        otherLeaseToken != null &&
        Object.Equals(otherLeaseToken.Version, Version) &&
        Object.Equals(otherLeaseToken.RawToken, RawToken) &&
        ignoreVolatileFields;
    }

    public override int GetHashCode()
    {
      // Mixes the same fields the plain Equals compares, so tokens it finds equal hash alike. A
      // null failure id adds nothing to the XOR.
      var sum = RawToken.GetHashCode();
      sum = sum ^ Version.GetHashCode();
      if (LastUpdateFailureId.HasValue)
        sum = sum ^ LastUpdateFailureId.GetHashCode();
      return sum;
    }
  }
}
