/*
 * A tab page whose whole content is a ToneMappingPanel. It forwards tab visibility to the panel
 * and disposes it once.
 */
using Eto.Forms;

using Rhino;
using Rhino.Display;
using Rhino.UI;
using Rhino.Geometry;
using Rhino.Render;
using Eto.Drawing;

namespace RDK.Panels.Render
{
  internal class ToneMappingPage : TabPage
  {
    private ToneMappingPanel m_tm_panel;

    private bool _isDisposed;

    public ToneMappingPage(RenderViewModel vm)
    {
      m_tm_panel = new ToneMappingPanel(vm);

      InitializeLayout();
    }

    private void InitializeLayout()
    {
      this.Content = m_tm_panel;
    }


    /// <summary>
    /// Guarded by _isDisposed. The panel is nulled so that later visibility calls do nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_isDisposed)
        return;

      // Dispose managed resources
      if (disposing)
      {
        m_tm_panel?.Dispose();
        m_tm_panel = null;
      }

      _isDisposed = true;

      // call base class
      base.Dispose(disposing);
    }

    public void OnPageSelectionChanged(bool bVisible)
    {
      m_tm_panel?.OnTabVisibilityChanged(bVisible);
    }
  }
}
