using System.Diagnostics;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Resources;
using static Rhino.Resources.Assets;
using Rhino.UI;
using ValidationClient.UI.Views;
using ValidationClient.Views;
#if SERVER
using ValidationServer.UI;
#else
using ValidationClient.UI.Models;
#endif

namespace ValidationClient.UI.ViewModels
{
  class ServerNotFoundStep : BaseValidationStep
  {
    public ServerNotFoundStep(LicenseUiModel uiModel)
    : base(uiModel)
    {
      Title = Localization.LocalizeString("Rhino Cannot Connect", 599);

      BackButtonText = Localization.LocalizeString("Get Validation Code Manually", 31);
      NextButtonText = Localization.LocalizeString("Try Again", 32);
    }

    public override Control GetMainContent()
    {
      var licenseDiscoveryError = new ImageView
      {
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.LicenseDiscovery_errorIconPng, new Size(64, 64))
      };

      string failLocationText = Localization.LocalizeString("Rhino is unable to connect to:", 600);
      var failLocationLabel = new Label
      {
        Wrap = WrapMode.Word,
        Font = Rhino.UI.Fonts.HeadingFont.ToEto(),
        Text = failLocationText,
        VerticalAlignment = VerticalAlignment.Top,
        TextAlignment = TextAlignment.Left,
      };

      string accountsUrlText = "https://accounts.vendor.example";
      var accountsUrl = new WrappingLinkLabel
      {
        Text = accountsUrlText,
        TextAlignment = TextAlignment.Left
      };
      accountsUrl.Click += (sender, args) => { Process.Start(accountsUrlText); };

      string apiUrlText = "https://api.maker.example";
      var apiUrl = new WrappingLinkLabel
      {
        Text = apiUrlText,
        TextAlignment = TextAlignment.Left
      };
      apiUrl.Click += (sender, args) => { Process.Start(apiUrlText); };

      string tryAgainText = Localization.LocalizeString("Verify that Rhino has access through firewalls on your computer and your network to the addresses above, then try again.", 601);
      var tryAgainLabel = new Label
      {
        Text = tryAgainText,
        TextAlignment = TextAlignment.Left
      };

      var iconDescriptionTable = new TableLayout()
      {
        Spacing = new Size(10, 8),
        Padding = new Padding(0, 50, 0, 10)
      };
      iconDescriptionTable.Rows.Add(new TableRow(
        new TableCell(licenseDiscoveryError, false),
        new TableCell(failLocationLabel, true))
      { ScaleHeight = true });

      var allContentTable = new TableLayout
      {
        Spacing = new Size(8, 10),
        Padding = new Padding(0, 60, 0, 0)
      };
      allContentTable.Rows.Add(new TableRow(new TableCell(failLocationLabel, false)));
      allContentTable.Rows.Add(new TableRow(new TableCell(accountsUrl, false)));
      allContentTable.Rows.Add(new TableRow(new TableCell(apiUrl, false)));
      allContentTable.Rows.Add(new TableRow(new TableCell(tryAgainLabel, false)));
      // Add a spacer to stretch the control height
      allContentTable.Rows.Add(new TableRow(new TableCell(new Label(), false)) { ScaleHeight = true });

      return allContentTable;
    }

    public override bool OnBackButtonClicked()
    {
      UiModel.ValidateOffline = true;
      UiModel.TryNetworkConnectionAgain = false;
      Controller.Push(new EnterLicenseKey(UiModel));
      return false;
    }

    public override bool OnNextButtonClicked()
    {
      UiModel.ValidateOffline = false;
      UiModel.TryNetworkConnectionAgain = true;
      Controller.Push(new ConnectToServer(UiModel));
      return false;
    }
  }
}
