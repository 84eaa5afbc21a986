using Eto.Forms;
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
  class SelectLicense : BaseValidationStep
  {
    public SelectLicense(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = string.Format(Localization.LocalizeString("{0} Needs a License", 149), uiModel.ZooClientParameters.ProductTitle);

      if (uiModel.ShowRemoveLicenseButton)
      {
        LinkText = Localization.LocalizeString("Remove License", 38);
      }
    }

    public override bool OnNextButtonClicked()
    {
      UiModel.Result = LicenseUiModelResult.CloudZoo;
      Controller.Close();
      return false;
    }

    public override void OnLinkClicked()
    {
      UiModel.SkipRegistration = true;
      UiModel.Result = LicenseUiModelResult.StandaloneRemoveValidation;
      Controller.Close();
    }

    public override Control GetMainContent()
    {
      return new SelectLicenseTypeView(this);
    }
  }
}
