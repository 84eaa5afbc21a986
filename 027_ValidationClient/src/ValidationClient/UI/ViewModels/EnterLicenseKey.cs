/*
 * Asks for a license key, with the entry form supplied by EnterLicenseKeyView. On Next the view's
 * own validation must pass. Offline validation then pushes ValidateManually. A product that
 * supports Rhino accounts, opened outside the Zoo with internet access allowed, pushes
 * OfferRhinoAccount. Otherwise the registration is saved, Result becomes Standalone and the wizard
 * closes.
 */
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.PlugIns;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;
using ValidationClient.ViewModels;

namespace ValidationClient.UI.ViewModels
{
  internal class EnterLicenseKey : BaseValidationStep
  {
    public EnterLicenseKey(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Enter your license key", 10);
      NextButtonText = DefaultNextButtonText;
      BackButtonText = DefaultBackButtonText;
    }

    public override bool OnNextButtonClicked()
    {
      bool output = true;
      
      // The view is read back from Controller.MainContent. If something else is displayed, Next
      // returns false and does nothing.
      var licenseKeyView=Controller.MainContent as EnterLicenseKeyView;
      if(licenseKeyView == null)
        return false;

      if (!licenseKeyView.Validate())
      {
        return false;
      }
      
      if (UiModel.ValidateOffline)
      {
        Controller.Push(new ValidateManually(UiModel));
        return true;
      }

      // All three conditions must hold: the SupportsRhinoAccounts capability bit is set, the step
      // was not called from the Zoo, and internet access is allowed.
      if ((UiModel.ZooClientParameters.Capabilities & LicenseCapabilities.SupportsRhinoAccounts) == LicenseCapabilities.SupportsRhinoAccounts && !UiModel.CalledFromZoo && RhinoApp.IsInternetAccessAllowed)
      {
        Controller.Push(new OfferRhinoAccount(UiModel));
        output = true;
      }
      else
      {
        UiModel.Registration.Save();
        UiModel.Result = LicenseUiModelResult.Standalone;
        Controller.Close();
        // Discovery mode, so we can close and switch to application mode.
        output = true;
      }
      return output;
    }

    public override Control GetMainContent()
    {
      return new EnterLicenseKeyView(this);
    }
  }
}
