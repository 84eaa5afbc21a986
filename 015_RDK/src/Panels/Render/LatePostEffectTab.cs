/*
 * Hosts a late post-effects panel as a render window tab's content, built from the view model in
 * InitializePanel. Visibility changes are forwarded to it, and disposal detaches its controller's
 * control events before releasing it.
 */
using Eto;
using Eto.Forms;
using System;
using System.Runtime.InteropServices;

namespace RDK.Panels.Render
{
  [System.Runtime.InteropServices.Guid("378B4052-AFE4-428B-A20A-45D11FF1BB50")]
  public class LatePostEffectTab : PostEffectTab
  {
    private LatePostEffectsPanel m_pep = null;
    #region constructors
    private bool _isDisposed;
    public LatePostEffectTab()
    {
    }
    public LatePostEffectTab(uint docId)
      : base(docId)
    {
    }
    #endregion constructors

    internal override void InitializePanel(RenderViewModel vm)
    {
      m_pep = new LatePostEffectsPanel(PostEffectsPanel.HostedIn.RenderWindow, vm);
      Content = m_pep;
    }

    protected override void Dispose(bool disposing)
    {
      if (_isDisposed) return;

      // guaranteed shutdown of events even if user did not select "Done" from the toolstrip
      if (m_pep != null)
      {
        var vm = m_pep.Controller;
        // Unregistering runs whether disposing is true or false; a panel with no Controller is
        // skipped by the null-conditional call.
        vm?.UnRegisterControlEvents();
      }

      if (disposing)
      {
        m_pep?.Dispose();
        // Clearing the field makes later visibility changes skip the disposed panel.
        m_pep = null;
      }

      _isDisposed = true;
      base.Dispose(disposing);
    }
    protected override void OnTabVisibilityChanged(bool bVisible)
    {
      base.OnTabVisibilityChanged(bVisible);
      m_pep?.OnTabVisibilityChanged(bVisible);
    }
  }
}
