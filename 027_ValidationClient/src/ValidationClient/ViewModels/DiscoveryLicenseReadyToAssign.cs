/*
 * Builds the discovery screen for a license that is ready to be assigned. It shows an icon and
 * heading, a button that floats the license through the user's account, and, unless
 * UiModel.OfferCloudZooOnly is set, a button that locks it to this computer. The float button
 * pushes RhinoAccountsNetworkActivityStep. The lock button goes through HandleLockBtnClick, which
 * either pushes CompleteStep or fills in the license on the shared LicenseUiModel and then pushes
 * ConnectToServer. Every pushed step receives the same UiModel, so fields written here are what
 * later steps read.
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
using ZooCommon;

namespace ValidationClient.ViewModels
{
    internal class DiscoveryLicenseReadyToAssign : BaseValidationStep
    {
        /// <summary>
        /// Chains to the one-argument constructor first, so the EULA flag, title and back text are
        /// set before NextStep is stored.
        /// </summary>
        public DiscoveryLicenseReadyToAssign(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
        {
            NextStep = nextStep;
        }

        public DiscoveryLicenseReadyToAssign(LicenseUiModel uiModel) : base(uiModel)
        {
            AgreesToEula = true;
            Title = LocalizeString("Ready To Assign", 547);
            BackButtonText = DefaultBackButtonText;
        }

        public BaseValidationStep NextStep { get; set; }

        public override Control GetMainContent()
        {
            var imageView = new ImageView
            {
                Image = Icons.TryGet(ResourceIds.LicenseDiscovery_readyToAssignPng, new Size(64, 64))
            };

            var text = LocalizeString("Float your license between computers by assigning it to your account.", 548);
            var label = new Label
            {
                Wrap = WrapMode.Word,
                Font = Fonts.HeadingFont.ToEto(),
                Text = text,
                VerticalAlignment = VerticalAlignment.Top,
                TextAlignment = TextAlignment.Left
            };

            // The label cell scales horizontally, so the heading takes the width left over beside
            // the 64x64 icon and wraps there.
            var topLayout = new TableLayout()
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(0, 50, 0, 10),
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
                Text = LocalizeString("Float license between computers", 549),
                Image = assignIcon
            };
            assignBtn.Click += (sender, args) =>
            {
                Controller.Push(new RhinoAccountsNetworkActivityStep(UiModel));
            };

            var lockIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_assignToComputerPng, new Size(24, 24));
            var lockBtn = new Button()
            {
                Text = string.Format(LocalizeString("Lock to this computer '{0}'", 550), HostUtils.DeviceName),
                Image = lockIcon
            };
            lockBtn.Click += HandleLockBtnClick;

            var btnLayout = new TableLayout()
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(40, 20),
                Rows =
                {
                    new TableRow(
                        new TableCell(assignBtn)
                    )
                }
            };
            // In cloud-only mode the lock row is never added, leaving the float button as the only
            // choice, although the lock button and its handler are still created.
            if (!UiModel.OfferCloudZooOnly)
                btnLayout.Rows.Add(new TableRow(new TableCell(lockBtn)));

            // The last row holds an empty label with ScaleHeight, so it absorbs spare height and
            // keeps the content at the top.
            var layout = new TableLayout()
            {
                Spacing = new Size(8, 8),
                Rows =
                {
                    new TableRow(
                        new TableCell(topLayout)
                    ),
                    new TableRow(
                        new TableCell(btnLayout)
                    ),
                    new TableRow(new TableCell(new Label()) ) { ScaleHeight = true }
                }
            };

            return layout;
        }

        /// <summary>
        /// Decides how locking proceeds. If ExistingLicense has the same serial and
        /// UnassignedLicenseFound is true, it pushes CompleteStep and changes nothing. If the
        /// serials differ but UnassignedLicenseFound is true, it fills in the license below and
        /// then pushes ConnectToServer. If UnassignedLicenseFound is false or null, it pushes
        /// ConnectToServer with the license untouched.
        /// </summary>
        private void HandleLockBtnClick(object sender, EventArgs args)
        {
            //see if I already lock here or just claim I do by pressing this button
            if (UiModel.ExistingLicense?.SerialNo == UiModel.License.SerialNo && UiModel.LicenseDiscoveryStatus?.Data?.UnassignedLicenseFound == true)
            {
                //nothing to do, push on
                Controller.Push(new CompleteStep(UiModel));
                return;
            }

            //Else the license has not been properly locked here
            if (UiModel.LicenseDiscoveryStatus != null && UiModel.LicenseDiscoveryStatus.Data?.UnassignedLicenseFound == true)
            {
                //in this case the license was found unassigned
                UiModel.ZooClientParameters.VerifyLicenseKey(UiModel.License.Data.ProductLicense, null, System.DateTime.MinValue, UiModel.License.IsLicenseValidationGracePeriodExpired(Time.NtpDateTimeNow()), out var licenseData);
                // Verification hands back its data through the out licenseData, and the
                // grace-period flag passed in is evaluated against Time.NtpDateTimeNow().
                UiModel.SetLicenseData(licenseData);
                // Stamps the product id, the registration name and organization, and the local
                // host name as owner onto UiModel.License, before CopyPluginLicenseData copies the
                // verified data in last.
                UiModel.License.Header.PluginId = UiModel.ZooClientParameters.ProductGuid;
                UiModel.License.Data.RegisteredOwner = UiModel.Registration.Name;
                UiModel.License.Data.RegisteredOrganization = UiModel.Registration.Organization;
                UiModel.License.Owner = ZooCommon.ZooClientSettings.LocalHostName();
                UiModel.License.CopyPluginLicenseData(licenseData, UiModel.ZooClientParameters);
            }
            // Reached both after the license is filled in and when no unassigned license was
            // reported.
            Controller.Push(new ConnectToServer(UiModel));
        }
    }
}
