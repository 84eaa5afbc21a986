/*
 * Asks a web service whether the current Rhino license should keep running, be checked again
 * later, or be revoked, and caches the JSON reply in Rhino app settings.
 * GetLicenseValidationRefresh builds a request body from the license, then calls GetRefreshStatus.
 * GetRefreshStatus returns the cached reply while its RefreshAgain time is still ahead; otherwise
 * it calls GetHttpLicenseResponse to POST the body and store a fresh reply. A checkPeriodically
 * answer attaches document open and new handlers, once per process, that rerun the check on a
 * background task. A revoke answer deletes the license and shows the revoke message on the UI
 * thread.
 */
using System;
using System.IO;
using System.Net;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Rhino;
using Rhino.DocObjects;
using static Rhino.PersistentSettings;
using Rhino.Runtime;
using ZooCommon;

namespace ZooClient
{
  /// <summary>
  /// Rhino-specific
  /// </summary>
  class LicenseValidationRefreshWebRequest
  {
    /// <summary>
    /// Last reply received; it persists across calls, so it is reused when a call skips the
    /// request.
    /// </summary>
    static LicenseRefreshActionResponse g_license_refresh_action_response;
    /// <summary>
    /// License from the most recent non-null call, reused by the document event handlers and the
    /// revoke path.
    /// </summary>
    static ZooLicense g_current_license;
    /// <summary>
    /// Guards against attaching the document event handlers more than once.
    /// </summary>
    static bool g_refresh_handlers_added;

    public static LicenseRefreshActionResponse GetRefreshStatus(LicenseRefreshBody body)
    {
      try
      {
        // If the NTP lookup gives DateTime.MinValue, the local UTC clock is used instead.
        var now = ZooCommon.Time.NtpDateTimeNow();
        if (now == DateTime.MinValue)
          now = DateTime.UtcNow;

        var settings = new JsonSerializerSettings
        {
          MissingMemberHandling = MissingMemberHandling.Ignore,
          NullValueHandling = NullValueHandling.Ignore,
          DateFormatHandling = DateFormatHandling.IsoDateFormat
        };

        var lr_response = RhinoAppSettings.GetString("LicenseRefresh", string.Empty);
        if (!String.IsNullOrEmpty(lr_response))
        {
          var action_response = JsonConvert.DeserializeObject<LicenseRefreshActionResponse>(lr_response, settings);
          // The cache wins only while now is earlier than RefreshAgain; once that time is reached,
          // the service is asked again.
          if (DateTime.Compare(now, action_response.RefreshAgain) < 0)
            return action_response;
        }

        return GetHttpLicenseResponse(body);
      }
      catch (Exception)
      {
        // Any exception, including unparseable cached JSON, gives a default response rather than
        // null, so the caller goes on with that response's default Action.
        return new LicenseRefreshActionResponse();
      }
    }

    /// <summary>
    /// Does a synchronous web request
    /// </summary>
    /// <param name="body"></param>
    /// <returns></returns>
    private static LicenseRefreshActionResponse GetHttpLicenseResponse(LicenseRefreshBody body)
    {
      try
      {
        // These settings apply only when the reply is read; the body is serialized with default
        // settings.
        var settings = new JsonSerializerSettings
        {
          MissingMemberHandling = MissingMemberHandling.Ignore,
          NullValueHandling = NullValueHandling.Ignore,
          DateFormatHandling = DateFormatHandling.IsoDateFormat
        };
        string json = JsonConvert.SerializeObject(body);
        var http_request = (HttpWebRequest)WebRequest.Create("https://api.teltera.com/license/validate/refresh");
        http_request.ContentType = "application/json";
        http_request.Accept = "application/json";
        http_request.Method = "POST";
        // The timeout is in milliseconds (5 seconds) and applies to the whole request.
        http_request.Timeout = 5000; // if it does not return before the timeout, then don't block the user

        // Turns Rhino's UI language identifier into a culture name so the service can localize the
        // revoke text.
        var culture = new System.Globalization.CultureInfo(Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier);
        http_request.Headers["Accept-Language"] = culture.Name;

        // The request stream must be written and closed before GetResponse sends the body.
        using (var streamWriter = new StreamWriter(http_request.GetRequestStream()))
        {
          streamWriter.Write(json);
        }

        using (var streamReader = new StreamReader(((HttpWebResponse)http_request.GetResponse()).GetResponseStream()))
        {
          var responseText = streamReader.ReadToEnd();
          // The raw reply text is stored before it is parsed, and it becomes the cache that
          // GetRefreshStatus reads next time.
          RhinoAppSettings.SetString("LicenseRefresh", responseText);
          return JsonConvert.DeserializeObject<LicenseRefreshActionResponse>(responseText, settings);
        }
      }
      catch
      {
        // Timeouts, network errors and parse errors all give null, which GetRefreshStatus passes
        // on to its caller unchanged.
        return null;
      }
    }

    public static LicenseRefreshBody GetRhinoValidationRefreshBody(ZooLicense currentLicense)
    {
      // A null license gives a default body instead of throwing.
      if (null == currentLicense)
        return new LicenseRefreshBody();

      // The license is saved here so later event-driven reruns and the revoke step can use it
      // without a parameter.
      g_current_license = currentLicense;

      var body = new LicenseRefreshBody()
      {
        ClientName = "Rhino",
        ClientVersion = RhinoApp.Version.ToString(),
        SerialNumber = currentLicense.SerialNo,
        DeviceName = HostUtils.DeviceName,
        Email = currentLicense.Data.RegisteredEmail,
        ValidationCode = currentLicense.Data.ValidationCode,
        DeviceId = HostUtils.DeviceId.ToString(),
        ProductId = RhinoBuildConstants.LICENSE_GUID_THIS_VERSION.ToString(),
        UserId = Analytics.UserId.ToString(),
      };

      return body;
    }

    public static void GetLicenseValidationRefresh(ZooLicense currentLicense)
    {
      // Nothing is sent when Rhino is not allowed to use the internet.
      if (!RhinoApp.IsInternetAccessAllowed)
        return;
      var body = GetRhinoValidationRefreshBody(currentLicense);
      // When ClientName is null or empty, no request is made, and the steps below act on whatever
      // reply an earlier call left.
      if (!String.IsNullOrEmpty(body.ClientName))
        g_license_refresh_action_response = GetRefreshStatus(body);
      // A null reply, for example from a failed web call, ends the check without changing the
      // event handlers or the license.
      if (null == g_license_refresh_action_response)
        return;

      // Handlers are added only on the first checkPeriodically reply; later reruns take the cached
      // path until RefreshAgain passes.
      if (g_license_refresh_action_response.Action == LicenseRefreshAction.checkPeriodically && !g_refresh_handlers_added)
      {
        g_refresh_handlers_added = true;
        // Each document open or new document reruns the check on the thread pool, so the web call
        // does not block the UI.
        RhinoDoc.BeginOpenDocument += (sender, args) =>
        {
          System.Threading.Tasks.Task.Run(() => { GetLicenseValidationRefresh(g_current_license); });
        };
        RhinoDoc.NewDocument += (sender, args) =>
        {
          System.Threading.Tasks.Task.Run(() => { GetLicenseValidationRefresh(g_current_license); });
        };
      }

      if (g_license_refresh_action_response.Action == LicenseRefreshAction.revoke)
      {
        // Deletes the license whose product id is in the saved license's header.
        ClientManager.TheManager.DeleteLicense(g_current_license.Header.ProductId);
        // This method may be running on a background task, so the dialog and any exit are sent to
        // the UI thread.
        RhinoApp.InvokeOnUiThread(new Action(LicenseCallback));
      }
    }

    static void LicenseCallback()
    {
      Rhino.UI.Dialogs.ShowMessage(g_license_refresh_action_response.RevokeMessage, g_license_refresh_action_response.RevokeTitle, Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Information);
      // After the user dismisses the message, Rhino tries to obtain a license again; if that
      // fails, Rhino exits.
      if (!RhinoApp.RefreshRhinoLicense())
      {
        RhinoApp.Exit(false);
      }
    }
  }

  /// <summary>
  /// Shape of the service's JSON reply; Action is read from the enum's name as a string through
  /// StringEnumConverter.
  /// </summary>
  class LicenseRefreshActionResponse
  {
    [JsonProperty("Action")]
    [JsonConverter(typeof(StringEnumConverter))]
    public LicenseRefreshAction Action { get; set; }
    /// <summary>
    /// GetRefreshStatus compares this with the NTP time (or UTC time) to decide how long the cached
    /// reply stays valid.
    /// </summary>
    [JsonProperty("RefreshAgain")]
    public DateTime RefreshAgain { get; set; }
    [JsonProperty("RevokeMessage")]
    public string RevokeMessage { get; set; }
    [JsonProperty("RevokeTitle")]
    public string RevokeTitle { get; set; }
    [JsonProperty("ProductName")]
    public string ProductName { get; set; }
    [JsonProperty("ProductId")]
    public Guid ProductId { get; set; }
  }
}
