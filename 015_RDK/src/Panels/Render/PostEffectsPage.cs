/*
 * Two tab pages, early and late, that each host one post-effects panel as their whole content.
 * They forward tab visibility changes to the panel and dispose it once.
 */
namespace RDK.Panels.Render
{
  using Eto.Forms;
  using Rhino.Display;
  using System.Runtime.CompilerServices;

  /// <summary>
  /// The post effects page.
  /// </summary>
  /// <seealso cref="Eto.Forms.TabPage" />
  internal class EarlyPostEffectsPage : TabPage
  {
    private EarlyPostEffectsPanel m_tm_panel;

    private bool _isDisposed;

    public EarlyPostEffectsPage(PostEffectsPanel.HostedIn host, RenderViewModel vm)
    {
      m_tm_panel = new EarlyPostEffectsPanel(host, vm);

      InitializeLayout();
    }

    private void InitializeLayout()
    {
      this.Content = m_tm_panel;
    }

    /// <summary>
    /// The flag makes repeated Dispose calls return early. Setting the panel to null turns later
    /// OnPageSelectionChanged calls into no-ops and makes Page() return null.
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

    /// <summary>
    /// Exposes the hosted panel; returns null after disposal.
    /// </summary>
    public EarlyPostEffectsPanel Page()
    {
      return m_tm_panel;
    }

  }

  /// <summary>
  /// The post effects page.
  /// </summary>
  /// <seealso cref="Eto.Forms.TabPage" />
  internal class LatePostEffectsPage : TabPage
  {
    private LatePostEffectsPanel m_tm_panel;

    private bool _isDisposed;

    public LatePostEffectsPage(PostEffectsPanel.HostedIn host, RenderViewModel vm)
    {
      m_tm_panel = new LatePostEffectsPanel(host, vm);

      InitializeLayout();
    }

    private void InitializeLayout()
    {
      this.Content = m_tm_panel;
    }

    /// <summary>
    /// Same one-time disposal as the early page; the panel is nulled so that ?. calls and Page()
    /// see no panel afterwards.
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

    public LatePostEffectsPanel Page()
    {
      return m_tm_panel;
    }
  
  }

}
