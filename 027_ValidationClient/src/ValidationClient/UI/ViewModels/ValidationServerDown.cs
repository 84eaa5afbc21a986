/*
 * Step shown when the validation server can't be reached, offering to close the wizard or to retry
 * from the connect step.
 */
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  class ValidationServerDown : BaseValidationStep
  {
    public ValidationServerDown(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Validation Server Not Responding", 41);
      Text = Localization.LocalizeString("Unable to reach TelteRa validation servers. Either our servers are down (and we're working to fix them), or a firewall is blocking access.\n\nIf you cannot see https://api.teltera.com from your web browser, please open your firewall.", 44);
      // The back button is relabelled Close and closes the wizard, while the next button becomes
      // Try Again and pushes a new connect step.
      BackButtonText = Localization.LocalizeString("Close", 48);
      NextButtonText = Localization.LocalizeString("Try Again", 60);
    }

    public override bool OnBackButtonClicked()
    {
      Controller.Close();
      return false;
    }

    public override bool OnNextButtonClicked()
    {
      Controller.Push(new ConnectToServer(UiModel));
      return false;
    }
  }
}
