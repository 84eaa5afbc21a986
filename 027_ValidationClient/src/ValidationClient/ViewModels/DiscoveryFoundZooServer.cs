/*
 * Builds the wizard page shown when a LAN Zoo server was discovered, and checks the user's server
 * choice before closing. GetMainContent marks the result as manual Zoo detection and takes the
 * domain from the registered email for the message. It fills a drop-down with the discovered hosts
 * and keeps UiModel.ZooServerName in step with the selection. When Next is clicked,
 * ValidateZooServerInfo resolves a host name according to UiModel.ZooDetectionMethod and tests it
 * through the UiModel.CanPingZooServer delegate. On success it saves or clears the Zoo server
 * settings, and the page closes only after that check passes.
 */
using Eto.Forms;
using Rhino.Resources;
using static Rhino.Resources.Assets.Rhino.Eto;
using System;
using System.Linq;
using System.Net.Mail;
using ValidationClient.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;
using ZooCommon;
using Localization = Rhino.UI.Localization;

namespace ValidationClient.ViewModels
{

    class DiscoveryFoundZooServer : BaseValidationStep
    {
        /// <summary>
        /// Store the previous step client to return to on goback if we came from setup.
        /// </summary>
        public BaseValidationStep NextStep { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryFoundZooServer"/> class.
        /// </summary>
        /// <param name="uiModel">The UI ui model.</param>
        /// <param name="nextStep">The previous step client to return to on go back if we came from setup.</param>
        public DiscoveryFoundZooServer(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
        {
            NextStep = nextStep;
        }

        /// <summary>
        /// Create the window for when license has been discovered on the network.
        /// </summary>
        /// <param name="uiModel">The UI ui model.</param>
        public DiscoveryFoundZooServer(LicenseUiModel uiModel) : base(uiModel)
        {
            AgreesToEula = true;
            ShowDiscoveryModeOptions = true;
            Title = Localization.LocalizeString("LAN Zoo Server Found!", 540); // "LAN Zoo Server Found!";
            NextButtonText = DefaultNextButtonText;
            BackButtonText = DefaultBackButtonText;
        }


        public override Control GetMainContent()
        {
            // The result is set as soon as the content is built, so the model carries
            // ZooManualDetect even before Next is pressed.
            UiModel.Result = LicenseUiModelResult.ZooManualDetect;

            string email = UiModel?.License?.Data?.RegisteredEmail;
            var email_domain = String.Empty;
            if (!String.IsNullOrEmpty(email)) {
                email_domain = new MailAddress(email).Host;
            }

            var image = new ImageView
            {
                Image = Icons.TryGet(ResourceIds.LicenseDiscovery_zooPng, new Eto.Drawing.Size(64, 64))
            };

            string message = String.Format(Localization.LocalizeString("A LAN Zoo server is running in the {0} domain.", 541), email_domain);
            var label = new Label
            {
                Text = message,
                Wrap = WrapMode.Word
             };

            var message_layout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(8, 8),
                Padding = new Eto.Drawing.Padding(0, 50, 0, 20)
            };
            message_layout.Rows.Add(new TableRow(
                new TableCell(new Label(), false), 
                new TableCell(image, false), 
                new TableCell(label, true), 
                new TableCell(new Label(), false)));

            var dd_label = new Label
            {
                Text = Localization.LocalizeString("Connect to Zoo server:", 542) // "Connect to Zoo server:";
            };

            // Hosts are sorted by Key, which is the value later stored as ZooServerName; when any
            // part of the discovery data is null, an empty list takes its place.
            var host_names =
                UiModel?.LicenseDiscoveryStatus?.Data?.ZooHosts?.OrderBy(c => c.Key).ToList()
                ?? new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();

            var dd_zoo_hosts = new DropDown();
            foreach (var zoo_host in host_names)
            {
                // Each entry reads "Value (Key)", for example Key "zoo01" and Value "Office" give
                // "Office (zoo01)"; list positions match host_names, so an index maps back to its
                // Key.
                dd_zoo_hosts.Items.Add(zoo_host.Value + " (" + zoo_host.Key + ")");
            }
            dd_zoo_hosts.SelectedIndex = 0;
            // Focusing the drop-down switches detection to Manual, so validation then uses the
            // selected name instead of the automatic default host.
            dd_zoo_hosts.GotFocus += (sender, args) =>
            {
                UiModel.ZooDetectionMethod = ZooDetectionMethod.Manual;
            };
            dd_zoo_hosts.SelectedIndexChanged += (sender, args) =>
            {
                UiModel.ZooServerName = host_names[dd_zoo_hosts.SelectedIndex].Key;
            };
            // The change handler is attached after SelectedIndex is set, so the initial choice is
            // copied here; the bounds check leaves ZooServerName untouched when there are no
            // hosts.
            if (dd_zoo_hosts.SelectedIndex >= 0 && dd_zoo_hosts.SelectedIndex < host_names.Count)
                UiModel.ZooServerName = host_names[dd_zoo_hosts.SelectedIndex].Key;

            var email_link = new WrappingLinkLabel
            {
                Text = Localization.LocalizeString("Email my administrator", 543), // "Email my administrator";
                TextAlignment = TextAlignment.Right
            };

            var layout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(8, 8),
                Padding = new Eto.Drawing.Padding(20)
            };

            layout.Rows.Add(new TableRow(
                new TableCell(dd_label, false)));

            layout.Rows.Add(
                new TableRow(new TableCell(dd_zoo_hosts, false)));

            layout.Rows.Add(
                new TableRow(new TableCell(email_link, false)));

            var left_side = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(8, 8)
            };
            left_side.Rows.Add(new TableRow(new TableCell(message_layout, false)));
            left_side.Rows.Add(new TableRow(new TableCell(layout, false)));
             
            left_side.Rows.Add(new TableRow(new TableCell(new Label()))
            {
                ScaleHeight = true
            });

            return left_side;
        }

        /// <summary>
        /// Returning false keeps the wizard on this page; the result is set and the dialog closed
        /// only after validation passes.
        /// </summary>
        public override bool OnNextButtonClicked()
        {
            if (!ValidateZooServerInfo())
            {
                return false;
            }

            UiModel.Result = LicenseUiModelResult.ZooManualDetect;
            Controller.Close();

            return true;
        }

        public bool ValidateZooServerInfo()
        {
            string host_name;

            // In automatic mode an empty default host brings a warning and a switch to Manual, so
            // the next attempt uses the chosen server name.
            if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Automatic)
            {
                host_name = ZooClientSettings.DefaultHostName();
                if (String.IsNullOrEmpty(host_name))
                {
                    string message = Localization.LocalizeString("Unable to detect Zoo server automatically.", 180);
                    Dialogs.MessageBoxWarning(UiModel.Controller, message);
                    UiModel.ZooDetectionMethod = ZooDetectionMethod.Manual;
                    return false;
                }
            }
            else
            {
                // The name is trimmed before checking, for example "  zoo01 " becomes "zoo01"; a
                // blank name ends validation with a prompt.
                string server_name = UiModel.ZooServerName?.Trim();
                if (String.IsNullOrEmpty(server_name))
                {
                    Dialogs.MessageBoxWarning(UiModel.Controller,
                        Localization.LocalizeString("Please enter the host name or IP address of your Zoo server.", 430));
                    return false;
                }

                // An empty lookup result means the name could not be resolved, and the warning
                // repeats the trimmed name.
                host_name = ZooClientSettings.LookupHostName(server_name);
                if (String.IsNullOrEmpty(host_name))
                {
                    string message = String.Format(Localization.LocalizeString("Unable to find the Zoo server \"{0}\".", 181), server_name);
                    Dialogs.MessageBoxWarning(UiModel.Controller, message);
                    return false;
                }
            }

            // This default text is shown when no ping delegate is set; every other path below
            // either returns true or replaces it with a connectivity failure message.
            string ping_message = Localization.LocalizeString("CanPingZooServer delegate not implemented.", 150);
            if (UiModel.CanPingZooServer != null)
            {
                if (UiModel.CanPingZooServer(host_name))
                {
                    // In manual mode the settings store UiModel.ZooServerName as entered, not the
                    // resolved host_name, both as the server name and as the written key.
                    if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Manual)
                    {
                        ZooClientSettings.SetZooServerName(UiModel.ZooServerName);
                        ZooClientSettings.WriteZooServerKey(UiModel.ZooServerName);
                    }
                    else
                    {
                        // Make sneakernet settings override the auto discover so that we do not
                        // clear the zoo server name but rather remove our own key.
                        ZooClientSettings.SetZooServerName("");
                        ZooClientSettings.RemoveZooServerKey();
                    }
                    return true;
                }

                // The failure text names the server only in manual mode, because automatic mode
                // has no user-chosen name.
                if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Automatic)
                {
                    ping_message = Localization.LocalizeString("Connectivity test with Zoo server failed.", 184);
                }
                else
                {
                    ping_message = String.Format(
                                    Localization.LocalizeString("Connectivity test with the Zoo server \"{0}\" failed.", 185),
                                    UiModel.ZooServerName);
                }
            }

            // This is reached when the delegate is missing or the ping fails, and both cases leave
            // the page open.
            Dialogs.MessageBoxWarning(UiModel.Controller, ping_message);

            return false;
        }


    }
}
