/*
 * Failure step for a license key that belongs to a Cloud Zoo team; it names the team and offers
 * ways forward. The team name is the error response's existing device name with every occurrence
 * of "Team: " and "CloudZoo: " removed. The options appear only when the client capabilities
 * include SupportsRhinoAccounts: a link to learn how to join the team, a login link, and a link to
 * enter a different key.
 */
using ValidationClient.Views;
using EtoUI.Model;
using Rhino;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;
using System;
using ValidationClient.UI.Models;
using Rhino.UI;
using Fonts = Rhino.UI.Fonts;
using Rhino.PlugIns;
using Rhino.DocObjects;

namespace ValidationClient.UI.ViewModels
{
  class LicenseInCloudZooTeam : ValidationFailedViewModelBase
  {
    private string TeamName
    {
      // For example, "Team: Design Group" becomes "Design Group".
      get { return ErrorResponse.existing_device_name.Replace("Team: ", "").Replace("CloudZoo: ", ""); }
    }

    public LicenseInCloudZooTeam(LicenseUiModel uiModel, ValidationErrorResponse errorResponse) :
      base(uiModel, errorResponse)
    {
    }

    public override Control GetMainContent()
    {
      var layout = new StackLayout { Spacing = 10, HorizontalContentAlignment = HorizontalAlignment.Stretch };

      // Capabilities is tested as flags. A null model, null parameters or null capabilities yields
      // no content at all, rather than an empty layout.
      var l = UiModel?.ZooClientParameters?.Capabilities;
      if (l == null)
        return null;

      layout.Items.Add(new Label
      {
        Font = Fonts.BoldHeadingFont.ToEto(),
        Text = string.Format(Localization.LocalizeString(
                     "The license key you entered belongs to the team '{0}'.\n\n" +
                     "Choose one of the following options:", 17),
          TeamName)
      });

      // Without SupportsRhinoAccounts, only the heading is shown.
      if ((l & LicenseCapabilities.SupportsRhinoAccounts) != 0)
      {
        // Shows the bullet list things...
        var buttons = new BulletListLayout { Padding = 5, Spacing = new Size(5, 5) };
        // The help link passes the team name, the device name and the two hints from the error
        // response as query values.
        buttons.AddItem(
          string.Format(Localization.LocalizeString("Learn how to join the team '{0}'", 99), TeamName),
          "https://www.vendor.example/6/validation/cloud-zoo-join-team" +
          "?team=" + TeamName +
          "&device=" + ErrorResponse.existing_device_name +
          "&device_hint=" + ErrorResponse.existing_device_hint +
          "&email_hint=" + ErrorResponse.existing_email_hint);

        // The caption names the logged-in user only when a name getter is supplied and returns a
        // name; otherwise a generic login caption is used.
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
        buttons.AddItem(Localization.LocalizeString("Enter a different license key", 491),
          (sender, e) =>
          {
            // Entering a different key pushes EnterLicenseKey on top of this step.
            Controller.Push(new EnterLicenseKey(UiModel));
          });
        layout.Items.Add(buttons);
      }

      return layout;
    }
  }
}
