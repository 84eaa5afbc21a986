/*
 * Builds the discovery screen shown when the license key may be in use on another device, giving
 * two ways forward. The button pushes DiscoveryEnterLicenseKey with the shared LicenseUiModel so
 * that a different key can be entered. The link opens the license report page for the registration
 * email. The step also turns on ShowDiscoveryModeOptions.
 */
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Resources;
using static Rhino.Resources.Assets.Rhino.Eto;
using Rhino.Runtime;
using Rhino.UI;
using Fonts = Rhino.UI.Fonts;
using static Rhino.UI.Localization;

using System;

namespace ValidationClient.ViewModels
{
    internal class DiscoveryLicenseVerifyKey : BaseValidationStep
    {
        public DiscoveryLicenseVerifyKey(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
        {
            NextStep = nextStep;
        }

        public DiscoveryLicenseVerifyKey(LicenseUiModel uiModel) : base(uiModel)
        {
            AgreesToEula = true;
            ShowDiscoveryModeOptions = true;
            BackButtonText = DefaultBackButtonText;
            Title = LocalizeString("Verify Your License Key", 573);
        }

        public BaseValidationStep NextStep { get; set; }

        public override Control GetMainContent()
        {
            var imageView = new ImageView
            {
                Image = Icons.TryGet(ResourceIds.LicenseDiscovery_notFoundPng, new Size(64, 64))
            };

            var text = LocalizeString("Your license key may be in use on another device.", 574);
            var label = new Label()
            {
                Text = text,
                TextAlignment = TextAlignment.Center,
                Wrap = WrapMode.Word,
                Font = Fonts.HeadingFont.ToEto()
            };

            var topLayout = new TableLayout()
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(20, 50, 20, 20),
                Rows =
                {
                    new TableRow(
                        new TableCell(imageView),
                        new TableCell(label)
                    )
                }
            };

            var enterKeyIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_enterAnotherKey2xPng, new Size(24, 24));
            var enterKeyBtn = new Button()
            {
                Text = LocalizeString("Enter a license key", 575),
                Image = enterKeyIcon
            };
            // Each click creates a new DiscoveryEnterLicenseKey built on the same UiModel.
            enterKeyBtn.Click += (sender, args) => { Controller.Push(new DiscoveryEnterLicenseKey(UiModel)); };
            
            var linkLabel = new Views.WrappingLinkLabel
            {
                Text =  LocalizeString("Find my license key", 576),
                TextAlignment = TextAlignment.Right
            };
            // The email is URI-escaped for the query string and becomes empty when null. The URL
            // is fixed when the content is built, so a later change to the email is not picked up
            // until GetMainContent runs again.
            var license_report_url = $"https://licenses.example/licenses/report?email={Uri.EscapeDataString(UiModel.Registration.EmailAddress ?? "")}";
            linkLabel.Click += (sender, args) => { System.Diagnostics.Process.Start(license_report_url); };

            // The button and link share one padded table, so the right-aligned link sits directly
            // under the button.
            var enterKeyLayout = new TableLayout()
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(40, 8),
                Rows =
                {
                    new TableRow(
                        new TableCell(enterKeyBtn)
                    ),
                    new TableRow(
                        new TableCell(linkLabel)
                    )
                }
            };

            // An empty label row with ScaleHeight takes the leftover height, keeping both tables
            // at the top.
            var layout = new TableLayout()
            {
                Spacing = new Size(8, 8),
                Rows =
                {
                    new TableRow(
                        new TableCell(topLayout)
                    ),
                    new TableRow(
                        new TableCell(enterKeyLayout)
                    ),
                    new TableRow(new TableCell(new Label()) ) { ScaleHeight = true }
                }
            };

            return layout;
        }
    }
}
