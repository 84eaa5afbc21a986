/*
 * Shows a license discovery error screen whose title, message, icon and help link come from the
 * LicenseDiscoveryStatus data held on the shared LicenseUiModel. It also picks the step that Next
 * leads to. The constructor copies the title from that status. GetMainContent reads the same
 * status again when it builds the controls, and the link's click handler reads the URL only when
 * clicked. OnNextButtonClicked turns the status's ContinueToStep string into a new step pushed on
 * Controller. A missing or unknown string goes back to BeginLicenseDiscovery.
 */
using Eto.Drawing;
using Eto.Forms;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using Rhino.Resources;
using Rhino.UI;
using System.Diagnostics;

namespace ValidationClient.ViewModels
{
  class DiscoveryErrorStep : BaseValidationStep
  {
    public BaseValidationStep NextStep { get; set; }

    /// <summary>
    /// Chains to the single-argument constructor first, so the title and flags are set before
    /// NextStep is stored.
    /// </summary>
    public DiscoveryErrorStep(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
    {
      NextStep = nextStep;
    }

    public DiscoveryErrorStep(LicenseUiModel uiModel) : base(uiModel)
    {
      AgreesToEula = true;
      ShowDiscoveryModeOptions = true;
      // Any null link in the chain leaves Title null.
      Title = UiModel?.LicenseDiscoveryStatus?.Data?.Title;
      NextButtonText = DefaultNextButtonText;
    }
    public override Control GetMainContent()
    {
      var image = new ImageView { Image = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.LicenseDiscovery_errorIconPng, new Eto.Drawing.Size(64, 64)) };
      // The localized fallback survives only when LicenseDiscoveryStatus is null; once a status
      // exists, a null Data or Message gives an empty label instead.
      var message = Localization.LocalizeString("An error has occurred.", 536);
      if( null != UiModel?.LicenseDiscoveryStatus )
      {
        message = UiModel?.LicenseDiscoveryStatus?.Data?.Message ?? "";
      }

      var label = new Eto.Forms.Label { Wrap = Eto.Forms.WrapMode.Word, Font = Rhino.UI.Fonts.HeadingFont.ToEto(), Text = message??"", VerticalAlignment = Eto.Forms.VerticalAlignment.Top, TextAlignment = Eto.Forms.TextAlignment.Left };
      
      // Icon
      if (UiModel?.LicenseDiscoveryStatus?.Data?.IconId != null)
      {
        // Maps the server-supplied IconId to a local resource id; an empty result keeps the
        // default error icon.
        var icon_id = Rhino.Resources.Assets.Rhino.RuntimeResourceId(UiModel.LicenseDiscoveryStatus.Data.IconId);
        if (!string.IsNullOrEmpty(icon_id))
        {
          var new_image = new ImageView { Image = Assets.Rhino.Eto.Icons.TryGet(icon_id, new Eto.Drawing.Size(64, 64)) };
          // The loaded replacement is used only when its Size differs from (-1, -1); otherwise the
          // default error icon stays.
          if (new_image.Size != new Eto.Drawing.Size(-1, -1))
            image = new_image;
        }
      }

      var link_text = new Views.WrappingLinkLabel { Text = UiModel?.LicenseDiscoveryStatus?.Data?.LinkText, TextAlignment = Eto.Forms.TextAlignment.Center };
      // The URL is read at click time, not when the view is built, and only absolute http or https
      // URLs are opened; anything else makes the click do nothing.
      link_text.Click += (sender, args) => 
      {
        var url = UiModel?.LicenseDiscoveryStatus?.Data?.Url;
        if(url!= null && System.Uri.TryCreate(url, System.UriKind.Absolute, out var uriResult) && (uriResult.Scheme == System.Uri.UriSchemeHttp || uriResult.Scheme == System.Uri.UriSchemeHttps))
        {
          // UseShellExecute hands the URL to the system's default handler.
          Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
      };

      var layout = new TableLayout
      {
        Rows = {
          new TableRow
          {
            Cells = { new TableCell(image, false), new TableCell(label, true) },
            ScaleHeight = true,
          }
        },
        Spacing = new Eto.Drawing.Size(10, 8),
        Padding = new Eto.Drawing.Padding(0, 50, 0, 10),
      };

      var inner_layout = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(8, 8),
      };
      inner_layout.Rows.Add(new TableRow(new TableCell(layout)));
      // The link row is added only for non-empty LinkText, so the click handler above has no
      // visible target otherwise.
      if(!string.IsNullOrEmpty(UiModel?.LicenseDiscoveryStatus?.Data?.LinkText))
        inner_layout.Rows.Add(new TableRow(new TableCell(link_text)));
      // This empty label's row takes all remaining height, keeping the content above it pinned to
      // the top.
      inner_layout.Rows.Add(new TableRow(new TableCell(new Eto.Forms.Label { }, false)) { ScaleHeight = true });
      return inner_layout;
    }

    public override bool OnNextButtonClicked()
    {
      // With no ContinueToStep, Next restarts discovery.
      if (UiModel?.LicenseDiscoveryStatus?.Data?.ContinueToStep == null)
      {
        base.Controller.Push(new BeginLicenseDiscovery(this.UiModel));
        return true;
      }

      // Most cases match the target class name through nameof, so renaming such a class changes
      // the string the server must send. Three cases use literal strings that differ from the
      // class they create. Every branch, including the default, pushes one step and returns true.
      switch (UiModel.LicenseDiscoveryStatus.Data.ContinueToStep)
      {
        case nameof(DiscoveryEnterLicenseKey):
          Controller.Push(new DiscoveryEnterLicenseKey(UiModel));
          return true;
        case nameof(BeginLicenseDiscovery):
          Controller.Push(new BeginLicenseDiscovery(UiModel));
          return true;
        case nameof(DiscoveryFoundLicenseLogin): 
          Controller.Push(new DiscoveryFoundLicenseLogin(UiModel)); 
          return true;
        case nameof(DiscoveryFoundZooServer):
          Controller.Push(new DiscoveryFoundZooServer(UiModel));
          return true;
        case nameof(DiscoveryLicenseInUse):
          Controller.Push(new DiscoveryLicenseInUse(UiModel));
          return true;
        case nameof(DiscoveryLicenseReadyToAssign):
          Controller.Push(new DiscoveryLicenseReadyToAssign(UiModel));
          return true;
        case nameof(DiscoveryLicenseReadyToMove):
          Controller.Push(new DiscoveryLicenseReadyToMove(UiModel));
          return true;
        case nameof(DiscoveryNotFoundDialog):
          Controller.Push(new DiscoveryNotFoundDialog(UiModel));
          return true;
        case "PreviousLicenseKey":
          Controller.Push(new DiscoveryPreviousLicenseKey(UiModel));
          return true;
        case nameof(DiscoveryValidateLicense):
          // Opens validation without including the previous license key.
          Controller.Push(new DiscoveryValidateLicense(UiModel, false));
          return true;
        case nameof(DiscoveryWrongEmailAddress):
          Controller.Push(new DiscoveryWrongEmailAddress(UiModel));
          return true;
        case "DiscoveryReadyToMoveCloudZoo":
          Controller.Push(new DiscoveryLicenseReadyToMoveCloudZoo(UiModel));
          return true;
        case "DiscoveryReadyToMoveLanZoo":
          Controller.Push(new DiscoveryLicenseReadyToMoveLanZoo(UiModel));
          return true;
        default:
          Controller.Push(new BeginLicenseDiscovery(UiModel));
          return true;
      }
    }
  }
}
