/*
 * Verifies a previous-version license key as proof of upgrade eligibility. GetMainContent creates
 * the text box and keeps it in a field, so OnNextButtonClicked can clear it after a failed check.
 * The check passes the current product license and Registration.UpgradeCDKey to
 * VerifyPreviousVersionLicense and shows its message as an error on failure. GetNextStep goes
 * straight to ValidateWithServer when registration is skipped or a name is already present, and
 * otherwise to Registration1.
 */
using System.Text.RegularExpressions;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  
  internal class EnterUpgradeKey : BaseValidationStep
  {
    TextBox m_upgrade_key_textbox;

    public EnterUpgradeKey(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Enter Previous Version License Key", 148);
      NextButtonText = DefaultNextButtonText;
    }

    /// <summary>
    /// This depends on GetMainContent having run first, because m_upgrade_key_textbox is only
    /// assigned there.
    /// </summary>
    public override bool OnNextButtonClicked()
    {
      string message = "";
      if (!UiModel.ZooClientParameters.VerifyPreviousVersionLicense(
        UiModel.License.Data.ProductLicense, Registration.UpgradeCDKey, out message))
      {
        MessageBox.Show(Application.Instance.MainForm, message, MessageBoxType.Error);
        m_upgrade_key_textbox.Text = "";
        return false;
      }
      return true;
    }

    public override Control GetMainContent()
    {
      m_upgrade_key_textbox = new TextBox();
      m_upgrade_key_textbox.Size = new Size(280, -1);
      m_upgrade_key_textbox.TextBinding.BindDataContext<EnterUpgradeKey>(r => r.Registration.UpgradeCDKey,
        (r, val) => r.Registration.UpgradeCDKey = val);
      m_upgrade_key_textbox.Focus();

      string text = UiModel.ZooClientParameters.ProductTitle;
      // Strips trailing digits and spaces from the product title, so "Modeler 7" becomes
      // "Modeler".
      text = Regex.Replace(text, "[0-9 ]+$", "");
      var message =
        string.Format(
          Localization.LocalizeString(
            "Enter a license key from a previous version of {0} to prove upgrade eligibility:",
            421),
          text);
      // Any initial error is appended to the prompt after a blank line.
      if (!string.IsNullOrWhiteSpace(UiModel.InitialErrorMessage))
        message += "\r\n\r\n" + UiModel.InitialErrorMessage;
      var label = Localization.LocalizeString("License key:", 422);
      return new StackLayout()
      {
        Orientation = Orientation.Vertical,
        Spacing = 6,
        Items =
        {
          message,
          new Panel { Width = 10, Height = 12 },
          new Label { Text = label, Font = new Font(SystemFont.Bold)},
          m_upgrade_key_textbox,
        }
      };
    }

    public override BaseValidationStep GetNextStep()
    {
      if (UiModel.SkipRegistration || !string.IsNullOrEmpty(UiModel.Registration.Name))
        return new ValidateWithServer(UiModel);

      return new Registration1(UiModel);
    }
  }
}
