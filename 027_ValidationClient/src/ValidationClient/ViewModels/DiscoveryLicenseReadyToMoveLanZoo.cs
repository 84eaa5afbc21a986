/*
 * Builds the discovery screen for a license held by a LAN Zoo server, offering to float it through
 * the user's account or lock it to this computer. The float button pushes
 * RhinoAccountsNetworkActivityStep with the shared LicenseUiModel. The lock button always shows a
 * confirmation that the license will leave the LAN Zoo, and it pushes ConnectToServer only when
 * the user picks OK. No check is made for a license already held here, and Next is not overridden.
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

namespace ValidationClient.ViewModels
{
    internal class DiscoveryLicenseReadyToMoveLanZoo : BaseValidationStep
    {
        /// <summary>
        /// Stores the follow-up step after the one-argument constructor has set the title, EULA
        /// flag and back text.
        /// </summary>
        public DiscoveryLicenseReadyToMoveLanZoo(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
        {
            NextStep = nextStep;
        }

        public DiscoveryLicenseReadyToMoveLanZoo(LicenseUiModel uiModel) : base(uiModel)
        {
            AgreesToEula = true;
            Title = LocalizeString("Move Your License", 562);
            BackButtonText = DefaultBackButtonText;
        }
        public BaseValidationStep NextStep { get; set; }

        public override Control GetMainContent()
        {
            var imageView = new ImageView
            {
                Image = Icons.TryGet(ResourceIds.LicenseDiscovery_readyToMovePng, new Size(64, 64))
            };

            // The message is fixed: no server name or device from the discovery status is shown.
            var text = LocalizeString("Your license is in a LAN Zoo server, but you can put it here if you want.", 563);
            var label = new Label
            {
                Wrap = WrapMode.Word,
                Font = Fonts.HeadingFont.ToEto(),
                Text = text,
                VerticalAlignment = VerticalAlignment.Top,
                TextAlignment = TextAlignment.Left
            };

            // The label cell scales horizontally, so the left-aligned heading wraps beside the
            // fixed 64x64 icon.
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
                Text = LocalizeString("Float license on multiple computers", 564),
                Image = assignIcon
            };
            assignBtn.Click += (sender, args) =>
            {
                Controller.Push(new RhinoAccountsNetworkActivityStep(UiModel));
            };

            var lockIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_assignToComputerPng, new Size(24, 24));
            // The caption names this machine through HostUtils.DeviceName.
            var lockBtn = new Button()
            {
                Text = string.Format(LocalizeString("Lock to this computer '{0}'", 565), HostUtils.DeviceName),
                Image = lockIcon
            };
            // No serial comparison is made, so the warning appears on every click; Cancel or any
            // other non-OK result returns and leaves the model untouched.
            lockBtn.Click += (sender, args) =>
            {
                if (Dialogs.ShowMessage(null, LocalizeString("This will remove your license from the LAN Zoo", 566),
                    LocalizeString("Warning", 567), ShowMessageButton.OKCancel, ShowMessageIcon.Information) != ShowMessageResult.OK)
                {
                    return;
                }

                Controller.Push(new ConnectToServer(UiModel));
            };


            // Separate tables give each button its own 30-pixel side padding and 10-pixel vertical
            // padding.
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

            // Rows stack the heading, the float button and the lock button, and the empty
            // ScaleHeight row absorbs the remaining height so the content stays at the top.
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
    }
}
