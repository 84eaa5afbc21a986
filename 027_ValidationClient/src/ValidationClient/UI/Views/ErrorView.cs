/*
 * Shows an error message and a read-only block of details the user can copy and send for help. The
 * constructor chooses the contact text and gathers the error, registration and license fields
 * through AddDetails into one string. That string fills the text area the copy button reads.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using System.Text;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.UI.Views
{
  public class ErrorView : Panel
  {
    const string SupportUrl = "http://www.product.example/support";

    /// <summary>
    /// Appends one "name: value;" line ending in CRLF, skipping it when the name is blank, the
    /// value is null or its text is blank; e.g. ("code", 42) adds "code: 42;" and a CRLF.
    /// </summary>
    void AddDetails(ref StringBuilder sb, string name, object value)
    {
      if (string.IsNullOrWhiteSpace(name)) return;
      if (value == null) return;
      string s = value.ToString();
      if (string.IsNullOrWhiteSpace(s)) return;
      sb.Append(name).Append(": ").Append(s).Append(";").Append("\r\n");
    }

    internal ErrorView(ErrorStep step)
    {
      var detailColor = Colors.DarkGray;

      var supportContact = Localization.LocalizeString("Please send the following information to support@vendor.example for help.", 423);
      // A contact supplied by the step replaces the default support text.
      if (!string.IsNullOrWhiteSpace(step.SupportContact))
        supportContact = step.SupportContact;
      var contact = new Label { Text = supportContact };

      var detailsText = new TextArea { ReadOnly = true, Size = new Size(200, 150), TextColor = detailColor };

      var description = new Label { Text = step.Text, TextAlignment = TextAlignment.Center };
      var copyToClipBoard = new Button
      {
        Text = Localization.LocalizeString("Copy to clipboard", 424)
      };
      Clipboard clipboard = new Clipboard();
      // The handler reads the text area at click time, so it copies whatever the box holds then.
      copyToClipBoard.Click += (sender, e) =>
      {
        clipboard.Clear();
        clipboard.Text = detailsText.Text;
      };

      StringBuilder allText = new StringBuilder();
      string license = step.UiModel.License.Data.ProductLicense;
      string upgradeCdKey = step.Registration.UpgradeCDKey;
      // The recipient line follows the contact text: if it mentions the sales address in any
      // letter case, that address is used, otherwise the support address.
      if (supportContact.ToLowerInvariant().Contains("sales@vendor.example"))
      {
        AddDetails(ref allText, "to", "sales@vendor.example");
      }
      else
      {
        AddDetails(ref allText, "to", "support@vendor.example");
      }
      AddDetails(ref allText, "message", step.Text);
      AddDetails(ref allText, "detail", step.DetailMessage);
      AddDetails(ref allText, "code", step.ErrorCode);
      AddDetails(ref allText, "country", step.UiModel.Registration.CountryId);
      AddDetails(ref allText, "email", step.UiModel.Registration.EmailAddress);
      AddDetails(ref allText, "phone", step.UiModel.Registration.Phone);
      AddDetails(ref allText, "license key", license);
      AddDetails(ref allText, "upgrade license key", upgradeCdKey);
      AddDetails(ref allText, "validation code", step.UiModel.License.Data.ValidationCode);
      // Included only while the manual validation setting holds non-blank text;
      // EnterValidationCodeView deletes it when the wizard is restarted.
      if (!string.IsNullOrWhiteSpace(Settings.GetSetting("ManualValidationInProgress")))
      {
        AddDetails(ref allText, "manual validation", "true");
      }

      detailsText.Text = allText.ToString();
      Content = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows = { description, contact, detailsText, TableLayout.AutoSized(copyToClipBoard), null }
      };
    }
  }
}
