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
using static System.Environment;

namespace ValidationClient.UI.ViewModels
{
  internal class Registration1 : BaseValidationStep
  {
    public Registration1(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = string.Format(Localization.LocalizeString("Validate Your {0} License", 35), uiModel.ZooClientParameters.ProductTitle);

      NextButtonText = DefaultNextButtonText;

      BackButtonText = DefaultBackButtonText;

      // EN: "Skip Registration"
      LinkText = Localization.LocalizeString("Skip Registration", 38);
    }

    public override void OnShown()
    {
      // Restore the field in case user went back to previous step and set it.
      UiModel.SkipRegistration = false;
      base.OnShown();
    }

    public override void OnLinkClicked()
    {
      UiModel.SkipRegistration = true;
      Controller.Push(new ReadyToValidate(UiModel));
    }

    public override bool OnNextButtonClicked()
    {
      var view = Controller.MainContent as Registration1View;

      if (view != null)
      {
        if (view.Validate())
        {
          UiModel.License.Data.RegisteredOwner = UiModel.Registration.Name;
          UiModel.License.Data.RegisteredOrganization = UiModel.Registration.Organization;
          // Save registration information if present (only changes regional/formatting)
          UiModel.Registration.Save();
          return true;
        }

        return false;
      }

      return base.OnNextButtonClicked();
    }

    public override Control GetMainContent()
    {
      return new Registration1View(this);
    }

    public override BaseValidationStep GetNextStep()
    {
      return new Registration2(UiModel);
    }
  }
}
