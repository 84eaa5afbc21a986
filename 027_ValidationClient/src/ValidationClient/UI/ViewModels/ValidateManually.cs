using Eto.Forms;
using Rhino;
using Rhino.Resources;
using static Rhino.Resources.Assets;
using Rhino.UI;
using ValidationClient.UI.Views;
#if SERVER
using ValidationServer.UI;
#else
using ValidationClient.UI.Models;
#endif

namespace ValidationClient.UI.ViewModels
{
  class ValidateManually : BaseValidationStep
  {
    public ValidateManually(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Get Validation Code Manually", 54);
      NextButtonText = DefaultNextButtonText;
#if SERVER
      BackButtonText = DefaultBackButtonText;
#endif
    }

    public override bool OnNextButtonClicked()
    {
      UiModel.Result = LicenseUiModelResult.Standalone;
      Settings.SaveSetting("ManualValidationInProgress", "true");
      Controller.Push(new EnterValidationCode(UiModel));
      return false;
    }

    public override bool OnBackButtonClicked()
    {
      Settings.DeleteSetting("ManualValidationInProgress");
      Controller.Pop();
      return false;
    }

    public override Control GetMainContent()
    {
      return new ValidateManuallyView(this);
    }
  }
}
