/*
 * Tells the user when the license expires or expired and offers a link that sends the wizard to
 * license selection.
 */
using Eto.Forms;
using Eto.Drawing;
using System;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;

namespace ValidationClient.UI.Views
{
  class LicenseExpiringView : Eto.Forms.Panel
  {
    LicenseExpiring m_step;
    public LicenseExpiringView(LicenseExpiring step)
    {
      m_step = step;

      int daysLeft = 0;
      // daysLeft starts at 0 and stays there unless DaysToLicenseExpire sets it, which then picks
      // the past-tense message.
      step.UiModel.License.Data.DaysToLicenseExpire(ref daysLeft);

      string expires;
      // Zero or negative days use the "expired" wording and any positive count the "expires"
      // wording; a missing DateToExpire formats as an empty date.
      if (daysLeft <= 0)
        expires = string.Format(Localization.LocalizeString("Your {0} license expired on {1}.",460), step.UiModel.License.Product, step.UiModel.License.Data.DateToExpire?.ToString("d"));
      else
        expires = string.Format(Localization.LocalizeString("Your {0} license expires on {1}.",461), step.UiModel.License.Product, step.UiModel.License.Data.DateToExpire?.ToString("d"));

      var layout = new StackLayout
      {
        HorizontalContentAlignment = HorizontalAlignment.Center,
        Spacing = 10
      };

      layout.Items.Add(new StackLayoutItem(expires, HorizontalAlignment.Center));

      var changeLicenseKeyLabel = new WrappingLinkLabel
      {
        Text = Localization.LocalizeString("Change your license key",462),
      };
      changeLicenseKeyLabel.Click += EnterLicenseButton_Click;
      layout.Items.Add(changeLicenseKeyLabel);
      Content = layout;
    }

    void EnterLicenseButton_Click(object sender, EventArgs e)
    {
      // Pushes SelectLicense on the same UiModel so a different key can be entered.
      m_step.Controller.Push(new SelectLicense(m_step.UiModel));
    }
  }
}
