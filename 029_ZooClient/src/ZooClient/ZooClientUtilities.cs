/*
 * Implements the licensing interface that Rhino calls into, forwarding most requests to the
 * ClientManager.TheManager singleton. Every method that takes a verify object first runs IsValid,
 * either directly or through AskUserForLicense. IsValid accepts a call only when the object's type
 * is VerifyFromZooCommon from the RhinoCommon assembly and a RhinoCommon method is somewhere on
 * the current call stack. When the check fails, the method returns false, -1, null or nothing.
 * Initialize must pass this check before it hooks logging to Rhino's debug output. The GetLicense
 * and AskUserForLicense methods build a LicenseUiModel from the caller's parameters, wire cloud
 * login and logout delegates to the manager, and hand the model to the manager.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TelteRa.RhinoAccounts;
using Rhino;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using ZooCommon;
using static ZooCommon.Log;
using ValidationClient.UI.Models;

namespace ZooClient
{
  /// <summary>
  /// This class implements the  Zoo Client interface which gets called from Rhino.Licensing code
  /// </summary>
  public class ZooClientUtilities : IZooClientUtilities
  {
    /// <summary>
    /// Static so the logger is subscribed at most once per process, however many instances call
    /// Initialize.
    /// </summary>
    static LogHandler g_log_handler;
    static bool IsValid(object verify, Assembly assembly)
    {
      // Captures the full call stack up front, starting with IsValid itself, then its caller, and
      // so on outward.
      var callingFrames = new StackTrace().GetFrames();

      var type = verify?.GetType();
      if (null == type)
        return false;

      // Assembly and type names are compared ignoring case, so a type with the right name from any
      // other assembly is rejected.
      if (!type.Assembly.GetName().Name.Equals("RhinoCommon", StringComparison.OrdinalIgnoreCase))
        return false;

      if (!type.Name.Equals("VerifyFromZooCommon", StringComparison.OrdinalIgnoreCase))
        return false;

      // Any RhinoCommon frame anywhere on the stack is enough; the direct caller does not have to
      // be RhinoCommon.
      foreach (var frame in callingFrames)
      {
        if (frame.GetMethod().DeclaringType.Assembly.GetName().Name.Equals("RhinoCommon", StringComparison.OrdinalIgnoreCase))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Returns false without enabling logging when the verify check fails.
    /// </summary>
    public bool Initialize(object verify)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }

      // The null test keeps repeated Initialize calls from adding the handler twice and doubling
      // every log line.
      if (null == g_log_handler)
      {
        g_log_handler = new LogHandler(LogHandler);
        Log.Logger += g_log_handler;
      }

      Log.Message("Zoo initialized and logging enabled.");

      return true;
    }

    /// <summary>
    /// Falls back to the silhouette image when no user is logged in or the manager has no avatar.
    /// </summary>
    public System.Drawing.Image LoggedInUserAvatar
    {
      get
      {
        System.Drawing.Image result = ClientManager.TheManager.LoggedInUserAvatar;

        if (ClientManager.TheManager.UserIsLoggedIn && null != result)
        {
          return result;
        }
        else
        {
          return UIResources.silhouette;
        }
      }
    }

    public string LoggedInUserName
    {
      get { return ClientManager.TheManager.LoggedInUserName; }
    }

    public bool UserIsLoggedIn
    {
      get { return ClientManager.TheManager.UserIsLoggedIn; }
    }

    /// <summary>
    /// Returns whatever NtpDateTimeNow gives, with no fallback to the local clock.
    /// </summary>
    public DateTime GetCurrentTime()
    {
      return ZooCommon.Time.NtpDateTimeNow();
    }

    static void LogHandler(string message)
    {
      HostUtils.DebugString(message);
    }

    /// <summary>
    /// Gives null either when the check fails or when there is no manager.
    /// </summary>
    public string Echo(object verify, string message)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
        return null;

      var cm = ClientManager.TheManager;
      if (null != cm)
        return cm.Echo(message);
      return null;
    }

    /// <summary>
    /// Has no verify check; any exception from the dialog is reported and turned into false,
    /// leaving result as the dialog last set it.
    /// </summary>
    public bool ShowRhinoExpiredMessage(Mode mode, ref int result)
    {

      try
      {
        return ValidationClient.UI.Dialogs.ShowRhinoExpiredMessage(mode, RhinoEtoApp.MainWindow, ref result);
      }
      catch (Exception e)
      {
        HostUtils.ExceptionReport(e);
        return false;
      }
    }

    /// <summary>
    /// Used by ValidationClient.UI.Models.LicenseUiModel constructor
    /// </summary>

    public bool GetLicense(object verify, ZooClientParameters parameters)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }

      // CanPingZooServer is copied once, when the model is built.
      var ui_model = new LicenseUiModel(parameters)
      {
        CanPingZooServer = ClientManager.CanPingZooServer
      };

      var manager = ClientManager.TheManager;
      if (null != manager)
      {
        // The lambda reads the user name each time it is invoked, so the UI sees logins made after
        // the model was built.
        ui_model.GetCloudZooLoggedInUserName = () => manager.LoggedInUserName;
        // Cloud login and logout are wired only for this version's or the previous version's
        // commercial product GUID; other products get a model without them.
        if (parameters.ProductGuid == RhinoBuildConstants.LICENSE_GUID_THIS_VERSION ||
          parameters.ProductGuid == RhinoBuildConstants.LICENSE_GUID_PREV_VERSION)
        {
          ui_model.CloudZooLogoutAction = manager.LogoutOfCloudZoo;
          // The closure reads ui_model.Registration.EmailAddress when the login runs, not when the
          // delegate is created.
          ui_model.CloudZooLoginAsyncWithRedirect = (ct, progress, redirectUriFn, keepListening) =>
            manager.LoginToCloudZooWithRedirectAsync(ct, progress, redirectUriFn, keepListening, ui_model.Registration.EmailAddress);
          ui_model.CloudZooLoginAsync = (ct, progress) => manager.LoginToCloudZooAsync(ct, progress);
        }
        return manager.GetLicense(ui_model);
      }

      return false;
    }

    public bool GetLicense(object verify, ZooClientParameters parameters,
      Func<Uri, Tuple<OpenIDConnectToken, OAuth2Token>, CancellationToken, Task<Uri>> redirectUriFn, bool keepListening)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }

      // Same as the other overload, except that login goes through the caller's redirect function
      // and CloudZooLoginAsyncWithRedirect is left unset.
      var ui_model = new LicenseUiModel(parameters)
      {
        CanPingZooServer = ClientManager.CanPingZooServer
      };

      var manager = ClientManager.TheManager;
      if (null != manager)
      {
        ui_model.GetCloudZooLoggedInUserName = () => manager.LoggedInUserName;
        if (parameters.ProductGuid == RhinoBuildConstants.LICENSE_GUID_THIS_VERSION ||
          parameters.ProductGuid == RhinoBuildConstants.LICENSE_GUID_PREV_VERSION)
        {
          ui_model.CloudZooLogoutAction = manager.LogoutOfCloudZoo;
          // The caller's redirectUriFn and keepListening are captured, so every login from this
          // model uses them.
          ui_model.CloudZooLoginAsync = (ct, p) => manager.LoginToCloudZooWithRedirectAsync(ct, p, redirectUriFn, keepListening, ui_model.Registration.EmailAddress);
        }
        return manager.GetLicense(ui_model);
      }

      return false;
    }

    /// <summary>
    /// Not called from Rhino
    /// </summary>
    /// <param name="verify"></param>
    /// <param name="productId"></param>
    /// <returns>
    /// Returns false if a product is not associated with productId, otherwise
    /// returns true.
    /// </returns>
    public bool ReturnLicense(object verify, Guid productId)
    {
      // Returns false when the check fails, when there is no manager, or when the manager returns
      // false.
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }

      var cm = ClientManager.TheManager;
      // Short-circuit evaluation keeps a null manager from being called.
      return null != cm && cm.ReturnLicense(productId);
    }

    public bool ReturnLicense(object verify, string productPath, Guid productId)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }

      var cm = ClientManager.TheManager;
      return null != cm && cm.ReturnLicense(productPath, productId);
    }

    public bool CheckOutLicense(object verify, Guid productId)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }

      var cm = ClientManager.TheManager;
      return null != cm && cm.CheckOutLicense(productId);
    }

    public bool CheckInLicense(object verify, Guid productId)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }

      var cm = ClientManager.TheManager;
      return null != cm && cm.CheckInLicense(productId);
    }

    public bool ConvertLicense(object verify, Guid productId)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }

      var cm = ClientManager.TheManager;
      return null != cm && cm.ConvertLicense(productId);
    }

    public bool DeleteLicense(object verify, Guid productId)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }

      var cm = ClientManager.TheManager;
      return null != cm && cm.DeleteLicense(productId);
    }

    /// <summary>
    /// -1 means the check failed or there is no manager; any other value comes from the manager.
    /// </summary>
    public int GetLicenseType(object verify, Guid productId)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return -1;
      }

      var cm = ClientManager.TheManager;
      if (null != cm)
        return cm.GetLicenseType(productId);
      return -1;
    }

    public bool IsCheckOutEnabled(object verify)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }

      var cm = ClientManager.TheManager;
      return null != cm && cm.IsCheckOutEnabled();
    }

    public LicenseStatus[] GetLicenseStatus(object verify)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return null;
      }

      var cm = ClientManager.TheManager;
      if (null != cm)
        return cm.GetLicenseStatus();
      return null;
    }

    public LicenseStatus GetOneLicenseStatus(object verify, Guid productId)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return null;
      }

      var cm = ClientManager.TheManager;
      if (null != cm)
        return cm.GetOneLicenseStatus(productId);
      return null;
    }

    /// <summary>
    /// The manager is only tested for null; the buy dialog is opened by ValidationClient directly.
    /// </summary>
    public void ShowBuyLicenseUi(object verify, Guid productId)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return;
      }

      var cm = ClientManager.TheManager;
      if (null != cm)
        ValidationClient.UI.Dialogs.ShowBuyLicenseUi(productId);
    }

    /// <summary>
    /// Unlike GetLicense, this wires both login delegates for every product GUID and sets no logout
    /// action.
    /// </summary>
    public bool AskUserForLicense(object verify, ZooClientParameters parameters)
    {
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }

      var ui_model = new LicenseUiModel(parameters)
      {
        CanPingZooServer = ClientManager.CanPingZooServer
      };

      var manager = ClientManager.TheManager;
      if (null != manager)
      {
        ui_model.GetCloudZooLoggedInUserName = () => manager.LoggedInUserName;
        // This login does not take the registration email, unlike the redirect variant below.
        ui_model.CloudZooLoginAsync = (ct, p) => manager.LoginToCloudZooAsync(ct, p);
        ui_model.CloudZooLoginAsyncWithRedirect = (ct, p, redirectUriFn, keepListening) =>
          manager.LoginToCloudZooWithRedirectAsync(ct, p, redirectUriFn, keepListening, ui_model.Registration.EmailAddress);
        return manager.AskUserForLicense(ui_model);
      }

      return false;
    }

    /// <summary>
    /// Not call from Rhino
    /// </summary>
    public bool LicenseOptionsHandler(object verify, ZooClientParameters parameters)
    {
      // The verify object is passed through, so the check runs inside AskUserForLicense.
      return AskUserForLicense(verify, parameters);
    }

    /// <param name="verify"></param>
    /// <param name="cdkey">
    /// Not really a CDKey but a serial number for a license file.
    /// </param>
    public bool ShowLicenseValidationUi(object verify, string cdkey)
    {
      // The result depends only on the verify check.
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Used in Rhino to get user name and organization
    /// </summary>
    public bool GetRegisteredOwnerInfo(object verify, Guid productId, ref string registeredOwner, ref string registeredOrganization)
    {
      // The ref strings keep their incoming values when the check fails or there is no manager.
      if (!IsValid(verify, Assembly.GetCallingAssembly()))
      {
        return false;
      }

      var cm = ClientManager.TheManager;
      return null != cm && cm.GetRegisteredOwnerInfo(productId, ref registeredOwner, ref registeredOrganization);
    }

    /// <summary>
    /// Goes straight to the manager, without the verify check used by the other methods.
    /// </summary>
    public bool LoginToCloudZoo()
    {
      return ClientManager.TheManager.LoginToCloudZoo();
    }

    public bool LogoutOfCloudZoo()
    {
      return ClientManager.TheManager.LogoutOfCloudZoo();
    }

    /// <summary>
    /// Gives the localized title for the license manager window.
    /// </summary>
    public static string AppTitle()
    {
      return Rhino.UI.Localization.LocalizeString("License Manager", 87);
    }
  }
}
