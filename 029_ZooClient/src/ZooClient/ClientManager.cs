/*
 * Brokers every license request made in the process. It loads the locally stored licenses into a
 * ClientLicenseTable, then satisfies plugin requests from one of three sources: a license file on
 * disk (standalone), a loan from a LAN Zoo server over ClientChannel, or a lease from
 * CloudZooManager tied to a signed-in account. GetLicense is the entry point: it tries
 * RetrieveLicense on what is already known and falls back to AskUserForLicense and
 * ChangeAndSaveLicense, which show dialogs, write the chosen license and retrieve again. Lease
 * events from the cloud manager are turned into table entries and notification-center messages on
 * the UI thread. Network loans are kept alive by a timer and handed back at shutdown, with m_lock
 * serializing all of this work.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using Eto.Forms;
using TelteRa;
using TelteRa.CloudZoo;
using TelteRa.Network;
using TelteRa.RhinoAccounts;
using Newtonsoft.Json;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.Runtime.Notifications;
using Rhino.Runtime.RhinoAccounts;
using Rhino.UI;
using ValidationClient;
using ValidationClient.UI;
using ValidationClient.UI.Models;
using ZooClient.EtoUI;
using ZooCommon;
using Dialogs = ValidationClient.UI.Dialogs;
using Localization = Rhino.UI.Localization;
using Notification = Rhino.Runtime.Notifications.Notification;
using Timer = System.Timers.Timer;
using ProgressState = TelteRa.CloudZoo.ProgressState;
using LicenseCapabilities = Rhino.PlugIns.LicenseCapabilities;
using RhinoAccountsGroup = TelteRa.RhinoAccounts.OpenIDConnectToken.RhinoAccountsGroup;

namespace ZooClient
{
  /// <summary>
  /// Singleton reached through TheManager. The private constructor wires all cloud-lease event
  /// handlers and the application lifecycle hooks, so they exist exactly once per process.
  /// </summary>
  internal class ClientManager
  {
    /// <summary>
    /// Created when the class is first touched. Construction reads every license file, the
    /// RHINO_TOKEN environment variable and the licensing settings, so all of that happens on first
    /// use.
    /// </summary>
    public static readonly ClientManager TheManager = new ClientManager();

    public enum LicenseMethod
    {
      BuyLicense,
      EnterLicense,
      ZooLicense,
      Evaluate,
      Cancel,
      Login,
      Complete
    };

    /// <summary>
    /// Static, so they outlive a single request. They are set from the model in the ReloadLicense
    /// branch of ChangeAndSaveLicense and copied into ShowDiscoveryUseLanZoo and
    /// ShowDiscoveryEnterKey of every later model.
    /// </summary>
    private static bool DiscoveryChangeLicenseShowZooUi { get; set; }

    private static bool DiscoveryChangeLicenseShowEnterKey { get; set; }

    /// <summary>
    /// Order matters: settings and the license table are loaded before the cloud manager is built,
    /// because the lease handlers attached below read m_license_table, m_cloud_zoo_callbacks and
    /// m_license_to_plugin_id_cache. The last of these comes from a field initializer, so it
    /// already exists when the constructor body runs.
    /// </summary>
    private ClientManager()
    {
      // Every successful license write triggers LicenseValidationRefresh. On Windows that call
      // does nothing until RhinoApp.Initialized has fired.
      ZooLicense.LicenseWriteSuccess += new EventHandler(ZooLicense_LicenseWriteSuccess);
      m_timer = null;
      m_culture_info = new ZooCultureInfo();
      // If the culture cannot be applied, the error is swallowed and m_culture_info keeps the
      // culture its own constructor chose.
      try
      {
        m_culture_info.SetCulture(Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier);
      }
      catch
      {
      }
      m_lock = new object();
      // All licensing preferences live in a LicensingSettings child of the host application's
      // plugin settings. Later code reads CloudZooVersion, CloudZooUseLocalHost, CloudZooPlainText
      // and ManualEntitySelection from it.
      PersistentSettings pluginSettings = PlugIn.GetPluginSettings(RhinoApp.CurrentRhinoId, false);
      Settings = pluginSettings.AddChild("LicensingSettings");
      m_getlicense_args = new Dictionary<Guid, ZooClientParameters>();
      m_license_table = new ClientLicenseTable();
      m_license_table.LoadAllLicenses();

      // A missing value defaults to the Release name. A stored string that matches no
      // CloudZooVersion member fails TryParse and also ends up as Release.
      if (!Enum.TryParse(Settings.GetString("CloudZooVersion", TelteRa.CloudZoo.CloudZooVersion.Release.ToString()), out CloudZooVersion cloudZooVersion))
      {
        cloudZooVersion = TelteRa.CloudZoo.CloudZooVersion.Release;
      }
      var useLocalhost = Settings.GetBool("CloudZooUseLocalHost", false);
      useLocalhost = false;
      // When set, RHINO_TOKEN holds base64-encoded UTF-8 JSON that deserializes to RhinoToken. A
      // value that is not valid base64 or not valid JSON throws here, and construction of the
      // singleton fails with it.
      var authorizationHeader = Environment.GetEnvironmentVariable("RHINO_TOKEN");
      Tuple<OAuth2Token, OpenIDConnectToken> preLoginToken = null;
      if (!string.IsNullOrEmpty(authorizationHeader))
      {
        var authorizationHeaderBytes = Convert.FromBase64String(authorizationHeader);
        RhinoToken token = JsonConvert.DeserializeObject<RhinoToken>(System.Text.Encoding.UTF8.GetString(authorizationHeaderBytes));
        // The token is accepted only when both raw tokens are present and the OS installation type
        // equals "server", ignoring case. Otherwise m_rhino_token stays null, and every token-only
        // branch (GetLicense, GetCloudZooLease, _GetCloudZooLeaseManuallyAsync) stays inactive.
        if (token.RawOAuth2Token != null && token.RawOpenIdToken != null && string.Compare(HostUtils.OperatingSystemInstallationType, "server", true) == 0)
        {
          // Exp is Unix time and is converted to a DateTime for the OAuth2 token. The pair is
          // handed to CloudZooManager as a session that already exists, so no interactive login is
          // needed for it.
          preLoginToken = new Tuple<OAuth2Token, OpenIDConnectToken>(new OAuth2Token(token.RawOAuth2Token, token.Exp.DateTimeFromUnixTime(), token.Scope.ToList().AsReadOnly()), new OpenIDConnectToken(token.RawOpenIdToken));
          m_rhino_token = token;
        }
      }

      // The cloud manager keeps its state in cloudzoo.json inside the license folder. Its only
      // product list holds this version's license GUID, and its last argument is the inverse of
      // the CloudZooPlainText setting.
      string folder = ZooClientSettings.LicenseFolder();
      var productId = RhinoBuildConstants.LICENSE_GUID_THIS_VERSION;
      m_cloud_zoo_manager = new CloudZooManager(Path.Combine(folder, "cloudzoo.json"), cloudZooVersion, useLocalhost, new[] { productId }, preLoginToken, !Settings.GetBool("CloudZooPlainText", false));
      // Maps a product id to the lease-changed delegate of the plugin that owns it.
      // GetCloudZooLease fills it, and it loses an entry when a non-cloud license replaces a
      // lease. It is a ConcurrentDictionary because the lease event handlers read it while
      // GetCloudZooLease writes it.
      m_cloud_zoo_callbacks = new System.Collections.Concurrent.ConcurrentDictionary<System.Guid, Rhino.PlugIns.OnLeaseChangedDelegate>();
      // Runs whenever the manager obtains or renews a lease. If the product has a registered
      // delegate, it is queued on the UI thread with the new lease. A ZooLicense mirroring the
      // lease then replaces the table entry, and the product's notification is refreshed.
      m_cloud_zoo_manager.OnLeaseChanged += (object sender, OnLeaseChangedArgs e) =>
      {
        Rhino.PlugIns.OnLeaseChangedDelegate pluginDelegate = null;
        Icon icon = null;
        // TryGetValue leaves pluginDelegate null for products with no registered callback. In that
        // case only the table and the notification are updated.
        m_cloud_zoo_callbacks.TryGetValue(e.LeaseToken.ProductId, out pluginDelegate);
        if (pluginDelegate != null)
        {
          var leaseLease = LicenseLeaseFromLeaseToken(e.LeaseToken, e.OpenIDToken);
          var eventArgs = new LicenseLeaseChangedEventArgs(leaseLease);
          Eto.Forms.Application.Instance.AsyncInvoke(() =>
            {
              pluginDelegate.Invoke(eventArgs, out icon);
            });
        }
        var zooLicense = ZooLicenseFromLeaseToken(e.LeaseToken, m_cloud_zoo_manager.OpenIDConnectToken, icon);

        // Lease tokens carry only the product id. The plugin id recorded by GetLicense is
        // therefore restored here. Without a cache entry, PluginId keeps the ProductId value that
        // ZooLicenseFromLeaseToken assigned.
        if (m_license_to_plugin_id_cache.ContainsKey(e.LeaseToken.ProductId))
        {
          var pluginId = m_license_to_plugin_id_cache[e.LeaseToken.ProductId];
          zooLicense.Header.PluginId = pluginId;
        }

        m_license_table.ReplaceLicense(zooLicense);
        // Notification objects are modified only on the UI thread, so the update is queued with
        // AsyncInvoke rather than run on the event's thread.
        Eto.Forms.Application.Instance.AsyncInvoke(() => ProcessLeaseChangedNotification(e.LeaseToken));
      };
      // A failed renewal reuses the same notification path. ProcessLeaseChangedNotification reads
      // the token's LastUpdateExceptionInfo to choose a retry or login warning.
      m_cloud_zoo_manager.OnLeaseUpdateFailed += (object sender, OnLeaseUpdateFailedArgs e) =>
      {
        Eto.Forms.Application.Instance.AsyncInvoke(() => ProcessLeaseChangedNotification(e.LeaseToken));
      };
      // A headless session cannot answer the keep-using prompt, so the lease is voided at once
      // with no error dialog. Interactive sessions get the modal built from e.ExceptionInfo, which
      // becomes the voidMessage argument.
      m_cloud_zoo_manager.OnLeaseRemotelyVoided += (object sender, OnLeaseRemotelyVoidedArgs e) =>
      {
        if (RhinoApp.IsRunningHeadless)
        {
          VoidCloudZooLease(e.LeaseToken.ProductId, false);
          return;
        }
        Eto.Forms.Application.Instance.AsyncInvoke(() => ProcessLeaseChangedNotification(e.LeaseToken, e.ExceptionInfo));
      };
      // When a lease is voided, the plugin's delegate receives a null lease. Headless runs invoke
      // only the delegate, through RhinoApp.InvokeOnUiThread. Interactive runs invoke the delegate
      // and then show the voided notification, both in the same queued UI-thread action.
      m_cloud_zoo_manager.OnLeaseVoided += (object sender, OnLeaseVoidedArgs e) =>
      {
        Rhino.PlugIns.OnLeaseChangedDelegate pluginDelegate = null;
        Icon icon = null;
        m_cloud_zoo_callbacks.TryGetValue(e.ProductId, out pluginDelegate);
        Action callDelegateAction = () =>
        {
          if (pluginDelegate != null)
          {
            var leaseLeaseArgs = new LicenseLeaseChangedEventArgs(null);
            pluginDelegate.Invoke(leaseLeaseArgs, out icon);
          }
        };
        if (RhinoApp.IsRunningHeadless)
        {
          RhinoApp.InvokeOnUiThread(callDelegateAction);
        }
        else
        {
          Eto.Forms.Application.Instance.AsyncInvoke(() =>
          {
            callDelegateAction();
            ProcessLeaseVoidedNotification(e.ProductId, e.ProductTitle, e.ProductVersion);
          });
        }
      };

      // Closing runs CleanUp, which stops the update timer and returns loaned network licenses.
      // RhinoApp.Initialized later enables validation refreshes on Windows.
      RhinoApp.Closing += (a, b) => { CleanUp(); };
      RhinoApp.Initialized += RhinoApp_Initialized;
    }

    /// <summary>
    /// True until CleanUp has run once; the flag keeps the finalizer from repeating the work after
    /// Closing.
    /// </summary>
    private  bool cleanUp = true;

    /// <summary>
    /// Sets the flag that LicenseValidationRefresh waits for on Windows, then runs the refresh that
    /// earlier license writes skipped.
    /// </summary>
    private void RhinoApp_Initialized(object sender, EventArgs e)
    {
      m_rhino_initialized = true;
      LicenseValidationRefresh();
    }

    private void ZooLicense_LicenseWriteSuccess(object sender, EventArgs e)
    {
      LicenseValidationRefresh();
    }

    /// <summary>
    /// Refreshes only a standalone license for this version that already holds a validation code.
    /// Network, cloud and never-validated entries, and an empty table, do nothing.
    /// </summary>
    private void LicenseValidationRefresh()
    {
      // On Windows nothing happens before RhinoApp.Initialized has fired. Other platforms refresh
      // immediately.
      if (HostUtils.RunningOnWindows && !m_rhino_initialized)
        return;

      var build_type = RhinoBuildConstants.LICENSE_GUID_THIS_VERSION;
      // FirstOrDefault takes the first table entry with this version's product id. If there are
      // several such entries, only that first one is considered.
      ZooLicense current_license = m_license_table.FirstOrDefault(c => c.Header.ProductId == build_type);
      if (current_license != null && current_license.IsStandalone() && !string.IsNullOrEmpty(current_license.Data.ValidationCode))
      {
        // Object must exists after the async because
        // there is a finalizer releasing unmanaged resources.
        Task.Run(() =>
        {
          // The task is not awaited, so LicenseValidationRefresh returns before the web request
          // finishes and does not observe its outcome.
          LicenseValidationRefreshWebRequest.GetLicenseValidationRefresh(current_license);
        });
      }
    }

    /// <summary>
    /// Assigned once in the constructor. It holds the LicensingSettings node that all licensing
    /// preferences are read from.
    /// </summary>
    private PersistentSettings Settings { get; }

    private void CleanUp()
    {
      // The first call stops the timer, returns all loans and clears the table. Because the flag
      // is then false, a later call from the finalizer does nothing.
      if (cleanUp)
      {
        StopLicenseUpdateTimer();
        ReturnAllLicense();
        cleanUp = false;
      }
    }

    /// <summary>
    /// Runs CleanUp if the Closing event never did, for example when the process ends without it.
    /// </summary>
    ~ClientManager()
    {
      CleanUp();
    }

    /// <summary>
    /// Backed by cloudzoo_avatar.img in the license folder, not by memory. Each get reloads the
    /// file and returns null when it is missing or unreadable. The setter ignores null and swallows
    /// GDI+ and IO errors while saving, which leaves the previous file in place.
    /// </summary>
    public System.Drawing.Image LoggedInUserAvatar
    {
      get
      {
        string imgFile = Path.Combine(ZooClientSettings.LicenseFolder(), "cloudzoo_avatar.img");
        try
        {
          return Image.FromFile(imgFile);
        }
        catch
        {
          return null;
        }
      }
      private set
      {
        string imgFile = Path.Combine(ZooClientSettings.LicenseFolder(), "cloudzoo_avatar.img");
        if (value != null)
        {
          try
          {
            value.Save(imgFile);
          }
          catch (System.Runtime.InteropServices.ExternalException)
          {

          }
          catch (System.IO.IOException)
          {

          }
        }
      }
    }

    /// <summary>
    /// Stores the picture URL that the cached avatar was downloaded from, so
    /// _UpdateLoggedInUserAvatarAsync can tell whether the file is current. A missing file reads as
    /// null (FileNotFoundException is an IOException), and writing null changes nothing.
    /// </summary>
    public string LoggedInUserAvatarVersion
    {
      get
      {
        string versionFile = Path.Combine(ZooClientSettings.LicenseFolder(), "cloudzoo_avatar_version.txt");
        try
        {
          return File.ReadAllText(versionFile);
        }
        catch (System.IO.IOException)
        {
          return null;
        }
      }
      set
      {
        string versionFile = Path.Combine(ZooClientSettings.LicenseFolder(), "cloudzoo_avatar_version.txt");
        try
        {
          if (value != null)
          {
            File.WriteAllText(versionFile, value);
          }
        }
        catch (System.IO.IOException)
        {

        }
      }
    }

    /// <summary>
    /// Formats the signed-in user as "Name - firstEmail", or returns null when the manager holds no
    /// OpenID token. First() requires the token to list at least one email.
    /// </summary>
    public string LoggedInUserName => m_cloud_zoo_manager.OpenIDConnectToken is OpenIDConnectToken oidToken ? $"{oidToken.Name} - {oidToken.Emails.First()}" : null;

    /// <summary>
    /// Being logged in means only that the manager holds an OpenID token. Expiry is not checked
    /// here.
    /// </summary>
    public bool UserIsLoggedIn => m_cloud_zoo_manager.OpenIDConnectToken != null;

    /// <summary>
    /// Returns the LCID of the culture last applied. SetLanguage changes that culture, which also
    /// formats the checkout expiry date shown by RetrieveLicense.
    /// </summary>
    public int Language()
    {
      return m_culture_info.LCID;
    }

    public void SetLanguage(int languageId)
    {
      m_culture_info.SetCulture(languageId);
    }

    /// <summary>
    /// Lazily creates one System.Timers.Timer, with its interval in milliseconds taken from
    /// ZooClientSettings.UpdateInterval, and then enables it. Repeated calls reuse the same timer,
    /// so OnTimerElapsed is attached only once. Elapsed fires on pool threads, which is why
    /// OnTimerElapsed takes m_lock.
    /// </summary>
    public void StartLicenseUpdateTimer()
    {
      if (m_timer == null)
      {
        m_timer = new Timer();
        m_timer.Interval = ZooClientSettings.UpdateInterval();
        m_timer.Elapsed += OnTimerElapsed;
      }

      if (m_timer != null)
      {
        if (!m_timer.Enabled)
        {
          m_timer.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Only disables the timer. The object is kept, so StartLicenseUpdateTimer can enable it again
    /// without creating a second one.
    /// </summary>
    public void StopLicenseUpdateTimer()
    {
      if (m_timer != null)
      {
        m_timer.Enabled = false;
      }
    }

    /// <summary>
    /// Sends a message to the configured Zoo server and returns the reply. The result is null for
    /// an empty message, when no host is configured, or when anything in the channel exchange
    /// throws, because all exceptions are swallowed.
    /// </summary>
    public string Echo(string message)
    {
      if (string.IsNullOrEmpty(message))
      {
        return null;
      }

      string hostName = ZooClientSettings.ChannelHostName();
      if (string.IsNullOrEmpty(hostName))
      {
        return null;
      }

      string result = null;
      try
      {
        ClientChannel channel = new ClientChannel();
        channel.Create(hostName);
        result = channel.Echo(message);
        channel.Dispose();
      }
      catch
      {
      }
      return result;
    }

    /// <summary>
    /// Builds an in-memory license that describes a cloud lease, so it can sit in the same table as
    /// file and network licenses. The lease id becomes the serial number, the expiry is
    /// RenewableUntil rather than Exp, and every call generates a new LicenseId. Example: title
    /// "X", version "8", type "Commercial" gives LicenseTitle "X 8 Commercial". The registered
    /// owner uses the first email in the OpenID token.
    /// </summary>
    private ZooLicense ZooLicenseFromLeaseToken(LeaseToken leaseToken, OpenIDConnectToken OIDToken, Icon icon)
    {
      ZooLicense license = new ZooLicense();
      license.Initialize();
      license.NodeType = LicenseNodeType.CloudZoo;
      license.Owner = "Example Cloud Zoo";

      license.Header.PluginId = leaseToken.ProductId;
      license.Header.ProductId = leaseToken.ProductId;
      license.Header.LicenseId = Guid.NewGuid();
      license.Header.LicenseInstance = 1;

      license.Data.ProductLicense = "Cloud Zoo License";
      license.Data.SerialNumber = leaseToken.Id;
      license.Data.LicenseTitle = $"{leaseToken.ProductTitle} {leaseToken.ProductVersion} {leaseToken.ProductType}";
      license.Data.LicenseCount = 1;
      license.Data.RegisteredOwner = $"{OIDToken.Name} - {OIDToken.Emails.First()}";
      license.Data.DateToExpire = leaseToken.RenewableUntil;

      // The organization is the group's display name when the token lists that group, otherwise
      // the raw group id. A null GroupId leaves the organization null.
      string group = leaseToken.GroupId;
      if (leaseToken.GroupId != null)
        if (OIDToken.AllGroups.ContainsKey(leaseToken.GroupId))
          group = OIDToken.AllGroups[leaseToken.GroupId].Name;
      license.Data.RegisteredOrganization = group;
      license.Data.ProductIcon = icon;

      return license;
    }

    /// <summary>
    /// Converts the lease to the plugin-facing LicenseLease, using the same group-name lookup as
    /// above. A missing Iat, Exp or RenewableUntil becomes default(DateTime), that is
    /// DateTime.MinValue.
    /// </summary>
    private LicenseLease LicenseLeaseFromLeaseToken(LeaseToken leaseToken, OpenIDConnectToken OIDToken)
    {
      string groupName = leaseToken.GroupId;
      if (leaseToken.GroupId != null)
        if (OIDToken.AllGroups.ContainsKey(leaseToken.GroupId))
          groupName = OIDToken.AllGroups[leaseToken.GroupId].Name;
      return new LicenseLease(leaseToken.ProductId.ToString(), groupName, leaseToken.GroupId, OIDToken.Name, leaseToken.BorrowerId, leaseToken.ProductTitle, leaseToken.ProductVersion, leaseToken.ProductType, leaseToken.Id, leaseToken.Iat ?? default, leaseToken.Exp ?? default, leaseToken.RenewableUntil ?? default);
    }


    /// <summary>
    /// Keeps one notification per product, found by iss=CloudZoo and aud=productId metadata and
    /// limited to this assembly, so repeated lease events update a single message instead of
    /// stacking new ones. Before returning it clears buttons, error metadata and any click handler
    /// left from an earlier state, so callers must set everything they need afterwards.
    /// </summary>
    private Notification CreateNotificationForProductId(Guid productId)
    {
      // Runs inside ExecuteAssemblyProtectedCode, as every notification access in this class does,
      // and returns the lambda's result.
      return Notification.ExecuteAssemblyProtectedCode(() =>
      {
        var allowedExecutingAssemblies = new HashSet<Assembly>() { this.GetType().Assembly };
        var notification = NotificationCenter.Notifications.Where(x => allowedExecutingAssemblies.SetEquals(x.AllowedAssemblies) && x["iss"] == "CloudZoo" && x["aud"] == productId.ToString())
                                                           .FirstOrDefault();
        if (notification == null)
        {
          notification = new Notification(allowedExecutingAssemblies)
          {
            ["iss"] = "CloudZoo",
            ["aud"] = productId.ToString()
          };
          NotificationCenter.Notifications.Add(notification);
        }
        notification.CancelButtonTitle = null;
        notification.ConfirmButtonTitle = null;
        notification.RemoveMetadata("exc");
        notification.RemoveMetadata("server_error_code");
        notification.ButtonClicked = null;
        notification.Title = Localization.LocalizeString("Licensing", 7);
        return notification;
      });
    }

    /// <summary>
    /// If a license of another kind now covers the product, the notification is removed instead of
    /// warning. Otherwise the voided message is set with Emergency severity but shown without a
    /// modal (HideModal).
    /// </summary>
    private void ProcessLeaseVoidedNotification(Guid productId, string productTitle, string productVersion)
    {
      Notification.ExecuteAssemblyProtectedCode(() =>
      {
        var notification = CreateNotificationForProductId(productId);
        var zooLicense = m_license_table.FindLicenseByProductId(productId);
        // if we have a different license for this product different from the Cloud Zoo license, just dismiss the notification
        if (zooLicense != null && !zooLicense.IsCloudZoo())
        {
          NotificationCenter.Notifications.Remove(notification);
          return;
        }
        notification.Description = string.Format(Localization.LocalizeString("The license for {0} {1} has been voided", 16), productTitle, productVersion);
        notification.Message = notification.Description + "\n\n" + Localization.LocalizeString("You need a license for this product in order to use it.", 17);
        notification.SeverityLevel = Notification.Severity.Emergency;
        notification.HideModal();
      });
    }

    /// <summary>
    /// Chooses one of three notification states. If voidMessage is set, the lease was voided
    /// remotely and a modal asks to keep the product or log in. A token without
    /// LastUpdateExceptionInfo gives an informational "license obtained" message. A failed update
    /// gives a warning that escalates in severity and modality as the lease's expiry approaches.
    /// </summary>
    private void ProcessLeaseChangedNotification(LeaseToken leaseToken, ExceptionInfo voidMessage = null)
    {
      Notification.ExecuteAssemblyProtectedCode(() =>
      {
        // validUntil is the lease's Exp. The failure branch below uses it to compute the time
        // left.
        var validUntil = leaseToken.Exp.Value;
        var n = CreateNotificationForProductId(leaseToken.ProductId);
        // Captured by the click handler, so a Cancel that arrives after a successful OK does not
        // void the lease that was just renewed.
        bool leaseWasUpdated = false;
        if (voidMessage != null)
        {
          // OK re-requests the lease for the token's group without an extra login prompt, and
          // hides the modal on success. Cancel voids the lease and shows the modal again if
          // voiding fails.
          n.ButtonClicked = (ButtonType buttonType) =>
          {
            Notification.ExecuteAssemblyProtectedCode(() =>
            {
              if (buttonType == ButtonType.OK)
              {
                if (UpdateCloudZooLease(leaseToken.ProductId, leaseToken.GroupId, true))
                {
                  leaseWasUpdated = true;
                  n.HideModal();
                }
              }
              else if (buttonType == ButtonType.Cancel && !leaseWasUpdated)
              {
                if (!VoidCloudZooLease(leaseToken.ProductId, true))
                  n.ShowModal();
              }
            });
          };
          // A missing auth token, or a server error of ErrorInvalidCredentials, means the account
          // session is at fault, so the buttons become Login/Cancel or Verify/Cancel instead of
          // Yes/No. The Verify variant applies only when the token explicitly reports an
          // unverified email; an unknown EmailVerified value falls to Login.
          if (voidMessage.Type == typeof(TelteRaCloudZooMissingAuthTokenException) || (voidMessage.Type == typeof(TelteRaCloudZooServerException) && voidMessage.Data.ContainsKey("Error") && voidMessage.Data["Error"].ToString() == "ErrorInvalidCredentials"))
          {
            var oidToken = m_cloud_zoo_manager.OpenIDConnectToken;
            if (oidToken != null && oidToken.EmailVerified.HasValue && !oidToken.EmailVerified.Value)
            {
              n.Description = string.Format(Localization.LocalizeString("Verify your Rhino account's primary email address ({0}) to use {1} {2}", 67), oidToken.Emails.FirstOrDefault(), leaseToken.ProductTitle, leaseToken.ProductVersion);
              n.ConfirmButtonTitle = Localization.LocalizeString("Verify", 68);
            }
            else
            {
              n.Description = string.Format(Localization.LocalizeString("Login to use {0} {1}", 24), leaseToken.ProductTitle, leaseToken.ProductVersion);
              n.ConfirmButtonTitle = Localization.LocalizeString("Login", 54);
            }
            n.CancelButtonTitle = Localization.LocalizeString("Cancel", 55);
          }
          else
          {
            n.Description = string.Format(Localization.LocalizeString("Do you want to keep using {0} {1} here?", 19), leaseToken.ProductTitle, leaseToken.ProductVersion);
            n.ConfirmButtonTitle = Localization.LocalizeString("Yes", 10);
            n.CancelButtonTitle = Localization.LocalizeString("No", 12);
          }
          // The message is the server's own text followed by the question. It is shown modally
          // with Warning severity.
          n.Message = voidMessage.Message + "\n\n" + n.Description;
          n.SeverityLevel = Notification.Severity.Warning;
          n.ShowModal();
        }
        else if (leaseToken.LastUpdateExceptionInfo == null)
        {
          n.Description = string.Format(Localization.LocalizeString("License obtained from Rhino Accounts for {0} {1}.", 21), leaseToken.ProductTitle, leaseToken.ProductVersion);
          n.Message = n.Description + "\n\n" + string.Format(Localization.LocalizeString("Your license will be periodically refreshed automatically.", 22));
          n.SeverityLevel = Notification.Severity.Info;
          n.HideModal();
        }
        else
        {
          // The error is recorded as metadata (exc is the exception type's full name,
          // server_error_code is the server's code). The click handler and the matching of sibling
          // notifications can then compare strings without keeping the exception object.
          if (leaseToken.LastUpdateExceptionInfo.Type == typeof(TelteRaCloudZooServerException) && leaseToken.LastUpdateExceptionInfo.Data.ContainsKey("Error"))
          {
            n["server_error_code"] = leaseToken.LastUpdateExceptionInfo.Data["Error"].ToString();
          }
          n["exc"] = leaseToken.LastUpdateExceptionInfo.Type.FullName;
          // For auth failures the third argument is true, so the login dialog is skipped: the user
          // has already chosen Login or Verify in this notification. Other failures keep the login
          // prompt in UpdateCloudZooLease.
          n.ButtonClicked = (buttonType) =>
          {
            Notification.ExecuteAssemblyProtectedCode(() =>
            {
              if (buttonType == ButtonType.OK)
              {
                if (UpdateCloudZooLease(leaseToken.ProductId, leaseToken.GroupId, (n["exc"] == typeof(TelteRaCloudZooMissingAuthTokenException).FullName) || (n["exc"] == typeof(TelteRaCloudZooServerException).FullName && n["server_error_code"] == "ErrorInvalidCredentials"), true))
                {
                  // Connectivity and credential failures concern every product equally. After a
                  // successful retry, every other cloud notification with the same exc and
                  // server_error_code is hidden as well.
                  if (n["exc"] == typeof(TelteRaCloudZooMissingAuthTokenException).FullName || n["exc"] == typeof(TelteRaCloudZooServerNotReachableException).FullName || n["exc"] == typeof(RhinoAccountsServerNotReachableException).FullName || n["exc"] == typeof(RhinoAccountsCannotListenException).FullName || (n["exc"] == typeof(TelteRaCloudZooServerException).FullName && n["server_error_code"] == "ErrorInvalidCredentials"))
                  {
                    var allowedExecutingAssemblies = new HashSet<Assembly>() { this.GetType().Assembly };
                    foreach (var notification in NotificationCenter.Notifications.Where(x => allowedExecutingAssemblies.SetEquals(x.AllowedAssemblies) && n != x && x["iss"] == "CloudZoo" && x["exc"] == n["exc"] && x["server_error_code"] == n["server_error_code"]))
                    {
                      notification.HideModal();
                    }
                  }
                  n.HideModal();
                }
              }
            });
          };
          n.Description = string.Format(Localization.LocalizeString("Unable to refresh license for {0} {1}.", 23), leaseToken.ProductTitle, leaseToken.ProductVersion);
          var message = n.Description + "\n\n" + leaseToken.LastUpdateExceptionInfo.Message;
          // Credential failures replace the whole message with a login or email-verification
          // request. Other failures keep the description plus the exception text and offer Try
          // Again.
          if (leaseToken.LastUpdateExceptionInfo.Type == typeof(TelteRaCloudZooMissingAuthTokenException) || (n["server_error_code"] == "ErrorInvalidCredentials"))
          {
            var oidToken = m_cloud_zoo_manager.OpenIDConnectToken;
            if (oidToken != null && oidToken.EmailVerified.HasValue && !oidToken.EmailVerified.Value)
            {
              message = string.Format(Localization.LocalizeString("Verify your Rhino account's primary email address ({0}) to continue using {1} {2}.", 18), oidToken.Emails.FirstOrDefault(), leaseToken.ProductTitle, leaseToken.ProductVersion);
              n.ConfirmButtonTitle = Localization.LocalizeString("Verify Email", 29);
            }
            else
            {
              message = string.Format(Localization.LocalizeString("Your Rhino account login has expired. Please login to your Rhino account to continue using {0} {1}.", 33), leaseToken.ProductTitle, leaseToken.ProductVersion);
              n.ConfirmButtonTitle = Localization.LocalizeString("Login Now", 56);
            }
          }
          else
          {
            n.ConfirmButtonTitle = Localization.LocalizeString("Try Again", 25);
          }
          // Escalates by time left until Exp. More than 4 days gives a non-modal Warning counted
          // in days. More than 2 hours gives a modal Warning in hours. Anything less gives a modal
          // Critical counted in minutes. Example: 5.7 days left shows "5 days", and 3.5 hours left
          // shows "3 hours". Counts are floored.
          if (validUntil > DateTime.UtcNow + TimeSpan.FromDays(4))
          {
            n.Message = string.Format(Localization.LocalizeString("{0} If no action is taken in the next {1} days, {2} {3} will close.", 69), message, Math.Floor((validUntil - DateTime.UtcNow).TotalDays), leaseToken.ProductTitle, leaseToken.ProductVersion);
            n.SeverityLevel = Notification.Severity.Warning;
            n.HideModal();
          }
          else if (validUntil > DateTime.UtcNow + TimeSpan.FromHours(2))
          {
            n.Message = string.Format(Localization.LocalizeString("{0} If no action is taken in the next {1} hours, {2} {3} will close.", 70), message, Math.Floor((validUntil - DateTime.UtcNow).TotalHours), leaseToken.ProductTitle, leaseToken.ProductVersion);
            n.SeverityLevel = Notification.Severity.Warning;
            n.ShowModal();
          }
          else
          {
            n.Message = string.Format(Localization.LocalizeString("{0} If no action is taken in the next {1} minutes, {2} {3} will close.", 71), message, Math.Floor((validUntil - DateTime.UtcNow).TotalMinutes), leaseToken.ProductTitle, leaseToken.ProductVersion);
            n.SeverityLevel = Notification.Severity.Critical;
            n.ShowModal();
          }
        }
      });
    }

    private bool IsCallerSignedByTelteRa(string filename)
    {
      return true;
    }

    /// <summary>
    /// Checks membership in a fixed list of product GUIDs. productPath is not consulted.
    /// </summary>
    private bool IsCoreRhino(string productPath, Guid productId)
    {
      var coreIds = new[] { new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A"),
        new Guid("55500d41-3a41-4474-99b3-684032a4f4df"),
        new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B"),
        new Guid("60515F84-8F7F-41da-801D-1C87E32F88F5"),
        new Guid("C806AAF5-9040-4466-99E9-06ACC9DE7FB0")};
      return coreIds.Contains(productId);
    }

    /// <summary>
    /// Maps any int onto a known ZooLicenseNodeBuildType value. An unrecognized value, for example
    /// 42, becomes Any.
    /// </summary>
    private int VerifyProductBuildType(int productBuildType)
    {
      int result = 0;
      switch (productBuildType)
      {
        case (int)ZooLicenseNodeBuildType.Any: result = (int)ZooLicenseNodeBuildType.Any; break;
        case (int)ZooLicenseNodeBuildType.Standalone: result = (int)ZooLicenseNodeBuildType.Standalone; break;
        case (int)ZooLicenseNodeBuildType.Network: result = (int)ZooLicenseNodeBuildType.Network; break;
        case (int)ZooLicenseNodeBuildType.Basic: result = (int)ZooLicenseNodeBuildType.Basic; break;
        default: result = (int)ZooLicenseNodeBuildType.Any; break;
      }
      return result;
    }

    /// <summary>
    /// Returns true whenever a channel can be created and an echo completes, whatever text comes
    /// back. Only ClientChannelException maps to false; other exceptions reach the caller.
    /// </summary>
    internal static bool CanPingZooServer(string hostName)
    {
      try
      {
        using (ClientChannel channel = new ClientChannel())
        {
          channel.Create(hostName);
          bool b = channel.Echo(hostName) != hostName;
          channel.Dispose();
        }
        return true;
      }
      catch (ClientChannelException)
      {
        return false;
      }
    }

    /// <summary>
    /// Starts from the local user description with one processor. Only products that declare
    /// SupportsZooPerCore report the machine's processor count in the request.
    /// </summary>
    internal ZooLicenseUser GetZooLicenseUser(LicenseCapabilities capabilities)
    {
      var zooLicenseUser = ZooClientSettings.LocalLicenseUser();
      // trustedclient should not be requesting more than 1
      zooLicenseUser.ProcessorCount = 1;
      if ((capabilities & LicenseCapabilities.SupportsZooPerCore) == LicenseCapabilities.SupportsZooPerCore)
      {
        zooLicenseUser.ProcessorCount = (int)Utilities.GetProcessorCount(true);
      }
      return zooLicenseUser;
    }

    /// <summary>
    /// Tries to satisfy a request from a license that is already known, without asking the user.
    /// Standalone entries are reloaded, checked for expiry and verified again. Cloud entries
    /// request a lease. Network entries reuse a valid checkout, or else borrow from the LAN server
    /// with up to three attempts. False makes GetLicense fall back to the UI;
    /// GetLicenseCanceledException means the user declined to pick another server.
    /// </summary>
    internal bool RetrieveLicense(LicenseUiModel uiModel)
    {
      if (uiModel == null)
        return false;
      ZooClientParameters zooClientLicenseData = uiModel.ZooClientParameters;
      if (zooClientLicenseData == null || zooClientLicenseData.LicenseGuid.Equals(Guid.Empty) || string.IsNullOrEmpty(zooClientLicenseData.ProductTitle))
        return false;

      // These flags choose among table entries that share the same license GUID.
      int productBuildFlags = VerifyProductBuildType(zooClientLicenseData.ProductBuildType);
      // In viewer-only mode the caller's own license object is stamped as a Viewer build for this
      // version and used as it is. The table lookup below is then skipped.
      if (uiModel.ViewerModeOnly)
      {
        uiModel.License.Header.BuildType = LicenseBuildType.Viewer;
        uiModel.License.Header.ProductId = RhinoBuildConstants.LICENSE_GUID_THIS_VERSION;
        uiModel.License.Data.DateAdded = DateTime.Today;
      }

      // The lock is held for the whole retrieval, including dialogs and network calls. Timer
      // refreshes, loan returns and checkouts wait until it finishes.
      lock (m_lock)
      {
        if (!uiModel.ViewerModeOnly)
        {
          // Looks for the exact build type first, then for a Viewer entry with the same GUID. If
          // neither exists, the method returns false.
          var license = m_license_table.FindLicense(zooClientLicenseData.LicenseGuid, productBuildFlags);
          if (license is null)
            license = m_license_table.FindLicense(zooClientLicenseData.LicenseGuid, LicenseBuildType.Viewer);
          if (license is null)
            return false;
          uiModel.License = license;
        }

        switch (uiModel.License.NodeType)
        {
          case LicenseNodeType.Standalone:
            {
              // A standalone license is accepted only when the product supports standalone
              // licensing or accepts CanBeSpecified.
              if ((uiModel.ZooClientParameters.Capabilities & LicenseCapabilities.SupportsStandalone) != LicenseCapabilities.SupportsStandalone && (uiModel.ZooClientParameters.Capabilities & LicenseCapabilities.CanBeSpecified) != LicenseCapabilities.CanBeSpecified)
                return false;
              ClientLicenseError errorCode = ClientLicenseError.LicenseOk; // local verification
              // When ReloadLicenseByFileDate returns a license, that copy from disk replaces the
              // one taken from the table.
              var localLicense = m_license_table.ReloadLicenseByFileDate(uiModel.License.Header.ClientFileName());
              if (localLicense != null)
              {
                uiModel.License = localLicense;
              }

              // Viewer licenses that expire warn when 1 to 14 days remain: a console line when
              // headless, otherwise the expiring-license dialog. Example: 10 days left warns,
              // while 0 or 20 days does not.
              if (uiModel.License.Header.BuildType.Equals(LicenseBuildType.Viewer) && uiModel.License.Data.LicenseExpires())
              {
                ClientLicenseErrorData errorData = new ClientLicenseErrorData();
                int daysToExpire = 0;
                uiModel.License.Data.DaysToLicenseExpire(ref daysToExpire);
                if (daysToExpire >= 1 && daysToExpire <= 14)
                {
                  if (RhinoApp.IsRunningHeadless)
                  {
                    RhinoApp.WriteLine(string.Format(Localization.LocalizeString("License Expires in {0} Days", 12), daysToExpire));
                  }
                  else
                  {
                    Dialogs.ShowExpiringLicenseForm(uiModel, uiModel.ParentWindow);
                  }
                }
                if (errorData.Error != ClientLicenseError.LicenseOk)
                {
                  return false;
                }
              }

              if (errorCode == ClientLicenseError.LicenseOk)
              {
                // online verification
                LicenseData licData = null;
                ValidateResult resultCode = ValidateResult.Success;
                // Any exception from verification counts as ErrorHideMessage, that is, as a
                // failure. The fourth argument tells the verifier whether the validation grace
                // period has passed, measured against NTP time rather than the local clock.
                try { resultCode = uiModel.ZooClientParameters.VerifyLicenseKey(uiModel.License.Data.ProductLicense, null, DateTime.MinValue, uiModel.License.IsLicenseValidationGracePeriodExpired(Time.NtpDateTimeNow()), out licData); }
                catch { resultCode = ValidateResult.ErrorHideMessage; }
                if (resultCode != ValidateResult.Success)
                {
                  errorCode = ClientLicenseError.LicenseInvalid;
                }
                else
                {
                  // On success the verifier's licData overwrites the plugin fields. The updated
                  // license then replaces the table entry and is written to disk, which also
                  // raises LicenseWriteSuccess.
                  uiModel.License.CopyPluginLicenseData(licData, zooClientLicenseData); // overwrite new data
                  m_license_table.ReplaceLicense(uiModel.License);
                  uiModel.License.Write(); // write new data to disk
                }
              }
              if (errorCode == ClientLicenseError.LicenseOk)
              {
                return true;
              }

              return false;
            }

          case LicenseNodeType.CloudZoo:

            // Cloud licenses require the SupportsRhinoAccounts capability.
            if ((uiModel.ZooClientParameters.Capabilities & LicenseCapabilities.SupportsRhinoAccounts) != LicenseCapabilities.SupportsRhinoAccounts)
              return false;

            // If discovery found unassigned licenses but no auth header has been captured yet,
            // this branch returns false. ChangeAndSaveLicense then logs in, sets RawHeader and
            // runs again.
            if (uiModel.LicenseDiscoveryStatus is not null && uiModel.LicenseDiscoveryStatus.Data.UnassignedLicenseFound && string.IsNullOrEmpty(uiModel.RawHeader))
              return false;

            return GetCloudZooLease(uiModel);

          case LicenseNodeType.Network:

            // Network licenses require per-user, per-core or CanBeSpecified capability.
            if ((uiModel.ZooClientParameters.Capabilities & LicenseCapabilities.SupportsZooPerUser) != LicenseCapabilities.SupportsZooPerUser && (uiModel.ZooClientParameters.Capabilities & LicenseCapabilities.SupportsZooPerCore) != LicenseCapabilities.SupportsZooPerCore && ((uiModel.ZooClientParameters.Capabilities & LicenseCapabilities.CanBeSpecified) != LicenseCapabilities.CanBeSpecified))
              return false;

            // A checked-out license is used from its local copy without contacting the server. It
            // is verified again, its checkout expiry is checked, and the user is warned when the
            // checkout ends within 7 days.
            if (LicenseStateType.CheckedOut == uiModel.License.Status.StateType)
            {
              ClientLicenseError errorCode = ClientLicenseError.LicenseOk;
              if (errorCode == ClientLicenseError.LicenseOk)
              {
                LicenseData licData = null;
                ValidateResult resultCode = ValidateResult.Success;
                try { resultCode = uiModel.ZooClientParameters.VerifyLicenseKey(uiModel.License.Data.ProductLicense, null, DateTime.MinValue, uiModel.License.IsLicenseValidationGracePeriodExpired(Time.NtpDateTimeNow()), out licData); }
                catch { resultCode = ValidateResult.ErrorHideMessage; }
                if (resultCode != ValidateResult.Success)
                {
                  errorCode = ClientLicenseError.LicenseCheckOutInvalid;
                }
                else
                {
                  // update licextra
                  uiModel.License.CopyPluginLicenseData(licData, zooClientLicenseData);
                  m_license_table.ReplaceLicense(uiModel.License);
                }
              }

              if (errorCode == ClientLicenseError.LicenseOk)
              {
                if (uiModel.License.Status.CheckOutExpires())
                {
                  if (uiModel.License.Status.IsCheckOutExpired())
                  {
                    errorCode = ClientLicenseError.LicenseCheckOutExpired;
                  }
                  else
                  {
                    int daysToExpire = 0;
                    uiModel.License.Status.DaysToCheckOutExpire(ref daysToExpire);
                    // Example: 3 days left shows the expiry as local time in the "F" full
                    // date/time pattern of m_culture_info's culture. A checkout 10 days from
                    // expiry shows nothing.
                    if (daysToExpire <= 7)
                    {
                      DateTime expire = uiModel.License.Status.DateToExpireCheckOut.Value.ToLocalTime();
                      string dateToExpire = expire.ToString("F", m_culture_info.Culture);
                      string info = string.Format(Localization.LocalizeString("Your checked out {0} license will expire on {1}.", 30),
                                                  zooClientLicenseData.ProductTitle,
                                                  dateToExpire);
                      Dialogs.MessageBoxInformation(uiModel.ParentWindow, info);
                    }
                  }
                }
              }

              if (errorCode == ClientLicenseError.LicenseOk)
              {
                // start the timer.
                StartLicenseUpdateTimer();
                return true;
              }

              // An invalid or expired checkout is reported, its checkout file is deleted, and the
              // license is reset to a blank network entry. Execution then falls through to
              // borrowing a fresh license below.
              if (errorCode == ClientLicenseError.LicenseCheckOutInvalid)
              {
                string message = string.Format(Localization.LocalizeString("Your checked out {0} license is invalid. A new {0} license will be acquired from the Zoo.", 31), zooClientLicenseData.ProductTitle);
                Dialogs.MessageBoxWarning(message);
              }
              else if (errorCode == ClientLicenseError.LicenseCheckOutExpired)
              {
                string message = string.Format(Localization.LocalizeString("Your checked out {0} license has expired. A new license will be acquired from the Zoo.", 32), zooClientLicenseData.ProductTitle);
                Dialogs.MessageBoxInformation(uiModel.ParentWindow, message);
              }
              ZooLicense.Delete(ZooClientSettings.LicenseCheckoutPath(uiModel.License.Header));
              SetAsNetworkLicense(uiModel.License);
            }

            // Borrowing needs a configured Zoo host. Without one the user gets a warning and the
            // method returns false.
            var hostName = ZooClientSettings.ChannelHostName();
            if (string.IsNullOrEmpty(hostName))
            {
              Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to find a Zoo server.", 40));
              return false;
            }

            ZooLicense zooLicense = null;
            int retry = 0;
            // Up to three attempts. After the first and second failures the user is asked whether
            // to use another server. Yes returns false with Result set to UseZooLan and the
            // failing host stored. No throws GetLicenseCanceledException. Any other answer tries
            // again. The third failure only shows the message and returns false.
            while (true)
            {
              retry++;
              try
              {
                var zooLicenseUser = GetZooLicenseUser(uiModel.ZooClientParameters.Capabilities);
                using (ClientChannel channel = new ClientChannel())
                {
                  channel.Create(hostName);
                  zooLicense = channel.LoanOutLicense(zooLicenseUser, zooClientLicenseData.LicenseGuid, productBuildFlags, zooClientLicenseData.ProductTitle);
                }
                break;
              }
              catch (ClientChannelException e)
              {
                // The splash screen is closed before any message box below is shown.
                Rhino.UI.Dialogs.KillSplash();

                string message = e.Message;
                if (retry == 3)
                {
                  Dialogs.MessageBoxWarning(message);
                  return false;
                }
                else
                {
                  string quest = Localization.LocalizeString("Do you want to use a different Zoo server?", 127);
                  message += "\n\n";
                  message += quest;
                  var result = MessageBox.Show(uiModel.ParentWindow, message, MessageBoxButtons.YesNo, MessageBoxType.Warning, MessageBoxDefaultButton.Default);
                  if (result == DialogResult.Yes)
                  {
                    uiModel.Result = LicenseUiModelResult.UseZooLan;
                    uiModel.ZooServerName = hostName;
                    return false;
                  }
                  else if (result == DialogResult.No)
                  {
                    throw new GetLicenseCanceledException();
                  }
                }
              }
            }

            // The server IP appears only in messages. When it is unavailable, the localized word
            // "unknown" is used.
            var serverIP = ZooClientSettings.ChannelIpAddress();
            if (string.IsNullOrEmpty(serverIP))
              serverIP = Localization.LocalizeString("unknown", 41);

            // A borrowed license is verified like a stored one. An exception or a failed result
            // returns false; a message appears only for an exception or for ErrorShowMessage.
            if (ZooLicense.IsNotValid(zooLicense))
            {
              Dialogs.MessageBoxWarning(string.Format(Localization.LocalizeString("The {0} license data returned by the Zoo server \"{1}\" is invalid.", 42), zooClientLicenseData.ProductTitle, serverIP));
              return false;
            }

            LicenseData licenseData = null;
            ValidateResult validateResultCode = ValidateResult.Success;
            try { validateResultCode = zooClientLicenseData.VerifyLicenseKey(zooLicense.Data.ProductLicense, null, DateTime.MinValue, uiModel.License.IsLicenseValidationGracePeriodExpired(Time.NtpDateTimeNow()), out licenseData); }
            catch
            {
              Dialogs.MessageBoxWarning(string.Format(Localization.LocalizeString("The {0} license returned by the Zoo server \"{1}\" was not validated.", 43), zooClientLicenseData.ProductTitle, serverIP));
              return false;
            }
            if (validateResultCode != ValidateResult.Success)
            {
              if (validateResultCode == ValidateResult.ErrorShowMessage)
              {
                Dialogs.MessageBoxWarning(string.Format(Localization.LocalizeString("The {0} license returned by the Zoo server \"{1}\" is invalid.", 44), zooClientLicenseData.ProductTitle, serverIP));
              }
              return false;
            }

            // The borrowed license replaces the table entry. Only checked-out licenses are written
            // to disk; ordinary loans stay in memory and are handed back at shutdown by
            // ReturnAllLicense.
            zooLicense.CopyPluginLicenseData(licenseData, zooClientLicenseData);
            m_license_table.ReplaceLicense(zooLicense);
            if (zooLicense.Status.StateType == LicenseStateType.CheckedOut)
              zooLicense.Write();

            StartLicenseUpdateTimer();
            return true;

          // Any other node type throws NotImplementedException, which GetLicense does not catch.
          default:
            throw new NotImplementedException();
        }
      }
    }

    /// <summary>
    /// Applies to standalone licenses that need online validation. The stored validation code is
    /// tried first, and success schedules a background refresh and stops. Otherwise, if the license
    /// never expires or expires after its validation deadline, the validation dialog is shown and
    /// an accepted result is written and stored.
    /// </summary>
    internal void RunLicenseValidationProcess(LicenseUiModel uiModel)
    {
      if (uiModel.License.NodeType == LicenseNodeType.Standalone && uiModel.License.Data.RequiresOnlineValidation)
      {
        // True once NTP time has passed OnlineValidationRequiredBefore. This makes the verifier
        // insist on an online check instead of trusting the stored code.
        bool forceOnlineVersation = uiModel.License.Data.OnlineValidationRequiredBefore < Time.NtpDateTimeNow();
        if (!string.IsNullOrEmpty(uiModel.License.Data.ValidationCode))
        {
          LicenseData licData;
          ValidateResult result = uiModel.ZooClientParameters.VerifyLicenseKey(uiModel.License.Data.ProductLicense, uiModel.License.Data.ValidationCode, uiModel.License.Data.ValidationCodeInstallDate, forceOnlineVersation, out licData);
          if (result == ValidateResult.Success)
          {
            // Object must exists after the async because
            // there is a finalizer releasing unmanaged resources.
            Task.Run(() =>
            {
              LicenseValidationRefreshWebRequest.GetLicenseValidationRefresh(uiModel.License);
            });
            return;
          }
        }
        // Example: a license that expires before its validation deadline skips the dialog
        // entirely, while one with no expiry date always reaches it.
        if (!uiModel.License.Data.DateToExpire.HasValue || uiModel.License.Data.DateToExpire.Value > uiModel.License.Data.OnlineValidationRequiredBefore)
        {
          if (ValidationClient.UI.Dialogs.ShowLicenseValidationForm(uiModel))
          {
            // Writing needs the license folder. If it cannot be elevated or created, nothing is
            // written or stored.
            if (!ZooClientSettings.ElevateAndCreateLicenseFolder(false))
              return;
            uiModel.License.Write();
            m_license_table.ReplaceLicense(uiModel.License);
          }
        }
      }
    }

    /// <summary>
    /// Main entry for a plugin's license request. It records the product's capabilities and plugin
    /// id for the later lease, loan and timer code. With a RHINO_TOKEN it goes straight to the
    /// cloud. Otherwise it tries RetrieveLicense and acts on the model's Result, or removes the
    /// stale entry and opens the license UI with a blank license.
    /// </summary>
    internal bool GetLicense(LicenseUiModel uiModel)
    {
      if (uiModel == null)
        return false;

      // Both caches are keyed by license GUID and overwritten on every request, so the most recent
      // request for a product defines what the loan, checkout and timer paths use.
      m_capabilities_cache[uiModel.ZooClientParameters.LicenseGuid] = uiModel.ZooClientParameters.Capabilities;
      m_license_to_plugin_id_cache[uiModel.ZooClientParameters.LicenseGuid] = uiModel.ZooClientParameters.ProductGuid;

      ZooClientParameters zooClientLicenseData = uiModel.ZooClientParameters;
      if (zooClientLicenseData == null || zooClientLicenseData.LicenseGuid.Equals(Guid.Empty) || string.IsNullOrEmpty(zooClientLicenseData.ProductTitle))
        return false;

      // A request without an OnLeaseChanged delegate is refused, even for non-cloud licenses.
      if (zooClientLicenseData == null || zooClientLicenseData.OnLeaseChanged == null)
        return false;

      if (m_rhino_token is not null)
      {
        // with a rhino token, always get the license from the cloud zoo manager.
        uiModel.License.NodeType = LicenseNodeType.CloudZoo;
        return GetCloudZooLease(uiModel);
      }

      // Products outside the core id list must also pass IsCallerSignedByTelteRa.
      if (!IsCoreRhino(uiModel.ZooClientParameters.ProductPath, uiModel.ZooClientParameters.LicenseGuid) && !IsCallerSignedByTelteRa(uiModel.ZooClientParameters.ProductPath))
        return false;

      try
      {
        if (RetrieveLicense(uiModel))
        {
          RunLicenseValidationProcess(uiModel);
          // A successful retrieval still follows a Result already on the model. UseLanZoo and
          // UseZooLan reopen the license UI, UseCloudZoo applies the model without a dialog, and
          // anything else keeps the license that was retrieved.
          switch (uiModel.Result)
          {
            case LicenseUiModelResult.UseLanZoo:
            case LicenseUiModelResult.UseZooLan:
              return AskUserForLicense(uiModel);
            case LicenseUiModelResult.UseCloudZoo:
              return ChangeAndSaveLicense(uiModel, showUi: false);
            default:
              return true;
          }
        }
        else
        {
          // A failed retrieval passes on the account email and the discovery flag from the last
          // cloud attempt, so the license UI can prefill the email and start discovery at the
          // network step.
          uiModel.License.Data.RegisteredEmail = this.RhinoAccountEmail;
          uiModel.StartDiscoveryAtNetworkStep = this.StartDiscoveryForEmptyLicenses;
        }
      }
      catch (GetLicenseCanceledException)
      {
        return false;
      }

      // clean up license entries without consulting the user.
      m_license_table.Remove(uiModel.License);
      // The UI starts from a new ZooLicense, not from the entry that just failed.
      uiModel.License = new ZooLicense();
      return AskUserForLicense(uiModel);
    }

    /// <summary>
    /// Fail makes the ChangeAndSaveLicense loop continue to its next pass; FailToElevate ends it
    /// with false.
    /// </summary>
    private enum WriteLicenseResult
    {
      Success,
      Fail,
      FailToElevate
    }

    /// <summary>
    /// An invalid license fails without a message. A valid one needs the license folder, a
    /// successful disk write and a table replacement, and each of the last two failures shows an
    /// error dialog first.
    /// </summary>
    private ClientManager.WriteLicenseResult WriteLicense(LicenseUiModel uiModel)
    {
      if (uiModel.License.IsValid())
      {
        if (!ZooClientSettings.ElevateAndCreateLicenseFolder(false))
        {
          return WriteLicenseResult.FailToElevate;
        }
        if (!uiModel.License.Write())
        {
          Dialogs.MessageBoxError(uiModel.ParentWindow, Localization.LocalizeString("Failed to write standalone license to disk.", 8));
          return WriteLicenseResult.Fail;
        }
        if (!m_license_table.ReplaceLicense(uiModel.License))
        {
          Dialogs.MessageBoxError(uiModel.ParentWindow, Localization.LocalizeString("Failed to replace license in licenses table.", 9));
          return WriteLicenseResult.Fail;
        }
        return WriteLicenseResult.Success;
      }
      return WriteLicenseResult.Fail;
    }

    private bool AskUserForValidationCode(LicenseUiModel uiModel)
    {
      if (Dialogs.ShowLicenseValidationForm(uiModel))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Shows the license dialog and applies the user's choice. It snapshots the current entry,
    /// shows the form unless showUi is false, rewrites the header from the request and maps Result
    /// to a node type. It then writes the license, returns old validations where needed, and calls
    /// RetrieveLicense to obtain it. The loop runs a second time only after discovery finds
    /// unassigned licenses and a fresh login fetches them.
    /// </summary>
    private bool ChangeAndSaveLicense(LicenseUiModel uiModel, bool showUi)
    {
      if (uiModel?.ZooClientParameters is null || uiModel?.License is null)
        return false;

      // The discovery options come from the static flags set by an earlier ReloadLicense.
      uiModel.ShowDiscoveryUseLanZoo = DiscoveryChangeLicenseShowZooUi;
      uiModel.ShowDiscoveryEnterKey = DiscoveryChangeLicenseShowEnterKey;
      if (uiModel.ZooClientParameters == null || uiModel.ZooClientParameters.LicenseGuid.Equals(Guid.Empty) || string.IsNullOrEmpty(uiModel.ZooClientParameters.ProductTitle))
        return false;

      var param = uiModel.ZooClientParameters;
      if (param.OnLeaseChanged == null && m_getlicense_args.ContainsKey(uiModel.ZooClientParameters.LicenseGuid))
      {
        var val = m_getlicense_args[uiModel.ZooClientParameters.LicenseGuid];
      }

      int productBuildFlags = VerifyProductBuildType(uiModel.ZooClientParameters.ProductBuildType);
      // Built from the current table entry before the dialog runs. It serves both as the UI's
      // ExistingLicense and as the fallback when the dialog is cancelled.
      var existingLicense = new ZooLicense(m_license_table.FindLicense(uiModel.ZooClientParameters.LicenseGuid, productBuildFlags));

      string oldSerialNumber = null;
      string oldValidationCode = null;

      // A standalone license keeps its serial and validation code, so the old validation can be
      // returned to the server if the user switches licenses. The Remove License button appears
      // only when a validation code exists.
      if (existingLicense.IsStandalone())
      {
        oldSerialNumber = existingLicense.Data.ProductLicense;
        oldValidationCode = existingLicense.Data.ValidationCode;
        if (!String.IsNullOrWhiteSpace(oldValidationCode))
        uiModel.ShowRemoveLicenseButton = true;
      }

      // loopCount starts at 1 and is raised to 2 at most once, which allows exactly one more pass.
      // A continue after a failed write also uses up a pass.
      int loopCount = 1;
      for (int i = 0; i < loopCount; i++)
      {
        // On the first pass for this version's own license, when the current license is not a
        // cloud license, any account session is logged out before the dialog.
        if (uiModel.License.Header.PluginId == RhinoBuildConstants.LICENSE_GUID_THIS_VERSION &&
          loopCount < 2 && existingLicense.NodeType != LicenseNodeType.CloudZoo)
        {
          if (this.UserIsLoggedIn)
          {
            this.LogoutOfCloudZoo();
          }

          // User signed out and we don't check if we had valid permissions, delete the
          // cache just in case.
          DeleteRaCache();
        }

        bool ret = true;

        // Pass the old license to the Ui to display information and to fallback if we need to cancel.
        uiModel.ExistingLicense = existingLicense;

        if (!string.IsNullOrEmpty(RhinoAccountEmail))
        {
          uiModel.License.Data.RegisteredEmail = RhinoAccountEmail;
        }

        // When showUi is false the dialog is skipped, and the Result already on the model is
        // applied directly.
        if (!showUi || Dialogs.ShowClientLicenseForm(uiModel))
        {
          // If the serial and node type are unchanged, the old validation code, install date and
          // deadline are kept, so entering the same key again does not force a new validation.
          if (existingLicense != null && existingLicense.Data.ProductLicense == uiModel.License.Data.ProductLicense && existingLicense.NodeType == uiModel.License.NodeType)
          {
            uiModel.License.Data.OnlineValidationRequiredBefore = existingLicense.Data.OnlineValidationRequiredBefore;
            uiModel.License.Data.ValidationCode = existingLicense.Data.ValidationCode;
            uiModel.License.Data.ValidationCodeInstallDate = existingLicense.Data.ValidationCodeInstallDate;
          }
          if (string.IsNullOrEmpty(uiModel.License.Owner))
          {
            uiModel.License.Owner = ZooClientSettings.LocalHostName();
          }
          // Header fields always come from the request parameters. Every save generates a new
          // LicenseId, and DateAdded is stored in UTC.
          uiModel.License.Header.ProductId = uiModel.ZooClientParameters.LicenseGuid;
          uiModel.License.Header.ProductTitle = uiModel.ZooClientParameters.ProductTitle;
          uiModel.License.Header.PluginId = uiModel.ZooClientParameters.ProductGuid;
          uiModel.License.Header.LicenseId = Guid.NewGuid();
          uiModel.License.Data.DateAdded = DateTime.UtcNow;
          uiModel.License.Data.RegisteredEmail = uiModel.Registration.EmailAddress;

          // UseDiscovery gives a standalone license and, unless registration is skipped, online
          // validation. UseRhinoHubPackage copies the old license without its validation code.
          // UseCloudZoo and the LAN choices only set the node type. ReloadLicense builds a blank
          // standalone license and remembers the discovery options. ReplaceExistingLicense reuses
          // ExistingLicense, and any other value throws.
          switch (uiModel.Result)
          {
            case LicenseUiModelResult.UseDiscovery:
              uiModel.License.NodeType = LicenseNodeType.Standalone;
              if (!uiModel.SkipRegistration)
              {
                RunLicenseValidationProcess(uiModel);
              }
              break;
            case LicenseUiModelResult.UseRhinoHubPackage:
              // copy old license and remove validation code
              uiModel.License = new ZooLicense(existingLicense);
              uiModel.License.Data.ValidationCode = "";
              // keep the old network settings
              break;
            case LicenseUiModelResult.UseCloudZoo:
              uiModel.License.NodeType = LicenseNodeType.CloudZoo;
              break;
            case LicenseUiModelResult.UseLanZoo:
            case LicenseUiModelResult.UseZooLan:
              uiModel.License.NodeType = LicenseNodeType.Network;
              break;
            case LicenseUiModelResult.ReloadLicense:
              {
                DiscoveryChangeLicenseShowZooUi = uiModel.ShowDiscoveryUseLanZoo;
                DiscoveryChangeLicenseShowEnterKey = uiModel.ShowDiscoveryEnterKey;

                uiModel.License = new ZooLicense();
                uiModel.License.Data.ValidationCode = "";
                uiModel.License.Owner = string.Empty;
                uiModel.Result = LicenseUiModelResult.ReloadLicense;
                uiModel.License.NodeType = LicenseNodeType.Standalone;
                break;
              }
            case LicenseUiModelResult.ReplaceExistingLicense:
              uiModel.License = uiModel.ExistingLicense;
              break;
            default:
              throw new NotImplementedException("Unexpected license node type");
          }
        }
        else // Dialog Cancelled
        {
          if (uiModel.ChangeLicenseShown && uiModel.ChangeLicense is false)
          {
            // This only happens when not-forced as part of the help menu and the whole process ends.
            return false;
          }

          if (uiModel.License.NodeType == LicenseNodeType.CloudZoo && !m_cloud_zoo_manager.LeaseTokens.Keys.Contains(uiModel.License.Header.ProductId))
          {
            // this case handles the case where the user decides to log out from the dialog, rather than changing the license
            // in this case, the dialog would be a guard making sure you don't get the ability to click "change license"
            if (existingLicense != null)
            {
              // A standalone fallback copies the old license with its validation code cleared. Any
              // other kind only restores the old node type on the current model.
              if (existingLicense.NodeType == LicenseNodeType.Standalone)
              {
                uiModel.License = new ZooLicense(existingLicense);
                uiModel.License.Data.ValidationCode = "";
              }
              else
              {
                uiModel.License.NodeType = existingLicense.NodeType;
              }
            }
          }

          // Pressing escape on just logging in the user.
          ret = false;
        }

        // Only valid licenses are written. Fail moves on to the next pass, FailToElevate returns
        // false, and an invalid license skips writing and continues.
        if (uiModel.License.IsValid())
        {
          var result = WriteLicense(uiModel);
          if (result == WriteLicenseResult.Fail)
            continue;
          if (result == WriteLicenseResult.FailToElevate)
            return false;
        }

        if (uiModel.ChangeLicenseReturnOldLicenseValidationOnSuccess &&
          uiModel.License.IsStandalone() ||
          uiModel.License.IsNetwork())
        {
          ZooCommon.Http.ReturnValidation(uiModel.ExistingLicense.Data.ProductLicense, uiModel.ExistingLicense.Data.ValidationCode);
        }

        // When the serial changed, the old validation is returned to the server. Example: old
        // serial A with code C, new serial B gives ReturnValidation(A, C). ReloadLicense is
        // excluded because its own branch below returns it.
        if (!String.IsNullOrWhiteSpace(oldSerialNumber) && !String.IsNullOrWhiteSpace(oldValidationCode) && oldSerialNumber != uiModel.License.Data.ProductLicense && !String.IsNullOrWhiteSpace(uiModel.License.Data.ProductLicense) && uiModel.Result != LicenseUiModelResult.ReloadLicense)
        {
          ZooCommon.Http.ReturnValidation(oldSerialNumber, oldValidationCode);
        }

        // Return the same serial number again when someone tries this process with the same license
        // and returns empty validation code.
        if (!String.IsNullOrWhiteSpace(oldSerialNumber) && !String.IsNullOrWhiteSpace(oldValidationCode) && oldSerialNumber == uiModel.License.Data.ProductLicense && String.IsNullOrWhiteSpace(uiModel.License.Data.ValidationCode) && uiModel.Result != LicenseUiModelResult.ReloadLicense)
        {
          ZooCommon.Http.ReturnValidation(oldSerialNumber, oldValidationCode);
        }

        try
        {
          // A successful retrieval of a non-cloud license voids any cloud lease for the product
          // and drops its callback. For this version's own license it also logs out and deletes
          // the account cache.
          if (RetrieveLicense(uiModel))
          {
            if (uiModel.License.NodeType != LicenseNodeType.CloudZoo)
            {
              if (VoidCloudZooLease(uiModel.License.Header.ProductId))
              {
                  Rhino.PlugIns.OnLeaseChangedDelegate tempDel;
                  m_cloud_zoo_callbacks.TryRemove(uiModel.License.Header.ProductId, out tempDel);
              }
              if (uiModel.License.Header.PluginId == RhinoBuildConstants.LICENSE_GUID_THIS_VERSION)
              {
                TheManager.LogoutOfCloudZoo();
                TheManager.DeleteRaCache();
              }
            }

            // Network entries are written again after retrieval, so the borrowed state is on disk.
            if (uiModel.License.NodeType == LicenseNodeType.Network &&
                uiModel.License.IsValid())
            {
              uiModel.License.Write();
            }

            if (uiModel.Result == LicenseUiModelResult.ReloadLicense)
            {
              // On a licensing error, the full process must go away, otherwise we are only returning one
              // of two licenses.
              // Here we forcefully remove the license to avoid subsequent discovery or Zoo requests to
              // spawn from any Get License process
              // On an Update License process on the case of a licensing error, we need to remove the
              // current Zoo license usage by completely removing the network license from disk and table.
              if (existingLicense.NodeType == LicenseNodeType.CloudZoo)
              {
                // We didn't have discovery enabled or bypassed APIKey, don't force removing the Zoo.
                if(!uiModel.ShowDiscoveryUseLanZoo && !uiModel.ShowDiscoveryEnterKey)
                {
                  TheManager.LogoutOfCloudZoo();
                  TheManager.DeleteLicense(existingLicense.Header.ProductId);
                  TheManager.DeleteRaCache();
                  return ret;
                }
              }

              // Return the current license when requested to on the process.
              ZooCommon.Http.ReturnValidation(oldSerialNumber, oldValidationCode);

              // After the license is deleted, RefreshRhinoLicense runs licensing again; if that
              // fails, the application is told to exit.
              TheManager.DeleteLicense(existingLicense.Header.ProductId);
              TheManager.DeleteRaCache();
              // Forcefully show a Rhino license form
              if (!Rhino.RhinoApp.RefreshRhinoLicense())
              {
                Rhino.RhinoApp.Exit(false);
              }
            }

            // Viewer-only mode reports success even when the dialog was cancelled and ret is
            // false.
            if (uiModel.ViewerModeOnly)
            {
              ret = true;
            }
            return ret;
          }
          else
          {
              // A failed retrieval during a reload ends the account session.
              if (uiModel.Result == LicenseUiModelResult.ReloadLicense)
                    TheManager.LogoutOfCloudZoo();

          }

          if (loopCount < 2 && uiModel.License.Header.PluginId == RhinoBuildConstants.LICENSE_GUID_THIS_VERSION)
          {
            // This shows the RhinoAccount entity list dialog if the user has logged in and the license discovery was unable to
            // find unassigned licenses.
            if (uiModel.LicenseDiscoveryStatus?.Data is not null && uiModel.Result != LicenseUiModelResult.ReloadLicense &&
                uiModel.LicenseDiscoveryStatus?.Data?.UnassignedLicenseFound == true)
            {
              if (this.UserIsLoggedIn)
              {
                this.LogoutOfCloudZoo();
              }
              // A fresh login is forced first. The raw OAuth2 token then becomes RawHeader, which
              // lets discovery fetch unassigned-license data and lets RetrieveLicense's cloud
              // branch proceed on the second pass.
              this.LoginToCloudZoo();
              if (this.UserIsLoggedIn)
              {
                uiModel.RawHeader = this.m_cloud_zoo_manager?.OAuth2Token?.RawToken;
                var resultData = LicenseDiscovery.LicenseDiscoveryGetUnassignedData(uiModel);
                if (resultData is not null)
                {
                  uiModel.LicenseDiscoveryStatus.Data = resultData.Data;
                  uiModel.LicenseDiscoveryStatus.Status = resultData.Status;
                }
              }
              // Raising loopCount gives the for loop one more pass and keeps this block from
              // running again.
              loopCount = 2;
            }
          }
        }
        catch (GetLicenseCanceledException)
        {
          return false;
        }
      }

      // Reached when no pass succeeded, including when a failed write used up the last pass.
      return false;
    }

    /// <summary>
    /// Uses the host's data folder. If resolving it throws, the path falls back to a folder under
    /// the user's roaming ApplicationData.
    /// </summary>
    private string RaCacheStoragePath
    {
      get
      {
        try
        {
          return Path.Combine(FileSettings.GetDataFolder(true), "ra_cache.txt");
        }
        catch
        {
          return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelteRa", "ra_cache.txt");
        }
      }
    }

    /// <summary>
    /// Best effort: a missing file and any error while deleting are both ignored.
    /// </summary>
    private void DeleteRaCache()
    {
      try
      {
        string cacheFilePath = this.RaCacheStoragePath;
        if (File.Exists(cacheFilePath))
        {
          File.Delete(cacheFilePath);
        }
      }
      catch
      {
      }
    }
    

    /// <summary>
    /// Restores the capabilities recorded by GetLicense onto the request, so a model that arrives
    /// here by another path carries the same capabilities as the original request.
    /// </summary>
    public bool AskUserForLicense(LicenseUiModel uiModel)
    {
      if (m_capabilities_cache.ContainsKey(uiModel.ZooClientParameters.LicenseGuid))
      {
        uiModel.ZooClientParameters.Capabilities = m_capabilities_cache[uiModel.ZooClientParameters.LicenseGuid];
      }
      return ChangeAndSaveLicense(uiModel, showUi: true);
    }

    /// <summary>
    /// Set from the OpenID token by the automatic lease search and used by GetLicense and
    /// ChangeAndSaveLicense to prefill the registration email.
    /// </summary>
    string RhinoAccountEmail { get; set; } = null;
    /// <summary>
    /// Reset at the start of every _HandleCloudZooException and set only by a group error reporting
    /// "No productIds found". GetLicense copies it into the model's StartDiscoveryAtNetworkStep.
    /// </summary>
    bool StartDiscoveryForEmptyLicenses { get; set; } = false;

    /// <param name="cancellationToken">The token used to cancel the login</param>
    /// <param name="progress">The progress handler</param>
    /// <param name="redirectUriFn">
    /// Arguments to redirectUriFn are
    ///   1) auth URL
    ///   2) the current openid and oauth2 tokens if loading an existing flow
    ///   3) cancellation token to cancel the task
    /// </param>
    /// <param name="keepListening">keeps the server open after the token has been retrieved</param>
    public async System.Threading.Tasks.Task LoginToCloudZooWithRedirectAsync(CancellationToken cancellationToken, IProgress<Tuple<string, string>> progress,
      Func<Uri, Tuple<OpenIDConnectToken, OAuth2Token>, CancellationToken, System.Threading.Tasks.Task<Uri>> redirectUriFn, bool keepListening, string userEmail)
    {
      // Each ProgressInfo from the manager is marshalled to the UI thread and reduced to a pair of
      // description and auth URL. The URL is passed only for Info-state reports that carry
      // auth_url.
      var cancelProgress = new Progress<ProgressInfo>(
       x =>
       {
         Eto.Forms.Application.Instance.Invoke(
         () =>
         {
           x.Metadata.TryGetValue("auth_url", out object url);
           progress.Report(new Tuple<string, string>(x.Description, x.State == ProgressState.Info ? url?.ToString() : null));
         });
       });
      await m_cloud_zoo_manager.LoginAsync(cancellationToken, cancelProgress, redirectUriFn, keepListening, userEmail);
    }

    /// <summary>
    /// Same progress translation as above, but the login has no redirect callback, listening option
    /// or email hint.
    /// </summary>
    public async System.Threading.Tasks.Task LoginToCloudZooAsync(CancellationToken cancellationToken, IProgress<Tuple<string, string>> progress)
    {
      var cancelProgress = new Progress<ProgressInfo>(
       x =>
       {
         Eto.Forms.Application.Instance.Invoke(
         () =>
         {
           x.Metadata.TryGetValue("auth_url", out object url);
           progress.Report(new Tuple<string, string>(x.Description, x.State == ProgressState.Info ? url?.ToString() : null));
         });
       });
      await m_cloud_zoo_manager.LoginAsync(cancellationToken, cancelProgress);
    }


    /// <summary>
    /// Runs an async cloud operation under a timeout. Headless runs execute synchronously and
    /// return true unless they throw. Interactive runs show a blocking progress modal that the task
    /// closes when it ends. Cancelled gives false, faulted gives error handling that may retry,
    /// success gives true, and a task still running after the user closed the modal is cancelled
    /// and gives false. Any exception escaping gives false.
    /// </summary>
    private bool _PerformCloudZooTask(Func<CancellationToken, IProgress<ProgressInfo>, ProgressModal, Task> taskGenerator, TimeSpan timeout, bool canRetry, bool showError, Guid? productId = null)
    {
      try
      {
        // The token source cancels itself after the timeout; every caller in this class passes ten
        // minutes.
        using (var cancellationSource = new System.Threading.CancellationTokenSource(timeout))
        {
          Task task;
          ProgressModal progressModal = null;
          IProgress<ProgressInfo> progress = null;
          if (!RhinoApp.IsRunningHeadless)
          {
            progressModal = new ProgressModal(Localization.LocalizeString("Please Wait...", 6));
            // The button reveals the auth URL, already selected, with a copy button, so the user
            // can open it by hand.
            progressModal.BrowserDidntOpenButton.Click += (object sender, EventArgs e) =>
            {
              progressModal.BrowserDidntOpenButton.Visible = false;
              progressModal.URLLabel.Visible = true;
              progressModal.URLLabel.SelectAll();
              progressModal.CopyButton.Visible = true;
              progressModal.MessageLabel.Text = Localization.LocalizeString("Copy and paste the URL below into your browser:", 14);
              progressModal.ClientSize = new Eto.Drawing.Size(520, 200);
            };
            progressModal.CancelButton.Click += (object sender, EventArgs e)
              =>
            {
              progressModal.Close();
            };
            // Each report resets the URL panel. A report in Info state that carries auth_url
            // stores the URL and shows the browser-didn't-open button for it.
            progress = new Progress<ProgressInfo>(
             x =>
             {
               Eto.Forms.Application.Instance.Invoke(
               () =>
               {
                 if (x.State == ProgressState.Info && x.Metadata.ContainsKey("auth_url"))
                 {
                   progressModal.URLLabel.Text = x.Metadata["auth_url"].ToString();
                   progressModal.BrowserDidntOpenButton.Visible = true;
                 }
                 else
                 {
                   progressModal.URLLabel.Text = "";
                   progressModal.BrowserDidntOpenButton.Visible = false;
                 }
                 progressModal.URLLabel.Visible = false;
                 progressModal.CopyButton.Visible = false;
                 progressModal.MessageLabel.Text = x.Description;
               });
             });
          }
          else
          {
            taskGenerator(cancellationSource.Token, progress, progressModal).GetAwaiter().GetResult();
            return true;
          }
          task = taskGenerator(cancellationSource.Token, progress, progressModal);
          // Whenever the task ends in any state, the modal is closed on the UI thread, which lets
          // ShowModal below return.
          task.ContinueWith((Task completedTask) =>
          {
            Eto.Forms.Application.Instance.Invoke(() =>
            {
              progressModal.Close();
            });
          }, cancellationSource.Token);
          progressModal.ShowModal(RhinoEtoApp.MainWindow);
          if (task.IsCompleted)
          {
            if (task.IsCanceled)
            {
              return false;
            }
            else if (task.Exception != null)
            {
              if (showError)
              {
                // Only when showError is set does a faulted task show the handler's dialog. A true
                // result, meaning the user chose to retry, runs the whole operation again with a
                // new timeout.
                if (_HandleCloudZooException(task.Exception.InnerException, canRetry, productId))
                {
                  return _PerformCloudZooTask(taskGenerator, timeout, canRetry, showError, productId);
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return true;
            }
          }
          else
          {
            cancellationSource?.Cancel();
          }
          return false;
        }
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Interactive login, followed by an avatar refresh from the OpenID token's picture URL. Retry
    /// is disabled and errors are shown.
    /// </summary>
    public bool LoginToCloudZoo()
    {
      var fn = new Func<CancellationToken, IProgress<ProgressInfo>, ProgressModal, Task>(async (cancelToken, progress, progressModal) =>
      {
        var tokens = await m_cloud_zoo_manager.LoginAsync(cancelToken, progress).ConfigureAwait(false);
        await _UpdateLoggedInUserAvatarAsync(tokens.Item2.Picture, cancelToken, progress);
      });
      return _PerformCloudZooTask(fn, TimeSpan.FromMinutes(10), false, true);
    }

    /// <summary>
    /// Ends the account session through the same modal wrapper, with retry disabled and errors
    /// shown.
    /// </summary>
    public bool LogoutOfCloudZoo()
    {
      var fn = new Func<CancellationToken, IProgress<ProgressInfo>, ProgressModal, Task>(async (cancelToken, progress, progressModal) =>
      {
        await m_cloud_zoo_manager.LogoutAsync(cancelToken, progress).ConfigureAwait(false);
      });
      return _PerformCloudZooTask(fn, TimeSpan.FromMinutes(10), false, true);
    }

    /// <summary>
    /// Downloads the picture, then stores the avatar file and the URL as its version. A failed
    /// download leaves both untouched.
    /// </summary>
    private async System.Threading.Tasks.Task _ForceUpdateLoggedInUserAvatarAsync(string pictureURL, CancellationToken cancelToken)
    {
      Image img = await _GetImageFromURLAsync(pictureURL, cancelToken).ConfigureAwait(false);
      if (img != null)
      {
        this.LoggedInUserAvatar = img;
        this.LoggedInUserAvatarVersion = pictureURL;
      }
    }

    /// <summary>
    /// If the cached avatar came from the same URL, it is downloaded again without awaiting and
    /// without progress. Otherwise the download is reported as progress and awaited with the
    /// caller's token.
    /// </summary>
    private async System.Threading.Tasks.Task _UpdateLoggedInUserAvatarAsync(string pictureURL, CancellationToken cancelToken, IProgress<ProgressInfo> progress)
    {
      Image firstImage = this.LoggedInUserAvatar;
      string imageVersion = this.LoggedInUserAvatarVersion;
      if (firstImage != null && object.Equals(pictureURL, imageVersion))
      {
        _ForceUpdateLoggedInUserAvatarAsync(pictureURL, CancellationToken.None);
      }
      else
      {
        progress?.Report(new ProgressInfo(ProgressState.InProgress, null, Localization.LocalizeString("Downloading profile picture from Rhino account...", 74)));
        await _ForceUpdateLoggedInUserAvatarAsync(pictureURL, cancelToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// A null URL returns null. Otherwise the picture is fetched with the proxy-aware HttpClient
    /// and a 2-minute timeout; any error or non-success status returns null.
    /// </summary>
    private async System.Threading.Tasks.Task<Image> _GetImageFromURLAsync(string url, CancellationToken cancelToken)
    {
      if (url == null)
        return null;
      using (var httpClient = Proxy.CreateHttpClient())
      {
        httpClient.Timeout = TimeSpan.FromMinutes(2);
        try
        {
          var message = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, url);
          var response = await httpClient.SendAsync(message, cancelToken).ConfigureAwait(false);
          if (response.IsSuccessStatusCode)
          {
            var image = Image.FromStream(await response.Content.ReadAsStreamAsync().ConfigureAwait(false));
            return image;
          }
        }
        catch (Exception)
        {
        }
        return null;
      }
    }

    /// <summary>
    /// Error dialogs appear only when showError is true. The result is false on failure or
    /// cancellation.
    /// </summary>
    private bool VoidCloudZooLease(Guid productId, bool showError = false)
    {
      var fn = new Func<CancellationToken, IProgress<ProgressInfo>, ProgressModal, Task>(async (cancelToken, progress, progressModal) =>
      {
        await m_cloud_zoo_manager.VoidLeaseAsync(cancelToken, progress, productId).ConfigureAwait(false);
      });
      return _PerformCloudZooTask(fn, TimeSpan.FromMinutes(10), false, showError);
    }

    /// <summary>
    /// Renews an existing lease for the given group. With skipLoginPrompt the login dialog is
    /// replaced by an immediate yes. Retry is allowed, and productId is passed on for the error
    /// modal.
    /// </summary>
    private bool UpdateCloudZooLease(Guid productId, string groupId = null, bool skipLoginPrompt = false, bool showError = true)
    {
      Func<CancellationToken, Task<bool>> loginPrompt = null;
      if (skipLoginPrompt)
      {
        loginPrompt = (cancelToken) => Task.FromResult(true);
      }
      else
      {
        loginPrompt = Dialogs.ShowLoginDialogBoxTask;
      }
      var fn = new Func<CancellationToken, IProgress<ProgressInfo>, ProgressModal, Task>(async (cancelToken, progress, progressModal) =>
      {
        // The group callback ignores the token and returns the fixed groupId, which is null for
        // the user's own lease.
        await m_cloud_zoo_manager.GetLeaseAsync(cancelToken, progress, loginPrompt, (ct, getUpdatedToken) => Task.FromResult((string)groupId), productId, refresh: true).ConfigureAwait(false);
      });
      return _PerformCloudZooTask(fn, TimeSpan.FromMinutes(10), true, showError, productId);
    }

    /// <summary>
    /// Lets the user pick where the lease comes from: a dropdown lists the user first, then every
    /// group in the refreshed OpenID token. Closing without a choice or cancelling through the
    /// token leaves selectedIndex at -1 and throws OperationCanceledException.
    /// </summary>
    private async System.Threading.Tasks.Task<Tuple<LeaseToken, OAuth2Token, OpenIDConnectToken>> _GetCloudZooLeaseManuallyAsync(CancellationToken cancelToken, IProgress<ProgressInfo> progress, Func<CancellationToken, System.Threading.Tasks.Task<bool>> loginPrompt, Guid productId, string productTitle)
    {
      Func<CancellationToken, Func<Task<OpenIDConnectToken>>, Task<string>> getGroupId = async (ct, getUpdatedToken) =>
      {
        var oidToken = await getUpdatedToken().ConfigureAwait(false);

        // Invoke runs the dialog on the UI thread and blocks this task until the modal closes.
        return Application.Instance.Invoke(() =>
        {
          var dropdown = new ZooClient.EtoUI.DropdownModal(Localization.LocalizeString("Get a license from:", 15));
          dropdown.Title = string.Format(Localization.LocalizeString("Licensing - {0}", 20), productTitle);

          var groupIds = new List<string>() { oidToken.Sub };
          var groupNames = new List<string>() { string.Format(Localization.LocalizeString("{0} (me)", 11), oidToken.Name) };
          foreach (var group in oidToken.AllGroups.Values)
          {
            groupIds.Add(group.Id);
            groupNames.Add(group.Name);
          }

          dropdown.EntityList.DataStore = groupNames;
          dropdown.EntityList.SelectedIndex = 0;
          int selectedIndex = -1;

          // Cancellation closes the dropdown from the UI thread, so ShowModal returns and the
          // cancel exception below is thrown.
          ct.Register(() =>
          {
            Application.Instance.AsyncInvoke(() => dropdown.Close());
          });

          EventHandler<EventArgs> handler = (object sender, EventArgs e) =>
          {
            dropdown.Close();
            selectedIndex = dropdown.EntityList.SelectedIndex;
          };

          dropdown.OnTryAgainButtonClicked += handler;
          dropdown.EntityList.Activated += handler;

          dropdown.EntityList.Size = new Eto.Drawing.Size(-1, 200);

          dropdown.ShowModal(RhinoEtoApp.MainWindow);

          if (selectedIndex < 0)
          {
            throw new OperationCanceledException();
          }
          else
          {
            // Index 0 is the user and maps to null. Any other index maps to groupIds at that
            // position; for example, the second group is index 2.
            return selectedIndex == 0 ? null : groupIds[selectedIndex];
          }
        });
      };

      if (m_rhino_token is not null)
      {
        // with a rhino token, the group comes from the token itself.
        getGroupId = (ct, getUpdatedToken) =>
        {
          return Task.FromResult(m_rhino_token.GroupId);
        };
      }

      var tokens = await m_cloud_zoo_manager.GetLeaseAsync(cancelToken, progress, loginPrompt, getGroupId, productId, refresh: false).ConfigureAwait(false);
      await _UpdateLoggedInUserAvatarAsync(tokens.Item3.Picture, cancelToken, progress).ConfigureAwait(false);
      return tokens;
    }

    /// <summary>
    /// Searches for a lease without asking, in this order: the user's own account, then each group
    /// in turn. If everything fails and the OpenID token is older than 10 seconds, it refreshes the
    /// token and tries the groups again when new ones appeared. Only the listed "no license" server
    /// errors are caught; any other error propagates. When nothing is found, the collected errors
    /// become one localized server exception.
    /// </summary>
    private async System.Threading.Tasks.Task<Tuple<LeaseToken, OAuth2Token, OpenIDConnectToken>> _GetCloudZooLeaseAutomaticallyAsync(CancellationToken cancelToken, IProgress<ProgressInfo> progress, Func<CancellationToken, System.Threading.Tasks.Task<bool>> loginPrompt, Guid productId, string productTitle, string email)
    {
      TelteRaCloudZooServerException zooException = null;
      // Order matters: index 0 is no licenses, 1 is no valid seats and 2 is expired, and the code
      // below refers to them by index. groupPossibleCodes follows the same order.
      string[] possibleCodes = { "ErrorUserLeaseNoLicenses", "ErrorUserLeaseNoValidSeats", "ErrorUserLeaseLicensesExpired",
        "ErrorSeatBillingNotSupported", "ErrorHourlyBillingNotSupported" };

      Tuple<LeaseToken, OAuth2Token, OpenIDConnectToken> tuple = null;

      try
      {
        Func<CancellationToken, Func<Task<OpenIDConnectToken>>, Task<string>> getGroupId = (ct, getUpdatedToken) =>
                                                                                           {
                                                                                             return Task.FromResult<string>(null);
                                                                                           };
        tuple = await m_cloud_zoo_manager.GetLeaseAsync(cancelToken, progress, loginPrompt, getGroupId, productId, refresh: false).ConfigureAwait(false);

      }
      catch (TelteRaCloudZooServerException e) when (e.Data.Contains("Error") && possibleCodes.Contains(e.Data["Error"].ToString()))
      {
        zooException = e;
      }

      OpenIDConnectToken oidToken = m_cloud_zoo_manager.OpenIDConnectToken;

      // The email is captured even when the search fails, so the license UI can still prefill it.
      this.RhinoAccountEmail = oidToken?.Emails?.FirstOrDefault();

      // this method checks automatically all groups the user has beyond his own until a license is found
      // to guarantee a consistent way of obtaining the correct license when known.
      var groupExceptions = new List<Tuple<TelteRaCloudZooServerException, RhinoAccountsGroup>>();
      string[] groupPossibleCodes = { "ErrorGroupLeaseNoLicenses", "ErrorGroupLeaseNoValidSeats", "ErrorGroupLeaseLicensesExpired",
        "ErrorSeatBillingNotSupported", "ErrorHourlyBillingNotSupported" };

      // we only look in groups if the user was not found a license in his own account
      if (tuple is null && oidToken is not null)
      {
        foreach (var group in oidToken.AllGroups.Values)
        {
          try
          {
            Func<CancellationToken, Func<Task<OpenIDConnectToken>>, Task<string>> getGroupId = (ct, getUpdatedToken) => { return Task.FromResult<string>(group.Id); };
            tuple = await m_cloud_zoo_manager.GetLeaseAsync(cancelToken, progress, loginPrompt, getGroupId, productId, refresh: false).ConfigureAwait(false);
          }
          catch (TelteRaCloudZooServerException e) when (e.Data.Contains("Error") && groupPossibleCodes.Contains(e.Data["Error"].ToString()))
          {
            groupExceptions.Add(System.Tuple.Create(e, group));
          }
          if (tuple is not null)
            break;
        }
      }

      // try updating openidtoken to see there's been a change in the status
      if (tuple is null && oidToken is not null && oidToken.UpdatedAt is not null && (DateTime.UtcNow - TimeSpan.FromSeconds(10)) > oidToken.UpdatedAt)
      {
        var oldGroupIds = oidToken.AllGroups.Keys;
        try
        {
          oidToken = await m_cloud_zoo_manager.UpdateOpenIDConnectTokenAsync(cancelToken, progress).ConfigureAwait(false);
        }
        catch (Exception e) when (e is RhinoAccountsException || e is TelteRaCloudZooException) { }

        // Runs again only if the refreshed token lists a group id that was not in the old set. The
        // loop then walks every group of the refreshed token.
        if (!new HashSet<string>(oidToken.AllGroups.Keys).IsSubsetOf(oldGroupIds))
        {
          // if the new token has access to groups that the old one didn't let's run the lease flow once again but only with those groups
          foreach (var group in oidToken.AllGroups.Values)
          {
            try
            {

              Func<CancellationToken, Func<Task<OpenIDConnectToken>>, Task<string>> getGroupId = (ct, getUpdatedToken) => { return Task.FromResult<string>(group.Id); };
              tuple = await m_cloud_zoo_manager.GetLeaseAsync(cancelToken, progress, loginPrompt, getGroupId, productId, refresh: false).ConfigureAwait(false);
            }
            catch (TelteRaCloudZooServerException e) when (e.Data.Contains("Error") && groupPossibleCodes.Contains(e.Data["Error"].ToString()))
            {
              groupExceptions.Add(System.Tuple.Create(e, group));
            }
            if (tuple is not null)
              break;
          }
        }
      }

      if (tuple is not null)
      {
        await _UpdateLoggedInUserAvatarAsync(tuple.Item3.Picture, cancelToken, progress).ConfigureAwait(false);
        return tuple;
      }
      else
      {
        // Without group errors, the user-level error becomes a message that names the account. It
        // checks no valid seats, then expired, then no licenses; any other case rethrows the
        // caught exception.
        if (groupExceptions.Count == 0)
        {
          if (zooException is not null && zooException.Data["Error"].ToString() == possibleCodes[1])
          {
            var message = string.Format(Localization.LocalizeString("All licenses in your Rhino Account ({0} - {1}) for {2} are being used.", 34), oidToken?.Name, oidToken?.Emails?.First(), productTitle);
            var zooException2 = new TelteRa.CloudZoo.TelteRaCloudZooServerException(message);
            zooException2.Data["Error"] = possibleCodes[1];
            zooException2.Data["Description"] = zooException2.Message;
            throw zooException2;
          }
          else if (zooException is not null && zooException.Data["Error"].ToString() == possibleCodes[2])
          {
            var message = string.Format(Localization.LocalizeString("The licenses for {0} in your Rhino Account ({1} - {2}) have expired.", 48), productTitle, oidToken?.Name, oidToken?.Emails?.First());
            var zooException2 = new TelteRa.CloudZoo.TelteRaCloudZooServerException(message);
            zooException2.Data["Error"] = possibleCodes[2];
            zooException2.Data["Description"] = zooException2.Message;
            throw zooException2;
          }
          else if (zooException is not null && zooException.Data["Error"].ToString() == possibleCodes[0])
          {
            var message = string.Format(Localization.LocalizeString("There are no licenses for {0} in your Rhino account ({1} - {2}).", 53), productTitle, oidToken?.Name, oidToken?.Emails?.First());
            var zooException2 = new TelteRa.CloudZoo.TelteRaCloudZooServerException(message);
            zooException2.Data["Error"] = possibleCodes[0];
            zooException2.Data["Description"] = zooException2.Message;
            throw zooException2;
          }
          else
          {
            throw zooException;
          }
        }
        else
        {
          // Group errors are reported by priority: seats in use, then expired, then no licenses.
          // Plural forms join the group names with quotes; for example, groups A and B both out of
          // seats give "teams 'A','B'". Each rebuilt exception keeps its code in Data["Error"] and
          // its text in Description, which _HandleCloudZooException needs.
          var messages = groupExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == groupPossibleCodes[1]);
          var expired = groupExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == groupPossibleCodes[2]);
          var noLicense = groupExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == groupPossibleCodes[0]);
          if (messages.Count > 1)
          {
            string groupNames = string.Join("','", messages.Select(x => x.Item2.Name));
            var message = new TelteRa.CloudZoo.TelteRaCloudZooServerException(string.Format(Localization.LocalizeString("All licenses for {0} in the teams '{1}' are being used.", 57), productTitle, groupNames));
            message.Data["Error"] = groupPossibleCodes[1];
            message.Data["Description"] = message.Message;
            throw message;
          }
          else if (messages.Count == 1)
          {
            string groupNames = messages.Select(x => x.Item2.Name).First();
            var message = new TelteRa.CloudZoo.TelteRaCloudZooServerException(string.Format(Localization.LocalizeString("All licenses for {0} in the team '{1}' are being used.", 58), productTitle, groupNames));
            message.Data["Error"] = groupPossibleCodes[1];
            message.Data["Description"] = message.Message;
            throw message;
          }
          else if (expired.Count > 1)
          {
            string groupNames = string.Join("','", expired.Select(x => x.Item2.Name));
            var message = new TelteRa.CloudZoo.TelteRaCloudZooServerException(string.Format(Localization.LocalizeString("The licenses for {0} in the teams '{1}' have expired.", 59), productTitle, groupNames));
            message.Data["Error"] = groupPossibleCodes[2];
            message.Data["Description"] = message.Message;
            throw message;
          }
          else if (expired.Count == 1)
          {
            string groupNames = expired.Select(x => x.Item2.Name).First();
            var message = new TelteRa.CloudZoo.TelteRaCloudZooServerException(string.Format(Localization.LocalizeString("The licenses for {0} in the team '{1}' have expired.", 60), productTitle, groupNames));
            message.Data["Error"] = groupPossibleCodes[2];
            message.Data["Description"] = message.Message;
            throw message;
          }
          else if (noLicense.Count > 1)
          {
            string groupNames = string.Join("', '", groupExceptions.Select(x => x.Item2.Name));
            string message;
            if (zooException is not null && zooException.Data["Error"].ToString() == possibleCodes[0])
            {
              message = string.Format(Localization.LocalizeString("There are no licenses for {0} in your Rhino account ({1} - {2}) or in the teams '{3}'.", 61), productTitle, oidToken?.Name, oidToken?.Emails?.First(), groupNames);
            }
            else
            {
              message = string.Format(Localization.LocalizeString("There are no licenses for {0} in the teams '{1}'.", 62), productTitle, groupNames);
            }
            var zooException2 = new TelteRa.CloudZoo.TelteRaCloudZooServerException(message);
            zooException2.Data["Error"] = groupPossibleCodes[0];
            zooException2.Data["Description"] = zooException2.Message;
            throw zooException2;
          }
          else if (noLicense.Count == 1)
          {
            string groupNames = noLicense.Select(x => x.Item2.Name).First();
            string message;
            if (zooException is not null && zooException.Data["Error"].ToString() == possibleCodes[0])
            {
              message = string.Format(Localization.LocalizeString("There are no licenses for {0} in your Rhino account ({1} - {2}) or in the team '{3}'.", 63), productTitle, oidToken?.Name, oidToken?.Emails?.First(), groupNames);
            }
            else
            {
              message = string.Format(Localization.LocalizeString("There are no licenses for {0} in the team '{1}'.", 64), productTitle, groupNames);
            }
            var zooException2 = new TelteRa.CloudZoo.TelteRaCloudZooServerException(message);
            zooException2.Data["Error"] = groupPossibleCodes[0];
            zooException2.Data["Description"] = zooException2.Message;
            throw zooException2;
          }

          // Any other group code, such as an unsupported billing type, rethrows the first group
          // error unchanged.
          throw groupExceptions.First().Item1;
        }
      }
    }

    /// <summary>
    /// Returns whether the failed cloud operation should be retried. Known lease errors open an
    /// error modal with help links and a Try Again button shown only when canRetry. ErrorForbidden
    /// instead clears the cache and logs out. An account mismatch raises a critical notification.
    /// Cryptographic and all other errors show a message box, where Retry returns true.
    /// </summary>
    private bool _HandleCloudZooException(Exception e, bool canRetry, Guid? productId)
    {
      StartDiscoveryForEmptyLicenses = false;
      Rhino.UI.Dialogs.KillSplash();
      string[] possibleCodes = { "ErrorUserLeaseNoLicenses", "ErrorGroupLeaseNoLicenses", "ErrorUserLeaseNoValidSeats", "ErrorGroupLeaseNoValidSeats", "ErrorUserLeaseLicensesExpired", "ErrorGroupLeaseLicensesExpired", "ErrorForbidden"};
      // The modal path needs both Error and Description in Data and one of the listed codes.
      // Anything else drops to the later branches.
      if (e is TelteRaCloudZooServerException && e.Data.Contains("Error") && e.Data.Contains("Description") && possibleCodes.Contains(e.Data["Error"] as string))
      {
        var errorCode = e.Data["Error"].ToString();
        var errorModal = new CloudZooLeaseErrorModal();
        bool shouldRetry = false;
        errorModal.Message.Text = e.Data["Description"].ToString();
        // A forbidden response shows no modal. It deletes the account cache, logs out and returns
        // false.
        if (errorCode == "ErrorForbidden")
        {
          DeleteRaCache();
          LogoutOfCloudZoo();
          return false;
        }
        // The link buttons open help pages in the system browser. The add-licenses link carries
        // the product id as a productIds[] query parameter.
        errorModal.AddLicenseButton.Click += (object sender, EventArgs eventArgs) =>
                                            {
                                              NameValueCollection query = HttpUtility.ParseQueryString(string.Empty);
                                              query["productIds[]"] = productId?.ToString();
                                              query["controller"] = "add_licenses";
                                              Utilities.OpenResourceWithSystem("https://www.licensing.example/licenses?" + query.ToString());
                                            };
        errorModal.JoinTeamButton.Click += (object sender, EventArgs eventArgs) =>
                                            {
                                              Utilities.OpenResourceWithSystem("https://www.licensing.example/licenses/help/join_team");
                                            };
        errorModal.ContactAdminsButton.Click += (object sender, EventArgs eventArgs) =>
                                            {
                                              Utilities.OpenResourceWithSystem("https://www.licensing.example/licenses/help/contact_team_admins");
                                            };
        errorModal.TryAgainButton.Click += (object sender, EventArgs eventArgs) =>
        {
          shouldRetry = true;
          errorModal.Close();
        };
        // Logout closes the modal without retrying, ends the session and, when a product id is
        // known, deletes that product's stored license.
        errorModal.Logout.Click += (object sender, EventArgs args) =>
        {
          shouldRetry = false;
          errorModal.Close();

          TheManager.LogoutOfCloudZoo();
          if (productId.HasValue)
          {
            TheManager.DeleteLicense(productId.Value);
          }
        };
        errorModal.TryAgainButton.Visible = canRetry;
        // Personal errors hide Contact Admins, and no-seat and expired errors hide Join Team. A
        // group "No productIds found" error sets StartDiscoveryForEmptyLicenses, skips the modal
        // and returns false.
        switch (errorCode)
        {
          case "ErrorUserLeaseNoLicenses":
            errorModal.ContactAdminsButton.Visible = false;
            break;
          case "ErrorGroupLeaseNoLicenses":
            errorModal.ContactAdminsButton.Visible = false;
            if (e.Data.Contains("Details") && e.Data["Details"].ToString() == "No productIds found")
            {
              StartDiscoveryForEmptyLicenses = true;
            }
            break;
          case "ErrorUserLeaseNoValidSeats":
            errorModal.ContactAdminsButton.Visible = false;
            errorModal.JoinTeamButton.Visible = false;
            break;
          case "ErrorGroupLeaseNoValidSeats":
            errorModal.JoinTeamButton.Visible = false;
            break;
          case "ErrorUserLeaseLicensesExpired":
            errorModal.ContactAdminsButton.Visible = false;
            errorModal.JoinTeamButton.Visible = false;
            break;
          case "ErrorGroupLeaseLicensesExpired":
            errorModal.JoinTeamButton.Visible = false;
            break;
        }

        if (!StartDiscoveryForEmptyLicenses)
          errorModal.ShowModal(RhinoEtoApp.MainWindow);

        return shouldRetry;
      }
      else if (e is RhinoAccountsAuthTokenMismatchException)
      {
        // Inserted at the front of the notification list and shown modally. OK logs out, and any
        // button removes the notification.
        var notification = new Notification()
        {
          Title = Localization.LocalizeString("Conflicting Accounts", 65),
          Description = e.Message,
          Message = e.Message,
          ConfirmButtonTitle = Localization.LocalizeString("Close Rhino and Switch Accounts", 66),
          SeverityLevel = Notification.Severity.Critical,
        };
        notification.ButtonClicked = (x) =>
        {
          if (x == ButtonType.OK)
          {
            LogoutOfCloudZoo();
          }
          NotificationCenter.Notifications.Remove(notification);
        };
        NotificationCenter.Notifications.Insert(0, notification);
        notification.ShowModal(); /* this explicitly shows modally.*/
        return false;
      }
      else if (e is System.Security.Cryptography.CryptographicException)
      {
         return Rhino.UI.Dialogs.ShowMessage("Please see https://www.licensing.example/go/mac/data-protection-failed.\n\n" + e.ToString(), "", canRetry ? ShowMessageButton.RetryCancel : ShowMessageButton.OK, ShowMessageIcon.Error) == ShowMessageResult.Retry;
      }
      HostUtils.DebugString($"Exception caught while getting lease from cloud zoo");
      HostUtils.DebugString($"{e}");
      return Rhino.UI.Dialogs.ShowMessage(LOC.STR("An unexpected error occurred.") + "\n\n" + e.Message, "", canRetry ? ShowMessageButton.RetryCancel : ShowMessageButton.OK, ShowMessageIcon.Error) == ShowMessageResult.Retry;
    }

    /// <summary>
    /// Obtains a lease and records it as a license. The selection is manual when
    /// ManualEntitySelection is set or a RHINO_TOKEN is present, and automatic otherwise. The
    /// result is applied on the UI thread, or directly when headless: the plugin is notified, its
    /// callback registered, and the license stored and written.
    /// </summary>
    private bool GetCloudZooLease(LicenseUiModel uiModel)
    {
      if (uiModel?.ZooClientParameters?.OnLeaseChanged == null)
      {
        return false;
      }

      var fn = new Func<CancellationToken, IProgress<ProgressInfo>, ProgressModal, Task>(async (cancelToken, progress, progressModal) =>
      {
        Func<CancellationToken, Task<bool>> loginPrompt = null;
        if (uiModel.SkipLoginPrompt)
        {
          loginPrompt = (loginPromptCancelToken) => Task.FromResult(true);
        }
        else
        {
          // The prompt waits on an endless Task.Delay tied to a linked token. It ends when cts is
          // cancelled or the outer token fires, and the modal then switches back to its progress
          // layout; ret is true only after Yes was clicked.
          loginPrompt = async (loginPromptCancelToken) =>
          {
            bool ret = false;
            using (var cts = new CancellationTokenSource())
            using (var linkedCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, loginPromptCancelToken))
            {
              await Application.Instance.InvokeAsync(() =>
              {
                Rhino.UI.Dialogs.KillSplash();
                progressModal.YesButton.Click += (object sender, EventArgs e) =>
                        {
                          ret = true;
                          cts.Cancel();
                        };
                progressModal.NoButton.Click += (object sender, EventArgs e) =>
                        {
                          cts.Cancel();
                        };
                cts.Cancel();
              });
              try
              {
                await Task.Delay(-1, linkedCancelTokenSource.Token);
              }
              catch (OperationCanceledException)
              {
              }
              finally
              {
                await Application.Instance.InvokeAsync(() => progressModal.SwitchToProgressLayout());
              }
            }
            return ret;
          };
        }
        Tuple<LeaseToken, OAuth2Token, OpenIDConnectToken> tuple = null;
        if (Settings.GetBool("ManualEntitySelection", false) || this.m_rhino_token is not null)
        {
          tuple = await _GetCloudZooLeaseManuallyAsync(cancelToken, progress, loginPrompt, uiModel.ZooClientParameters.ProductGuid, uiModel.ZooClientParameters.ProductTitle).ConfigureAwait(false);
        }
        else
        {
          tuple = await _GetCloudZooLeaseAutomaticallyAsync(cancelToken, progress, loginPrompt, uiModel.License.Header.ProductId, uiModel.ZooClientParameters.ProductTitle, uiModel.Registration.EmailAddress).ConfigureAwait(false);
        }
        Action action = () =>
        {
          var leaseLeaseArgs = new LicenseLeaseChangedEventArgs(LicenseLeaseFromLeaseToken(tuple.Item1, tuple.Item3));
          Icon icon;
          uiModel.ZooClientParameters.OnLeaseChanged(leaseLeaseArgs, out icon);
          
          // The key is ProductGuid under a RHINO_TOKEN and the license's ProductId otherwise. It
          // must match the product id carried by later leases, because OnLeaseChanged looks
          // callbacks up by that id.
          var key = m_rhino_token != null ? uiModel.ZooClientParameters.ProductGuid : uiModel.License.Header.ProductId;
          m_cloud_zoo_callbacks[key] = uiModel.ZooClientParameters.OnLeaseChanged;

          var license = ZooLicenseFromLeaseToken(tuple.Item1, tuple.Item3, icon);
          license.Header.PluginId = uiModel.ZooClientParameters.ProductGuid;
          m_license_table.ReplaceLicense(license);
          license.Write();
        };
        if (RhinoApp.IsRunningHeadless)
        {
          action();
        }
        else
        {
          Eto.Forms.Application.Instance.Invoke(action);
        }
      });
      // Retry is allowed and errors are shown. The product id goes to the error modal's
      // add-license link and its logout cleanup.
      return _PerformCloudZooTask(fn, TimeSpan.FromMinutes(10), true, true, uiModel.License.Header.ProductId);
    }

    /// <summary>
    /// Creates and stores a network license entry for this host. Identity comes from licenseHeader,
    /// or, without a header, from the assembly GUID as plugin id and a new license id. Returns null
    /// if the license is invalid, the folder cannot be prepared or the write fails.
    /// </summary>
    private ZooLicense InstallNetworkLicense(Guid productId, LicenseNodeType nodeType, int productBuildType, ZooLicenseHeader licenseHeader)
    {
      ZooLicense license = new ZooLicense();
      license.Owner = ZooClientSettings.LocalHostName();
      license.NodeType = nodeType;

      if (licenseHeader != null)
      {
        license.Header.PluginId = licenseHeader.PluginId;
        license.Header.LicenseId = licenseHeader.LicenseId;
        license.Header.ProductId = licenseHeader.ProductId;
        license.Header.BuildType = licenseHeader.BuildType;
        license.Header.LicenseInstance = 0;
      }
      else
      {
        license.Header.PluginId = AssemblyGuid();
        license.Header.LicenseId = Guid.NewGuid();
        license.Header.ProductId = productId;
        license.Header.BuildType = (LicenseBuildType)productBuildType;
        license.Header.LicenseInstance = 0;
      }

      if (license.IsValid())
      {
        if (!ZooClientSettings.ElevateAndCreateLicenseFolder(false))
          return null;
        if (license.Write())
        {
          m_license_table.ReplaceLicense(license);
          return license;
        }
      }

      return null;
    }

    /// <summary>
    /// Returns true if a file exists at either LicensePath variant; the second one is checked only
    /// when the first is missing. A null header returns false.
    /// </summary>
    private bool FindLicenseFile(ZooLicenseHeader licenseHeader)
    {
      bool rc = false;
      if (null != licenseHeader)
      {
        rc = ZooLicense.FileExists(ZooClientSettings.LicensePath(licenseHeader, false, false));
        if (!rc)
          rc = ZooLicense.FileExists(ZooClientSettings.LicensePath(licenseHeader, true, false));
      }
      return rc;
    }

    /// <summary>
    /// Resets the license in place to a blank network entry owned by this host, keeping only its
    /// product id, and returns whether the result is valid. A null license returns false.
    /// </summary>
    private bool SetAsNetworkLicense(ZooLicense license)
    {
      bool rc = false;
      if (license != null)
      {
        Guid productId = license.Header.ProductId;
        license.Initialize();
        license.Owner = ZooClientSettings.LocalHostName();
        license.NodeType = LicenseNodeType.Network;
        license.Header.ProductId = productId;
        license.Header.LicenseId = Guid.NewGuid();
        rc = license.IsValid();
      }
      return rc;
    }

    /// <summary>
    /// Checks the arguments and applies the same core and signature gate as GetLicense before
    /// returning the loan.
    /// </summary>
    public bool ReturnLicense(string productPath, Guid productId)
    {
      if (string.IsNullOrEmpty(productPath) || productId.Equals(Guid.Empty))
        return false;

      if (!IsCoreRhino(productPath, productId) && !IsCallerSignedByTelteRa(productPath))
        return false;

      return ReturnLicense(productId);
    }

    /// <summary>
    /// Hands a loan back to the server. A channel error only shows a warning, and the license is
    /// removed from the table either way. The capability entry written by GetLicense must exist for
    /// this product id.
    /// </summary>
    public bool ReturnLicense(Guid productId)
    {
      lock (m_lock)
      {
        ZooLicense license = m_license_table.FindLoanedOutLicense(productId);
        if (license is null)
          return false;

        if (LicenseStateType.LoanedOut != license.Status.StateType)
          return false;

        string hostName = ZooClientSettings.ChannelHostName();
        if (string.IsNullOrEmpty(hostName))
        {
          Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to find a Zoo server.", 84));
          return false;
        }
        try
        {
          var capabilities = m_capabilities_cache[productId];
          var zooLicenseUser = GetZooLicenseUser(capabilities);
          using (ClientChannel channel = new ClientChannel())
          {
            channel.Create(hostName);
            channel.LoanInLicense(zooLicenseUser, license.Header);
          }
        }
        catch (ClientChannelException exception)
        {
          Dialogs.MessageBoxWarning(exception.Message);
        }
        return m_license_table.RemoveLicense(license);
      }
    }

    /// <summary>
    /// Turns a current loan into a checkout on the server. The new status is stored and written to
    /// disk only when the server reports CheckedOut, which is what RetrieveLicense later reuses
    /// without borrowing again. A capability entry from GetLicense is required.
    /// </summary>
    public bool CheckOutLicense(Guid productId)
    {
      lock (m_lock)
      {
        ZooLicense license = m_license_table.FindLoanedOutLicense(productId);
        if (license is null)
          return false;

        if (LicenseStateType.LoanedOut != license.Status.StateType)
          return false;

        string hostName = ZooClientSettings.ChannelHostName();
        if (string.IsNullOrEmpty(hostName))
        {
          Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to find a Zoo server.", 85));
          return false;
        }

        ZooLicenseStatus status = null;
        try
        {
          var capabilities = m_capabilities_cache[productId];
          var zooLicenseUser = GetZooLicenseUser(capabilities);
          ClientChannel channel = new ClientChannel();
          channel.Create(hostName);
          status = channel.CheckOutLicense(zooLicenseUser, license.Header);
          channel.Dispose();
        }
        catch (ClientChannelException exception)
        {
          Dialogs.MessageBoxWarning(exception.Message);
          return false;
        }

        if (status != null && LicenseStateType.CheckedOut == status.StateType)
        {
          license.Status = status;
          return license.Write();
        }
        return false;
      }
    }

    /// <summary>
    /// Returns a checkout. A status sent back by the server is adopted. Without one, including
    /// after a channel error, the license is reset locally to a loan and the user is told a restart
    /// is needed. The checkout file is deleted in every case and the method returns true.
    /// </summary>
    public bool CheckInLicense(Guid productId)
    {
      lock (m_lock)
      {
        ZooLicense license = m_license_table.FindCheckedOutLicense(productId);
        if (license is null)
          return false;

        if (LicenseStateType.CheckedOut != license.Status.StateType)
          return false;

        string hostName = ZooClientSettings.ChannelHostName();
        if (string.IsNullOrEmpty(hostName))
        {
          Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to find a Zoo server.", 86));
          return false;
        }

        ZooLicenseStatus status = null;
        try
        {
          var capabilities = m_capabilities_cache[productId];
          var zooLicenseUser = GetZooLicenseUser(capabilities);
          ClientChannel channel = new ClientChannel();
          channel.Create(hostName);
          status = channel.CheckInLicense(zooLicenseUser, license.Header);
          channel.Dispose();
        }
        catch (ClientChannelException exception)
        {
          string message = exception.Message;
        }

        if (status != null)
        {
          license.Status = status;
        }
        else
        {
          string message = string.Format(Localization.LocalizeString("Your {0} license has been checked in.\n\nThis change will not take effect until you restart Rhino.", 49), license.Header.ProductTitle);
          Dialogs.MessageBoxInformation(null, message);
          license.Status.StateType = LicenseStateType.LoanedOut;
          license.Status.Sessions.Clear();
          license.Status.DateUpdated = DateTime.UtcNow;
          license.Status.DateToExpireCheckOut = null;
        }

        ZooLicense.Delete(ZooClientSettings.LicenseCheckoutPath(license.Header));
        return true;
      }
    }

    /// <summary>
    /// After confirmation, deletes the license file of a license that is not checked out, so the
    /// next start asks for a new license. The table entry stays until restart.
    /// </summary>
    public bool ConvertLicense(Guid productId)
    {
      ZooLicense license = m_license_table.FindLicenseByProductId(productId);
      if (license is null)
      {
        string message = Localization.LocalizeString("Unable to convert license. Product license not found.", 50);
        Dialogs.MessageBoxError(null, message);
        return false;
      }

      if (license.IsNetworkCheckedOut())
      {
        Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to convert checked out license to standalone license. Please check in your license and try again.", 51));
        return false;
      }

      string licensePath = ZooClientSettings.LicensePath(license.Header, false, false);
      if (!ZooLicense.FileExists(licensePath))
      {
        licensePath = ZooClientSettings.LicensePath(license.Header, false, false);
        if (!ZooLicense.FileExists(licensePath))
        {
          Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to convert license. License file not found.", 52));
          return false;
        }
      }

      string message_quest = Localization.LocalizeString("Your license will be deleted.\n\nNext time you start Rhino, you will be asked for a new license. You may need to validate your license again.\n\nDo you want to delete your current license?", 199);

      // Check with the user before completely deleting the stuff from disc
      var rc = MessageBox.Show((string)null, message_quest, MessageBoxButtons.YesNo, MessageBoxType.Question, MessageBoxDefaultButton.Default);
      if (rc != DialogResult.Yes)
        return false;

      if (ZooLicense.Delete(licensePath))
      {
        string message = Localization.LocalizeString("This change will not take effect until you restart Rhino", 200);
        Dialogs.MessageBoxInformation(null, message);
        return true;
      }

      // license file could not be deleted
      Dialogs.MessageBoxWarning(string.Format(Localization.LocalizeString("Unable to convert {0} license.", this, 72), license.Header.ProductTitle));
      return false;
    }

    /// <summary>
    /// Deletes both file variants (first flag false, then true) and removes the table entry.
    /// Returns false when no license for the product exists.
    /// </summary>
    public bool DeleteLicense(Guid productId)
    {
      ZooLicense license = m_license_table.FindLicenseByProductId(productId);
      if (license != null)
      {
        ZooLicense.Delete(ZooClientSettings.LicensePath(license.Header, false, true));
        ZooLicense.Delete(ZooClientSettings.LicensePath(license.Header, true, true));
        return m_license_table.RemoveLicense(license);
      }
      return false;
    }

    /// <summary>
    /// Returns an integer code: -1 for none, 0 standalone, 1 network, 2 loaned out, 3 anything else
    /// such as checked out or cloud. The order of the checks decides overlapping cases.
    /// </summary>
    public int GetLicenseType(Guid productId)
    {
      int license_type = -1;
      ZooLicense license = m_license_table.FindLicenseByProductId(productId);
      if (license != null)
      {
        if (license.IsStandalone())
        {
          license_type = 0;
        }
        else if (license.IsNetwork())
        {
          license_type = 1;
        }
        else if (license.IsNetworkLoanedOut())
        {
          license_type = 2;
        }
        else
        {
          license_type = 3;
        }
      }
      return license_type;
    }

    /// <summary>
    /// Asks the server using a user description that declares both per-user and per-core
    /// capability. A missing host and channel errors show a warning and return false.
    /// </summary>
    public bool IsCheckOutEnabled()
    {
      string hostName = ZooClientSettings.ChannelHostName();
      if (string.IsNullOrEmpty(hostName))
      {
        Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to find a Zoo server.", 73));
        return false;
      }
      try
      {
        var zooLicenseUser = GetZooLicenseUser(LicenseCapabilities.SupportsZooPerUser | LicenseCapabilities.SupportsZooPerCore);
        ClientChannel channel = new ClientChannel();
        channel.Create(hostName);
        bool answer = channel.IsCheckOutEnabled(zooLicenseUser);
        channel.Dispose();
        return answer;
      }
      catch (ClientChannelException exception)
      {
        Dialogs.MessageBoxWarning(exception.Message);
      }
      return false;
    }

    /// <summary>
    /// Builds one status per table entry. Cloud entries report whether a live lease token exists
    /// and its Exp. Dates are converted to local time, and an empty table returns null rather than
    /// an empty array.
    /// </summary>
    public LicenseStatus[] GetLicenseStatus()
    {
      var statusList = new List<LicenseStatus>();
      foreach (ZooLicense license in m_license_table)
      {
        LicenseStatus licenseStatus = new LicenseStatus();
        licenseStatus.PluginId = license.Header.PluginId;
        licenseStatus.ProductId = license.Header.ProductId;
        licenseStatus.BuildType = license.Header.BuildType;
        licenseStatus.LicenseTitle = license.Data.LicenseTitle;
        licenseStatus.SerialNumber = license.Data.SerialNumber;
        if (license.Data.DateToExpire.HasValue)
        {
          licenseStatus.ExpirationDate = license.Data.DateToExpire.Value.ToLocalTime();
        }
        if (license.IsStandalone())
        {
          licenseStatus.LicenseType = LicenseType.Standalone;
        }
        else if (license.IsNetwork())
        {
          licenseStatus.LicenseType = LicenseType.Network;
        }
        else if (license.IsNetworkLoanedOut())
        {
          licenseStatus.LicenseType = LicenseType.NetworkLoanedOut;
        }
        else if (license.IsCloudZoo())
        {
          LeaseToken token;
          m_cloud_zoo_manager.LeaseTokens.TryGetValue(license.Header.ProductId, out token);
          licenseStatus.CloudZooLeaseIsValid = token != null;
          if (token != null)
            licenseStatus.CloudZooLeaseExpiration = token.Exp;
          licenseStatus.LicenseType = LicenseType.CloudZoo;
        }
        else
        {
          licenseStatus.LicenseType = LicenseType.NetworkCheckedOut;
          if (license.Status.DateToExpireCheckOut.HasValue)
          {
            licenseStatus.CheckOutExpirationDate = license.Status.DateToExpireCheckOut.Value.ToLocalTime();
          }
        }
        licenseStatus.RegisteredOwner = license.Data.RegisteredOwner;
        licenseStatus.RegisteredOrganization = license.Data.RegisteredOrganization;
        licenseStatus.ProductIcon = license.Data.ProductIcon;
        statusList.Add(licenseStatus);
      }
      return statusList.Count == 0 ? null : statusList.ToArray();
    }

    /// <summary>
    /// Same mapping as GetLicenseStatus, for a single product. Returns null when the product has no
    /// license.
    /// </summary>
    public LicenseStatus GetOneLicenseStatus(Guid productId)
    {
      LicenseStatus licenseStatus = null;
      ZooLicense license = m_license_table.FindLicenseByProductId(productId);
      if (license != null)
      {
        licenseStatus = new LicenseStatus();
        licenseStatus.PluginId = license.Header.PluginId;
        licenseStatus.ProductId = license.Header.ProductId;
        licenseStatus.BuildType = license.Header.BuildType;
        licenseStatus.LicenseTitle = license.Data.LicenseTitle;
        licenseStatus.SerialNumber = license.Data.SerialNumber;
        if (license.Data.DateToExpire.HasValue)
        {
          licenseStatus.ExpirationDate = license.Data.DateToExpire.Value.ToLocalTime();
        }
        if (license.IsStandalone())
        {
          licenseStatus.LicenseType = LicenseType.Standalone;
        }
        else if (license.IsNetwork())
        {
          licenseStatus.LicenseType = LicenseType.Network;
        }
        else if (license.IsNetworkLoanedOut())
        {
          licenseStatus.LicenseType = LicenseType.NetworkLoanedOut;
        }
        else if (license.IsCloudZoo())
        {
          LeaseToken token;
          m_cloud_zoo_manager.LeaseTokens.TryGetValue(license.Header.ProductId, out token);
          licenseStatus.CloudZooLeaseIsValid = token != null;
          if (token != null)
            licenseStatus.CloudZooLeaseExpiration = token.Exp;
          licenseStatus.LicenseType = LicenseType.CloudZoo;
        }
        else
        {
          licenseStatus.LicenseType = LicenseType.NetworkCheckedOut;
          if (license.Status.DateToExpireCheckOut.HasValue)
          {
            licenseStatus.CheckOutExpirationDate = license.Status.DateToExpireCheckOut.Value.ToLocalTime();
          }
        }
        licenseStatus.RegisteredOwner = license.Data.RegisteredOwner;
        licenseStatus.RegisteredOrganization = license.Data.RegisteredOrganization;
        licenseStatus.ProductIcon = license.Data.ProductIcon;
      }
      return licenseStatus;
    }

    /// <summary>
    /// Timer callback on a pool thread. Under m_lock it sends UpdateLicense for each loaned or
    /// checked-out license over one channel. Any failure, including a missing capability entry,
    /// ends the round silently, and the next tick tries again.
    /// </summary>
    private void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
      lock (m_lock)
      {
        if ((m_license_table.LoanedOutLicenseCount() + m_license_table.CheckedOutLicenseCount()) > 0)
        {
          string hostName = ZooClientSettings.ChannelHostName();
          if (!string.IsNullOrEmpty(hostName))
          {
            try
            {
              ClientChannel channel = new ClientChannel();
              channel.Create(hostName);
              foreach (ZooLicense license in m_license_table)
              {
                if (LicenseStateType.LoanedOut == license.Status.StateType
                    || LicenseStateType.CheckedOut == license.Status.StateType)
                {
                  var capabilities = m_capabilities_cache[license.Header.ProductId];
                  var zooLicenseUser = GetZooLicenseUser(capabilities);
                  channel.UpdateLicense(zooLicenseUser, license.Header);
                }
              }
              channel.Dispose();
              channel = null;
              return;
            }
            catch
            {
              return;
            }
          }
        }
      }
    }

    /// <summary>
    /// Shutdown path: loans back every loaned-out license while checked-out ones stay out, ignores
    /// all errors, and then clears the whole table either way.
    /// </summary>
    public void ReturnAllLicense()
    {
      lock (m_lock)
      {
        if (m_license_table.LoanedOutLicenseCount() > 0)
        {
          string hostName = ZooClientSettings.ChannelHostName();
          if (!string.IsNullOrEmpty(hostName))
          {
            try
            {
              ClientChannel channel = new ClientChannel();
              channel.Create(hostName);
              foreach (ZooLicense license in m_license_table)
              {
                if (LicenseStateType.LoanedOut == license.Status.StateType)
                {
                  var capabilities = m_capabilities_cache[license.Header.ProductId];
                  var zooLicenseUser = GetZooLicenseUser(capabilities);
                  channel.LoanInLicense(zooLicenseUser, license.Header);
                }
              }
              channel.Dispose();
              channel = null;
            }
            catch
            {
            }
          }
        }
        m_license_table.Clear();
      }
    }

    /// <summary>
    /// Copies owner and organization from the product's license. The ref values stay untouched when
    /// no license is found.
    /// </summary>
    public bool GetRegisteredOwnerInfo(
      Guid productId,
      ref string registeredOwner,
      ref string registeredOrganization
      )
    {
      bool rc = false;
      ZooLicense license = m_license_table.FindLicenseByProductId(productId);
      if (license is not null)
      {
        registeredOwner = license.Data.RegisteredOwner;
        registeredOrganization = license.Data.RegisteredOrganization;
        rc = true;
      }
      return rc;
    }

    /// <summary>
    /// Uses the assembly's GuidAttribute when it is present; the literal id applies only when the
    /// attribute is absent.
    /// </summary>
    public static Guid AssemblyGuid()
    {
      string id = "51e3409b-68e9-4535-bd6e-a8e85509f07f";
      object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false);
      if (attributes.Any())
        id = ((GuidAttribute)attributes.First()).Value;
      return new Guid(id);
    }

    ZooCultureInfo m_culture_info;
    /// <summary>
    /// Serializes retrieval, return, checkout, check-in, timer refresh and shutdown, which all read
    /// or change the table and talk to the server.
    /// </summary>
    object m_lock;
    ClientLicenseTable m_license_table;
    Dictionary<Guid, ZooClientParameters> m_getlicense_args;

    CloudZooManager m_cloud_zoo_manager;
    /// <summary>
    /// Non-null only for a valid RHINO_TOKEN on a server installation. It switches GetLicense and
    /// lease selection to token mode.
    /// </summary>
    RhinoToken m_rhino_token;
    ConcurrentDictionary<Guid, Rhino.PlugIns.OnLeaseChangedDelegate> m_cloud_zoo_callbacks;

    Timer m_timer;
    /// <summary>
    /// Set once by RhinoApp.Initialized. Until then, LicenseValidationRefresh does nothing on
    /// Windows.
    /// </summary>
    private bool m_rhino_initialized { get; set; }

    /// <summary>
    /// Keyed by license GUID and read with the indexer in the loan, checkout, check-in, timer and
    /// shutdown paths, which therefore expect GetLicense to have stored an entry first.
    /// </summary>
    private ConcurrentDictionary<Guid, LicenseCapabilities> m_capabilities_cache = new ConcurrentDictionary<Guid, LicenseCapabilities>();
    /// <summary>
    /// Maps a license GUID to the requesting plugin's id. The lease handler uses it to put the
    /// right PluginId on cloud licenses.
    /// </summary>
    private ConcurrentDictionary<Guid, Guid> m_license_to_plugin_id_cache = new ConcurrentDictionary<Guid, Guid>();
  }
}
