/*
 * Shows a waiting page while licenses are looked up in the background, then replaces itself with
 * the step that fits the outcome. OnShown first fetches the user parameters and then runs
 * discovery with them, each inside Task.Run so the dialog stays responsive. The discovery result
 * is stored on the model for later steps. Every failure or empty result pushes the not-found step.
 */
using System;
using System.Linq;
using Eto.Forms;
using Eto.Drawing;
using Rhino.PlugIns;
using static Rhino.Resources.Assets.Rhino.Eto;
using Rhino.Resources;
using Rhino.UI;
using System.Threading.Tasks;
using ValidationClient.UI.Models;
using ZooCommon;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    internal class ValidateDiscovery : BaseValidationStep
    {
        public ValidateDiscovery(LicenseUiModel uiModel)
          : base(uiModel)
        {
            Title = Localization.LocalizeString("Discovering Your Licenses", 592);
            Text = Localization.LocalizeString("Please wait...", 28);
        }

        public override async void OnShown()
        {
            // With no user parameters, discovery is never attempted and the not-found step is
            // shown.
            LicenseDiscoveryUserParameters user_parameters = await Task.Run(() =>
            {
                string message;
                return LicenseDiscovery.GetUserParameters(UiModel, out message);
            });

            if (user_parameters == null)
            {
                Controller.Push(new DiscoveryNotFoundDialog(UiModel));
                return;
            }

            LicenseDiscoveryStatus results = await Task.Run(() =>
            {
                return LicenseDiscovery.DiscoverLicense(user_parameters);
            });

            // The result is stored before the null check, so later steps may find a null status on
            // the model.
            UiModel.LicenseDiscoveryStatus = results;


            if (results == null)
            {
                Controller.Push(new DiscoveryNotFoundDialog(UiModel));
                return;
            }

            // An unsuccessful call, or one that discovered nothing, is treated as not found.
            if (!results.Success || !results.Data.Discovered)
            {
                Controller.Push(new DiscoveryNotFoundDialog(UiModel));
            }
            else if (results.Success && results.Data.Discovered)
            {
                if (results.Data.DiscoveredOnDevices.ToList().Select(c => c.DeviceType.ToLowerInvariant().Equals("cloudzoo")).FirstOrDefault())
                {
                    Controller.Push(new DiscoveryFoundLicenseLogin(UiModel));
                }
                else if (results.Data.DiscoveredOnDevices.ToList().Where(c => c.DeviceType.ToLowerInvariant().Equals("zoo")).ToList().Count().Equals(0))
                {
                    Controller.Push(new DiscoveryNotFoundDialog(UiModel));
                }               
                else if (results.Data.ZooHosts.Any()) 
                {
                    Controller.Push(new DiscoveryFoundZooServer(UiModel));
                }
                else
                {
                    Controller.Push(new DiscoveryNotFoundDialog(UiModel));
                }
            }
        }

        public override Control GetMainContent()
        {
            ImageView image = new ImageView()
            {
                Image = Icons.TryGet(ResourceIds.LicenseDiscovery_searchingPng, new Size(64, 64))
            };

            TableLayout verticalTable = new TableLayout { Spacing = new Size(8, 8), Padding = new Padding(0, 50, 0, 20) };

            // Empty labels that expand on both sides centre the icon and the message.
            verticalTable.Rows.Add(new TableRow(
                new TableCell(new Label(), true),
                new TableCell(image),
                new TableCell(Localization.LocalizeString("Looking for your licenses...\n\nPlease wait...", 28)),
                new TableCell(new Label(), true)));

            // The indeterminate progress bar runs until OnShown pushes the next step.
            TableLayout layout = new TableLayout(verticalTable, null, new ProgressBar() { Indeterminate = true }) { Spacing = new Size(8, 8) };
            return layout;
        }
 
    }
}
