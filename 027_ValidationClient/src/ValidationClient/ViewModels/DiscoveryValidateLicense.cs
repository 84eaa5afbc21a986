using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ZooCommon;
using ZooConfig;
using Eto.Drawing;
using Eto.Forms;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using TelteRa.Network;
using Rhino.PlugIns;
using Rhino.Resources;
using Rhino.UI;

namespace ValidationClient.ViewModels
{
  /// <summary>
  /// Wizard step that runs license discovery in the background and pushes the next step based on
  /// the returned sub-status. Every path ends by pushing exactly one step, including the catch-all
  /// exception handler.
  /// </summary>
  class DiscoveryValidateLicense : BaseValidationStep
  {
    /// <summary>
    /// Static, so the retry count is shared by every instance and survives the re-pushed copies of
    /// this step. It resets to zero only when the retry branch gives up.
    /// </summary>
    private static int ConnectionAttempts = 0;
    private readonly bool m_include_previous_license_key;

    public DiscoveryValidateLicense(LicenseUiModel uiModel, bool includePreviousLicense) : base(uiModel)
    {
      Title = Localization.LocalizeString("Discovering Your Licenses", 586);
      Text = Localization.LocalizeString("Please wait...", 28);

      m_include_previous_license_key = includePreviousLicense;
    }

    /// <summary>
    /// Async void: exceptions past the first await cannot reach the caller, so the whole body sits
    /// in one try/catch that routes any failure to DiscoveryError.
    /// </summary>
    public override async void OnShown()
    {
      try
      {
        UiModel.ErrorMessage = string.Empty;

        // call the licensediscovery service to initiate ipc and get the status
        string error_message = string.Empty;

        // The out parameter is assigned on the worker thread; error_message is read only after the
        // await, so it holds the value the call left.
        var user_parameters = await Task.Run(() => { return LicenseDiscovery.GetUserParameters(UiModel, out error_message); });

        // No user parameters means IPC failed. Connectivity decides the screen: nothing reachable
        // goes to "server not found", internet only goes to "service down", and a reachable main
        // server gets up to two fresh retries before falling back to the error text.
        if (user_parameters == null)
        {
          var server_url = await HitServers();
          if (string.IsNullOrEmpty(server_url))
            Controller.Push(new ServerNotFoundStep(UiModel));
          else if(server_url == "online")
            Controller.Push(new ValidationServerDown(UiModel));
          else if(server_url == "https://api.teltera.com" && ConnectionAttempts < 2)
          {
            // The retry is a new step instance. It runs its own OnShown and sees the shared
            // counter, so with the counter at 0 and then 1, two retries happen before the counter
            // reaches 2 and this branch is skipped.
            Controller.Push(new DiscoveryValidateLicense(UiModel,false));
            ++ConnectionAttempts;
          }
          else
          {
            // Reset here so a later discovery run starts with a full retry budget.
            ConnectionAttempts = 0;
            if (!string.IsNullOrEmpty(error_message))
            {
              UiModel.ErrorMessage = error_message;
              // "TIMEOUT" is the only error text routed differently; it is treated like an
              // unreachable server.
              if (error_message == "TIMEOUT")
              {
                Controller.Push(new ServerNotFoundStep(UiModel));
              }
              else
                Controller.Push(new DiscoveryError(UiModel));
            }
            else
              Controller.Push(new DiscoveryError(UiModel));
          }
          
          return;
        }

        // Stored before the discovery call so later steps can reuse the parameters even if
        // discovery fails.
        UiModel.UserParameters = user_parameters;
        var status = await Task.Run(() => { return LicenseDiscovery.CreateLicenseDiscovery(user_parameters, m_include_previous_license_key, out error_message); });
        // Stored even when null or unsuccessful; DiscoveryError and DiscoveryErrorStep read their
        // text and links from it.
        UiModel.LicenseDiscoveryStatus = status;

        if( null == status || !status.Success)
        {
          if( !string.IsNullOrEmpty(error_message) )
          {
            UiModel.ErrorMessage = error_message;
            if (error_message == "TIMEOUT")
            {
              Controller.Push(new ServerNotFoundStep(UiModel));
              return;
            } 
          }

          Controller.Push(new DiscoveryError(UiModel));
          return;
        }

        if(status.Data == null)
        {
          UiModel.ErrorMessage = "License discovery success but license data is missing";
          Controller.Push(new DiscoveryError(UiModel));
          return;
        }

        // the user's HIL is not even in our DB
        if (status.Data.UnassignedLicenseFound)
        {
          Controller.Push(new DiscoveryFoundLicenseLogin(UiModel));
          return;
        }

        switch (status.Data.Status)
        {
          // No licenses were found, start a new license conversation
          case SubStatus.NO_STATUS: // 907

            // A non-null ZooHosts list is enough to offer the Zoo server screen, even if the list
            // is empty.
            if (UiModel.LicenseDiscoveryStatus?.Data?.ZooHosts != null)
            {
              Controller.Push(new DiscoveryFoundZooServer(UiModel));
            }
            else
            {
              Controller.Push(new DiscoveryNotFoundDialog(UiModel));
            }
            break;


          // Found an unassigned license - verify this is your license by
          // logging in to the accounts server

          case SubStatus.UNASSIGNED_LICENSE_FOUND: // 908
            Controller.Push(new DiscoveryFoundLicenseLogin(UiModel));
            break;

          // Found an assigned license, but it was assigned to a device +
          // The user is online, and we can perform the move
          case SubStatus.MOVE_COMPLETE: // 909
            Controller.Push(new DiscoveryLicenseReadyToMove(UiModel));
            break;

          // Found an assigned license, but it was assigned to a device
          // We are ready to validate it to the user's device

          case SubStatus.ASSIGN_COMPLETE: // 910
            if (IsLicenseExpired())
            {
              Controller.Push(new DiscoveryLicenseExpired(UiModel));
            }
            else
            {
              Controller.Push(new DiscoveryLicenseReadyToAssign(UiModel));
            }
            break;

          // Keyserver returned no status - i.e., not our product type, 
          // license key does not exist
          case SubStatus.NOT_FOUND_IN_SYSTEM: // 911
            Controller.Push(new DiscoveryNotFoundDialog(UiModel));
            break;

          // Keyserver found a license that does not match your HIL

          case SubStatus.REQUEST_VERIFEID_LICENSE: // 913
          case SubStatus.REQUEST_LICENSE_KEY: // 914
            Controller.Push(new DiscoveryPreviousLicenseKey(UiModel));
            break;

          case SubStatus.LICENSE_KEY_MISMATCH: // 902
          case SubStatus.EMAIL_MISMATCH: // 915
            Controller.Push(new DiscoveryWrongEmailAddress(UiModel));
            break;

          // Keyserver found an assigned license, but it was assigned to a device
          case SubStatus.ASSIGNED_TO_DEVICE: // 916
            // With no device list, the step cannot tell where the license sits, so it shows "in
            // use" instead of offering assignment.
            if (UiModel.LicenseDiscoveryStatus?.Data?.DiscoveredOnDevices != null)
            {
              var device = UiModel?.LicenseDiscoveryStatus?.Data?.DiscoveredOnDevices?.FirstOrDefault();
              // Only the first device is inspected. The flag is set, never cleared here, so it
              // persists on the shared model.
              if (device?.DeviceType == "CloudZoo")
              {
                // The device the license is currently assigned to
                // is already a CloudZoo - offer ONLY the CloudZoo ux
                UiModel.OfferCloudZooOnly = true;
              }
              Controller.Push(new DiscoveryLicenseReadyToAssign(UiModel));
            }
            else
            {
              Controller.Push(new DiscoveryLicenseInUse(UiModel));
            }
            break;

          // Keyserver found an assigned license, but it is already assigned to a different device, does not have an Internet sid, so it is assigned to a lan zoo device
          case SubStatus.ASSIGNED_TO_EXTERNAL_DEVICE: // 917
            Controller.Push(new DiscoveryLicenseInUse(UiModel));
            break;

          // Keyserver returned an Internet SID, and is ready to assign to the user's current device
          case SubStatus.TRANSFER_SID_TO_EXERNAL_DEVICE: // 918
            Controller.Push(new DiscoveryLicenseReadyToMove(UiModel));
            break;

          // Keyserver returned an LAN SID, and is ready to assign to the user's current device
          case SubStatus.TRANSFER_NON_SID_TO_EXERNAL_DEVICE: // 919
            Controller.Push(new DiscoveryLicenseReadyToMoveLanZoo(UiModel));
            break;

          // Keyserver returned a Cloud Zoo license, and is ready to move it
          case SubStatus.TRANSFER_CLOUD_TO_EXTERNAL_DEVICE: // 920
            Controller.Push(new DiscoveryLicenseReadyToMoveCloudZoo(UiModel));
            break;

          // Entitlement found in Zoo DB
          case SubStatus.ENTITLEMENT_FOUND: // 921
            Controller.Push(new DiscoveryLicenseVerifyKey(UiModel));
            break;

          // Entitlement not found in Zoo DB
          case SubStatus.ENTITLEMENT_NOT_FOUND: // 922
            Controller.Push(new DiscoveryLicenseExpired(UiModel));
            break;

          // Internal debugging status
          case SubStatus.DEBUG_EXIT: // 999 
            Controller.Push(new DiscoveryErrorStep(UiModel));
            break;

          // Something we didn't expect
          default:
            // status.Data is non-null by this point, so the "Unknown status error" branch is not
            // reached in practice.
            UiModel.ErrorMessage = (status?.Data != null) ? string.Format("Unhandled Status Code: {0}", status.Data?.Status) : "Unknown status error";
            Controller.Push(new DiscoveryError(UiModel));
            break;
        }
      }
      catch (Exception ex)
      {
        UiModel.ErrorMessage = ex.Message;
        // Stored in a static on DiscoveryError, so the last trace stays visible to any later error
        // screen.
        DiscoveryError.StackTrace = ex.StackTrace;
        Controller.Push(new DiscoveryError(UiModel));
      }
    }

    public override Control GetMainContent()
    {
      var image = new ImageView { Image = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.LicenseDiscovery_searchingPng, new Eto.Drawing.Size(64, 64)) };

      var label = new Eto.Forms.Label
      {
        Text = Localization.LocalizeString("Looking for your licenses...\n\nPlease wait...", 28),
      };

      var inner_layout = new TableLayout
      {
        Rows = {
          new TableRow
          {
            // The two empty expanding cells on either side center the image and label
            // horizontally.
            Cells = { new TableCell(new Eto.Forms.Label(), true), new TableCell(image), new TableCell(label), new TableCell(new Eto.Forms.Label(), true) }
          }
        },
        Spacing = new Eto.Drawing.Size(8, 8),
        Padding = new Eto.Drawing.Padding(0, 50, 0, 20),
      };

      var layout = new TableLayout
      {
        Rows = {
          inner_layout,
          null, // spacer
          new ProgressBar{Indeterminate = true},
        },
        Spacing = new Eto.Drawing.Size(8, 8),
      };

      return layout;
    }

    /// <summary>
    /// Only a 200 to HEAD counts as reachable. Redirects, other statuses, timeouts and exceptions
    /// all return false.
    /// </summary>
    private async Task<bool> IsServerReachable(string url, HttpClient client)
    {
      try
      {
        var request = new HttpRequestMessage(HttpMethod.Head, url);
        var result = await client.SendAsync(request);
        if(result.StatusCode == HttpStatusCode.OK)
          return true;
        return false;
      }
      catch
      {
        return false;
      }
    }
    
    /// <summary>
    /// Re-verifies the stored key because it may have entered grace or expired since it was saved.
    /// This has a side effect: it stamps DateAdded with the local time.
    /// </summary>
    private bool IsLicenseExpired()
    {
      // Verify the license again since it could be grace/expired
      var result = UiModel.ZooClientParameters.VerifyLicenseKey(UiModel.License.Data.ProductLicense, null,
        DateTime.MinValue, 
        UiModel.License.IsLicenseValidationGracePeriodExpired(ZooCommon.Time.NtpDateTimeNow()),
        out var ld);

      UiModel.License.Data.DateAdded = DateTime.Now;

      // Expired if verification fails for any reason, or if the license data itself reports
      // expiry.
      return result != ValidateResult.Success || UiModel.License.Data.IsLicenseExpired();
    }

    /// <summary>
    /// Check if the main server is reachable or at least if there is internet
    /// </summary>
    /// <returns>main server address, "online", or null</returns>
    private async Task<string> HitServers()
    {
      using (var client = Proxy.CreateHttpClient())
      {
        // Timeout in seconds, shared by all three probes. In the worst case, with nothing
        // reachable, this takes 30 s direct or 135 s through a proxy.
        int timeout = 10;
        if (Proxy.RequestIsProxied("https://api.teltera.com"))
        {
          timeout = 45;
        }

        client.Timeout = new TimeSpan(0, 0, timeout);

        var main = await IsServerReachable("https://api.teltera.com/ping", client);
        if (main) return "https://api.teltera.com";

        // A second and third public host are tried so that one regional block does not read as
        // "offline". These probes only distinguish "online" from no connectivity.
        var google = await IsServerReachable("http://www.google.com", client);
        if (google) return "online";

        var baidu = await IsServerReachable("http://www.baidu.com", client);
        if (baidu) return "online";
      }
      return null;
    }
  }
}
