/*
 * Shows a wait screen titled for invalidating the license. When shown, it does nothing for
 * non-standalone licenses, and for standalone ones it warns that no license was found if the
 * product GUID is empty.
 */
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Resources;
using static Rhino.Resources.Assets;
using Rhino.Runtime;
using Rhino.UI;
using Dialogs = Rhino.UI.Dialogs;
using static Rhino.UI.Localization;

using System;
using ValidationClient.UI;

namespace ValidationClient.ViewModels
{
    internal class DiscoveryLicenseRemoveLicense : BaseValidationStep
    {
       
        public DiscoveryLicenseRemoveLicense(LicenseUiModel uiModel) : base(uiModel)
        {
            Title = LocalizeString("Invalidating your license.", 568);
            Text =   LocalizeString("Please wait...", 28);
        }

        public override void OnShown()
        {
            // Any exception here closes the controller and then pops this step, in that order.
            try
            {
                // A non-standalone license leaves OnShown at once, with no dialog.
                if (!UiModel.License.IsStandalone())
                {
                    return;
                }
                if (UiModel?.ZooClientParameters.ProductGuid == Guid.Empty)
                {
                    Dialogs.ShowMessage(null, LocalizeString("There was no license found.", 569), LocalizeString("Remove license", 570), ShowMessageButton.OK, ShowMessageIcon.Error);
                }
            }
            catch
            {
                Controller.Close();
                Controller.Pop();
            }
        }

       
    }
}
