/*
 * Builds the wizard page shown when license discovery found nothing for the user's email, showing
 * the address the license would be tied to and offering other routes. GetMainContent lays out a
 * heading with an image, the email from UiModel.Registration, and a column with a key-entry button
 * and two link labels that start processes for web pages. The key button pushes
 * DiscoveryEnterLicenseKey onto the Controller and passes the same UiModel, so that step works on
 * the same registration data.
 */
using System;
using System.Diagnostics;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Resources;
using static Rhino.Resources.Assets;
using Rhino.UI;
using Fonts = Rhino.UI.Fonts;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;
using Icons = Rhino.Resources.Assets.Rhino.Eto.Icons;

namespace ValidationClient.ViewModels
{
  class DiscoveryNotFoundDialog : BaseValidationStep
  {
    /// <summary>
    /// Runs the single-argument constructor first for title and flags, then stores the follow-on
    /// step.
    /// </summary>
    public DiscoveryNotFoundDialog(LicenseUiModel uiModel, BaseValidationStep nextStep)
    : this(uiModel)
    {
      NextStep = nextStep;
    }

    public DiscoveryNotFoundDialog(LicenseUiModel uiModel)
      : base(uiModel)
    {
      AgreesToEula = true;
      ShowDiscoveryModeOptions = true;
      BackButtonText = DefaultBackButtonText;
      Title = Localization.LocalizeString("Prepare to License", 577);
    }

    public BaseValidationStep NextStep { get; set; }

    public override Control GetMainContent()
    {
      // Title and image at the top of the form
      var pictureImageView = new ImageView
      {
        Image = Icons.TryGet(ResourceIds.LicenseDiscovery_notFoundPng, new Size(64, 64))
      };

      var your_licenses_are_in_label_content = Localization.LocalizeString("You are about to associate your license with the email:", 578);
      var your_licenses_are_in_label = new Label
      {
        Text = your_licenses_are_in_label_content ?? "",
        TextAlignment = TextAlignment.Left,
        Font = Fonts.HeadingFont.ToEto()
      };

      // The email comes straight from the registration. It is centred on its own row beneath the
      // heading.
      var licenses_are_in_label_wrapper = new Label
      {
        Text = UiModel.Registration.EmailAddress,
        TextAlignment = TextAlignment.Center
      };

      var your_licenses_are_in_layout = new TableLayout()
      {
        Spacing = new Size(8, 8),
        Padding = new Padding(20, 50, 20, 10)
      };
      // Neither cell here scales, so the image and the heading keep their natural widths.
      your_licenses_are_in_layout.Rows.Add(new TableRow(
        new TableCell(pictureImageView),
        new TableCell(your_licenses_are_in_label)));

      var emailIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_emailIconPng, new Size(24, 24));
      var find_other_email_button = new Button
      {
        Text = Localization.LocalizeString("Try a different email", 579),
        Image = emailIcon,
      };
      find_other_email_button.Click += (sender, args) =>
      {
        Controller.Push(new BeginLicenseDiscovery(UiModel));
      };

      var keyIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_enterLicenseKeyPng, new Size(24, 24));
      var enter_key_button = new Button
      {
        Text = Localization.LocalizeString("Enter a license key", 580),
        Image = keyIcon
      };
      enter_key_button.Click += (sender, args) =>
      {
        // The same UiModel is passed on, so the key-entry step reads and writes the registration
        // this page displays.
        Controller.Push(new DiscoveryEnterLicenseKey(UiModel));
      };

      var find_key_label = new WrappingLinkLabel()
      {
        Text = Localization.LocalizeString("Find my license key", 581),
        TextAlignment = TextAlignment.Right
      };
      var license_report_url = string.Format("https://www.licenses-portal.example/licenses/report?email={0}", Uri.EscapeDataString(UiModel.Registration.EmailAddress ?? ""));
      find_key_label.Click += (sender, args) =>
      {
        // The captured URL is used, so if the email changes, the link is not updated until the
        // content is rebuilt.
        Process.Start(license_report_url);
      };

      var buy_license_label = new WrappingLinkLabel()
      {
        Text = Localization.LocalizeString("Buy a license", 582),
        TextAlignment = TextAlignment.Right
      };
      // This link reacts to MouseUp, so it fires on release of any mouse button over the label.
      buy_license_label.MouseUp += (sender, args) =>
      {
        Process.Start("https://www.licenses-portal.example/store");
      };

      // The column lists the key button, then the find-key link, then the buy link, padded 40
      // horizontally and 12 vertically.
      var buttons_layout = new TableLayout()
      {
        Spacing = new Size(8, 8),
        Padding = new Padding(40, 12)
      };
      buttons_layout.Rows.Add(new TableRow(
        new TableCell(enter_key_button)));
      buttons_layout.Rows.Add(new TableRow(
        new TableCell(find_key_label)));
      buttons_layout.Rows.Add(new TableRow(
        new TableCell(buy_license_label)));

      var layout = new TableLayout
      {
        Spacing = new Size(8, 8)
      };
      layout.Rows.Add(new TableRow(
        new TableCell(your_licenses_are_in_layout)));
      layout.Rows.Add(new TableRow(
        new TableCell(licenses_are_in_label_wrapper)));
      layout.Rows.Add(new TableRow(
        new TableCell(buttons_layout)));
      // The filler row takes the remaining height so the content stays top-aligned.
      layout.Rows.Add(new TableRow(new TableCell(new Label())){ScaleHeight = true});

      return layout;
    }
  }
}
