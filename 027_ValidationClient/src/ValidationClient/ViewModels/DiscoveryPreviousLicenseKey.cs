/*
 * Builds the wizard page that asks for a license key from a previous version and checks it against
 * the current license before moving on. GetMainContent shows the discovery status message, the
 * current product license (or a fixed placeholder when none is present), and a text box bound to
 * Registration.UpgradeCDKey. When Next is clicked, OnNextButtonClicked passes the current license
 * and the entered key to VerifyPreviousVersionLicense. On success it pushes
 * DiscoveryValidateLicense; otherwise it shows the returned message and clears the box.
 */
using System;
using System.Diagnostics;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Resources;
using static Rhino.Resources.Assets;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;
using Icons = Rhino.Resources.Assets.Rhino.Eto.Icons;

namespace ValidationClient.ViewModels
{
  class DiscoveryPreviousLicenseKey : BaseValidationStep
  {
    /// <summary>
    /// This field is assigned in GetMainContent and read in OnNextButtonClicked, so the content
    /// must be built before Next can be handled.
    /// </summary>
    private TextBox m_upgrade_key_textbox;

    public DiscoveryPreviousLicenseKey(LicenseUiModel uiModel, BaseValidationStep nextStep)
    : this(uiModel)
    {
      NextStep = nextStep;
    }

    public DiscoveryPreviousLicenseKey(LicenseUiModel uiModel)
      : base(uiModel)
    {
      AgreesToEula = true;
      ShowDiscoveryModeOptions = true;
      Title = Localization.LocalizeString("Previous License Key", 583);
      NextButtonText = DefaultNextButtonText;
    }

    public BaseValidationStep NextStep { get; set; }

    public override Control GetMainContent()
    {
      // Title and image at the top of the form
      var pictureImageView = new ImageView
      {
        Image = Icons.TryGet(ResourceIds.LicenseDiscovery_enterPreviousLicenseKeyPng, new Size(64,64))
      };

      // The null-conditional chain gives null if the model, the status, or its data is missing,
      // and the label then shows no text.
      var messageContext = UiModel?.LicenseDiscoveryStatus?.Data?.Message;

      var message_label = new Label
      {
        Text = messageContext,
        Wrap = WrapMode.Word
      };

      var your_licenses_are_in_layout = new TableLayout()
      {
        Spacing = new Size(8, 8),
        Padding = new Padding(20, 50, 0, 20)
      };
      your_licenses_are_in_layout.Rows.Add(new TableRow(
        new TableCell(pictureImageView),
        new TableCell(message_label, true)));

      var license_label_content = UiModel?.License.Data.ProductLicense;
      // Both a null and an empty license string fall back to the placeholder, so the row always
      // shows something.
      if(string.IsNullOrEmpty(license_label_content))
      {
        license_label_content = "RHXX-XXXX-XXXX-XXXX-XXX";
      }

      var license_label = new Label{ Text = license_label_content };

      var arrow_icon_button = new ImageView{ Image = Icons.TryGet(ResourceIds.LicenseDiscovery_previousLicenseArrowPng) };

      m_upgrade_key_textbox = new TextBox { PlaceholderText = Localization.LocalizeString("Previous version key",584)};
      // The binding goes through the control's DataContext, cast to this step type. The typed key
      // reaches Registration.UpgradeCDKey only when that context is a DiscoveryPreviousLicenseKey.
      m_upgrade_key_textbox.TextBinding.BindDataContext<DiscoveryPreviousLicenseKey>(
        r => r.Registration.UpgradeCDKey, (r, val) => { r.Registration.UpgradeCDKey = val; });
      m_upgrade_key_textbox.Focus();

      var input_upgrade_key_layout = new TableLayout()
      {
        Spacing = new Size(8, 8),
      };
      // The arrow image sits to the left of the text box on the same row.
      input_upgrade_key_layout.Rows.Add(new TableRow(
        new TableCell(arrow_icon_button),
        new TableCell(m_upgrade_key_textbox)));


      var find_key_label = new WrappingLinkLabel()
      {
        Text = Localization.LocalizeString("Find my license key", 585),
        TextAlignment = TextAlignment.Right
      };
      // The email is escaped into the query string, and a null email gives an empty value. The URL
      // is fixed when the page content is built.
      var license_report_url = string.Format("https://www.licenses-portal.example/licenses/report?email={0}", Uri.EscapeDataString(UiModel.Registration.EmailAddress ?? ""));
      find_key_label.Click += (sender, args) =>
      {
        Process.Start(license_report_url);
      };

      var buttons_layout = new TableLayout()
      {
        Spacing = new Size(8, 8),
        Padding = new Padding(2, 0, 0, 0)
      };
      buttons_layout.Rows.Add(new TableRow(
        new TableCell(input_upgrade_key_layout)));
      buttons_layout.Rows.Add(new TableRow(
        new TableCell(find_key_label)));


      var keys_layout = new TableLayout()
      {
        Spacing = new Size(8, 8),
        Padding = new Padding(20, 0, 0,0)
      };
      // The current license sits above the input row, so the old key is typed directly beneath the
      // license it upgrades.
      keys_layout.Rows.Add(new TableRow(
        new TableCell(license_label)));
      keys_layout.Rows.Add(new TableRow(
        new TableCell(buttons_layout)));

      var layout = new TableLayout
      {
        Spacing = new Size(8, 8)
      };
      layout.Rows.Add(new TableRow(
        new TableCell(your_licenses_are_in_layout)));
      layout.Rows.Add(new TableRow(
        new TableCell(keys_layout)));
      layout.Rows.Add(new TableRow(new TableCell(new Label())){ScaleHeight = true});

      return layout;
    }

    public override bool OnNextButtonClicked()
    {
      var license = UiModel.License.Data.ProductLicense;
      var message = "";
      // The check reads the key from Registration, which the text box binding fills, and returns
      // its explanation through the out message used below.
      if(UiModel.ZooClientParameters.VerifyPreviousVersionLicense(license, Registration.UpgradeCDKey, out message))
      {
        // The wizard moves on only on this path, and the method returns true here and false when
        // verification fails.
        Controller.Push(new DiscoveryValidateLicense(UiModel, true));
        return true;
      }
      // The error box is owned by the application's main form and shows the message from the
      // verifier.
      MessageBox.Show(Application.Instance.MainForm, message, MessageBoxType.Error);
      // Clearing the box makes the user type the previous key again after a failed check.
      m_upgrade_key_textbox.Text = "";
      return false;
    }
  }
}
