/*
 * Failure step for a key already used as a single-computer license on another computer. The
 * heading names that computer when a device name is found, and otherwise uses a generic sentence.
 * When the client capabilities include SupportsRhinoAccounts, it adds actions to enter another
 * key, log in, or retry validation through ConnectToServer. It then adds three help links whose
 * query strings carry the device name and hints from the error response; the team-sharing link
 * also carries the serial number.
 */
using ValidationClient.Views;
using EtoUI.Model;
using Rhino;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;
using ValidationClient.UI.Models;
using Rhino.UI;
using Fonts = Rhino.UI.Fonts;
using Rhino.PlugIns;
using Rhino.DocObjects;

namespace ValidationClient.UI.ViewModels
{
  class LicenseInOtherStandaloneDevice : ValidationFailedViewModelBase
  {
    public string ExistingDeviceName = "";
    public LicenseInOtherStandaloneDevice(LicenseUiModel uiModel, ValidationErrorResponse errorResponse) :
      base(uiModel, errorResponse)
    {

    }

    public override Control GetMainContent()
    {
      var layout = new StackLayout { Spacing = 10, HorizontalContentAlignment = HorizontalAlignment.Stretch };

      // A null model, null parameters or null capabilities yields no content at all.
      LicenseCapabilities? l = UiModel?.ZooClientParameters?.Capabilities;
      if (l == null)
        return null;

      var device_name = "";
      var display_text = "";
      if (!string.IsNullOrWhiteSpace(ErrorResponse.existing_device_name))
      {
        device_name = ErrorResponse.existing_device_name;
      }
      else if (!string.IsNullOrWhiteSpace(ErrorResponse.existing_email_hint))
      {
        device_name = ErrorResponse.existing_device_hint;
      }
      // An empty or whitespace device_name selects the generic heading, which names no computer.
      if (!string.IsNullOrWhiteSpace(device_name))
      {
        display_text = Localization.LocalizeString("The license you entered is in use as a single-computer license on '"+ device_name + "' and cannot be used here!", 493);
      }
      else
      {
        display_text = Localization.LocalizeString("The license you entered is in use as a single-computer license on another computer and cannot be used here!", 494);
      }

      layout.Items.Add(new Label
      {
        Font = Fonts.BoldHeadingFont.ToEto(),
        Text = display_text
      });

      // Without SupportsRhinoAccounts, only the heading is shown.
      if ((l & LicenseCapabilities.SupportsRhinoAccounts) != 0)
      {
        // Shows the bullet list things...
        var buttons = CreateBulletListLayout();
        // The actions come first: a different key, login, and a retry that pushes ConnectToServer
        // on top of this step.
        buttons.AddItem(Localization.LocalizeString("Enter a different license key", 496),
          (sender, e) =>
          {
            Controller.Push(new EnterLicenseKey(UiModel));
          });
        // As in the team step, the caption names the user only when the getter exists and returns
        // a name.
        var userName = UiModel.GetCloudZooLoggedInUserName == null
          ? null
          : UiModel.GetCloudZooLoggedInUserName();
        var loginButton = new WrappingLinkLabel
        {
          Text = userName != null
              ? string.Format(Localization.LocalizeString("Login as {0} to use Rhino now", 21), userName)
              : Localization.LocalizeString("Login to use Rhino now", 463)
        };
        loginButton.Click += OnLoginButtonClicked;
        buttons.AddItem(loginButton);
        buttons.AddItem(Localization.LocalizeString("Try validating this license again...", 497),
          (sender, e) =>
          {
            Controller.Push(new ConnectToServer(UiModel));
          });
        layout.Items.Add(buttons);

        // The help links follow under a "Learn how to:" line, in a second bullet list.
        layout.Items.Add(Localization.LocalizeString("Learn how to:", 498));
        var linkButtons = CreateBulletListLayout();

        // These links pass the device name and both hints exactly as the error response holds
        // them.
        linkButtons.AddItem(
          Localization.LocalizeString("Remove this license key from the other computer...", 499),
          "https://www.vendor.example/6/validation/single-computer-to-single-computer" +
          "?device=" + ErrorResponse.existing_device_name +
          "&device_hint=" + ErrorResponse.existing_device_hint +
          "&email_hint=" + ErrorResponse.existing_email_hint);

        linkButtons.AddItem(
          Localization.LocalizeString("Use this license on multiple computers...", 500),
          "https://www.vendor.example/6/validation/single-computer-to-cloud-zoo" +
          "?device=" + ErrorResponse.existing_device_name +
          "&device_hint=" + ErrorResponse.existing_device_hint +
          "&email_hint=" + ErrorResponse.existing_email_hint);

        // Only this link adds the serial number. When License is null, string concatenation turns
        // it into empty text.
        linkButtons.AddItem(
          Localization.LocalizeString("Share this license with a team of people...", 501),
          "https://www.vendor.example/6/validation/cloud-zoo-share-with-team" +
          "?device=" + ErrorResponse.existing_device_name +
          "&device_hint=" + ErrorResponse.existing_device_hint +
          "&email_hint=" + ErrorResponse.existing_email_hint +
          "&sn=" + UiModel.License?.SerialNo);

        layout.Items.Add(linkButtons);
      }

      return layout;
    }
  }
}
