using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Views;
#if SERVER
using ValidationServer.UI;
#else
using ValidationClient.UI.Models;
#endif

namespace ValidationClient.UI.ViewModels
{
  internal class Registration3 : BaseValidationStep
  {
    public Registration3(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("About You", 42);
      NextButtonText = DefaultNextButtonText;
      BackButtonText = DefaultBackButtonText;
    }

    public override bool OnNextButtonClicked()
    {
      // Save registration information if present (only changes regional/formatting)
      UiModel.Registration.Save();
      return base.OnNextButtonClicked();
    }

    public override Control GetMainContent()
    {
      return new Registration3View(this);
    }

    public override BaseValidationStep GetNextStep()
    {
      return new ValidateWithServer(UiModel);
    }
  }
}
