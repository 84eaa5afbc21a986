/*
 * Shows the wizard's final success page and then ends the wizard. The constructor sets the title
 * and the Close button. When an existing license has a different serial from the newly validated
 * one, it clears the persisted "LicenseRefresh" setting. If that case is a license change to a
 * standalone license, it also flags the model to return the old license's validation on success.
 * Any exception in the constructor is reported through HostUtils instead of propagating. The
 * content is a success icon and message above a stretching empty row, and Next just closes the
 * controller.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using static Rhino.PersistentSettings;
using Rhino.Resources;
using Rhino.Runtime;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  internal class CompleteStep : BaseValidationStep
  {
    public CompleteStep(LicenseUiModel uiModel) : base(uiModel)
    {
      try
      {
        Title = Localization.LocalizeString("Validation Completed Successfully", 51);
        NextButtonText = Localization.LocalizeString("Close", 53);

        // Enters only when a previous license exists and the serials differ, for example existing
        // serial "A" against new serial "B". The ?. operators keep a null License from throwing
        // here, but uiModel.License is dereferenced without a guard inside the branch.
        if (UiModel.ExistingLicense != null && UiModel?.ExistingLicense?.SerialNo != UiModel?.License?.SerialNo)
        {
          Rhino.PersistentSettings.RhinoAppSettings.SetString("LicenseRefresh", string.Empty);
          if (uiModel.ChangeLicense && uiModel.License.IsStandalone())
          {
            uiModel.ChangeLicenseReturnOldLicenseValidationOnSuccess = true;
          }
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport("Licensing UI CompleteStep", ex);
      }
    }

    public override Control GetMainContent()
    {
      var successfulImageView = new ImageView
      {
        Image = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.LicenseDiscovery_validationSuccessPng, new Size(64, 64))
      };

      var text = Localization.LocalizeString("Thank you. Your license has been successfully validated.", 52);

      var successfulValidationLabel = new Label
      {
        Wrap=WrapMode.Word,
        Font = Rhino.UI.Fonts.HeadingFont.ToEto(),
        Text = text,
        VerticalAlignment = VerticalAlignment.Center
      };

      var layout = new TableLayout(new TableRow(new TableCell(successfulImageView), new TableCell(successfulValidationLabel, true)) { ScaleHeight = true })
      {
        Spacing = new Size(8, 8),
        Padding = new Padding(0, 50, 0, 10),
      };

      var tableLayout = new TableLayout(new TableRow(layout))
      {
        Spacing = new Size(8, 8),
      };

      // This empty row has ScaleHeight, so it absorbs the extra vertical space and keeps the icon
      // and message at the top.
      tableLayout.Rows.Add(new TableRow(new TableCell(new Label())) { ScaleHeight = true });

      return tableLayout;
    }

    public override bool OnNextButtonClicked()
    {
      Controller.Close();
      return false;
    }
  }
}
