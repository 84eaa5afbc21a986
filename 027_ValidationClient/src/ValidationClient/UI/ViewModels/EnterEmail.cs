/*
 * Collects and confirms the email address tied to the license. Two text boxes bind to
 * Registration.EmailAddress and ConfirmEmailAddress, and both reject multi-character user
 * insertions. On Next the two addresses must match and be non-empty; the address is then copied to
 * License.Data.RegisteredEmail and the registration is saved. GetNextStep returns the supplied
 * NextStep when there is one. Otherwise it clears ValidateOffline, sets TryNetworkConnectionAgain
 * and returns a new ConnectToServer, which that flag steers toward DiscoveryValidateLicense.
 */
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Resources;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  
  internal class EnterEmail : BaseValidationStep
  {
    /// <summary>
    /// The other constructor runs first, so NextStep is assigned after the titles are set and the
    /// email fields are cleared.
    /// </summary>
    public EnterEmail(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
    {
      NextStep = nextStep;
    }

    public EnterEmail(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Enter your email address", 33);
      // For a standalone license, this replaces the title set on the line above.
      if (uiModel.License.IsStandalone())
        Title = Localization.LocalizeString("Welcome to License Validation", 587);
      // because repeatedly opening the email/register try again will remember the previously entered email unleass you close visual studio may cause a mis-understanding
      if(!uiModel.CalledFromZoo)
      {
        uiModel.Registration.EmailAddress = "";
        uiModel.Registration.ConfirmEmailAddress = "";
      }

      NextButtonText = DefaultNextButtonText;
    }

    public BaseValidationStep NextStep { get; set; }

    public override Control GetMainContent()
    {
      var iconImageView = new ImageView
      {
        Image = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.LicenseDiscovery_emailPng, new Size(64, 64))
      };

      var enterEmailLabel = new Label
      {
        Text = Localization.LocalizeString("Enter the email linked to your license.", 572),
        TextAlignment = TextAlignment.Left,
        Font = Rhino.UI.Fonts.HeadingFont.ToEto(),
        Wrap = WrapMode.Word,
      };

      var layout = new TableLayout(
        new TableRow(new TableCell(iconImageView), new TableCell(enterEmailLabel))
      )
      {
        Spacing = new Size(8, 8),
        Padding = new Padding(0, 50, 0, 20),
        
      };

      var textBoxEmail = new TextBox();
      // The binding lambdas read and write Registration through the EnterEmail instance acting as
      // the data context.
      textBoxEmail.TextBinding.BindDataContext<EnterEmail>(r => r.Registration.EmailAddress,
        (r, val) => r.Registration.EmailAddress = val);
      textBoxEmail.Focus();
      textBoxEmail.TextChanging += onEmailTextChanging;
      var textBoxConfirmEmail = new TextBox();
      textBoxConfirmEmail.TextBinding.BindDataContext<EnterEmail>(r => r.Registration.ConfirmEmailAddress,
          (r, val) => r.Registration.ConfirmEmailAddress = val);
      textBoxConfirmEmail.TextChanging+=onEmailTextChanging;
      var emailLabel = new Label { Text = Localization.LocalizeString("email:", 73), Style = "heading justified" };
      var confirmEmailLabel = new Label { Text = Localization.LocalizeString("Confirm email:", 98), Style = "heading justified" };
      var innerLayout = new TableLayout(
        new TableRow(new TableCell(emailLabel)),
        new TableRow(new TableCell(textBoxEmail)),
        new TableRow(confirmEmailLabel ),
        new TableRow(textBoxConfirmEmail),
        new TableRow(new TableCell(new Label())))
      {
        Padding = new Padding(40, 0),
        Spacing = new Size(8,8)
      };

      var output = new TableLayout
      {
        Spacing = new Size(8, 8),
        Rows =
        {
          new TableRow(new TableCell(layout)) 
        }
      };
      // An initial error is shown above the fields unless it contains "is not a valid email",
      // which suppresses that kind of message here.
      if (!string.IsNullOrEmpty(UiModel.InitialErrorMessage) && !UiModel.InitialErrorMessage.Contains("is not a valid email"))
      {
        output.Rows.Add(new Label { Text = UiModel.InitialErrorMessage });
        output.Rows.Add(new Label());
      }
      output.Rows.Add(innerLayout);
      return output;
    }

    /// <summary>
    /// Eto's TextChangingEventArgs.Text is the text being inserted. A user edit that inserts more
    /// than one character at once, such as a paste, is cancelled, while typed characters and
    /// programmatic changes go through.
    /// </summary>
    void onEmailTextChanging(object sender, TextChangingEventArgs e)
    {
      if (e.FromUser && e.Text.Length > 1)
        e.Cancel = true;
    }
    
    public override bool OnNextButtonClicked()
    {
      // On a mismatch or an empty address, the message is shown and false is returned before
      // anything is written or saved.
      if (!Registration.EmailAddressesMatchAndAreNotEmpty(out string message))
      {
        MessageBox.Show(Application.Instance.MainForm, message, MessageBoxType.Information);
        return false;
      }
      UiModel.License.Data.RegisteredEmail = UiModel.Registration.EmailAddress;
      UiModel.Registration.Save();
      return true;
    }

    public override BaseValidationStep GetNextStep()
    {
      if (NextStep != null)
        return NextStep;
      UiModel.ValidateOffline = false;
      UiModel.TryNetworkConnectionAgain = true;
      return new ConnectToServer(UiModel);
    }
  }
}
