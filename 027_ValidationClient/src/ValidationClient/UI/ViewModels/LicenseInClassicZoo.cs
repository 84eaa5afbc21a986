/*
 * Tells the user the entered key is already on a Zoo server. Callers set ExistingServerName, which
 * is empty by default, before GetMainContent substitutes it for the [SERVER_NAME] token. Close
 * leaves Result as Undefined. When the product supports Rhino accounts, a "Use The Zoo" button
 * sets Result to ZooAutoDetect and closes the wizard.
 */
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  
  internal class LicenseInClassicZoo : BaseValidationStep
  {
    public string ExistingServerName = "";
    public LicenseInClassicZoo(LicenseUiModel uiModel) : base(uiModel)
    {
      // string.Format inserts the product title only if the localized text contains {0}; otherwise
      // the argument is ignored.
      Title = string.Format(Localization.LocalizeString("Use the Zoo", 149), uiModel.ZooClientParameters.ProductTitle);
      NextButtonText = Localization.LocalizeString("Close", 5);
    }

    public override bool OnNextButtonClicked()
    {
      UiModel.Result = LicenseUiModelResult.Undefined;
      Controller.Close();
      return false;
    }
    
    public override Control GetMainContent()
    {
      var layout = new StackLayout() { Spacing = 10 };
      LicenseCapabilities? caps = UiModel?.ZooClientParameters?.Capabilities;
      // A null model, null client parameters or missing capabilities make this return no content
      // at all.
      if (!caps.HasValue)
        return null;

      var text = Localization.LocalizeString("The license key you entered has been added to a Zoo server: [SERVER_NAME].", 8);
      text = text.Replace("[SERVER_NAME]", ExistingServerName);

      layout.Items.Add(new Label { Font = Fonts.BoldHeadingFont.ToEto(), Text = text });
      layout.Items.Add(new Panel { Height = 20 });

      // User can use zoo by signing in using their Rhino account
      if ((caps & LicenseCapabilities.SupportsRhinoAccounts) != LicenseCapabilities.NoCapabilities)
      {
        var useZooButton = new Button { Text = Localization.LocalizeString("Use The Zoo", 9) };
        useZooButton.Click+= OnLoginButtonClicked;
        layout.Items.Add(new StackLayoutItem(useZooButton, HorizontalAlignment.Center));
      }

      return layout;
    }

    void OnLoginButtonClicked(object sender, System.EventArgs e)
    {
      UiModel.Result = LicenseUiModelResult.ZooAutoDetect;

      // We launch the zoo
      Controller.Close();
    }
  }
}
