/*
 * Base for wizard steps shown when validation fails, holding the server's error response for
 * subclasses. Close ends the wizard with an undefined result and Back restarts at the connect
 * step. Subclasses can add cloud login options with the protected login handlers, which close the
 * wizard with a cloud result, and lay out details with the bullet-list factory.
 */
using System;
using System.Diagnostics;
using Eto.Forms;
using ValidationClient.UI.Models;
using Eto.Drawing;
using ZooCommon;
using ValidationClient.Views;


namespace ValidationClient.UI.ViewModels
{
  class ValidationFailedViewModelBase : BaseValidationStep
  {
    protected ValidationErrorResponse ErrorResponse { get; set; }
    public ValidationFailedViewModelBase(LicenseUiModel uiModel, ValidationErrorResponse errorResponse) : base(uiModel) 
    {
      Title = string.Format(Rhino.UI.Localization.LocalizeString("Validation Failed", 149), uiModel.ZooClientParameters.ProductTitle);
      NextButtonText = Rhino.UI.Localization.LocalizeString("Close", 62);
      LinkText = Rhino.UI.Localization.LocalizeString("Contact support...", 503);
      ErrorResponse = errorResponse;
    }

    public override void OnLinkClicked()
    {
      // Opens the support page with the system's default handler for that address.
      Process.Start("https://www.support-site.example/support");
    }

    public override bool OnNextButtonClicked()
    {
      UiModel.Result = LicenseUiModelResult.Undefined;
      Controller.Close();
      return false;
    }

    public override bool OnBackButtonClicked()
    {
      Controller.Push(new ConnectToServer(UiModel));
      return true;
    }

    /// <summary>
    /// Sets the login prompt to be skipped and replaces the license with a fresh cloud-node license
    /// before closing, so the caller gets a CloudZoo result with an empty license.
    /// </summary>
    protected void OnLoginButtonClicked(object sender, EventArgs e)
    {
      UiModel.Result = LicenseUiModelResult.CloudZoo;
      UiModel.SkipLoginPrompt = true;
      UiModel.License = new ZooLicense();
      UiModel.License.NodeType = LicenseNodeType.CloudZoo;
      Controller.Close();
    }

    /// <summary>
    /// Runs the logout callback first when one is set, then continues exactly as the plain login
    /// button does.
    /// </summary>
    protected void OnLoginAsSomeoneElseClicked(object sender, EventArgs e)
    {
      if (UiModel.CloudZooLogoutAction != null)
          UiModel.CloudZooLogoutAction();
      OnLoginButtonClicked(sender, e);
    }

    protected BulletListLayout CreateBulletListLayout()
    {
      var layout = new BulletListLayout();
      layout.Padding = 5;
      layout.Spacing = new Size(5,5);
      return layout;
    }
  }
}
