using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Eto.Forms;
using Newtonsoft.Json;
using Rhino;
using Rhino.PlugIns;
using Rhino.UI;
using ValidationClient.UI.Models;
using TelteRa.Network;
using ZooCommon;
using ValidationClient;
using Button = Eto.Forms.Button;

namespace ValidationClient.UI.ViewModels
{
  class ValidateWithServer : BaseValidationStep
  {
    public ValidateWithServer(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Retrieving Validation Code", 49);
      Text = Localization.LocalizeString("Retrieving your validation code... Please wait.", 50);
    }

    /// <summary>
    /// Runs when the step is shown and pushes exactly one follow-up step for every outcome: an
    /// error reply, a success, an unreadable reply, or an exception. The exception path marshals
    /// back to the UI thread with AsyncInvoke before pushing.
    /// </summary>
    public override async void OnShown()
    {
      string url = UiModel.ValidationUrl;
      string postdata = Registration.GetPostData(UiModel);
      HttpStatusCode? errorStatus = null;
      try
      {
        using (var m_client = Proxy.CreateHttpClient())
        {
          // Fifteen seconds overrides whatever timeout the proxy client came with. When it
          // expires, the resulting exception goes to the catch block and ends up as
          // ServerNotFoundStep.
          m_client.Timeout = new TimeSpan(0, 0, 15);
          Util.Log("Posting to {0}", url);
          StringContent content = new StringContent(postdata, Encoding.UTF8, "application/x-www-form-urlencoded");
          // Asks the server to answer in JSON, because the reply below is deserialized as
          // ValidationResponse.
          m_client.DefaultRequestHeaders.Add("x-response-format", "application/json");
          var post = await m_client.PostAsync(url, content);
          string serverReply = await post.Content.ReadAsStringAsync();
          // The client throws nothing on an error status: kept so that an error reply that is no
          // validation response is mapped by its status in the catch block.
          if (!post.IsSuccessStatusCode)
            errorStatus = post.StatusCode;

          // An empty reply body matches none of the branches, so no step is pushed and the dialog
          // stays on this progress page.
          if (!string.IsNullOrEmpty(serverReply))
          {
            ValidationResponse deserializedReply = JsonConvert.DeserializeObject<ValidationResponse>(serverReply);
            if (deserializedReply.error != null)
            {
              int errorCode = deserializedReply.error.code;
              // ExitCode is only set when the code maps to a known ValidationStatus. Unknown
              // numbers such as 925 or 922 leave ExitCode as it was, but the switch still routes
              // them.
              if (Enum.IsDefined(typeof(ValidationStatus), errorCode))
              {
                UiModel.ExitCode = (ValidationStatus)errorCode;
              }

              string serverError = deserializedReply.error.description;
              string contact = null;
              if (deserializedReply.error.contact != null)
                contact = deserializedReply.error.contact;

              switch (errorCode)
              {
                case (int)ValidationStatus.ProductUpgradeRequired:
                // When an upgrade key was already entered, control breaks out to the generic
                // ErrorStep instead of asking for the key again, which would otherwise loop.
                case 925:
                  // the user needs to enter a new serial number
                  // push the Enter Upgrade Serial Number step
                  if (string.IsNullOrEmpty(UiModel.Registration.UpgradeCDKey))
                  {
                    Controller.Push(new EnterUpgradeKey(UiModel));
                    return;
                  }
                  break;
                case (int)ValidationStatus.InvalidUserName: //InvalidUserName
                case (int)ValidationStatus.EvaluationEmailNeeded: //EvaluationEmailNeeded
                case 922:
                case 928:
                  // Need email from user, clear the ReasonForChange only 
                  // when the user hasn't entered an email.  If errorCode is
                  // InvalidUserName, but the user entered an email we want
                  // to show the original message from the server, which 
                  // indicates that the user email was bad.
                  if (string.IsNullOrWhiteSpace(UiModel.Registration.ConfirmEmailAddress))
                  {
                    UiModel.InitialErrorMessage = "";
                  }
                  else
                  {
                    UiModel.InitialErrorMessage = serverError;
                  }
                  Controller.Push(new EnterEmail(UiModel));
                  return;
                case (int)ValidationStatus.EvaluationCodeNotFound:  //EvaluationCodeNotFound
                case 920: //EvaluationCodeExpired
                case (int)ValidationStatus.ServerEvaluationCodeApiDisabled: //ServerEvaluationCodeApiDisabled
                  UiModel.InitialErrorMessage = serverError;
                  Controller.Push(new EnterUpgradeKey(UiModel));
                  return;
                case (int)ValidationStatus.RhinoLicensedToOtherDevice: //RhinoLicensedToOtherComputer
                  // When CalledFromZoo is true, this case and the similar ones below break out of
                  // the switch and show the generic ErrorStep.
                  if (!UiModel.CalledFromZoo)
                  {
                    LicenseInClassicZoo e = new LicenseInClassicZoo(UiModel);
                    e.ExistingServerName = deserializedReply.error.existing_device_name;
                    Controller.Push(e);
                    return;
                  }
                  break;
                case (int)ValidationStatus.RhinoRequiresZooAdminLogin: //ZooAdminAccountRequiresZooAdminLicense
                  if (!UiModel.CalledFromZoo)
                  {
                    // Put up a page that says:
                    // This computer does not show the license as installed in the ACC.
                    // Would you like to log in simply as a designer rather that installing the ACC for yourself?
                    // If you wish to login as an administrator, you will need access to the admin computer
                    // where the ACC will prompt you to login via a web page.

                    string existingName = deserializedReply.error.existing_device_name;
                    // A blank device name, or one containing "Personal: ", is treated as a
                    // non-team licence, so the team-only designer login option is not offered.
                    if (String.IsNullOrWhiteSpace(existingName) || existingName.Contains("Personal: "))
                    {
                      // Not a team license, so don't offer the option to just log in as a designer
                      LicenseInCloudZoo lic = new LicenseInCloudZoo(UiModel, deserializedReply.error);
                      Controller.Push(lic);
                    }
                    else
                    {
                      LicenseInCloudZooTeam lic = new LicenseInCloudZooTeam(UiModel, deserializedReply.error);
                      Controller.Push(lic);
                    }
                    return;
                  }
                  break;
                case (int)ValidationStatus.RhinoLicensedToOtherDeviceCanUse:
                  if (!UiModel.CalledFromZoo)
                  {
                    LicenseInOtherStandaloneDevice lio = new LicenseInOtherStandaloneDevice(UiModel, deserializedReply.error);
                    lio.ExistingDeviceName = deserializedReply.error.existing_device_name;
                    Controller.Push(lio);
                    return;
                  }
                  break;
              }
              
              // Generic error handling case
              Controller.Push(new ErrorStep(UiModel, serverError, null, errorCode, contact));
            }
            else if (deserializedReply.success != null)
            {
              // The code is stored before verification, so VerifyLicenseKey reads these fields. If
              // verification fails, the values stay on the licence.
              UiModel.License.Data.ValidationCode = deserializedReply.success.validation_code;
              UiModel.License.Data.ValidationCodeInstallDate = DateTime.UtcNow;
              // AddRange appends to the existing list, so a repeated validation can add duplicate
              // cluster serial numbers.
              UiModel.License.Data.ClusterSerialNumbers.AddRange(deserializedReply.success.cluster_serial_numbers);

              LicenseData pluginslicense;
              // Expired server codes are tolerated only while the online-validation deadline is
              // still in the future by network time.
              bool allowExpiredServerCode = UiModel.License.Data.OnlineValidationRequiredBefore > ZooCommon.Time.NtpDateTimeNow();
              var verifyResult = UiModel.ZooClientParameters.VerifyLicenseKey(
                UiModel.License.Data.ProductLicense,
                UiModel.License.Data.ValidationCode,
                UiModel.License.Data.ValidationCodeInstallDate,
                allowExpiredServerCode,
                out pluginslicense);

              switch (verifyResult)
              {
                case ValidateResult.ErrorHideMessage:
                case ValidateResult.ErrorShowMessage:
                {
                  string msg = string.Format(Localization.LocalizeString("The validation code received from the server is not valid: {0}", 432), UiModel.License.Data.ValidationCode);
                  // A specific message from the plug-in licence replaces the generic text that
                  // includes the code.
                  if (!string.IsNullOrWhiteSpace(pluginslicense.ErrorMessage))
                    msg = pluginslicense.ErrorMessage;
                  UiModel.ExitCode = ValidationStatus.InvalidResponse;
                  Controller.Push(new ErrorStep(UiModel, msg, null, (int)ValidationStatus.InvalidResponse, ErrorStep.DefaultSupportContact));
                }
                  break;
                case ValidateResult.Success:
                  // License has been validated and we can just show the complete step
                  UiModel.Result = LicenseUiModelResult.Standalone;
                  Controller.Push(new CompleteStep(UiModel));
                  break;
              }
             
            }
            else
            {
              // A reply with neither error nor success is treated as invalid, and the raw reply is
              // passed on as detail.
              UiModel.ExitCode = ValidationStatus.InvalidResponse;
              Controller.Push(new ErrorStep(UiModel, Localization.LocalizeString("An error occurred while retrieving your validation code.", 58), serverReply, (int)ValidationStatus.InvalidResponse, ErrorStep.DefaultSupportContact));
            }      
          }
        }
      }
      catch (Exception ex)
      {
        Application.Instance.AsyncInvoke(()=>
        {
          UiModel.InitialErrorMessage = ex.GetType() + ": " + ex.Message;
          var step = HandleWebException(ex, errorStatus);
          Controller.Push(step);
        });
      }
    }

    /// <summary>
    /// Maps a request failure to a step. Anything other than an HTTP error status (the server's
    /// reply, or a protocol error with a response), apart from proxy-auth 407, is reported as the
    /// server being unreachable.
    /// </summary>
    BaseValidationStep HandleWebException(Exception exception, HttpStatusCode? errorStatus)
    {
      UiModel.InitialErrorMessage = exception.GetType() + ": " + exception.Message;

      WebException webEx = exception as WebException;
      if (webEx == null && errorStatus == null)
      {
        return new ServerNotFoundStep(UiModel);
      }

      if (errorStatus != null || webEx.Status == WebExceptionStatus.ProtocolError)
      {
        var resp = webEx?.Response as HttpWebResponse;

        if (resp != null || errorStatus != null)
        {
          var statusCode = errorStatus ?? resp.StatusCode;
          if (statusCode == HttpStatusCode.ProxyAuthenticationRequired)
          {
            return new ServerNotFoundStep(UiModel);
          }
          // Server is not responding
          if (statusCode == HttpStatusCode.InternalServerError)
          {
            return new ErrorStep(UiModel, Localization.LocalizeString("We're sorry, our validation server isn't working properly right now.\r\n\r\nPlease try again tomorrow.\r\n\r\nIf you continue to experience errors validating, please contact Rhino Support at http://www.rhino3d.com/support", 47), UiModel.InitialErrorMessage, (int)HttpStatusCode.InternalServerError, null);
          }

          // Show a generic error message
          if (string.IsNullOrWhiteSpace(UiModel.InitialErrorMessage))
            UiModel.InitialErrorMessage = "";
          // The validation URL is appended so the error details show which endpoint failed.
          UiModel.InitialErrorMessage = UiModel.InitialErrorMessage + " " + UiModel.ValidationUrl;
          return new ErrorStep(UiModel, Localization.LocalizeString("The validation server encountered an error while generating your validation code.", 55), UiModel.InitialErrorMessage, (int)statusCode, ErrorStep.DefaultSupportContact);
        }
      }
      else if (webEx.Status == WebExceptionStatus.NameResolutionFailure)
      {
        return new ServerNotFoundStep(UiModel);
      }
      return new ServerNotFoundStep(UiModel);
    }
    
    public override Control GetMainContent()
    {
      var table = new TableLayout(
        new Label
        {
          Text = Text,
          TextAlignment = TextAlignment.Center
        },
        null,
        new ProgressBar{Indeterminate = true});
      return table;
    }
  }
}
