using Eto.Drawing;
using Eto.Forms;
using Commands.ViewModels;
using Rhino.Resources;
using Rhino;
using Rhino.Runtime;

namespace Commands.UI
{
  /// <summary>
  /// Hosts a PackageInfoSidePanel, or an empty panel when there are no results.
  /// </summary>
  abstract class BaseSidePanel : Panel
  {
    protected SidePanelType _type;

    bool _no_results = true;
    /// <summary>
    /// Each assignment rebuilds the content, even when the value has not changed.
    /// </summary>
    public bool NoResults
    {
      get { return _no_results; }
      set
      {
        _no_results = value;
        ResetContent();
      }
    }

    protected virtual void ResetContent()
    {
      // If no results back from the connection to the yak server, do not build up the SidePanel
      this.Content = _no_results ? new Panel() : new PackageInfoSidePanel(_type);
    }

  }
}
