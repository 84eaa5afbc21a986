/*
 * Queries license discovery and account web services and maps their JSON replies into the status
 * and data types declared below. GetUserParameters fetches the account record for the registered
 * email, folds its group IDs into one team string, and fills a LicenseDiscoveryUserParameters with
 * device, client and key values. DiscoverLicense and CreateLicenseDiscovery then turn that object
 * into an ordered query string and issue a GET. LicenseDiscoveryGetUnassignedData instead builds
 * its query from parameters already held on the UI model and sends a bearer token. Every request
 * blocks the calling thread for up to 20 seconds and returns null on failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using Newtonsoft.Json;
using ValidationClient.UI.Models;

namespace ValidationClient
{
  public class LicenseDiscovery
  {
    /// <summary>
    /// Builds the query from the user parameters already stored on the UI model, in the order
    /// listed, URL-encoding each key and value. A space becomes + and @ becomes %40, so DeviceName
    /// "Lab PC" yields DeviceName=Lab+PC. The result always starts with ?.
    /// </summary>
    static string GenerateQueryString(LicenseUiModel uiModel)
    {
      NameValueCollection nvc = new NameValueCollection
      {
        {"ClientName", uiModel.UserParameters.ClientName},
        {"ClientVersion", uiModel.UserParameters.ClientVersion},
        {"UserId", uiModel.UserParameters.UserId},
        {"DeviceId", uiModel.UserParameters.DeviceId},
        {"DeviceName", uiModel.UserParameters.DeviceName},
        {"Email", uiModel.UserParameters.Email},
        {"ProductId", uiModel.UserParameters.ProductId}
      };
      // SelectMany pairs each key with each of its values, so a key added twice would produce two
      // key=value items.
      var qitems = nvc.AllKeys.SelectMany(nvc.GetValues, (key, value) =>
        $"{HttpUtility.UrlEncode(key)}={HttpUtility.UrlEncode(value)}").ToArray();
      return "?" + string.Join("&", qitems);
    }

    /// <summary>
    /// Sends a discovery request authorized with uiModel.RawHeader as a bearer token and
    /// deserializes the reply. Any exception yields null with no error detail, including an error
    /// HTTP status, which GetResponse raises as a WebException.
    /// </summary>
    public static LicenseDiscoveryStatus LicenseDiscoveryGetUnassignedData(LicenseUiModel uiModel)
    {
      try
      {
        // Unknown JSON members and null values are ignored. TypeNameHandling.None stops type
        // metadata in the reply from choosing which types are created.
        var jsonSettings = new JsonSerializerSettings()
        {
          MissingMemberHandling = MissingMemberHandling.Ignore,
          NullValueHandling = NullValueHandling.Ignore,
          DateFormatHandling = DateFormatHandling.IsoDateFormat,
          TypeNameHandling = TypeNameHandling.None
        };
        string queryString = GenerateQueryString(uiModel);
        var webRequest = (HttpWebRequest)WebRequest.Create("https://api.vendor.example/license/discover" + queryString);
        webRequest.Headers.Add("Authorization", $"Bearer {uiModel.RawHeader}");
        // Timeout is in milliseconds, so 20000 gives GetResponse 20 seconds.
        webRequest.Timeout = 20000;
        string json;
        using (var reader = new StreamReader(((HttpWebResponse) webRequest.GetResponse()).GetResponseStream()))
          json = reader.ReadToEnd();
        return JsonConvert.DeserializeObject<LicenseDiscoveryStatus>(json, jsonSettings);
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Looks up the account for the registered email and builds the parameters used by
    /// DiscoverLicense and CreateLicenseDiscovery. error is empty on success, TIMEOUT when the
    /// request timed out, and a prefixed exception message for other exceptions. The return is null
    /// in each failure case.
    /// </summary>
    public static LicenseDiscoveryUserParameters GetUserParameters(LicenseUiModel uiModel, out string error)
    {
      try
      {
        error = string.Empty;
        var jsonSettings = new JsonSerializerSettings()
        {
          MissingMemberHandling = MissingMemberHandling.Ignore,
          NullValueHandling = NullValueHandling.Ignore,
          DateFormatHandling = DateFormatHandling.IsoDateFormat
        };

        var webRequest = (HttpWebRequest)WebRequest.Create($"https://accounts.vendor.example/public/user/{uiModel.Registration.EmailAddress}");
        webRequest.Timeout = 20000; // 20 second timeout
        string json;
        using (var reader = new StreamReader(((HttpWebResponse)webRequest.GetResponse()).GetResponseStream()))
          json = reader.ReadToEnd();
        var domainAccountInfo = JsonConvert.DeserializeObject<LicenseDiscoveryTeamInformation>(json, jsonSettings);
        // A reply that deserializes to null ends here with null while error stays empty, unlike
        // the exception paths.
        if (domainAccountInfo == null)
          return null;

        // teamString starts with the domain group ID, if any, with no prefix, and each later ID is
        // appended as &TeamId=value. For GroupId g1, admin IDs [a1] and Sub u9, the result is
        // g1&TeamId=a1&TeamId=u9-|-User.
        var teamString = string.Empty;

        // Add the value for the group ID for domain accounts.
        if (!string.IsNullOrEmpty(domainAccountInfo.Domain?.GroupId))
          teamString += $"{domainAccountInfo.Domain.GroupId}";

        // Check to see if we are admin for any teams, if so add these team IDs to the team parameter
        if (domainAccountInfo.User?.AdminGroupIds?.Count > 0)
        {
          // The filter skips empty IDs and any ID whose text already occurs in teamString, so an
          // ID listed under several roles is added once. The admin, member, owner order of these
          // blocks sets the order of the IDs.
          foreach (var s in domainAccountInfo.User?.AdminGroupIds?.Where(s => !string.IsNullOrEmpty(s) && !teamString.Contains(s)))
            teamString += $"&TeamId={s}";
        }

        // Check to see if we are members for any teams, if so add these team IDs to the team parameter
        if (domainAccountInfo.User?.MemberGroupIds?.Count > 0)
        {
          foreach (var s in domainAccountInfo.User?.MemberGroupIds?.Where(s => !string.IsNullOrEmpty(s) && !teamString.Contains(s)))
            teamString += $"&TeamId={s}";
        }

        // Check to see if we are owners for any teams, if so add these team IDs to the team parameter
        if (domainAccountInfo.User?.OwnerGroupIds?.Count > 0)
        {
          foreach (var s in domainAccountInfo.User?.OwnerGroupIds?.Where(s => !string.IsNullOrEmpty(s) && !teamString.Contains(s)))
            teamString += $"&TeamId={s}";
        }

        // The user's Sub is always appended last with the -|-User suffix. When User is null, this
        // adds &TeamId=-|-User.
        teamString += $"&TeamId={domainAccountInfo.User?.Sub}-|-User";

        // Device, client, product and user identifiers come from the host runtime and build
        // constants. Email and the two keys come from the UI model through ?. chains and may be
        // null.
        return new LicenseDiscoveryUserParameters
        {
          Email = uiModel.Registration?.EmailAddress,
          TeamId = teamString,
          ProductId = RhinoBuildConstants.LICENSE_GUID_THIS_VERSION.ToString(),
          DeviceName = Rhino.Runtime.HostUtils.DeviceName,
          DeviceId = Rhino.Runtime.HostUtils.DeviceId.ToString(),
          ClientName = "Rhino",
          ClientVersion = Rhino.RhinoApp.Version.ToString(),
          LicenseKey = uiModel.License?.Data?.ProductLicense,
          PreviousVersionKey = uiModel.Registration?.UpgradeCDKey,
          UserId = Rhino.Runtime.Analytics.UserId.ToString()
        };
      }
      catch (Exception ex)
      {
        // A timeout is reported as the fixed string TIMEOUT rather than the exception text, so it
        // can be told apart from other failures.
        if (ex is WebException && (ex as WebException)?.Status == WebExceptionStatus.Timeout)
        {
          error = "TIMEOUT";
          return null;
        }
        error = $"User Parameters Error: {ex.Message}";
        return null;
      }
    }

    /// <summary>
    /// Builds the query for plain discovery using the same encoding as GenerateQueryString, but it
    /// adds TeamId and sends neither LicenseKey nor PreviousVersionKey.
    /// </summary>
    private static string UserParametersToQueryString(LicenseDiscoveryUserParameters userInfo)
    {
      NameValueCollection nvc = new NameValueCollection
      {
        { "Email", userInfo.Email },
        { "TeamId", userInfo.TeamId },
        { "ProductId", userInfo.ProductId },
        { "DeviceName", userInfo.DeviceName },
        { "DeviceId", userInfo.DeviceId },
        { "ClientName", userInfo.ClientName },
        { "ClientVersion", userInfo.ClientVersion },
        { "UserId", userInfo.UserId }
      };
      var qitems = nvc.AllKeys.SelectMany(nvc.GetValues, (key, value) =>
        string.Format($"{HttpUtility.UrlEncode(key)}={HttpUtility.UrlEncode(value)}")).ToArray();
      return "?" + string.Join("&", qitems);
    }

    private static string UserParametersWithKeyToQueryString(LicenseDiscoveryUserParameters userInfo, bool includePreviousKey)
    {
      // It's important to note that the order of the key-value parameter pairs
      // is preserved by NameValueCollection, but that we _must_ preserve this parameter
      // order in the returned query string. In particular, the server code relies on the
      // LicenseKey parameter coming after the Email parameter and before the ProductId.
      NameValueCollection nvc = new NameValueCollection
      {
        { "Email", userInfo.Email },
        { "LicenseKey", userInfo.LicenseKey },
        { "TeamId", userInfo.TeamId },
        { "ProductId", userInfo.ProductId },
        { "DeviceName", userInfo.DeviceName },
        { "DeviceId", userInfo.DeviceId },
        { "ClientName", userInfo.ClientName },
        { "ClientVersion", userInfo.ClientVersion },
        { "UserId", userInfo.UserId }
      };
      // With includePreviousKey, the collection is rebuilt with PreviousVersionKey placed right
      // after LicenseKey and every other pair in the same order.
      if (includePreviousKey)
      {
        nvc = new NameValueCollection
        {
          { "Email", userInfo.Email },
          { "LicenseKey", userInfo.LicenseKey },
          { "PreviousVersionKey", userInfo.PreviousVersionKey },
          { "TeamId", userInfo.TeamId },
          { "ProductId", userInfo.ProductId },
          { "DeviceName", userInfo.DeviceName },
          { "DeviceId", userInfo.DeviceId },
          { "ClientName", userInfo.ClientName },
          { "ClientVersion", userInfo.ClientVersion },
          { "UserId", userInfo.UserId }
        };
      }

      var qitems = nvc.AllKeys.SelectMany(nvc.GetValues, (key, value) =>
        string.Format($"{HttpUtility.UrlEncode(key)}={HttpUtility.UrlEncode(value)}")).ToArray();
      return "?" + string.Join("&", qitems);
    }

    /// <summary>
    /// Requests discovery without any license key. Any failure returns null and gives the caller no
    /// reason.
    /// </summary>
    public static LicenseDiscoveryStatus DiscoverLicense(LicenseDiscoveryUserParameters userInfo)
    {
      try
      {
        var jsonSettings = new JsonSerializerSettings
        {
          MissingMemberHandling = MissingMemberHandling.Ignore,
          NullValueHandling = NullValueHandling.Ignore
        };
        string queryString = UserParametersToQueryString(userInfo);

        var uri = new Uri("https://api.vendor.example/license/discover" + queryString);
        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
        webRequest.Method = "GET";
        webRequest.Timeout = 20000; // 20 second timeout
        string json;
        using (var reader = new StreamReader(((HttpWebResponse)webRequest.GetResponse()).GetResponseStream()))
          json = reader.ReadToEnd();
        LicenseDiscoveryStatus status = JsonConvert.DeserializeObject<LicenseDiscoveryStatus>(json, jsonSettings);
        return status;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Sends the same request as DiscoverLicense but with the key parameters in the query.
    /// errorMessage follows the same TIMEOUT and prefixed-message convention as GetUserParameters.
    /// </summary>
    public static LicenseDiscoveryStatus CreateLicenseDiscovery(LicenseDiscoveryUserParameters userInfo, bool includePreviousKey, out string errorMessage)
    {
      try
      {
        errorMessage = string.Empty;
        var jsonSettings = new JsonSerializerSettings
        {
          MissingMemberHandling = MissingMemberHandling.Ignore,
          NullValueHandling = NullValueHandling.Ignore
        };
        string queryString = UserParametersWithKeyToQueryString(userInfo, includePreviousKey);
        var uri = new Uri("https://api.vendor.example/license/discover" + queryString);
        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
        webRequest.Method = "GET";
        webRequest.Timeout = 20000; // 20 second timeout
        string json;
        using (var reader = new StreamReader(((HttpWebResponse)webRequest.GetResponse()).GetResponseStream()))
          json = reader.ReadToEnd();
        LicenseDiscoveryStatus status = JsonConvert.DeserializeObject<LicenseDiscoveryStatus>(json, jsonSettings);
        return status;
      }
      catch (Exception ex)
      {
        if (ex is WebException && (ex as WebException)?.Status == WebExceptionStatus.Timeout)
        {
          errorMessage = "TIMEOUT";
          return null;
        }
        else
        {
          errorMessage = "License Discovery Error: " + ex.Message;
          return null;
        }
      }
    }
  }

  public class DiscoveredDevices
  {
    [JsonProperty("DeviceName")]
    public string DeviceName { get; set; }

    [JsonProperty("DeviceType")]
    public string DeviceType { get; set; }
  }

  /// <summary>
  /// Carries the values that the query builders send. Only the two key properties have defaults
  /// (empty strings), so an object built without them still sends LicenseKey= and, when requested,
  /// PreviousVersionKey=.
  /// </summary>
  public class LicenseDiscoveryUserParameters
  {
    public string Email { get; set; }
    public string TeamId { get; set; }
    public string ProductId { get; set; }
    public string DeviceName { get; set; }
    public string DeviceId { get; set; }
    public string ClientName { get; set; }
    public string ClientVersion { get; set; }
    public string UserId { get; set; }
    public string LicenseKey { get; set; } = string.Empty;
    public string PreviousVersionKey { get; set; } = string.Empty;
  }

  /// <summary>
  /// Payload of a discovery reply. Properties absent from the JSON keep their default values of
  /// false, 0 or null.
  /// </summary>
  public class LicenseDiscoveryData
  {
    [JsonProperty("Status")]
    public int Status { get; set; }

    [JsonProperty("ExpiredEvalKey")]
    public string ExpiredEvalKey { get; set; }

    [JsonProperty("Discovered")]
    public bool Discovered { get; set; }

    [JsonProperty("DiscoveredOnDevices")]
    public List<DiscoveredDevices> DiscoveredOnDevices { get; set; }

    [JsonProperty("ZooHosts")]
    public Dictionary<string, string> ZooHosts { get; set; }

    [JsonProperty("UnassignedLicenses")]
    public bool UnassignedLicenses { get; set; }

    [JsonProperty("UnassignedLicenseLocation")]
    public List<string> UnassignedLicenseLocation { get; set; }

    [JsonProperty("UnassignedLicenseFound")]
    public bool UnassignedLicenseFound { get; set; }

    [JsonProperty("UnassignedLicenseDetails")]
    public List<Dictionary<string, string>> UnassignedLicenseDetails { get; set; }

    [JsonProperty("Message")]
    public string Message { get; set; }

    [JsonProperty("Title")]
    public string Title { get; set; }

    [JsonProperty("ContinueToStep")]
    public string ContinueToStep { get; set; }

    [JsonProperty("IconID")]
    public string IconId { get; set; }

    [JsonProperty("PreviousVersionLicenseIsValid")]
    public bool PreviousVersionLicenseIsValid { get; set; }

    [JsonProperty("PreviousVersionRequired")]
    public bool PreviousVersionRequired { get; set; }

    [JsonProperty("Yours")]
    public bool Yours { get; set; }

    [JsonProperty("LinkText")]
    public string LinkText { get; set; }

    [JsonProperty("URL")]
    public string Url { get; set; }
  }

  public class LicenseDiscoveryStatus
  {
    [JsonProperty("status")]
    public string Status { get; set; }
    /// <summary>
    /// True only for the exact lowercase value success; a null or any other status gives false.
    /// </summary>
    public bool Success => Status == "success";

    [JsonProperty("data")]
    public LicenseDiscoveryData Data { get; set; }
  }

  /// <summary>
  /// Shape of the account lookup reply read by GetUserParameters. Either part may be absent, which
  /// the ?. chains there allow for.
  /// </summary>
  class LicenseDiscoveryTeamInformation
  {
    [JsonProperty("domain")]
    public DomainAccountResponse Domain { get; set; }

    [JsonProperty("user")]
    public DomainAccountUserResponse User { get; set; }
  }

  class DomainAccountResponse
  {
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("group_id")]
    public string GroupId { get; set; }
  }

  /// <summary>
  /// Holds group ID lists per role plus the user's Sub, which GetUserParameters appends last to
  /// TeamId.
  /// </summary>
  class DomainAccountUserResponse
  {
    [JsonProperty("owner_group_ids")]
    public List<string> OwnerGroupIds { get; set; }

    [JsonProperty("member_group_ids")]
    public List<string> MemberGroupIds { get; set; }

    [JsonProperty("admin_group_ids")]
    public List<string> AdminGroupIds { get; set; }

    [JsonProperty("sub")]
    public string Sub { get; set; }
  }
}
