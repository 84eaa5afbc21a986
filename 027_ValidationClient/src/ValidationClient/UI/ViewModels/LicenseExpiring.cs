/*
 * Tells the user the license is expiring or has expired. DaysToLicenseExpire fills days by
 * reference. Zero or less gives "License Expired", and for example 5 gives "License Expires in 5
 * Days". Continue closes the wizard, and the body comes from LicenseExpiringView.
 */
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
  
  internal class LicenseExpiring : BaseValidationStep
  {
    public LicenseExpiring(LicenseUiModel uiModel) : base(uiModel)
    {
      var days = 0;
      uiModel.License.Data.DaysToLicenseExpire(ref days);
      if (days <= 0)
      {
        Title = Localization.LocalizeString("License Expired", 11);
      }
      else
      {
        Title = string.Format(Localization.LocalizeString("License Expires in {0} Days", 12), days);
      }
      NextButtonText = Localization.LocalizeString("Continue", 13);
    }

    public override bool OnNextButtonClicked()
    {
      Controller.Close();
      return false;
    }

    public override Control GetMainContent()
    {
      return new LicenseExpiringView(this);
    }
  }
}
