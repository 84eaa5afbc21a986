/*
 * Shows an expired discovered license with two ways forward. "Enter another license key" pushes
 * the key-entry step. "Run Without Saving" switches the model to viewer-only evaluation mode, with
 * a new license id. When discovery reported an expired evaluation key, it also verifies that key
 * and, on success, copies the verified data into the model, marks the result Standalone and pushes
 * the server-connection step. The wizard is closed in either case.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.PlugIns;
using static Rhino.Resources.Assets.Rhino.Eto;
using Rhino.Resources;
using Rhino.UI;
using Fonts = Rhino.UI.Fonts;
using System;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ZooCommon;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// A view that indicates to the user that the license they have discovered has expired. 
    /// The msotly intersting thing is they can run Rhino _without_ saving.  This lets them hit the expired license and do something about it.
    /// </summary>
    internal class DiscoveryLicenseExpired : BaseValidationStep
    {
        public BaseValidationStep NextStep { get; set; }

        /// <summary>
        /// The one-argument constructor runs first, so title and EULA state are set before
        /// NextStep.
        /// </summary>
        public DiscoveryLicenseExpired(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
        {
            NextStep = nextStep;
        }

        public DiscoveryLicenseExpired(LicenseUiModel uiModel)
          : base(uiModel)
        {
            // Treating the EULA as accepted keeps the user from being sent back through the
            // agreement pages for this step.
            AgreesToEula = true;
            Title = Localization.LocalizeString("License Expired", 433);
            BackButtonText = DefaultBackButtonText;
        }

        public override Control GetMainContent()
        {
            ImageView image = new ImageView()
            {
                Image = Icons.TryGet(ResourceIds.LicenseDiscovery_genericErrorIconPng, new Size(64, 64))
            };

            string foundMessage = Localization.LocalizeString(
                "Your Rhino license has expired.\r\n\r\n" +
                "Rhino will no longer save or load third-party plug-ins.",
                434);

            Label foundLabel = new Label()
            {
                Wrap = WrapMode.Word,
                Font = Fonts.HeadingFont.ToEto(),
                Text = foundMessage,
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Left
            };
            // The 50-pixel top padding pushes the icon and message down from the title.
            TableLayout verticalTable = new TableLayout { Spacing = new Size(8, 8), Padding = new Padding(0, 50, 0, 10) };
            verticalTable.Rows.Add(new TableRow(
                new TableCell(image), new TableCell(foundLabel, true)) { ScaleHeight = true });


            Icon enterAnotherLicenseIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_enterAnotherKey2xPng, new Size(24, 24));

            // Enter a New License
            Button enterAnotherLicenseBtn = new Button()
            {
                Text = Localization.LocalizeString("Enter another license key", 546),
                Image = enterAnotherLicenseIcon
            };
            enterAnotherLicenseBtn.Click += (sender, args) =>
            {
                Controller.Push(new DiscoveryEnterLicenseKey(UiModel));
            };

            Icon runWithOutSavingIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_assignToComputerPng, new Size(24, 24));
            // Run without saving
            Button runWithoutSavingBtn = new Button()
            {
                Text = Localization.LocalizeString("Run Without Saving", 450),
                Image = runWithOutSavingIcon
            };
            runWithoutSavingBtn.Click += (sender, args) =>
            {
                // The expired evaluation key is used only if discovery reported one; otherwise the
                // existing product license stays.
                if (!string.IsNullOrEmpty(UiModel.LicenseDiscoveryStatus.Data.ExpiredEvalKey))
                    UiModel.License.Data.ProductLicense = UiModel.LicenseDiscoveryStatus.Data.ExpiredEvalKey;
                UiModel.ViewerModeOnly = true;
                UiModel.License.Header.ProductId = UiModel.ZooClientParameters.ProductGuid;
                // A new license id is generated on every click.
                UiModel.License.Header.LicenseId = Guid.NewGuid();
                UiModel.License.Header.BuildType = LicenseBuildType.Evaluation;
                if (!string.IsNullOrEmpty(UiModel.LicenseDiscoveryStatus.Data.ExpiredEvalKey))
                {
                    LicenseData data;
                    UiModel.License.Data.ProductLicense = UiModel.LicenseDiscoveryStatus.Data.ExpiredEvalKey;
                    // The key is checked with no extra validation data and DateTime.MinValue,
                    // while the grace-period flag is computed from network time rather than the
                    // local clock.
                    ValidateResult result = UiModel.ZooClientParameters.VerifyLicenseKey(
                        UiModel.License.Data.ProductLicense,
                        null,
                        DateTime.MinValue,
                        UiModel.License.IsLicenseValidationGracePeriodExpired(ZooCommon.Time.NtpDateTimeNow()),
                        out data);

                    if (result == ValidateResult.Success)
                    {
                        // Only a successful check copies the verified data, sets the owner to this
                        // machine and marks the result Standalone, which makes the wizard call
                        // return true.
                        UiModel.SetLicenseData(data);
                        UiModel.License.Owner = ZooClientSettings.LocalHostName();
                        UiModel.License.CopyPluginLicenseData(data, UiModel.ZooClientParameters);
                        UiModel.Result = LicenseUiModelResult.Standalone;
                        Controller.Push(new ConnectToServer(UiModel));
                    }
                }
                // The wizard closes whether or not the key verified.
                Controller.Close();
            };

            TableLayout gridLayout = new TableLayout { Spacing = new Size(8, 8), Padding = new Padding(40,20) };

            gridLayout.Rows.Add(new TableRow(
                new TableCell(enterAnotherLicenseBtn)));
            gridLayout.Rows.Add(new TableRow(
                new TableCell(runWithoutSavingBtn)));


            TableLayout layout = new TableLayout() { Spacing = new Size(8, 8) };
            layout.Rows.Add(new TableRow(
                new TableCell(verticalTable)));
            layout.Rows.Add(new TableRow(new TableCell(gridLayout)));
            // This empty, height-scaling row takes up the leftover space so the content stays at
            // the top.
            layout.Rows.Add(new TableRow(new TableCell(new Label())) { ScaleHeight = true });
            return layout;
        }
    }
}
