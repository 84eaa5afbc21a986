/*
 * Tells the user that the email entered doesn't match the records for the license key, and offers
 * two ways on. One button restarts discovery through BeginLicenseDiscovery so another email can be
 * tried. The other pushes DiscoveryForgotEmail. Both buttons push their step on the shared
 * Controller with the same LicenseUiModel. The constructor sets a Back button label and leaves the
 * Next text unset.
 */
using Eto.Drawing;
using Eto.Forms;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using Rhino.Resources;
using Rhino.UI;

namespace ValidationClient.ViewModels
{
  class DiscoveryWrongEmailAddress : BaseValidationStep
  {
    public BaseValidationStep NextStep { get; set; }

    /// <summary>
    /// Chains to the single-argument constructor, so the title and flags are set before NextStep is
    /// stored.
    /// </summary>
    public DiscoveryWrongEmailAddress(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
    {
      NextStep = nextStep;
    }

    /// <summary>
    /// Unlike the error step, only the Back button text is set here.
    /// </summary>
    public DiscoveryWrongEmailAddress(LicenseUiModel uiModel) : base(uiModel)
    {
      AgreesToEula = true;
      ShowDiscoveryModeOptions = true;
      Title = Localization.LocalizeString("Wrong Email Address", 588);
      BackButtonText = DefaultBackButtonText;
    }

    public override Control GetMainContent()
    {
      var image = new ImageView { Image = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.LicenseDiscovery_wrongEmailPng, new Eto.Drawing.Size(64, 64)) };
      var message = Localization.LocalizeString("The email you entered doesn't match our records for the license key you entered.", 589);

      var label = new Eto.Forms.Label { Wrap = Eto.Forms.WrapMode.Word, Font = Rhino.UI.Fonts.HeadingFont.ToEto(), Text = message, VerticalAlignment = Eto.Forms.VerticalAlignment.Top };

      var layout = new TableLayout
      {
        Rows = {
          new TableRow
          {
            // The image cell doesn't scale, so the label takes all extra width and wraps by word.
            Cells = { new TableCell(image, false), new TableCell(label, true) },
            ScaleHeight = true,
          }
        },
        Spacing = new Eto.Drawing.Size(8, 8),
        Padding = new Eto.Drawing.Padding(0, 50, 0, 20),
      };

      // The retry icon is requested at 24×24, while the forgot-email icon below uses TryGet's
      // default size.
      var email_icon = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.LicenseDiscovery_emailPng, new Eto.Drawing.Size(24, 24));
      var try_another_email = new Button { Text = Localization.LocalizeString("Try a different email", 590), Image = email_icon };
      // Pushes a fresh BeginLicenseDiscovery on the same UiModel, so earlier discovery data stays
      // on the model.
      try_another_email.Click += (sender, args) => { Controller.Push(new BeginLicenseDiscovery(UiModel)); };

      var forgot_email_icon = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.LicenseDiscovery_sendemailPng);
      var forgot_email = new Button { Text = Localization.LocalizeString("Forgot validation email...", 596), Image = forgot_email_icon };
      forgot_email.Click += (sender, args) => { Controller.Push(new DiscoveryForgotEmail(UiModel)); };

      var buttons = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(8, 8),
        Padding = new Eto.Drawing.Padding(40, 8)
      };
      buttons.Rows.Add(new TableRow(new TableCell(try_another_email)));
      buttons.Rows.Add(new TableRow(new TableCell(forgot_email)));

      var inner_layout = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(8, 8),
      };

      inner_layout.Rows.Add(new TableRow(new TableCell(layout)));
      inner_layout.Rows.Add(new TableRow(new TableCell(buttons)));

      // This row scales in height and soaks up the spare space, keeping the message and buttons at
      // the top.
      inner_layout.Rows.Add(new TableRow(new TableCell(new Eto.Forms.Label{},false)) {ScaleHeight = true});
      return inner_layout;
    }
  }
}
