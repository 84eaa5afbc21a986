/*
 * Builds the panel for typing a license key and checks that key when Validate is called. The
 * constructor loads registration data, binds a masked box into the shared UiModel license data and
 * lays out the key row with a link for finding a key, while licenseKeyTextChanging trims over-long
 * pasted input. Validate runs the table's own checks, verifies the key through ZooClientParameters
 * and, on success, copies the result and registration details into UiModel.
 */
#pragma warning disable 1591

using System;
using System.Diagnostics;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Panel = Eto.Forms.Panel;
using ValidationClient.UI.ViewModels;
using ValidationClient.UI.Models;
using ValidationClient.Views;
using Rhino.PlugIns;
using ZooCommon;

namespace ValidationClient.UI.Views
{
  class EnterLicenseKeyView : Panel
  {
    readonly EnterLicenseKey m_step;
    readonly ValidatingTableLayout m_table;

    public EnterLicenseKeyView(EnterLicenseKey step)
    {
      m_step = step;
      // Loaded first because the email address used in the link below is read from the
      // registration data.
      m_step.UiModel.Registration.Load();

      var license_key_textbox = new MaskedTextBox();
      // OneWayToSource: typing writes into ProductLicense but model values never flow back into
      // the box, so a discovered key is copied into Text by hand below.
      license_key_textbox.TextBinding.BindDataContext<BaseValidationStep>(
        baseValidationStep => baseValidationStep.UiModel.License.Data.ProductLicense,
        (baseValidationStep, val) => baseValidationStep.UiModel.License.Data.ProductLicense = val,
        mode: DualBindingMode.OneWayToSource);
      license_key_textbox.Provider = string.IsNullOrWhiteSpace(m_step.UiModel.ZooClientParameters.LicenseEntryTextMask) ? null : new FixedMaskedTextProvider(m_step.UiModel.ZooClientParameters.LicenseEntryTextMask);

      license_key_textbox.TextChanging += licenseKeyTextChanging;

      // Prefill only when discovery ran and found an unassigned license.
      if (m_step.UiModel.LicenseDiscoveryStatus != null && m_step.UiModel.LicenseDiscoveryStatus.Data.UnassignedLicenseFound)
      {
        string license_key = step.UiModel.License.Data.ProductLicense;
        if (!string.IsNullOrEmpty(license_key))
        {
          license_key_textbox.Text = license_key;
        }
      }

      Label license_key_label = new Label
      {
        Text = Localization.LocalizeString(
          "License Key:", 458),
      };

      WrappingLinkLabel find_my_license = new WrappingLinkLabel
      {
        Text = Localization.LocalizeString("Find my license key", 593),
        TextAlignment = TextAlignment.Right,
      };
      // The email is escaped for the query string and a missing one becomes empty; the link is
      // built once here, so later edits to the email do not change it.
      var license_report_url = $"https://www.product.example/licenses/report?email={Uri.EscapeDataString(m_step.UiModel.Registration.EmailAddress ?? string.Empty)}";
      find_my_license.Click += (object sender, EventArgs args) => Process.Start(license_report_url);

      m_table = new ValidatingTableLayout
      {
        Padding = new Padding(5),
        Spacing = new Size(5, 5)
      };
      m_table.AddRow(license_key_label, license_key_textbox);
      m_table.AddRow(new Label(), find_my_license);
      m_table.Rows.Add(null);

      Content = new Scrollable
      {
        Border = BorderType.None,
        Content = m_table
      };
    }

    void licenseKeyTextChanging(object sender, TextChangingEventArgs e)
    {
      var textBox = sender as MaskedTextBox;
      if (textBox == null) return;

      var textMask = m_step.UiModel.ZooClientParameters.LicenseEntryTextMask;
      if (textMask == null) return;

      // With a 10-character mask and the caret at 0, pasting " ABCDEFGHIJ" plus a trailing space
      // (12 characters) exceeds the mask, so the box gets the trimmed 10 characters and the
      // original change is cancelled.
      if (e.FromUser && e.Text.Length + textBox.CaretIndex > textMask.Length)
      {
        // Allow paste text shorter than the text mask if there are spaces before and after
        // but trim the text before setting it to get rid of the spaces
        textBox.Text = e.Text.Trim();
        e.Cancel = true;
      }
    }

    public bool Validate()
    {
      if (!m_table.Validate())
        return false;

      // The grace-period flag uses network time rather than the local clock, and the parsed
      // license comes back in licenseData.
      var result = m_step.UiModel.ZooClientParameters.VerifyLicenseKey
             (m_step.UiModel.License.Data.ProductLicense, null, DateTime.MinValue, m_step.UiModel.License.IsLicenseValidationGracePeriodExpired(Time.NtpDateTimeNow()),
              out LicenseData licenseData);
      // Only Success copies data; results other than the two error cases also reach return true.
      switch (result)
      {
        case ValidateResult.ErrorHideMessage:
          return false;
        case ValidateResult.ErrorShowMessage:
          MessageBox.Show("License is not valid.");
          return false;
        case ValidateResult.Success:
          // Everything is good.
          // Copy the license info to the real license variables.
          m_step.UiModel.SetLicenseData(licenseData);
          m_step.UiModel.License.Header.PluginId = m_step.UiModel.ZooClientParameters.ProductGuid;
          m_step.UiModel.License.Data.RegisteredOwner = m_step.UiModel.Registration.Name;
          m_step.UiModel.License.Data.RegisteredOrganization = m_step.UiModel.Registration.Organization;
          m_step.UiModel.License.Owner = ZooClientSettings.LocalHostName();

          m_step.UiModel.License.CopyPluginLicenseData(licenseData, m_step.UiModel.ZooClientParameters);
          break;
      }
      return true;
    }
  }
}
#pragma warning restore 1591
