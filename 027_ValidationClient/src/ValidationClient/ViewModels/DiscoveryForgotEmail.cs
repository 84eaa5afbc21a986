using Eto.Drawing;
using Eto.Forms;
using Newtonsoft.Json;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Resources;
using static Rhino.Resources.Assets.Rhino.Eto;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.Globalization;
using System.IO;
using Button = Eto.Forms.Button;
using Label = Eto.Forms.Label;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;


namespace ValidationClient.ViewModels
{
    /// <summary>
    /// Provides a way to request email to the license owner
    /// </summary>
    class DiscoveryForgotEmail : BaseValidationStep
    {
        /// <summary>
        /// Store the previous step client to return to on goback if we came from setup
        /// </summary>
        public BaseValidationStep NextStep { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryForgotEmail"/> class.
        /// </summary>
        /// <param name="uiModel">The UI ui model.</param>
        /// <param name="nextStep">The previous step client to return to on goback if we came from setup.</param>
        public DiscoveryForgotEmail(LicenseUiModel uiModel, BaseValidationStep nextStep)
            : this(uiModel)
        {
            NextStep = nextStep;
        }

        /// <summary>
        /// Creates the email notification view to request email from license owner
        /// </summary>
        /// <param name="uiModel">The UI ui model.</param>
        public DiscoveryForgotEmail(LicenseUiModel uiModel)
            : base(uiModel)
        {
            AgreesToEula = true;
            ShowDiscoveryModeOptions = true;
            Title = Rhino.UI.Localization.LocalizeString("Forgot Validation Email", 486);
            // This step has no forward action: the next button is labelled as back and
            // OnNextButtonClicked only pops the step.
            NextButtonText = DefaultBackButtonText;
        }

        public override Control GetMainContent()
        {
            var image = new ImageView
            {
                Image = Icons.TryGet(ResourceIds.LicenseDiscovery_sendemailPng, new Size(64, 64))
            };

            // The key is placed on its own line inside the localized text, so translations must
            // keep the {0} placeholder.
            var message_content1 = String.Format(Localization.LocalizeString("The license key\n{0}", 487),UiModel.License.Data.ProductLicense);
            var message_content2 = Localization.LocalizeString("is currently in use by another email address.", 29);
            var message = new Label
            {
                Text = message_content1 + "\n" + message_content2,
                Wrap = WrapMode.Word,
                TextAlignment = TextAlignment.Center
            };

            var layout = new TableLayout
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(0, 50, 0, 20)
            };
            layout.Rows.Add(new TableRow(new TableCell(image, false), new TableCell(message, false)));

            var button_text = Localization.LocalizeString("Send Recovery Email...", 595);
            var icon = Icons.TryGet(ResourceIds.LicenseDiscovery_sendemailPng, new Size(24, 24));
            var send_email_button = new Button()
            {
                Text = button_text,
                Image = icon
            };

            send_email_button.Click += (sender, args) =>
            {
                RequestEmail();
            };


            var button_layout = new TableLayout
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(20)
            };
            button_layout.Rows.Add(new TableRow(new TableCell(send_email_button, false)));

            var left_side = new TableLayout
            {
                Spacing = new Size(8, 8)
            };
            left_side.Rows.Add(new TableRow(new TableCell(layout, false)));
            left_side.Rows.Add(new TableRow(new TableCell(button_layout, false)));
            // An empty label in a row with ScaleHeight absorbs the spare height so the content
            // above stays top aligned.
            left_side.Rows.Add(new TableRow(new TableCell(new Label()))
            {
                ScaleHeight = true
            });

            return left_side;
        }

        public override bool OnNextButtonClicked()
        {
            Controller.Pop();

            return true;
        }
        /// <summary>
        /// Send the http request to license api that will send an email to license owner
        /// </summary>
        private void RequestEmail()
        {

            // The send blocks the UI thread for up to the request timeout while the button handler
            // runs.
            bool success = ForgotEmailWebRequest(new ForgotEmailBody
            {
                CDKey = UiModel.License.Data.ProductLicense, 
                Email = UiModel.License.Data.RegisteredEmail,
                DeviceName = HostUtils.DeviceName,
                DeviceId = HostUtils.DeviceId.ToString(),
                ClientName = "Rhino",
                ClientVersion = RhinoApp.Version.ToString(),
                UserId = Analytics.UserId.ToString()
            });

            // The step is popped only on success so the user can retry the send after an error.
            if(success)
            {
                const string message = "Recovery email sent successfully.";
                Dialogs.ShowMessage(null, Localization.LocalizeString(message, 30), Localization.LocalizeString("Forgot email", 591), ShowMessageButton.OK);
                Controller.Pop();
            }
            else
            {
                const string message = "An error occurred sending the email notification";
                Dialogs.ShowMessage(null, Localization.LocalizeString(message, 597), Localization.LocalizeString("Forgot email", 598), ShowMessageButton.OK);
            }


        }

        /// <summary>
        /// Returns true only when the request is written and a response is read without any
        /// exception; every failure, including a non-success HTTP status that makes GetResponse
        /// throw, is folded into false by the bare catch.
        /// </summary>
        private static bool ForgotEmailWebRequest(ForgotEmailBody body)
        {
            try
            {
                // These settings are built but never passed to SerializeObject, so the body is
                // serialized with default settings and null properties are still written.
                JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
                jsonSettings.MissingMemberHandling = MissingMemberHandling.Ignore;
                jsonSettings.NullValueHandling = NullValueHandling.Ignore;
                jsonSettings.DateFormatHandling = DateFormatHandling.IsoDateFormat;

                //Can throw either "System.ArgumentException", "Newtonsoft.Json.JsonSerializationException"
                string body_string = JsonConvert.SerializeObject(body);

                //can throw "System.UriFormatException"
                var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("https://api.teltera.com/license/send-email-to-owner");
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.Method = "POST";
                // With a five second limit a slow service shows up as the error dialog in
                // RequestEmail rather than an indefinitely blocked wizard, since the call runs on
                // the UI thread.
                request.Timeout = 5000; // (in milliseconds)

                // LanguageIdentifier is used as a culture id; an id the runtime does not know
                // throws CultureNotFoundException, which the catch turns into a failed send.
                var lang = new CultureInfo(AppearanceSettings.LanguageIdentifier);
                
                request.Headers[System.Net.HttpRequestHeader.AcceptLanguage] = lang.Name;

                // The request stream must be closed before GetResponse is called, which the using
                // block guarantees by disposing the writer first.
                using (var writer = new StreamWriter(request.GetRequestStream()))
                {
                    //can throw "System.Net.ProtocolViolationException"
                    writer.Write(body_string);
                }

                using (var response = (System.Net.HttpWebResponse)request.GetResponse())
                {
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        // The body is read only so the response is fully consumed; its content
                        // does not affect the result.
                        var result = reader.ReadToEnd();
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Model to send the Email forgot request
    /// </summary>
    class ForgotEmailBody
    {
        /// <summary>
        /// Gets or sets the cd key.
        /// </summary>
        public string CDKey { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the name of the client.
        /// </summary>
        public string ClientName { get; set; }

        /// <summary>
        /// Gets or sets the client version.
        /// </summary>
        public string ClientVersion { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        public string UserId { get; set; }
    }
}
