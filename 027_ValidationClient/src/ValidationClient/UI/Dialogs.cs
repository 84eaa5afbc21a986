/*
 * Opens the license wizard and the message boxes of the validation client. Each public Show…Form
 * method picks a first BaseValidationStep from the state of a LicenseUiModel and the host's
 * internet setting. It then hands that step to ShowValidationWizard, which stores it on the model,
 * resets the model's Result to Undefined and shows a modal ValidationWizardForm. The call returns
 * true only when Result differs from Undefined once the dialog closes. Every dialog and message
 * box here closes the splash screen before it appears.
 */
using Rhino.UI;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.Commands;
using Rhino.Display;
using ValidationClient.UI.Models;
using ValidationClient.ViewModels;
using ValidationClient.UI.ViewModels;
using ValidationClient.UI.Views;

namespace ValidationClient.UI
{
  public static class Dialogs
  {
    //... Login Required Dialog
    public static bool ShowLoginDialogBox()
    {
      // Invoke runs the question on the UI thread and blocks until the user answers, so this can
      // be called from a worker thread, as ShowLoginDialogBoxTask does.
      return Application.Instance.Invoke(() =>
      {
        Rhino.UI.Dialogs.KillSplash();
        if (MessageBox.Show(
          Localization.LocalizeString("You are not currently logged in to your Rhino Account. Would you like to log in now?", 455),
          Localization.LocalizeString("Login Required", 106),
          MessageBoxButtons.YesNo, MessageBoxType.Question, MessageBoxDefaultButton.Yes) == DialogResult.Yes)
        {
          return true;
        }
        return false;
      });
    }

    public static Task<bool> ShowLoginDialogBoxTask(CancellationToken cancelToken)
    {
      // The token is only checked before the task starts; once the question is showing, cancelling
      // it does not close the message box.
      return Task.Run(() => ShowLoginDialogBox(), cancelToken);
    }

    private static void ShowDialog(Dialog dialog, Control parentControl)
    {
      Rhino.UI.Dialogs.KillSplash();
      dialog.ShowModal(parentControl);
    }

    /// <summary>
    /// Moves the sending dialog so its centre matches the primary screen's centre, e.g. a 1920x1080
    /// screen and a 480x120 dialog give (960-240, 540-60) = (720, 480); senders that are not a
    /// Dialog are ignored.
    /// </summary>
    private static void CenterDialogOnScreen(object sender, EventArgs e)
    {
      if (!(sender is Dialog dialog))
      {
        return;
      }

      var screen = Screen.PrimaryScreen.Bounds;

      var centerX = (screen.Width / 2d) - (dialog.Width / 2d);
      var centerY = (screen.Height / 2d) - (dialog.Height / 2d);

      dialog.Location = new Eto.Drawing.Point((int)centerX, (int)centerY);
    }

    public static bool ShowClientLicenseForm(LicenseUiModel uiModel)
    {
      BaseValidationStep initialStep;
      // Server and network results go straight to server setup; every other result goes through
      // the discovery checks below.
      switch (uiModel.Result)
      {
        case LicenseUiModelResult.ZooServer:
        case LicenseUiModelResult.Network:
          initialStep = new SetZooServer(uiModel);
          break;
        default:
          // Only plug-ins whose capability flags include Discoverability use the discovery steps;
          // the others fall through to SelectLicense.
          if (((uiModel.ZooClientParameters.Capabilities & ZooCommon.ZooClientParameters.PlugInCapabilities.Discoverability) == ZooCommon.ZooClientParameters.PlugInCapabilities.Discoverability))
          {
            if (uiModel.LicenseDiscoveryStatus is LicenseDiscoveryStatus results)
            {
              if (results.Data?.UnassignedLicenseFound ?? false)
              {
                System.Collections.Generic.Dictionary<string, string> unassignedLicenseDetails;
                // An unassigned license whose details contain the first marker value is preferred;
                // otherwise the first one holding "Evaluation" is taken, and the result is null if
                // neither matches.
                if (results.Data.UnassignedLicenseDetails.Any(c => c.ContainsValue("eLIS")) )
                {
                  unassignedLicenseDetails = results.Data.UnassignedLicenseDetails.FirstOrDefault(c => c.ContainsValue("eLIS"));
                
                }
                else
                {
                  unassignedLicenseDetails = results.Data.UnassignedLicenseDetails.FirstOrDefault(c => c.ContainsValue("Evaluation"));
                }
                

                
                
                // The found key is written both to the user parameters and to the license data,
                // with the plug-in id, registration and local host name, so the ready-to-assign
                // step can use it; without a "key" entry the user has to type one.
                if (unassignedLicenseDetails != null && unassignedLicenseDetails.ContainsKey("key"))
                {
                  unassignedLicenseDetails.TryGetValue("key", out var key);

                  uiModel.UserParameters.LicenseKey = key;

                  uiModel.License.Data.ProductLicense = key;
                  uiModel.License.Header.PluginId = uiModel.ZooClientParameters.ProductGuid;
                  uiModel.License.Data.RegisteredOwner = uiModel.Registration.Name;
                  uiModel.License.Data.RegisteredOrganization = uiModel.Registration.Organization;
                  uiModel.License.Owner = ZooCommon.ZooClientSettings.LocalHostName();
                  initialStep = new ValidationClient.ViewModels.DiscoveryLicenseReadyToAssign(uiModel);
                }
                else
                {
                  initialStep = new ValidationClient.ViewModels.DiscoveryEnterLicenseKey(uiModel);
                }
                // This break leaves the whole switch, so a found unassigned license always skips
                // the change-license and begin-discovery branches below.
                break;
              }
            }

            // A floating-license change takes priority over an existing product, sending the user
            // to the network activity step.
            if (!string.IsNullOrEmpty(uiModel.ExistingLicense.Product) || uiModel.ChangeLicenseFloatLicense)
            {
              if (uiModel.ChangeLicenseFloatLicense)
              {
                initialStep = new RhinoAccountsNetworkActivityStep(uiModel);
              }
              else
              {
                initialStep = new ValidationClient.ViewModels.DiscoveryChangeLicense(uiModel);
              }
            }
            else
            {
              if (uiModel.StartDiscoveryAtNetworkStep)
              {
                // Starting at the network step skips the EULA pages and reuses the license's
                // registered email as the registration email.
                uiModel.ShowEulaAgreements = false;
                uiModel.Registration.EmailAddress = uiModel.License.Data.RegisteredEmail;
                initialStep = new ValidationClient.ViewModels.DiscoveryValidateLicense(uiModel, false);
              }
              else
              {
                initialStep = new ValidationClient.ViewModels.BeginLicenseDiscovery(uiModel);
              }
            }
          }
          else
          {
            initialStep = new SelectLicense(uiModel);
          }
          break;
      }
      return ShowValidationWizard(initialStep, uiModel.ParentWindow);
    }

    public static bool ShowValidationFormConfirmEmail(LicenseUiModel uiModel)
    {
      var initialStep = new EnterEmail(uiModel);
      if (Rhino.RhinoApp.IsInternetAccessAllowed)
        initialStep.NextStep = new ConnectToServer(uiModel);
      else
        initialStep.NextStep = new ValidateManually(uiModel);
      return ShowValidationWizard(initialStep, uiModel.ParentWindow);
    }

    public static bool ShowLicenseValidationForm(LicenseUiModel uiModel)
    {
      // if we have already started validation in a previous session
      if (!string.IsNullOrWhiteSpace(Settings.GetSetting("ManualValidationInProgress")))
      {
        // Resuming a manual validation goes straight to code entry, whatever else the model holds.
        var enterCodeInitialStep = new EnterValidationCode(uiModel);
        return ShowValidationWizard(enterCodeInitialStep, uiModel.ParentWindow);
      }

      BaseValidationStep initialStep;
      // Without a registered email, standalone licenses start at Welcome; the others ask for an
      // email first and then either connect or validate manually, depending on internet access.
      if (string.IsNullOrEmpty(uiModel.License.Data.RegisteredEmail))
      {
        BaseValidationStep confirmationStep = null;
        if (Rhino.RhinoApp.IsInternetAccessAllowed)
        {
          confirmationStep = new ConnectToServer(uiModel);
        }
        else
        {
          confirmationStep = new ValidateManually(uiModel);
        }
        if (uiModel.License.IsStandalone())
        {
          initialStep = new Welcome(uiModel);
        }
        else
        {
          initialStep = new EnterEmail(uiModel, confirmationStep);
        }
      }
      else
      {
        if (Rhino.RhinoApp.IsInternetAccessAllowed)
          initialStep = new ConnectToServer(uiModel);
        else
          initialStep = new ValidateManually(uiModel);
      }

      return ShowValidationWizard(initialStep, uiModel.ParentWindow);
    }

    public static bool ShowExpiringLicenseForm(LicenseUiModel uiModel, Control parentControl)
    {
      var initialStep = new LicenseExpiring(uiModel);
      return ShowValidationWizard(initialStep, parentControl);
    }

    /// <summary>
    /// Shows the validation wizard starting at the given step
    /// </summary>
    private static bool ShowValidationWizard(BaseValidationStep firstStep, Control parentControl)
    {
      var uiModel = firstStep.UiModel;
      uiModel.InitialStep = firstStep;
      var form = new ValidationWizardForm(uiModel);

      // Steps signal success by setting Result; resetting it here stops a value from an earlier
      // run from being read as success.
      uiModel.Result = LicenseUiModelResult.Undefined;


      ShowDialog(form, parentControl);

      return uiModel.Result != LicenseUiModelResult.Undefined;
    }

    public static void ShowBuyLicenseUi(Guid productId)
    {
      // The product GUID is appended to the license URL in its default hyphenated form.
      System.Diagnostics.Process.Start(string.Format("{0}{1}", ZooCommon.ZooClientSettings.LicenseUrl(), productId.ToString()));
    }

    public static bool ShowRhinoExpiredMessage(Rhino.Runtime.Mode mode, Control parentWindow, ref int result)
    {
      var dialog = new RhinoExpiredMessage(mode);
      ShowDialog(dialog, parentWindow);
      return dialog.Result == DialogResult.Ok; // false effectively means selected exit
    }

    #region Message Boxes
    public static void MessageBoxInformation(object owner, string message)
    {
      Rhino.UI.Dialogs.KillSplash();
      MessageBox.Show(message, AppTitle(), MessageBoxButtons.OK, MessageBoxType.Information);
    }

    public static void MessageBoxWarning(string message)
    {
      // A null owner is passed through; the message boxes do not use the owner.
      MessageBoxWarning(null, message);
    }

    public static void MessageBoxWarning(object owner, string message)
    {
      Rhino.UI.Dialogs.KillSplash();
      MessageBox.Show(message, AppTitle(), MessageBoxButtons.OK, MessageBoxType.Warning);
    }

    public static void MessageBoxError(object owner, string message)
    {
      Rhino.UI.Dialogs.KillSplash();
      MessageBox.Show(message, AppTitle(), MessageBoxButtons.OK, MessageBoxType.Error);
    }

    public static string AppTitle()
    {
      // Every message box here uses this localized title.
      return Localization.LocalizeString("License Manager", 492);
    }
    #endregion
  }
}
