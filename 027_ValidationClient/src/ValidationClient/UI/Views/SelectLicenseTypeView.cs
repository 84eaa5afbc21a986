/*
 * Lays out the license-choice page of a validation step. It has two panels: a stack of options
 * built from the product's license capabilities, and a EULA agreement panel that can take its
 * place. Each option does one of three things. It records a LicenseUiModelResult on the shared
 * UiModel and closes the step's Controller, pushes another step (license key, Zoo server or HTML
 * page) onto the Controller, or opens a web page. The UiModel's ShowEulaAgreements flag decides
 * which panel is visible, and changing the agreement checkbox clears the flag and swaps in the
 * options.
 */
using System;
using Rhino.UI;
using ValidationClient.UI.ViewModels;
using Eto.Forms;
using Rhino.PlugIns;
using LicenseCapabilities = Rhino.PlugIns.LicenseCapabilities;
using ValidationClient.UI.Models;
using ZooCommon;
using Rhino;
using Eto.Drawing;
using ValidationClient.Views;

namespace ValidationClient.UI.Views
{
  class SelectLicenseTypeView : Panel
  {
    /// <summary>
    /// Gives the handlers access to the shared UiModel and to the Controller that pushes and closes
    /// steps.
    /// </summary>
    readonly SelectLicense m_step;
    /// <summary>
    /// Both stacks are built in the constructor and toggled later by IAgreeCheckbox_CheckedChanged,
    /// so they are kept as fields.
    /// </summary>
    readonly StackLayout licenseStack = new StackLayout();
    readonly TableLayout eulaStack = new TableLayout();

    public SelectLicenseTypeView(SelectLicense step)
    {
      m_step = step;
      step.UiModel.ShowEulaAgreements = false;

      var tableLayout = new TableLayout();

      licenseStack.HorizontalContentAlignment = HorizontalAlignment.Center;
      licenseStack.Spacing = 10;

      // The error message control is added first, so it sits above every option.
      licenseStack.Items.Add(new StackLayoutItem(step.UiModel.ErrorMessage, HorizontalAlignment.Center, expand: false));

      // The null-conditional chain yields null when UiModel or ZooClientParameters is null, which
      // leads to the early return below.
      var capabilities = step.UiModel?.ZooClientParameters?.Capabilities;
      // With no capabilities the constructor returns here. Content is never assigned and no
      // options or EULA rows are built.
      if (!capabilities.HasValue)
        return;

      // Cloud login is offered only when the product supports Rhino accounts and internet access
      // is allowed.
      if ((capabilities & LicenseCapabilities.SupportsRhinoAccounts) != 0 && RhinoApp.IsInternetAccessAllowed)
      {
        // A null name, including one from a null delegate, gives a plain Login button. Otherwise
        // the button text names the logged-in user.
        string name = step.UiModel.GetCloudZooLoggedInUserName?.Invoke();
        var loginButton = new Button
        {
          Text = null != name ? string.Format(Localization.LocalizeString("Login as {0}", 420), name) : Localization.LocalizeString("Login", 463)
        };
        loginButton.Click += OnLoginButtonClicked;
        licenseStack.Items.Add(new StackLayoutItem(loginButton, HorizontalAlignment.Center, expand: false));
        
        licenseStack.Items.Add(new StackLayoutItem(new Label{Text = Localization.LocalizeString("or", 464)}, HorizontalAlignment.Center, expand: false));

        // The logout link appears only for a known user when a logout action exists. If that
        // action returns false, the link and the button text stay unchanged.
        if (null != name && step.UiModel.CloudZooLogoutAction != null)
        {
          var loginAsSomeoneElseButton = new WrappingLinkLabel {Text = Localization.LocalizeString("Logout", 465)};
          loginAsSomeoneElseButton.Click += (sender, e) => {
            if (step.UiModel.CloudZooLogoutAction())
            {
              loginAsSomeoneElseButton.Visible = false;
              loginButton.Text = Localization.LocalizeString("Login", 468);
            }
          };
          licenseStack.Items.Add(loginAsSomeoneElseButton);
        }
      }

      // Any one of the listed flags is enough. CanBeSpecified on its own shows both this key link
      // and the Zoo link below.
      if ((capabilities & LicenseCapabilities.CanBeSpecified) != 0 || (capabilities & LicenseCapabilities.SupportsStandalone) != 0)
      {
        var linkLabel = new WrappingLinkLabel {Text = Localization.LocalizeString("Enter your license key", 466)};
        linkLabel.Click = OnEnterLicenseClicked;
        licenseStack.Items.Add(linkLabel);
      }

      if ((capabilities & LicenseCapabilities.CanBeSpecified) != 0 || (capabilities & LicenseCapabilities.SupportsZooPerUser) != 0 || (capabilities & LicenseCapabilities.SupportsZooPerCore) != 0)
      {
        var linkLabel = new WrappingLinkLabel {Text = Localization.LocalizeString("Use the Zoo", 467)};
        linkLabel.Click = OnUseTheZooClicked;
        licenseStack.Items.Add(linkLabel);
      }

      if ((capabilities & LicenseCapabilities.CanBePurchased) != 0)
      {
        var buyLabel = new WrappingLinkLabel {Text = Localization.LocalizeString("Buy a license key", 469)};
        buyLabel.Click = OnBuyLicenseClicked;
        licenseStack.Items.Add(buyLabel);
      }

      if ((capabilities & LicenseCapabilities.CanBeEvaluated) != 0)
      {
        // A null DateToExpire makes the comparison false, so the Evaluate link stays enabled. It
        // is disabled only when a date exists and falls at or before the current NTP time.
        DateTime? dateToExpire = step.UiModel.License.Data.DateToExpire;
        var evaluateLabel = new WrappingLinkLabel {Text = Localization.LocalizeString("Evaluate", 470)};
        evaluateLabel.Click += OnEvaluateClicked;
        licenseStack.Items.Add(evaluateLabel);
        if (dateToExpire <= Time.NtpDateTimeNow())
          evaluateLabel.Enabled = false;
      }
      var helpLink = new WrappingLinkLabel {Text = Localization.LocalizeString("Help me decide...", 505)};
      // Without discovery options the help link keeps its default visibility.
      if (step.ShowDiscoveryModeOptions)
      {
        helpLink.Visible = !step.UiModel.ShowEulaAgreements;
      }

      helpLink.Click += OnHelpLinkClicked;
      licenseStack.Items.Add(helpLink);

      eulaStack.Spacing = new Size(10, 8);
      eulaStack.Padding = new Padding(0, 20);

      eulaStack.Styles.Add<Label>(null, l =>
      {
        l.TextAlignment = TextAlignment.Left;
      });

      var checkBox = new CheckBox();
      var label = new Label() { Wrap = WrapMode.Character, Text = Localization.LocalizeString("I have read and agree to:", 502) };
      checkBox.CheckedChanged += IAgreeCheckbox_CheckedChanged;
      var labelTable = new TableLayout() { Spacing = new Size(8, 8) };
      labelTable.Rows.Add(new TableRow(new TableCell {Control = checkBox, ScaleWidth = false}, new TableCell
      {
        Control = label,
        ScaleWidth = false
      }));
      eulaStack.Rows.Add(labelTable);

      var eulaTextLink = new WrappingLinkLabel
      {
        Wrap = WrapMode.Character,
        Text = Localization.LocalizeString("1. Rhino End User License Agreement", 506)
      };
      eulaTextLink.Click += OnEulaLinkClicked;

      eulaStack.Rows.Add(eulaTextLink);

      eulaStack.Spacing = new Size(8, 10);

      var eulaPrivacyLink = new WrappingLinkLabel
      {
        Text = Localization.LocalizeString("2. The TelteRa Privacy Policy", 507)
      };
      eulaPrivacyLink.Click += OnPrivacyPolicyClicked;

      eulaStack.Rows.Add(eulaPrivacyLink);

      // Exactly one of the two panels is visible at a time. Both are still added to the layout so
      // the checkbox handler can swap them later.
      if (step.UiModel.ShowEulaAgreements)
      {
        eulaStack.Visible = true;
        licenseStack.Visible = false;
      }
      else
      {
        eulaStack.Visible = false;
        licenseStack.Visible = true;
      }

      tableLayout.Rows.Add(eulaStack);
      tableLayout.Rows.Add(licenseStack);
      var outerLayout = new TableLayout();
      outerLayout.Rows.Add(tableLayout);
      Content = outerLayout;
    }

    /// <summary>
    /// Runs on any change of the checkbox, unticking included, and always switches to the options
    /// panel.
    /// </summary>
    void IAgreeCheckbox_CheckedChanged(object sender, EventArgs e)
    {
      m_step.UiModel.ShowEulaAgreements = false;
      eulaStack.Visible = false;
      licenseStack.Visible = true;
    }

    void OnLoginButtonClicked(object sender, EventArgs e)
    {
      // Records CloudZoo with SkipLoginPrompt set, then closes the whole step through the
      // Controller.
      m_step.UiModel.Result = LicenseUiModelResult.CloudZoo;
      m_step.UiModel.SkipLoginPrompt = true;
      m_step.Controller.Close();
    }

    void OnHelpLinkClicked(object sender, EventArgs e)
    {
      System.Diagnostics.Process.Start("https://wiki.vendor.example/rhino/install/wizard/start");
    }

    void OnEnterLicenseClicked(object sender, EventArgs e)
    {
      // The pushed step is built on the same UiModel, so whatever it records lands in the shared
      // model.
      m_step.Controller.Push(new EnterLicenseKey(m_step.UiModel));
    }

    void OnUseTheZooClicked(object sender, EventArgs e)
    {
      m_step.Controller.Push(new SetZooServer(m_step.UiModel));
    }

    void OnBuyLicenseClicked(object sender, EventArgs e)
    {
      // Appends the product's license GUID to the purchase address. Result is reset to Undefined
      // but the step is not closed, so this page stays up after the browser launches.
      string uri = "https://www.vendor.example/go/licenses/buy/" + m_step.UiModel.ZooClientParameters.LicenseGuid;
      System.Diagnostics.Process.Start(uri);
      m_step.UiModel.Result = LicenseUiModelResult.Undefined;
    }

    void OnEulaLinkClicked(object sender, EventArgs e)
    {
      // Pushes an HTML step holding a title and a page address, rather than opening the system
      // browser.
      m_step.Controller.Push(new HtmlViewModel(m_step.UiModel, "EULA", "https://www.vendor.example/7/eula-plain/"));
    }

    void OnPrivacyPolicyClicked(object sender, EventArgs e)
    {
      m_step.Controller.Push(new HtmlViewModel(m_step.UiModel, "Privacy Policy", "https://www.vendor.example/new-source/privacy-plain/"));
    }

    void OnEvaluateClicked(object sender, EventArgs e)
    {
      // Validates the model's own product license, passing null, DateTime.MinValue, and whether
      // the validation grace period has expired as of the NTP time.
      var result = m_step.UiModel.ZooClientParameters.VerifyLicenseKey(m_step.UiModel.License.Data.ProductLicense, null, DateTime.MinValue, m_step.UiModel.License.IsLicenseValidationGracePeriodExpired(Time.NtpDateTimeNow()), out var licenseData);
      // Both error results show licenseData.ErrorMessage. Any result not listed does nothing, and
      // the step stays open.
      switch (result)
      {
        case ValidateResult.ErrorShowMessage:
        case ValidateResult.ErrorHideMessage:
          MessageBox.Show(licenseData.ErrorMessage);
          break;

        case ValidateResult.Success:
          // The returned data is stored first. Then the header, registration fields and owner host
          // name are filled from the model, and the plug-in data is copied before the step closes
          // with Standalone.
          m_step.UiModel.SetLicenseData(licenseData);
          m_step.UiModel.License.Header.PluginId = m_step.UiModel.ZooClientParameters.ProductGuid;
          m_step.UiModel.License.Data.RegisteredOwner = m_step.UiModel.Registration.Name;
          m_step.UiModel.License.Data.RegisteredOrganization = m_step.UiModel.Registration.Organization;
          m_step.UiModel.License.Owner = ZooClientSettings.LocalHostName();

          m_step.UiModel.License.CopyPluginLicenseData(licenseData, m_step.UiModel.ZooClientParameters);
          m_step.UiModel.Result = LicenseUiModelResult.Standalone;
          m_step.Controller.Close();
          break;
      }
    }

    void OnQuitClicked(object sender, EventArgs e)
    {
      m_step.UiModel.Result = LicenseUiModelResult.Undefined;
      m_step.Controller.Close();
    }
  }
}
