/*
 * Builds the wizard page shown when discovery finds a license tied to the signed-in account. The
 * constructor reads the discovery status once and stores whether an unassigned license exists and
 * its first location. GetMainContent reuses those two fields to choose the message and decide
 * whether to offer a second button. The "Login as" button writes the outcome into the shared
 * UiModel and closes the controller, while "Enter a license key" pushes a DiscoveryEnterLicenseKey
 * step on top of this one.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Resources;
using static Rhino.Resources.Assets.Rhino.Eto;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using Button = Eto.Forms.Button;
using Label = Eto.Forms.Label;
using System.Linq;

namespace ValidationClient.ViewModels
{
    class DiscoveryFoundLicenseLogin : BaseValidationStep
    {
        /// <summary>
        /// Store the previous step client to return to on goback if we came from setup.
        /// </summary>
        public BaseValidationStep NextStep { get; set; }
        /// <summary>
        /// First entry of the unassigned-license location list, or null when that list is empty; it
        /// is set only when an unassigned license was found, and it drives both the title and the
        /// body text.
        /// </summary>
        private string m_location;
        /// <summary>
        /// Copied once at construction, so the page reflects the discovery status as it was when
        /// the step was created.
        /// </summary>
        private bool m_unassigned_found;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryFoundLicenseLogin"/> class.
        /// </summary>
        /// <param name="uiModel">The UI ui model.</param>
        /// <param name="nextStep">The previous step client to return to on go back if we came from setup.</param>
        public DiscoveryFoundLicenseLogin(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
        {
            NextStep = nextStep;
            BackButtonText = DefaultBackButtonText;
        }

        /// <summary>
        /// Show the re-login window if the an license in the cloudzoo has been found.
        /// </summary>
        /// <param name="uiModel">The UI ui model.</param>
        public DiscoveryFoundLicenseLogin(LicenseUiModel uiModel) : base(uiModel)
        {
            AgreesToEula = true;
            ShowDiscoveryModeOptions = true;

            m_unassigned_found = uiModel.LicenseDiscoveryStatus.Data.UnassignedLicenseFound;

            if (m_unassigned_found)
            {
                // FirstOrDefault yields null for an empty location list, which sends the title to
                // the generic "Found!" branch.
                m_location = uiModel.LicenseDiscoveryStatus?.Data?.UnassignedLicenseLocation.ToList().FirstOrDefault();

                if (m_location == null)
                {
                    Title = Localization.LocalizeString("Found!", 537); // "Found!";
                }
                else if (m_location.ToLower().Contains("elis"))
                {
                    Title = Localization.LocalizeString("New License Found", 603); // "New License Found";
                }
            }
            else
            {
                Title = Localization.LocalizeString("Found!", 537); // "Found!";
            } 

            BackButtonText = DefaultBackButtonText;
        }

        public override Control GetMainContent()
        {
            var image = new ImageView
            {
                Image = Icons.TryGet(ResourceIds.LicenseDiscovery_licenseFoundPng, new Size(64, 64))
            };

            var text = Localization.LocalizeString("Your account has a license ready to use.", 538);
            // Three outcomes: the default account text when nothing unassigned was found or the
            // location is null, the purchased text when the location contains "elis", and the
            // evaluation text otherwise.
            if (m_unassigned_found && m_location != null)
            {
                if (m_location.ToLower().Contains("elis"))
                {
                    text = Localization.LocalizeString("Your purchased license is ready!\nLogin to use it.", 604); // Your purchased license is ready!
                }
                else
                {
                    text = Localization.LocalizeString("Your evaluation is ready!\nLogin to use it.", 605);
                }
            }

            var message = new Label
            {
                Text = text,
                Wrap = WrapMode.Word,
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };

            var layout = new TableLayout();
            layout.Rows.Add(new TableRow(new TableCell(image, false), new TableCell(message, false)));

            var top_row = new TableLayout
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(20, 50, 20, 20)
            };
            top_row.Rows.Add(new TableRow(new TableCell(layout, true)));

            var button_text = Localization.LocalizeString("Login as", 539);
            var icon = Icons.TryGet(ResourceIds.LicenseDiscovery_loginPng, new Size(24, 24));
            var login_as_button = new Button
            {
                Text = button_text + " " + UiModel.Registration.EmailAddress,
                Image = icon
            };

            // Result and SkipLoginPrompt are set before Close, so whatever reads UiModel after the
            // dialog closes sees the cloud-zoo choice.
            login_as_button.Click += (sender, args) =>
            {
                UiModel.Result = LicenseUiModelResult.CloudZoo;
                UiModel.SkipLoginPrompt = true;
                Controller.Close();
            };

            var middle_row = new TableLayout
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(20)
            };

            middle_row.Rows.Add(new TableRow(
                new TableCell(login_as_button, false)));
           
            var enter_another_icon = Icons.TryGet(ResourceIds.LicenseDiscovery_enterLicenseKeyPng, new Size(24, 24));
            var enter_another_license_button = new Button
            {
                Text = Localization.LocalizeString("Enter a license key", 606), // "Enter a license key
                Image = enter_another_icon
            };
            // Push stacks the key-entry step above this page rather than replacing it.
            enter_another_license_button.Click += (sender, args) =>
            {
                Controller.Push(new DiscoveryEnterLicenseKey(UiModel));
            };

            // The "or" separator and the key-entry button are added only for an unassigned
            // license; otherwise the page offers the login button alone.
            if (m_unassigned_found)
            {
                middle_row.Rows.Add(new TableRow(new TableCell()
                {
                    Control = new Label()
                    {
                        Text = Localization.LocalizeString("or", 607), // or
                        TextAlignment = TextAlignment.Center
                    }
                }));

                middle_row.Rows.Add(new TableRow(
                    new TableCell(enter_another_license_button, false)));
            }

            var left_side = new TableLayout
            {
                Spacing = new Size(8, 8)
            };

            left_side.Rows.Add(new TableRow(new TableCell(top_row, false)));
            left_side.Rows.Add(new TableRow(new TableCell(middle_row, false)));

            // This empty row takes all spare vertical space, which keeps the real content pinned
            // to the top of the page.
            left_side.Rows.Add(new TableRow(new TableCell(new Label()))
            {
                ScaleHeight = true
            });

            return left_side;
        }
    }
}
