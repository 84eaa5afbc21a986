/*
 * Shows a failed validation: a friendly message, an optional detail message and numeric code, the
 * license serial and a support line, all passed to ErrorView. Both constructors set the same
 * title, Close and Try Again buttons, and Options link. Close ends the wizard. Try Again pushes
 * ConnectToServer, and when the code is 919 it first wipes the entered, confirmed and registered
 * email addresses. The content also offers a button that pushes DiscoveryChangeLicense.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;
using ValidationClient.ViewModels;

namespace ValidationClient.UI.ViewModels
{
  internal class ErrorStep : BaseValidationStep
  {
    public string DetailMessage { get; set; }

    public int ErrorCode { get; set; }

    public string SerialNumber { get; set; }

    public string SupportContact { get; set; }

    /// <summary>
    /// This is localized again on every read.
    /// </summary>
    public static string DefaultSupportContact
    {
      get { return Localization.LocalizeString("Send the following information to support@licensing.example", 20); }
    }

    public ErrorStep(LicenseUiModel uiModel, string friendlyMessage, string supportMessage) : base(uiModel)
    {
      AgreesToEula = true;
      ShowDiscoveryModeOptions = true;
      LinkText = Localization.LocalizeString("Options", 517);

      Title = Localization.LocalizeString("Validation Failed", 57);
      NextButtonText = Localization.LocalizeString("Close", 59);
      BackButtonText = Localization.LocalizeString("Try Again", 14);

      Text = friendlyMessage;
      // If reading the license data throws, the exception is swallowed and SerialNumber stays
      // null.
      try {
        SerialNumber = uiModel.License.Data.ProductLicense;
      }
      catch {
        // just to be safe
      }
      SupportContact = supportMessage;
    }

    /// <summary>
    /// Unlike the three-argument constructor, which leaves ErrorCode at 0, this one carries a code,
    /// and that code is what lets Try Again clear the email fields.
    /// </summary>
    public ErrorStep(LicenseUiModel uiModel, string friendlyMessage, string detailMessage, int errorCode, string supportMessage) : base(uiModel)
    {
      AgreesToEula = true;
      ShowDiscoveryModeOptions = true;
      LinkText = Localization.LocalizeString("Options", 517);

      Title = Localization.LocalizeString("Validation Failed", 57);
      NextButtonText = Localization.LocalizeString("Close", 59);
      BackButtonText = Localization.LocalizeString("Try Again", 14);

      Text = friendlyMessage;
      DetailMessage = detailMessage;
      ErrorCode = errorCode;
      try
      {
        SerialNumber = uiModel.License.Data.ProductLicense;
      }
      catch
      {
        // just to be safe
      }
      SupportContact = supportMessage;
    }

    public override bool OnNextButtonClicked()
    {
      Controller.Close();
      return false;
    }

    public override bool OnBackButtonClicked()
    {
      if (ErrorCode == 919)
      {
        UiModel.Registration.ConfirmEmailAddress = "";
        UiModel.Registration.EmailAddress = "";
        UiModel.License.Data.RegisteredEmail = "";
      }
      Controller.Push(new ConnectToServer(UiModel));
      return true;
    }

    public override Control GetMainContent()
    {
      var view = new ErrorView(this);

      var changeLicenseKeyBtn = new Button
      {
        Text = LOC.STR("Change your license key"),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.LicenseDiscovery_enterLicenseKeyPng, new Size(24, 24))
      };
      changeLicenseKeyBtn.Click += (sender, args) => Controller.Push(new DiscoveryChangeLicense(UiModel));

      var mainLayout = new TableLayout(new TableRow(new TableCell(view))) { Spacing = new Size(8, 8) };

      mainLayout.Rows.Add(TableLayout.AutoSized(new Label { Text = LOC.STR("or") }, centered: true));
      mainLayout.Rows.Add(TableLayout.AutoSized(changeLicenseKeyBtn, centered: true));

      // The empty trailing row takes the remaining height below the button.
      mainLayout.Rows.Add(new TableRow(new TableCell()));

      return mainLayout;
    }
  }
}
