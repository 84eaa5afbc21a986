using System.Linq;
using Eto.Forms;
using Rhino.Resources;
using static Rhino.Resources.Assets.Rhino.Eto;
using Rhino.UI;

using Newtonsoft.Json;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Runtime;
using System;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using Button = Eto.Forms.Button;
using Label = Eto.Forms.Label;
                
namespace ValidationClient.ViewModels
{
    /// <summary>
    /// Create license is in use view for the wizard.
    /// </summary>
    class DiscoveryLicenseInUse : BaseValidationStep
    {
        /// <summary>
        /// Store the previous step client to return to on goback if we came from setup
        /// </summary>
        public BaseValidationStep NextStep { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryLicenseInUse"/> class.
        /// </summary>
        /// <param name="uiModel">The UI ui model.</param>
        /// <param name="nextStep">The previous step client to return to on go back if we came from setup.</param>
        public DiscoveryLicenseInUse(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
        {
            NextStep = nextStep;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryLicenseInUse"/> class.
        /// </summary>
        /// <param name="uiModel">The UI ui model.</param>
        public DiscoveryLicenseInUse(LicenseUiModel uiModel) : base(uiModel)
        {
            AgreesToEula = true;
            ShowDiscoveryModeOptions = true;
            Title = Localization.LocalizeString("License In Use", 544); // "License In Use";
        }
 
        public override Control GetMainContent()
        {
            // The back label is set only when going back is possible, and is set while building
            // content because CanGoBack depends on the navigation state.
            if (CanGoBack)
            {
                BackButtonText = DefaultBackButtonText;
            }

            var device_name = string.Empty;
            // Only the first device is shown even when the license was found on several.
            var discovered_devices = UiModel?.LicenseDiscoveryStatus?.Data?.DiscoveredOnDevices?.FirstOrDefault();
            if(discovered_devices?.DeviceName != null)
            {
                device_name = discovered_devices.DeviceName;
            }

            var image = new ImageView
            {
                Image = Icons.TryGet(ResourceIds.LicenseDiscovery_licenseInUsePng, new Eto.Drawing.Size(64,64))
            };

            var text = Localization.LocalizeString("The license key you entered is assigned to the following device and cannot be used here.", 545); // "The license key you entered is assigned to the following device and cannot be used here.";

            var status_message = UiModel?.LicenseDiscoveryStatus?.Data?.Message;
            // A server message replaces the default text and hides the device name, since the
            // message is assumed to explain the conflict itself.
            if (!String.IsNullOrEmpty(status_message))
            {
                text = status_message;
                device_name = String.Empty;
            }

            var message = new Label
            {
                Font = Fonts.HeadingFont.ToEto(),
                Wrap = WrapMode.Word,
                Text = text ?? "",
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Left
            };

            var layout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(8, 8),
                Padding = new Eto.Drawing.Padding(0, 50, 0, 10)
            };
            // ScaleHeight on this row lets the heading text take the free height beside the image.
            layout.Rows.Add(new TableRow(new TableCell(image, false), new TableCell(message, true))
            {
                ScaleHeight = true
            });

            var device_label = new Label
            {
                Text = device_name,
                TextAlignment = TextAlignment.Center,
                Font = Fonts.BoldHeadingFont.ToEto()
            };

            var button_text = Localization.LocalizeString("Enter another license key", 546); // "Enter another license key";
            var icon = Icons.TryGet(ResourceIds.LicenseDiscovery_enterAnotherKey2xPng, new Eto.Drawing.Size(24, 24));
            var enter_another_button = new Button
            {
                Text = button_text,
                Image = icon
            };

            enter_another_button.Click += (sender, args) =>
            {
                // Entering another key pushes a new step, so back returns to this in-use view.
                Controller.Push(new DiscoveryEnterLicenseKey(UiModel));
            };

            var device_layout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(8, 20),
                Padding = new Eto.Drawing.Padding(40, 20)
            };
            device_layout.Rows.Add(new TableRow(
                new TableCell(device_label, false)));

            device_layout.Rows.Add(
                new TableRow(new TableCell(enter_another_button, false)));

            var left_side = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(8, 8)
            };
            left_side.Rows.Add(new TableRow(new TableCell(layout, false)));
            left_side.Rows.Add(new TableRow(new TableCell(device_layout, false)));

            left_side.Rows.Add(new TableRow(new TableCell(new Label()))
            {
                ScaleHeight = true
            });

            return left_side;
        }
    }
}
