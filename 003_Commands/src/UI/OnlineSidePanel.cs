/*
 * Online-packages side panel whose NoResults flag, and so its rebuilt content, follows the view
 * model's OnlineNoResults.
 */
using Eto.Drawing;
using Eto.Forms;
using Commands.ViewModels;

namespace Commands.UI
{
  class OnlineSidePanel : BaseSidePanel
  {
    public OnlineSidePanel() : base()
    {
      _type = SidePanelType.Online;

      // Link to viewmodel
      this.BindDataContext(c => c.NoResults, (PackageManagerViewModel m) => m.OnlineNoResults);
    }
  }
}
