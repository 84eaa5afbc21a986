/*
 * Installed-packages side panel whose NoResults flag, and so its content, follows the view model's
 * InstalledNoResults.
 */
using Eto.Forms;
using Commands.ViewModels;

namespace Commands.UI
{
  class InstalledSidePanel : BaseSidePanel
  {
    public InstalledSidePanel() : base()
    {
      _type = SidePanelType.Installed;

      // Link to viewmodel
      this.BindDataContext(c => c.NoResults, (PackageManagerViewModel m) => m.InstalledNoResults);
    }
  }
}
