using Eto.Drawing;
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
  internal class Registration2 : BaseValidationStep
  {
    public Registration2(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("About You", 39);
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
      return new Registration2View(this);
    }

    public override BaseValidationStep GetNextStep()
    {
      return new Registration3(UiModel);
    }
  }
}
