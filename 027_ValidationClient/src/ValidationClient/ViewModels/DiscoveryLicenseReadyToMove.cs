/*
 * Builds the discovery screen for a license already in use on another computer, naming that
 * computer from the first device in the discovery status. The float button pushes
 * RhinoAccountsNetworkActivityStep. The lock button completes at once with CompleteStep when
 * ExistingLicense already carries this serial. Otherwise it asks the user to confirm removal from
 * the other computer before pushing ConnectToServer. The Next button starts discovery again by
 * pushing BeginLicenseDiscovery, and every pushed step shares the same LicenseUiModel.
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

using System.Linq;
using ZooCommon;

namespace ValidationClient.ViewModels
{
    internal class DiscoveryLicenseReadyToMove : BaseValidationStep
    {
        public DiscoveryLicenseReadyToMove(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
        {
            NextStep = nextStep;
        }

        public DiscoveryLicenseReadyToMove(LicenseUiModel uiModel) : base(uiModel)
        {
            AgreesToEula = true;
            Title = LocalizeString("Float Your License", 551);
            BackButtonText = DefaultBackButtonText;
        }

        public BaseValidationStep NextStep { get; set; }

        public override Control GetMainContent()
        {
            // Fallback name used in the heading and in the warning when discovery reports no
            // device, or a device with a null name.
            string device = "Computer 123";

            var imageView = new ImageView
            {
                Image = Icons.TryGet(ResourceIds.LicenseDiscovery_readyToMovePng, new Size(64, 64))
            };

            // Every link in the chain is null-conditional, so a missing model, status, data or
            // device list, or an empty list, leaves the fallback in place; only the first listed
            // device is shown.
            var foundOnDevice = UiModel?.LicenseDiscoveryStatus?.Data?.DiscoveredOnDevices?.FirstOrDefault();
            if (foundOnDevice?.DeviceName != null)
                device = foundOnDevice.DeviceName;

            // The line break puts the quoted device name on its own line under the centered
            // heading.
            var text = string.Format(LocalizeString("This license is already on computer\n'{0}'", 552), device);
            var label = new Label
            {
                Wrap = WrapMode.Word,
                Font = Fonts.HeadingFont.ToEto(),
                Text = text,
                VerticalAlignment = VerticalAlignment.Top,
                TextAlignment = TextAlignment.Center
            };

            var topLayout = new TableLayout()
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(10, 50, 10, 10),
                Rows =
                {
                    new TableRow(
                        new TableCell(imageView),
                        new TableCell(label, true)
                    )
                    { ScaleHeight = true }
                }
            };

            var assignIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_assignToAccountPng, new Size(24, 24));
            var assignBtn = new Button()
            {
                Text = LocalizeString("Float license between computers", 553),
                Image = assignIcon
            };
            assignBtn.Click += (sender, args) =>
            {
                Controller.Push(new RhinoAccountsNetworkActivityStep(UiModel));
            };

            var lockIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_assignToComputerPng, new Size(24, 24));
            var lockBtn = new Button()
            {
                Text = string.Format(LocalizeString("Lock to this computer '{0}'", 554), HostUtils.DeviceName),
                Image = lockIcon
            };
            lockBtn.Click += (sender, args) =>
            {
                // Holding this serial already means the lock is in place, so the step completes
                // without the warning dialog.
                if (UiModel.ExistingLicense?.SerialNo == UiModel.License.SerialNo)
                {
                    Controller.Push(new CompleteStep(UiModel));
                    return;
                }
                // Any result other than OK, Cancel included, leaves the user on this screen; only
                // OK continues to ConnectToServer.
                if (Dialogs.ShowMessage(null, string.Format(LocalizeString("This will remove your license from '{0}'", 555), device),
                    LocalizeString("Warning", 556), ShowMessageButton.OKCancel, ShowMessageIcon.Information) != ShowMessageResult.OK)
                {
                    return;
                }
                Controller.Push(new ConnectToServer(UiModel));
            };


            // Each button sits in its own table, so each row gets 30-pixel side padding and
            // 10-pixel vertical padding.
            var assignBtnLayout = new TableLayout()
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(30, 10),
                Rows =
                {
                    new TableRow(
                        new TableCell(assignBtn)
                    )
                }
            };

            var lockBtnLayout = new TableLayout()
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(30, 10),
                Rows =
                {
                    new TableRow(
                        new TableCell(lockBtn)
                    )
                }
            };

            // The final empty row scales in height and takes the slack, so the heading and buttons
            // stay at the top.
            var layout = new TableLayout()
            {
                Spacing = new Size(8, 8),
                Rows =
                {
                    new TableRow(
                        new TableCell(topLayout)
                    ),
                    new TableRow(
                        new TableCell(assignBtnLayout)
                    ),
                    new TableRow(
                        new TableCell(lockBtnLayout)
                    ),
                    new TableRow(new TableCell(new Label()) ) { ScaleHeight = true }
                }
            };

            return layout;
        }

        /// <summary>
        /// Returns true after pushing BeginLicenseDiscovery, so Next always starts discovery again;
        /// NextStep is not consulted.
        /// </summary>
        public override bool OnNextButtonClicked()
        {
            Controller.Push(new BeginLicenseDiscovery(UiModel));
            return true;
        }
    }
}
