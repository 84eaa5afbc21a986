using Eto.Forms;
using Rhino.Resources;
using static Rhino.Resources.Assets;
using Rhino.UI;
using ValidationClient.UI.Views;
#if SERVER
using ValidationServer.UI;
#else
using ValidationClient.UI.Models;
#endif

namespace ValidationClient.UI.ViewModels
{
  internal class ReadyToValidate : BaseValidationStep
  {
    public ReadyToValidate(LicenseUiModel uiModel)
      : base(uiModel)
    {
      Title = Localization.LocalizeString("Ready to Validate", 45);
      Text = Localization.LocalizeString("Click continue to validate now.", 46);
      NextButtonText = DefaultNextButtonText;
      BackButtonText = DefaultBackButtonText;
    }

    public override Control GetMainContent()
    {
      var licenseDiscoveryIcon = new ImageView
      {
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.LicenseDiscovery_readyToValidatePng, new Eto.Drawing.Size(64, 64))
      };

      string d = Text;
      var descriptionLabel = new Label
      {
        Wrap = WrapMode.Word,
        Font = Rhino.UI.Fonts.HeadingFont.ToEto(),
        Text = d ?? "",
        VerticalAlignment = VerticalAlignment.Top,
      };

      var iconDescriptionTable = new TableLayout()
      {
        Spacing = new Eto.Drawing.Size(8, 8),
        Padding = new Eto.Drawing.Padding(30, 60, 0, 10)
      };
      iconDescriptionTable.Rows.Add(new TableRow(
        new TableCell(licenseDiscoveryIcon, false),
        new TableCell(descriptionLabel, true))
      { ScaleHeight = true });

      var allContentTable = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(8, 8),
      };
      allContentTable.Rows.Add(new TableRow(new TableCell(iconDescriptionTable, false)));
      // Add a spacer to stretch the control height
      allContentTable.Rows.Add(new TableRow(new TableCell(new Label(), false)) { ScaleHeight = true });

      return allContentTable;
    }

    public override BaseValidationStep GetNextStep()
    {
      return new ValidateWithServer(UiModel);
    }
  }
}
