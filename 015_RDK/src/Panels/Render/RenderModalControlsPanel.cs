/*
 * Defines a sample side panel and the base class for post-effect tabs. A PostEffectTab receives a
 * native controller through SetController, copies its data sources into a fresh RenderViewModel,
 * and lets the subclass build its UI from that view model in InitializePanel. View-model events
 * are registered while the tab is loaded. ToneMappingPostEffectTab fills that role with a
 * ToneMappingPanel and forwards tab visibility to it.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using System;
using Rhino.Render;

#pragma warning disable CA1416 // cross-platform warning
namespace RDK.Panels.Render
{
    [System.Runtime.InteropServices.Guid("D1D142CF-6360-427D-A903-56AC98C04904")]
  public class RdkEtoCustomTestExtraSidePanel : Panel
  {
    public RdkEtoCustomTestExtraSidePanel()
    {
          var mainLayout = new Eto.Forms.TableLayout
          {
              Padding = 5,
              Spacing = new Eto.Drawing.Size(5, 5)
          };

          mainLayout.Rows.Add(new Eto.Forms.TableRow(new Label{Text = "I made it myyyyyself"}, new Eto.Forms.Button {Text = "Bacon soap"}));
          // The empty row takes the leftover height, so the first row stays at the top.
          mainLayout.Rows.Add(null);
          Content = mainLayout;
    }
  }

  public abstract class PostEffectTab : Panel
  {
    private RenderViewModel m_view_model;
    /// <summary>
    /// Last visibility passed to OnVisibilityChanged; it starts false, so an initial call with
    /// false is ignored.
    /// </summary>
    private bool m_visibility;
    private bool _isDisposed = false;

    internal abstract void InitializePanel(RenderViewModel vm);

    public uint DocId { get; }

    public PostEffectTab()
    {
      // Following line is only used Unit tests can still construct the class. If we did
      // not have this constructor that unit test crashes with an access violation
    }

    /// <summary>
    /// Only this constructor hooks load and unload; the parameterless one leaves event registration
    /// off.
    /// </summary>
    public PostEffectTab(uint docId)
    {
      DocId = docId;
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    virtual protected void OnTabVisibilityChanged(bool bVisible)
    {
    }

    public IntPtr SetController
    {
      set
      {
        // Each assignment builds a new view model and copies the controller's data sources into
        // its native side before the subclass uses it.
        m_view_model = new RenderViewModel();
        UnsafeNativeMethods.ControllerCopyDataSources(value, m_view_model.CppPointer);
        if (null != m_view_model)
          InitializePanel(m_view_model);
      }
    }

    public void TabActivated(uint state)
    {
      // Any nonzero state counts as visible.
      OnTabVisibilityChanged(state != 0);
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      m_view_model?.RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      m_view_model?.UnRegisterControlEvents();
    }

    protected override void Dispose(bool disposing)
    {
      if (_isDisposed)
        return;

      // Events are unregistered before the view model is disposed, and m_view_model is cleared so
      // that a later unload handler does nothing.
      m_view_model?.UnRegisterControlEvents();
      m_view_model?.Dispose();
      m_view_model = null;

      _isDisposed = true;
      base.Dispose(disposing);
    }

    public void Destroy()
    {
      Dispose();
      return;
    }

    public void DisplayData()
    {
      // The visibility state may have changed while switching tabs.
      OnTabVisibilityChanged(true);
    }

    /// <param name="bVis"></param>
    public void OnVisibilityChanged(bool bVis)
    {
      // Subclasses hear only actual changes; DisplayData bypasses this check and does not update
      // m_visibility.
      if (bVis != m_visibility)
      {
        m_visibility = bVis;
        OnTabVisibilityChanged(bVis);
      }
    }
  }
  [System.Runtime.InteropServices.Guid("27FD3103-CA11-466C-9CB6-C5021A44A990")]
  public class ToneMappingPostEffectTab : PostEffectTab
  {
    private ToneMappingPanel m_pep;
    /// <summary>
    /// Kept separate from the base's private flag, so this class's own cleanup also runs at most
    /// once.
    /// </summary>
    private bool _isDisposed = false;

    public ToneMappingPostEffectTab()
    {
    }

    public ToneMappingPostEffectTab(uint docId) : base(docId)
    {
    }

    internal override void InitializePanel(RenderViewModel vm)
    {
      m_pep = new ToneMappingPanel(vm);
      Content = m_pep;
    }

    protected override void Dispose(bool isDisposing)
    {
      if (_isDisposed)
        return;

      // The panel's controller events are unregistered even on the finalizer path; the panel
      // itself is disposed only when disposing.
      if (null != m_pep)
      {
        var vm = m_pep.Controller;
        vm?.UnRegisterControlEvents();

      }
      if (isDisposing)
      {
        m_pep?.Dispose();
        m_pep = null;
      }

      _isDisposed = true;
      base.Dispose(isDisposing);
    }

    protected override void OnTabVisibilityChanged(bool bVisible)
    {
      base.OnTabVisibilityChanged(bVisible);
      m_pep?.OnTabVisibilityChanged(bVisible);
    }
  }
}
#pragma warning restore CA1416
