/*
 * Takes an offline validation code, with the entry form supplied by EnterValidationCodeView. On
 * Next an empty or whitespace-only code shows an error and the step stays. Otherwise the code's
 * install date is stamped with network time, and the key and code are checked by VerifyLicenseKey.
 * Failure clears the code and date and pushes ErrorStep with the verifier's message; success
 * pushes CompleteStep. Back pushes ValidateManually.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;
using ValidationClient.ViewModels;
using ZooCommon;

namespace ValidationClient.UI.ViewModels
{
  internal class EnterValidationCode : BaseValidationStep
  {
    public EnterValidationCode(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Enter your Validation Code", 25);
      NextButtonText = DefaultNextButtonText;
      BackButtonText = DefaultBackButtonText;
    }

    public override bool OnNextButtonClicked()
    {
      // the user is on the "Enter Validation Code" form and clicked "OK"
      if (String.IsNullOrWhiteSpace(UiModel.License.Data.ValidationCode))
      {
        Dialogs.MessageBoxError(UiModel.Controller, Localization.LocalizeString("Please enter your validation code.", 6));
        return false;
      }

      LicenseData zooData;
      var offlineDate = Time.NtpDateTimeNow();
      // forceOffline is true while the license's online-validation deadline is still later than
      // the current network time.
      var forceOffline = UiModel.License.Data.OnlineValidationRequiredBefore > offlineDate;
      UiModel.License.Data.ValidationCodeInstallDate = offlineDate;

      var validateResult = UiModel.ZooClientParameters.VerifyLicenseKey(UiModel.License.Data.ProductLicense,
        UiModel.License.Data.ValidationCode, UiModel.License.Data.ValidationCodeInstallDate, forceOffline,
        out zooData);
      
      // invalid LicenseKey
      if (validateResult != ValidateResult.Success)
      {
        // After a rejection, the code is cleared and the date reset to MinValue, so neither stays
        // on the license data.
        UiModel.License.Data.ValidationCode = null;
        UiModel.License.Data.ValidationCodeInstallDate = DateTime.MinValue;
        Controller.Push(new ErrorStep(UiModel, zooData.ErrorMessage, ErrorStep.DefaultSupportContact));
        return true;
      }

      // success
      Controller.Push(new CompleteStep(UiModel));
      return true;
    }

    public override bool OnBackButtonClicked()
    {
      Controller.Push(new ValidateManually(UiModel));
      return false;
    }

    public override Control GetMainContent()
    {
      return new EnterValidationCodeView(this);
    }
  }
}
