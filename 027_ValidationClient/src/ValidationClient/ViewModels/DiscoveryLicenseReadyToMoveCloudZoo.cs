/*
 * Builds the wizard page shown when the license is held in the user's account and can float
 * between computers, and offers one action to lock it to this machine instead. GetMainContent
 * builds an Eto layout with a heading image and message, a single button, and a filler row that
 * stretches. The button asks for confirmation, calls LicenseUtils.LogoutOfCloudZoo, and then
 * pushes a ConnectToServer step onto the shared Controller with the same UiModel.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.Resources;
using static Rhino.Resources.Assets;
using Rhino.Runtime;
using Rhino.UI;
using Fonts = Rhino.UI.Fonts;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;
using Icons = Rhino.Resources.Assets.Rhino.Eto.Icons;

namespace ValidationClient.ViewModels
{
  class DiscoveryLicenseReadyToMoveCloudZoo : BaseValidationStep
  {
    /// <summary>
    /// Chains to the single-argument constructor so the title and button setup run first, then
    /// records the step to follow.
    /// </summary>
    public DiscoveryLicenseReadyToMoveCloudZoo(LicenseUiModel uiModel, BaseValidationStep nextStep)
    : this(uiModel)
    {
      NextStep = nextStep;
    }

    public DiscoveryLicenseReadyToMoveCloudZoo(LicenseUiModel uiModel)
      : base(uiModel)
    {
      AgreesToEula = true;
      Title = Localization.LocalizeString("Lock to Single Computer", 557);
      BackButtonText = DefaultBackButtonText;
    }

    public BaseValidationStep NextStep { get; set; }

    public override Control GetMainContent()
    {
      // Title and image at the top of the form
      var pictureImageView = new ImageView
      {
        Image = Icons.TryGet(ResourceIds.LicenseDiscovery_readyToMovePng, new Size(64, 64))
      };

      // The ?? "" fallback keeps the label text non-null even if the lookup yields null.
      var your_licenses_are_in_label_content = Localization.LocalizeString("Your license is in your Rhino account and can float to any of your computers.", 558);
      var your_licenses_are_in_label = new Label
      {
        Wrap = WrapMode.Word,
        Font = Fonts.HeadingFont.ToEto(),
        Text = your_licenses_are_in_label_content ?? "",
        VerticalAlignment = VerticalAlignment.Center,
        TextAlignment = TextAlignment.Left
      };

      var your_licenses_are_in_layout = new TableLayout()
      {
        Spacing = new Size(8, 8),
        Padding = new Padding(10, 50, 10, 10)
      };
      // ScaleHeight lets this row take spare height, and the true on the label cell makes the
      // text, not the image, take spare width.
      your_licenses_are_in_layout.Rows.Add(new TableRow(
          new TableCell(pictureImageView),
          new TableCell(your_licenses_are_in_label, true))
        {ScaleHeight=true});

      var assignIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_assignToComputerPng, new Size(24, 24));
      var assign_to_computer_button = new Button
      {
        Text = string.Format(Localization.LocalizeString("Lock to this computer '{0}'", 559), HostUtils.DeviceName),
        Image = assignIcon
      };

      assign_to_computer_button.Click += (sender, args) =>
      {
        // The dialog is application-modal and topmost, and its default button is the first one,
        // OK.
        var result = Dialogs.ShowMessage(null, Localization.LocalizeString("Your license will be locked to this computer. No other computers will be able to use it.", 560), Localization.LocalizeString("Warning", 561), ShowMessageButton.OKCancel, ShowMessageIcon.Information, ShowMessageDefaultButton.Button1, ShowMessageOptions.TopMost, ShowMessageMode.ApplicationModal);

        // Any other result, such as Cancel or closing the dialog, leaves the license and the
        // wizard unchanged.
        if (result != ShowMessageResult.OK) return;

        // The logout runs before the push, so ConnectToServer is reached only after the account
        // session has ended.
        LicenseUtils.LogoutOfCloudZoo();

        Controller.Push(new ConnectToServer(UiModel));
      };

      var assign_to_computer_layout = new TableLayout()
      {
        Spacing = new Size(8, 8),
        Padding = new Padding(30, 10)
      };
      assign_to_computer_layout.Rows.Add(new TableRow(
        new TableCell(assign_to_computer_button)));

      var layout = new TableLayout
      {
        Spacing = new Size(8, 8)
      };
      layout.Rows.Add(new TableRow(
        new TableCell(your_licenses_are_in_layout)));
      layout.Rows.Add(new TableRow(
        new TableCell(assign_to_computer_layout)));
      // An empty label in a height-scaling row takes the leftover space, which keeps the content
      // above pinned to the top.
      layout.Rows.Add(new TableRow(new TableCell(new Label())){ScaleHeight = true});

      return layout;
    }
  }
}
