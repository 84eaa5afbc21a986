using Eto.Forms;
using ValidationClient.Views;
using static ZooCommon.ZooClientSettings;
#if SERVER
using ValidationServer.UI;
#else
using ValidationClient.UI;
using ValidationClient.UI.Models;
#endif

namespace ValidationClient.UI.ViewModels
{
  class LicenseInCloudZoo : ValidationFailedViewModelBase
  {
    public LicenseInCloudZoo(LicenseUiModel uiModel, ValidationErrorResponse errorResponse)
      : base(uiModel, errorResponse)
    {
    }

    public override Control GetMainContent()
    {
      var panel = new StackLayout
      {
        Spacing = 10,
        HorizontalContentAlignment = HorizontalAlignment.Stretch
      };

      if (UiModel?.ZooClientParameters?.Capabilities is not Rhino.PlugIns.LicenseCapabilities clientCapabilities)
        return null;

      if (ErrorResponse.email_has_license_in_cloud_zoo)
      {
        panel.Items.Add(new Label
        {
          Font = Rhino.UI.Fonts.BoldHeadingFont.ToEto(),
          Text = Rhino.UI.Localization.LocalizeString("The license key you entered is already in your Rhino Account.", 17)
        });
      }
      else
      {
        panel.Items.Add(new Label
        {
          Font = Rhino.UI.Fonts.BoldHeadingFont.ToEto(),
          Text = Rhino.UI.Localization.LocalizeString("The license key you entered is already in use in a Rhino Account.", 17)
        });
      }

      if ((clientCapabilities & Rhino.PlugIns.LicenseCapabilities.SupportsStandalone) != 0)
      {
        var bulletList = CreateBulletListLayout();

        if (ErrorResponse.email_has_license_in_cloud_zoo)
        {
          bulletList.AddItem(
            string.Format(Rhino.UI.Localization.LocalizeString("Login as {0} to use Rhino now", 16), UiModel.Registration?.EmailAddress),
            OnLoginAsSomeoneElseClicked);
        }
        else
        {
          bulletList.AddItem(
            string.Format(Rhino.UI.Localization.LocalizeString("Login as {0} to use Rhino now", 36), ErrorResponse.existing_email_hint),
            OnLoginAsSomeoneElseClicked);
        }

        bulletList.AddItem(
          Rhino.UI.Localization.LocalizeString("Share this license with a team of people...", 61),
          $"https://www.vendor.example/6/validation/cloud-zoo-share-with-team?device={ErrorResponse.existing_device_name}&device_hint={ErrorResponse.existing_device_hint}&email_hint={ErrorResponse.existing_email_hint}&sn={UiModel.License?.SerialNo}");

        bulletList.AddItem(
          Rhino.UI.Localization.LocalizeString("Disable sharing and use this license only on this computer...", 72),
          $"https://www.vendor.example/6/validation/cloud-zoo-to-standalone?device={ErrorResponse.existing_device_name}&device_hint={ErrorResponse.existing_device_hint}&email_hint={ErrorResponse.existing_email_hint}&sn={UiModel.License?.SerialNo}");

        bulletList.AddItem(
          Rhino.UI.Localization.LocalizeString("Enter a different license key", 40),
          (sender, e) => Controller.Push(new EnterLicenseKey(UiModel)));

        panel.Items.Add(bulletList);
      }

      return panel;
    }
  }
}
