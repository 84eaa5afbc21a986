/*
 * Builds the pages of a license discovery wizard. Each page is a BaseValidationStep subclass that
 * lays out its Eto controls in GetMainContent and reacts to the wizard's Next button in
 * OnNextButtonClicked. Every step is built over one shared LicenseUiModel, so registration,
 * license data, flags and Result written on one page are what later pages and the wizard's caller
 * read. A page moves on in one of three ways: it returns true and lets GetNextStep name the
 * successor, it pushes another step onto Controller directly, or it sets UiModel.Result and calls
 * Controller.Close. Key entry checks the typed key through ZooClientParameters.VerifyLicenseKey
 * before it stores the returned license data on the model.
 */
using System;
using System.Diagnostics;
using Eto.Forms;
using Rhino;
using static Rhino.Resources.Assets;
using Rhino.Resources;
using Rhino.UI;
using ZooCommon;
using System.Linq;
using static Rhino.Resources.Assets.Rhino.Eto;
using ValidationClient.Views;
using Eto.Drawing;
using Rhino.PlugIns;
using LicenseCapabilities = Rhino.PlugIns.LicenseCapabilities;
using Rhino.Runtime;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.UI.Views;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// Email and agreement page. It collects the user's email and consent to the two linked
    /// documents, and the Next button text stays empty while the consent box is unticked.
    /// </summary>
    class BeginLicenseDiscovery : BaseValidationStep
    {
        /// <summary>
        /// GetNextStep returns this step when it is set, instead of building a new
        /// DiscoveryValidateLicense.
        /// </summary>
        public BaseValidationStep NextStep { get; set; }
        /// <summary>
        /// Chains to the single-argument constructor first, so all page setup and the email
        /// clearing run before NextStep is stored.
        /// </summary>
        public BeginLicenseDiscovery(LicenseUiModel uiModel, BaseValidationStep nextStep)
            : this(uiModel)
        {
            NextStep = nextStep;
        }

        public BeginLicenseDiscovery(LicenseUiModel uiModel)
            : base(uiModel)
        {
            ShowDiscoveryModeOptions = true;
            Title = Localization.LocalizeString("Welcome to Rhino", 516);

            // The email fields are cleared only when the wizard was not opened from the Zoo, so
            // the page starts blank. A Zoo caller keeps whatever email it had already placed on
            // Registration.
            if (!uiModel.CalledFromZoo)
            {
                uiModel.Registration.EmailAddress = "";
                uiModel.Registration.ConfirmEmailAddress = "";
            }

            LinkText = Localization.LocalizeString("Options", 517);
        }

        /// <summary>
        /// Assembles nested TableLayouts: a centred icon and heading, the email box with 60-unit
        /// side padding, and the consent checkbox with two link labels. A scaling spacer row
        /// follows them.
        /// </summary>
        public override Eto.Forms.Control GetMainContent()
        {
            var email_text_box = new Eto.Forms.TextBox();
            // The box's Text follows the Email property of the data context, which this binding
            // expects to be a BeginLicenseDiscovery.
            email_text_box.BindDataContext(c => c.Text, (BeginLicenseDiscovery s) => s.Email);
            email_text_box.PlaceholderText = Localization.LocalizeString("you@example.com", 518);
            email_text_box.TextChanging += OnEmailTextChanging;
            email_text_box.KeyDown += Email_text_box_KeyDown;
#pragma warning disable CS0618 // Type or member is obsolete
            // Focus is requested immediately and again on Shown, because a control that is not yet
            // on screen may not take focus.
            email_text_box.Focus();
#pragma warning restore CS0618 // Type or member is obsolete
            email_text_box.Shown += (sender, args) =>
            {
#pragma warning disable CS0618 // Type or member is obsolete
                email_text_box.Focus();
#pragma warning restore CS0618 // Type or member is obsolete
            };

            var email_icon = new ImageView()
            {
                Image =
#pragma warning disable CS0618 // Type or member is obsolete
                    Icons.TryGet(ResourceIds.LicenseDiscovery_emailPng, new Size(64, 64))
#pragma warning restore CS0618 // Type or member is obsolete
            };

            var welcome_to_rhino_label = new Label
            {
                Text = Localization.LocalizeString("Enter your email to get started:", 519),
                TextAlignment = TextAlignment.Center,
                Font = Rhino.UI.Fonts.HeadingFont.ToEto()
            };

            var email_top_form_layout = new TableLayout
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(0, 50, 0, 20),
            };
            // The empty labels in the outer cells scale to take the spare width, which keeps the
            // icon and heading centred between them.
            email_top_form_layout.Rows.Add(
                new TableRow(
                    new TableCell(new Label(), true),
                    new TableCell(email_icon, false),
                    new TableCell(welcome_to_rhino_label, false),
                    new TableCell(new Label(), true)
                )
            );

            var email_top_middle_form_layout = new TableLayout
            {
                Padding = new Padding(60, 0, 60, 0)
            };
            email_top_middle_form_layout.Rows.Add(
                new TableRow(
                    new TableCell(email_text_box, false)
                )
            );

            var i_agree_checkbox = new CheckBox
            {
                Text = Localization.LocalizeString("I have read and agree to: ", 502)
            };
            // The handler is subscribed before Checked is assigned. If that assignment raises
            // CheckedChanged, AgreesToEula and the Next text start in step with the box.
            i_agree_checkbox.CheckedChanged += I_agree_checkbox_CheckedChanged;

            // The box starts ticked when the model says the agreements need not be shown, and
            // unticked when it says they must be.
            i_agree_checkbox.Checked = !UiModel.ShowEulaAgreements;

            var eula_link_label = new WrappingLinkLabel()
            {
                Text = Localization.LocalizeString("1. Rhino End User License Agreement", 506),
                TextAlignment = TextAlignment.Left
            };
            eula_link_label.Click += OnEulaLinkClicked;
            var privacy_policy_link_label = new WrappingLinkLabel()
            {
                Text = Localization.LocalizeString("2. The Fabrikam Privacy Policy", 507),
                TextAlignment = TextAlignment.Left
            };
            privacy_policy_link_label.Click += OnPrivacyPolicyClicked;

            var agreement_form_layout = new TableLayout
            {
                Spacing = new Size(8, 10),
                Padding = new Padding(60, 20, 0, 0),
            };
            agreement_form_layout.Rows.Add(
                new TableRow(
                    new TableCell(i_agree_checkbox, false)

                )
            );
            agreement_form_layout.Rows.Add(
                new TableRow(
                    new TableCell(eula_link_label, false)
                )
            );
            agreement_form_layout.Rows.Add(
                new TableRow(
                    new TableCell(privacy_policy_link_label, false)
                )
            );

            var content = new TableLayout
            {
                Spacing = new Size(8, 8),
            };

            content.Rows.Add(new TableRow(
                new TableCell(email_top_form_layout, false)));
            content.Rows.Add(new TableRow(
                new TableCell(email_top_middle_form_layout, false)));
            content.Rows.Add(new TableRow(
                new TableCell(agreement_form_layout, false)));
            // This last row scales vertically and holds only an empty label. It absorbs spare
            // height so the blocks above stay at the top.
            content.Rows.Add(new TableRow(
                new TableCell(new Label(), false)){ ScaleHeight = true });

            return content;
        }

        /// <summary>
        /// Marks Enter as handled so the key press goes no further in the form. The page advances
        /// only through the Next button.
        /// </summary>
        private void Email_text_box_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Keys.Enter)
                e.Handled = true;
        }

        private void OnEulaLinkClicked(object sender, EventArgs e)
        {
            // Pushes an HtmlViewModel page titled EULA over this step. This step stays underneath
            // on the controller's stack.
            Controller.Push(new HtmlViewModel(UiModel, "EULA", "https://www.fabrikam.example/7/eula-plain/"));
        }

        private void OnPrivacyPolicyClicked(object sender, EventArgs e)
        {
            Controller.Push(new HtmlViewModel(UiModel, "Privacy Policy", "https://www.fabrikam.example/new-source/privacy-plain/"));
        }

        /// <summary>
        /// Any change to the box wipes key-based licensing from the model: the offline flag, the
        /// product and previous-version keys, and the upgrade key. It then copies the entered email
        /// to the license data. Checked gives ShowEulaAgreements false, AgreesToEula true and the
        /// default Next text. Unchecked gives ShowEulaAgreements true, AgreesToEula false and an
        /// empty Next text.
        /// </summary>
        private void I_agree_checkbox_CheckedChanged(object sender, EventArgs e)
        {
            var checkbox = sender as CheckBox;
            // Only a CheckBox sender is acted on. Any other sender leaves the model untouched.
            if (null == checkbox)
                return;

            UiModel.ValidateOffline = false;
            UiModel.License.Data.ProductLicense = string.Empty;
            UiModel.License.Data.PreviousVersionLicense = string.Empty;
            UiModel.Registration.UpgradeCDKey = string.Empty;

            UiModel.License.Data.RegisteredEmail = UiModel.Registration.EmailAddress;
            UiModel.ShowEulaAgreements = checkbox.Checked == false;
            this.AgreesToEula = checkbox.Checked == true;
            this.NextButtonText = checkbox.Checked == true ? DefaultNextButtonText : string.Empty;
        }

        private static void OnEmailTextChanging(object sender, TextChangingEventArgs e)
        {
            if (e.FromUser && e.Text.Length > 1)
                e.Cancel = true;
        }

        /// <summary>
        /// This page has a single email box, so the email is copied into ConfirmEmailAddress before
        /// the two-field check runs. On failure the check's message is shown over the main form and
        /// false keeps the wizard here. On success the email goes to the license data and
        /// Registration is saved before true lets the wizard move on.
        /// </summary>
        public override bool OnNextButtonClicked()
        {
            Registration.ConfirmEmailAddress = Registration.EmailAddress;
            if (!Registration.EmailAddressesMatchAndAreNotEmpty(out string msg))
            {
                Eto.Forms.MessageBox.Show(Eto.Forms.Application.Instance.MainForm, msg, MessageBoxType.Information);
                return false;
            }
            UiModel.License.Data.RegisteredEmail = UiModel.Registration.EmailAddress;
            UiModel.Registration.Save();
            return true;
        }

        /// <summary>
        /// With no preset step, each call creates a new DiscoveryValidateLicense over the same
        /// UiModel.
        /// </summary>
        public override BaseValidationStep GetNextStep()
        {
            // Coming from the OfferRhinoAccount page, the next step is
            // already set and we should go there instead.
            return NextStep ?? new DiscoveryValidateLicense(UiModel, false);
        }
    }

    /// <summary>
    /// Change-license page. It shows a column of buttons chosen by the kind of the existing
    /// license, and each button sets UiModel.Result and then either closes the wizard or pushes
    /// another step.
    /// </summary>
    class DiscoveryChangeLicense : BaseValidationStep
    {
        public BaseValidationStep NextStep { get; set; }
        public DiscoveryChangeLicense(LicenseUiModel uiModel, BaseValidationStep nextStep)
            : this(uiModel)
        {
            NextStep = nextStep;
        }

        public DiscoveryChangeLicense(LicenseUiModel uiModel)
            : base(uiModel)
        {
            // Building this page marks on the shared model that the change screen was shown and
            // that a change is under way. OnNextButtonClicked clears ChangeLicense again. The Next
            // button is relabelled Cancel for this purpose.
            UiModel.ChangeLicenseShown = true;
            UiModel.ChangeLicense = true;

            ShowDiscoveryModeOptions = true;
            AgreesToEula = true;
            Title = Localization.LocalizeString("Change Your License", 520);
            NextButtonText = Localization.LocalizeString("Cancel", 521);
            LinkText = Localization.LocalizeString("Options", 522);

        }

        /// <summary>
        /// Rows are added top to bottom in this order, each only when its condition holds: Login,
        /// remove or logout (always), Use LAN Zoo, Enter a license key (always), Float between
        /// multiple computers, and then a spacer.
        /// </summary>
        public override Eto.Forms.Control GetMainContent()
        {
            var removeLicenseIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_removeLicenseKeyPng);
            var logoutLicenseIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_logoutPng);
            var loginIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_loginPng);
            var switchZooServersIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_zooIconPng);
            var enterLicenseIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_anotherKeyPng);
            var addLicenseToAccountIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_assignToAccountPng);

            var removeLicense = string.Empty;
            // These defaults stay in place when ExistingLicense is non-null but matches none of
            // the checks below: an empty label with the logout icon.
            var removeLicenseIconToUse = logoutLicenseIcon;

            // Select and compose the option for removal
            if (UiModel.ExistingLicense != null)
            {
                // The three kind checks run in sequence without else, so when several are true the
                // last match wins. For example, a license reporting both IsStandalone and
                // IsCloudZoo gets the Logout text and the logout icon.
                if (UiModel.ExistingLicense.IsStandalone())
                {
                    removeLicense = Localization.LocalizeString("Remove License", 523);
                    removeLicenseIconToUse = removeLicenseIcon;
                }
                if (UiModel.ExistingLicense.IsNetwork() || UiModel.ExistingLicense.IsNetworkCheckedOut() || UiModel.ExistingLicense.IsNetworkLoanedOut())
                {
                    removeLicense = Localization.LocalizeString("Disconnect from LAN Zoo", 524);
                    removeLicenseIconToUse = removeLicenseIcon;
                }
                if (UiModel.ExistingLicense.IsCloudZoo())
                {
                    // Formats the registered owner's name into the localized Logout text, so the
                    // button names the account being signed out.
                    removeLicense = string.Format(Localization.LocalizeString("Logout {0}", 525), UiModel.ExistingLicense.Data.RegisteredOwner);
                    removeLicenseIconToUse = logoutLicenseIcon;
                }
            }
            else
            {
                // Logged out already.
                removeLicense = string.Format(Localization.LocalizeString("Logout {0}", 525), string.Empty);
                removeLicenseIconToUse = logoutLicenseIcon;
            }

            var cmd_remove_or_sign_out_license = new Eto.Forms.Button()
            {
                Image = removeLicenseIconToUse,
                Text = removeLicense
            };
            // The button does not remove anything itself. It clears ShowEulaAgreements, records
            // RemoveAndLogout as the result and closes the wizard, leaving the removal to whatever
            // reads UiModel.Result afterwards.
            cmd_remove_or_sign_out_license.Click += (object sender, EventArgs args) =>
             {
                 UiModel.ShowEulaAgreements = false;
                 UiModel.Result = LicenseUiModelResult.RemoveAndLogout;
                 Controller.Close();
             };

            var cmd_use_lan_zoo = new Eto.Forms.Button()
            {
                Text = Localization.LocalizeString("Use LAN Zoo", 526),
                Image = switchZooServersIcon
            };
            cmd_use_lan_zoo.Click += (object sender, EventArgs args) =>
            {
                // Records AbortManualKeyChange before pushing the next page. That value stays in
                // the model unless a later step replaces it. The Login and Enter a license key
                // buttons do the same.
                UiModel.Result = LicenseUiModelResult.AbortManualKeyChange;
                Controller.Push(new SetZooServer(UiModel));
            };

            var cmd_login = new Eto.Forms.Button()
            {
                Text = Localization.LocalizeString("Login", 571),
                Image = loginIcon
            };
            cmd_login.Click += (object sender, EventArgs args) =>
            {
                UiModel.Result = LicenseUiModelResult.AbortManualKeyChange;
                Controller.Push(new BeginLicenseDiscovery(UiModel));
            };

            var cmd_enter_license_key = new Eto.Forms.Button()
            {
                Text = Localization.LocalizeString("Enter a license key", 527),
                Image = enterLicenseIcon
            };
            cmd_enter_license_key.Click += (object sender, EventArgs args) =>
            {
                UiModel.Result = LicenseUiModelResult.AbortManualKeyChange;
                Controller.Push(new DiscoveryEnterLicenseKey(UiModel));
            };

            var cmd_float_on_multiple_computers = new Eto.Forms.Button()
            {
                Text = Localization.LocalizeString("Float between multiple computers", 528),
                Image =addLicenseToAccountIcon
            };
            cmd_float_on_multiple_computers.Click += (object sender, EventArgs args) =>
            {
                // The product key is emptied before the network-activity step is pushed, so that
                // step starts without the current key in the model.
                UiModel.License.Data.ProductLicense = string.Empty;
                Controller.Push(new RhinoAccountsNetworkActivityStep(UiModel));
            };

            var form_layout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(8, 8),
                Padding = new Eto.Drawing.Padding(10, 60, 10, 10),
            };

            // Login is offered only when the existing license is neither standalone nor
            // cloud-based.
            if (!(UiModel.ExistingLicense.IsStandalone() || UiModel.ExistingLicense.IsCloudZoo()))
            {
                form_layout.Rows.Add(
                    new TableRow(
                        new TableCell(cmd_login)
                    )
                );
            }

            form_layout.Rows.Add(
                new TableRow(
                    new TableCell(cmd_remove_or_sign_out_license)
                )
            );

            // The LAN Zoo switch is hidden whenever the host runs on a server. Otherwise it
            // appears only for standalone or cloud licenses.
            if (!HostUtils.RunningOnServer)
            {
                if (UiModel.ExistingLicense.IsStandalone() || UiModel.ExistingLicense.IsCloudZoo())
                {
                    form_layout.Rows.Add(
                        new TableRow(
                            new TableCell(cmd_use_lan_zoo)
                        )
                    );
                }
            }

            form_layout.Rows.Add(
                new TableRow(
                    new TableCell(cmd_enter_license_key)
                )
            );

            // Floating is offered only for a standalone license whose data reports it as not
            // expired.
            if (UiModel.ExistingLicense.IsStandalone() && !UiModel.ExistingLicense.Data.IsLicenseExpired())
            {
                form_layout.Rows.Add(
                    new TableRow(
                        new TableCell(cmd_float_on_multiple_computers)
                    )
                );
            }
            form_layout.Rows.Add(new TableRow(
                new TableCell(new Label(), false)) { ScaleHeight = true });

            return form_layout;
        }

        /// <summary>
        /// Next acts as Cancel on this page. It clears ChangeLicense and closes the wizard, and
        /// this method itself sets no Result.
        /// </summary>
        public override bool OnNextButtonClicked()
        {
            UiModel.ChangeLicense = false;
            Controller.Close();
            return true;
        }
    }

    /// <summary>
    /// Key-entry page. It hosts an EnterLicenseKeyView, checks the stored key with Validate and, on
    /// success, pushes DiscoveryValidateLicense.
    /// </summary>
    class DiscoveryEnterLicenseKey : BaseValidationStep
    {
        public BaseValidationStep NextStep { get; set; }
        /// <summary>
        /// Holds the view built by the latest GetMainContent call.
        /// </summary>
        private EnterLicenseKeyView m_enter_license_key_view;

        public DiscoveryEnterLicenseKey(LicenseUiModel uiModel, BaseValidationStep nextStep)
            : this(uiModel)
        {
            NextStep = nextStep;
        }

        public DiscoveryEnterLicenseKey(LicenseUiModel uiModel)
            : base(uiModel)
        {
            uiModel.ShowDiscoveryEnterKey = false;
            AgreesToEula = true;
            ShowDiscoveryModeOptions = true;
            Title = Localization.LocalizeString("Enter License Key", 529);
            BackButtonText = DefaultBackButtonText;
            NextButtonText = DefaultNextButtonText;

            // If a discovery run succeeded but found no unassigned license, the product key in the
            // model is set to null before the page is built. A missing or failed discovery status
            // leaves the key as it was.
            var optionalDiscoveryChecks = UiModel.LicenseDiscoveryStatus;
            if (optionalDiscoveryChecks != null && optionalDiscoveryChecks.Success)
            {
                if (!optionalDiscoveryChecks.Data.UnassignedLicenseFound)
                {
                    UiModel.License.Data.ProductLicense = null;
                }
            }
        }

        public override Eto.Forms.Control GetMainContent()
        {
            var email_icon = new ImageView()
            {
                Image =
#pragma warning disable CS0618 // Type or member is obsolete
                    Icons.TryGet(ResourceIds.LicenseDiscovery_enterLicenseKeyPng, new Size(64, 64))
#pragma warning restore CS0618 // Type or member is obsolete
            };

            var check_your_email_label_text = Localization.LocalizeString("Your license key was emailed to you when you purchased or began your evaluation period.", 530);
            var check_your_email_label = new Label
            {
                Wrap = WrapMode.Word,
                Font = Rhino.UI.Fonts.HeadingFont.ToEto(),
                Text = check_your_email_label_text,
                VerticalAlignment = VerticalAlignment.Center
            };

            var email_top_form_layout = new TableLayout
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(0, 50, 0, 20),
            };
            // The icon keeps its natural width and the wrapping heading takes the rest. The row
            // scales so that a long wrapped heading can grow vertically.
            email_top_form_layout.Rows.Add(
                new TableRow(
                    new TableCell(email_icon, false),
                    new TableCell(check_your_email_label, true)
                )
                { ScaleHeight = true }
            );

            // Each call to GetMainContent builds a new view and view model over the shared
            // UiModel.
            m_enter_license_key_view = new EnterLicenseKeyView(new ValidationClient.UI.ViewModels.EnterLicenseKey(UiModel));

            var form_layout = new TableLayout
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(10, 8),
            };
            form_layout.Rows.Add(new TableRow(
                new TableCell(m_enter_license_key_view, false)));

            var content = new TableLayout
            {
                Spacing = new Size(8, 8),
            };
            content.Rows.Add(new TableRow(
                new TableCell(email_top_form_layout, true)) { ScaleHeight = true });
            content.Rows.Add(new TableRow(
                new TableCell(form_layout, false)));
            content.Rows.Add(new TableRow(
                new TableCell(new Label(), false)) { ScaleHeight = true });

            return content;
        }

        /// <summary>
        /// False keeps the wizard on this page. On success this step pushes
        /// DiscoveryValidateLicense itself and still returns true.
        /// </summary>
        public override bool OnNextButtonClicked()
        {
            if (!Validate())
            {
                return false;
            }

            Controller.Push(new DiscoveryValidateLicense(UiModel, false));
            return true;
        }

        /// <summary>
        /// Verifies UiModel.License.Data.ProductLicense through the product's ZooClientParameters.
        /// It passes null and DateTime.MinValue as the second and third arguments, plus whether the
        /// validation grace period has expired as of the current NTP time. ErrorHideMessage fails
        /// silently, and ErrorShowMessage shows a fixed notice before failing.
        /// </summary>
        public bool Validate()
        {
            var result = UiModel.ZooClientParameters.VerifyLicenseKey(UiModel.License.Data.ProductLicense, null, DateTime.MinValue,
                UiModel.License.IsLicenseValidationGracePeriodExpired(ZooCommon.Time.NtpDateTimeNow()), out var licenseData);

            switch (result)
            {
                case ValidateResult.ErrorHideMessage:
                    return false;
                case ValidateResult.ErrorShowMessage:
                    MessageBox.Show("License is not valid.", string.Empty, MessageBoxType.Information);
                    return false;
                // On Success, the returned licenseData becomes the model's license. The header is
                // stamped with the product GUID, and the data with the registered name and
                // organization.
                case ValidateResult.Success:
                    UiModel.SetLicenseData(licenseData);
                    UiModel.License.Header.PluginId = UiModel.ZooClientParameters.ProductGuid;
                    UiModel.License.Data.RegisteredOwner = UiModel.Registration.Name;
                    UiModel.License.Data.RegisteredOrganization = UiModel.Registration.Organization;

                    // The license Owner is the local host name, not the registered person's name.
                    string hostname = ZooClientSettings.LocalHostName();
                    UiModel.License.Owner = hostname;

                    // Runs after the fields above, so anything it writes from licenseData takes
                    // precedence over them.
                    UiModel.License.CopyPluginLicenseData(licenseData, UiModel.ZooClientParameters);

                    break;
            }

            return true;
        }
    }

    /// <summary>
    /// Second key-entry page. Next validates through the view itself and then either offers an
    /// account or finishes the wizard with a standalone license.
    /// </summary>
    class DiscoveryEnterNewLicenseKey : BaseValidationStep
    {
        public BaseValidationStep NextStep { get; set; }
        private EnterLicenseKeyView m_enter_license_key_view;

        public DiscoveryEnterNewLicenseKey(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
        {
            NextStep = nextStep;
        }

        /// <summary>
        /// Unlike DiscoveryEnterLicenseKey, this constructor leaves ShowDiscoveryEnterKey and any
        /// stored product key unchanged.
        /// </summary>
        public DiscoveryEnterNewLicenseKey(LicenseUiModel uiModel) : base(uiModel)
        {
            AgreesToEula = true;
            ShowDiscoveryModeOptions = true;
            Title = Localization.LocalizeString("Enter License Key", 531);
            BackButtonText = DefaultBackButtonText;
            NextButtonText = DefaultNextButtonText;
        }

        public override Eto.Forms.Control GetMainContent()
        {
            var email_icon = new ImageView()
            {
                Image =
#pragma warning disable CS0618 // Type or member is obsolete
                    Icons.TryGet(ResourceIds.LicenseDiscovery_enterLicenseKeyPng, new Size(64, 64))
#pragma warning restore CS0618 // Type or member is obsolete
            };

            var check_your_email_label_text = Localization.LocalizeString("Check your email for your license key", 532);
            var check_your_email_label = new Label
            {
                Wrap = WrapMode.Word,
                Font = Rhino.UI.Fonts.HeadingFont.ToEto(),
                Text = check_your_email_label_text,
                VerticalAlignment = VerticalAlignment.Center
            };

            var email_top_form_layout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(8, 8),
                Padding = new Eto.Drawing.Padding(0, 50, 0, 20),
            };
            email_top_form_layout.Rows.Add(
                new TableRow(
                    new TableCell(email_icon, false),
                    new TableCell(check_your_email_label, true)
                )
                { ScaleHeight = true }
            );

            // OnNextButtonClicked calls Validate on this field, so the field must hold the view
            // built here.
            m_enter_license_key_view = new EnterLicenseKeyView(new ValidationClient.UI.ViewModels.EnterLicenseKey(UiModel));

            var form_layout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(8, 8),
                Padding = new Eto.Drawing.Padding(30, 8),
            };
            form_layout.Rows.Add(new TableRow(
                new TableCell(m_enter_license_key_view, false)));

            var content = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(8, 8),
            };
            content.Rows.Add(new TableRow(
                new TableCell(email_top_form_layout, true)) { ScaleHeight = true });
            content.Rows.Add(new TableRow(
                new TableCell(form_layout, false)));
            content.Rows.Add(new TableRow(
                new TableCell(new Label(), false)) { ScaleHeight = true });
            return content;
        }

        public override bool OnNextButtonClicked()
        {
            // The view exists only after GetMainContent has run. Before that, Next does nothing
            // and the page stays.
            if (m_enter_license_key_view == null)
            {
                return false;
            }

            if (!m_enter_license_key_view.Validate())
            {
                return false;
            }

            // OfferRhinoAccount is pushed only when the product supports accounts, the wizard was
            // not opened from the Zoo, and internet access is allowed. If any of these fails,
            // registration is saved and the wizard closes with the Standalone result. For example,
            // with internet access disabled a valid key finishes at once as standalone.
            if (UiModel.ZooClientParameters.Capabilities.HasFlag(LicenseCapabilities.SupportsRhinoAccounts) &&
                !UiModel.CalledFromZoo && RhinoApp.IsInternetAccessAllowed)
            {
                Controller.Push(new OfferRhinoAccount(UiModel));
                return true;
            }
            
            UiModel.Registration.Save();
            UiModel.Result = LicenseUiModelResult.Standalone;
            Controller.Close();
            return true;
        }
    }

    /// <summary>
    /// Error page. It gathers what the model holds about the failure into one centred label, with
    /// an optional stack-trace box below it.
    /// </summary>
    class DiscoveryError : BaseValidationStep
    {
        /// <summary>
        /// Static, so one value is shared by every DiscoveryError page. When it is non-null,
        /// GetMainContent shows it in a text area that takes the spare height in place of the empty
        /// spacer.
        /// </summary>
        public static string StackTrace;
        
        public BaseValidationStep NextStep { get; set; }
        public DiscoveryError(LicenseUiModel uiModel, BaseValidationStep nextStep)
            : this(uiModel)
        {
            NextStep = nextStep;
        }
        public DiscoveryError(LicenseUiModel uiModel) : base(uiModel)
        {
            AgreesToEula = true;
            ShowDiscoveryModeOptions = true;
            Title = Localization.LocalizeString("Oops!", 533);
            BackButtonText = DefaultBackButtonText;
            NextButtonText = DefaultNextButtonText;
        }

        public override Eto.Forms.Control GetMainContent()
        {
            var error_icon = new ImageView()
            {
                Image =
#pragma warning disable CS0618 // Type or member is obsolete
                    Icons.TryGet(ResourceIds.LicenseDiscovery_errorIconPng, new Size(64, 64))
#pragma warning restore CS0618 // Type or member is obsolete
            };

            // The label is built in stages: a fixed server-error line and a contact line, then the
            // discovery status and message, then ErrorMessage. The same status text is placed in
            // front of both messages. Null-conditional access turns a missing Data into empty
            // text, leaving only a separating space.
            var error_label_text = Localization.LocalizeString("The server returned an error.", 534);
            error_label_text += "\n" + Localization.LocalizeString("Contact sales@fabrikam.example for license questions.", 535);
            if (UiModel?.LicenseDiscoveryStatus != null)
            {
                error_label_text += $"\n\n{UiModel?.LicenseDiscoveryStatus?.Data?.Status} {UiModel?.LicenseDiscoveryStatus?.Data?.Message}";
            }

            if (!string.IsNullOrEmpty(UiModel?.ErrorMessage))
            {
                error_label_text += $"\n\n{UiModel?.LicenseDiscoveryStatus?.Data?.Status} {UiModel?.ErrorMessage}";
            }

            var error_label = new Label
            {
                Wrap = WrapMode.Word,
                Font = Rhino.UI.Fonts.HeadingFont.ToEto(),
                Text = error_label_text ?? "",
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Center
            };

            var error_top_form_layout = new TableLayout
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(40, 50, 0, 10),
            };
            error_top_form_layout.Rows.Add(
                new TableRow(
                    new TableCell(error_icon, false),
                    new TableCell(error_label, true)
                )
                { ScaleHeight = true }
            );

            var content = new TableLayout
            {
                Spacing = new Size(8, 8),
            };
            content.Rows.Add(new TableRow(
                new TableCell(error_top_form_layout, false)));
            
            // The TextArea is created in every case but is added to the layout only when
            // StackTrace is non-null.
            TextArea stackTraceView = new TextArea();
            if (StackTrace != null)
            {
                stackTraceView.Text = StackTrace;
                content.Rows.Add(new TableRow(
                    new TableCell(stackTraceView, false)
                )
                { ScaleHeight = true });
            }
            else
            {
                content.Rows.Add(new TableRow(
                    new TableCell(new Label(), false)) { ScaleHeight = true });
            }
            return content;
        }
    }
}
