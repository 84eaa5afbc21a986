/*
 * Hosts the document-level post-effects editor in the options dialog. The section owns a
 * RenderViewModel and a native options back end built from the document serial and that model's
 * pointer, shows the model's tabs, and subscribes to model events between LoadComplete and UnLoad,
 * and on macOS also across page activation. Apply writes the edited effects to the document
 * defaults, while Cancel, Defaults and any document-level change reload them; each commits or
 * discards the model's post-effects provider according to the writer's result. The page builds the
 * section lazily and forwards the dialog's button calls to it.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.UI.Controls;

using Rhino.DocObjects;

namespace RDK.Panels.Render
{
  /// <summary>
  /// Control for the options dialog's post effects section.
  /// </summary>
  class RenderingPostEffectsOptionsDialogSection : Panel
  {
    RenderPanelTabControl m_tabs;
    RenderViewModel m_view_model;
    /// <summary>
    /// Guards Register and UnRegister so handlers are never attached twice or removed when absent.
    /// </summary>
    private bool m_events_enabled;
    private readonly uint m_id_doc;
    /// <summary>
    /// Native back end owned by this section; released in Destroy and reset to zero so a second
    /// Destroy skips it.
    /// </summary>
    private IntPtr m_back_end = IntPtr.Zero;

    /// <summary>
    /// Constructor.
    /// </summary>
    public RenderingPostEffectsOptionsDialogSection(uint doc_serial)
    {
      m_id_doc = doc_serial;
      m_view_model = new RenderViewModel();
      // The back end needs the view model's native pointer, so the model must exist before this
      // call.
      m_back_end = UnsafeNativeMethods.RdkInitializePostEffectRhinoOptionsBackEnd(m_id_doc, m_view_model.CppPointer);

      InitializeComponents();
      InitializeLayout();

      // Events are attached only once the control has loaded, not in the constructor, and detached
      // again on unload.
      LoadComplete += new EventHandler<EventArgs>(OnLoadComplete);
      UnLoad += new EventHandler<EventArgs>(OnUnLoad);
    }
    private bool _isDisposed;

    protected override void Dispose(bool disposing)
    {
      if (_isDisposed)
      {
        return;
      }

      // Destroy touches other managed objects, so it runs only on explicit disposal, not from a
      // finalizer.
      if (disposing)
      {
        Destroy();
      }

      _isDisposed = true;
      base.Dispose(disposing);
    }

    /// <summary>
    /// Must be called when the section is destroyed.
    /// </summary>
    public void Destroy()
    {
      // Handlers are removed before the view model is disposed, since UnRegisterControlEvents
      // still calls into the model.
      UnRegisterControlEvents();
      m_tabs?.DestroyPages();

      if (null != m_view_model)
      {
        m_view_model.Dispose();
        m_view_model = null;
      }

      if (IntPtr.Zero != m_back_end)
      {
        UnsafeNativeMethods.IRhRdkPostEffectRhinoOptionsBackEnd_Delete(m_back_end);
        m_back_end = IntPtr.Zero;
      }
    }

    void InitializeComponents()
    {
      // Tabs are built for the DocumentProperties host and share this section's view model.
      m_tabs = new RenderPanelTabControl(PostEffectsPanel.HostedIn.DocumentProperties, m_view_model);

      if (HostUtils.RunningOnOSX)
      {
        // Set the width of the pages a bit wider than the default.
        // Don't do this for Windows, so that the dialog still
        // shows up correctly on smaller resolution monitors.
        m_tabs.Tabs.Size = new Size(-1, 600);
      }
    }

    void InitializeLayout()
    {
      // The tab control is the entire content; unlike the view-properties section there is no
      // enable check box.
      Content = m_tabs.Tabs;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    public void RegisterControlEvents()
    {
      if (!m_events_enabled)
      {
        if (null != m_view_model)
        {
          m_view_model.RegisterControlEvents();
          m_view_model.PostEffectsDocumentChanged += OnPostEffectsDocumentChanged;
        }
        m_events_enabled = true;
      }
    }

    public void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        if (null != m_view_model)
        {
          m_view_model.UnRegisterControlEvents();
          m_view_model.PostEffectsDocumentChanged -= OnPostEffectsDocumentChanged;
        }
        m_events_enabled = false;
      }
    }
    
    private RenderViewModel Controller()
    {
      return m_view_model;
    }

    /// <summary>
    /// A document-level change replaces the edits shown here with the stored defaults.
    /// </summary>
    private void OnPostEffectsDocumentChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      LoadFromDocumentDefaults();
    }

    /// <summary>
    /// Called when Apply button is hit.
    /// </summary>
    public void OnApply()
    {
      // Saving comes first; on Windows the native back end is then notified of the apply.
      SaveAsDocumentDefaults();

      if (HostUtils.RunningOnWindows)
      {
        UnsafeNativeMethods.IRhRdkPostEffectRhinoOptionsBackEnd_OnApply(m_back_end);
      }
    }

    /// <summary>
    /// Called when Cancel button is hit.
    /// </summary>
    public void OnCancel()
    {
      // Cancel and Defaults both revert to the stored document defaults rather than keeping the
      // edits.
      LoadFromDocumentDefaults();
    }

    /// <summary>
    /// Called when Defaults button is hit.
    /// </summary>
    public void OnDefaults()
    {
      LoadFromDocumentDefaults();
    }

    /// <summary>
    /// Load the post effects from the document defaults.
    /// </summary>
    public void LoadFromDocumentDefaults()
    {
      var pe = Controller().PostEffectsWriter;
      if (null != pe)
      {
        // A successful load commits the post-effects provider; a failed one discards pending
        // changes instead.
        if (pe.LoadFromDocumentDefaults())
          Controller().Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
        else
          Controller().Discard(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
      }
    }

    /// <summary>
    /// Save the post effects as the document defaults.
    /// </summary>
    public void SaveAsDocumentDefaults()
    {
      // Detached while saving so a PostEffectsDocumentChanged raised by the save cannot call
      // LoadFromDocumentDefaults mid-save.
      UnRegisterControlEvents();

      var pe = Controller().PostEffectsWriter;
      if (null != pe)
      {
        if (pe.SaveToDocumentDefaults())
          Controller().Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
        else
          Controller().Discard(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
      }

      RegisterControlEvents();
    }
  }

  /// <summary>
  /// Page for the options dialog's post effects section.
  /// </summary>
  class RenderingPostEffectsOptionsDialogPage : OptionsDialogPage
  {
    /// <summary>
    /// Null until PageControl is first read, so the button handlers below use null-conditional
    /// calls.
    /// </summary>
    RenderingPostEffectsOptionsDialogSection m_section;

    private readonly uint m_doc_serial;

    /// <summary>
    /// Constructor.
    /// </summary>
    public RenderingPostEffectsOptionsDialogPage(uint doc_serial)
      : base(Localization.LocalizeString("Post Effects", 1504))
    {
      m_doc_serial = doc_serial;
    }

    /// <summary>
    /// No Apply button is shown, yet OnApply still forwards to the section when the dialog applies.
    /// </summary>
    public override bool ShowApplyButton { get { return false; } }
    public override bool ShowDefaultsButton { get { return true; } }

    #region Localization

    public override string LocalPageTitle { get { return Localization.LocalizeString("Post Effects", this, 1505); } }

    #endregion

    public override void OnHelp()
    {
      RhinoHelp.Show("information/renderwindowpostprocess.htm");
    }

    public override System.Drawing.Image PageImage
    {
      get { return Rhino.Resources.Assets.Rhino.SystemDrawing.Bitmaps.TryGet(Rhino.Resources.ResourceIds.Svg_postEffects16x16Svg, new System.Drawing.Size(128, 128)); }
    }

    public override object PageControl
    {
      get
      {
        // Created once and reused, so every read of PageControl returns the same section.
        if (null != m_section) return m_section;
        m_section = new RenderingPostEffectsOptionsDialogSection(m_doc_serial);
        return m_section;
      }
    }

    // ----------------  Only PageControl matters on Windows.  On OSX, you need to implement OnActivate() and OnApply(). ------------------

    public override bool OnActivate(bool activate)
    {
      // On macOS load and unload alone are not relied on, so activation also attaches and detaches
      // handlers.
      if (HostUtils.RunningOnOSX)
      {
        if (activate)
          m_section?.RegisterControlEvents();
        else
          m_section?.UnRegisterControlEvents();
      }
      return base.OnActivate(activate);
    }

    public override bool OnApply()
    {
      m_section?.OnApply();
      return base.OnApply();
    }

    public override void OnCancel()
    {
      m_section?.OnCancel();
      base.OnCancel();
    }

    public override void OnDefaults()
    {
      m_section?.OnDefaults();
      base.OnDefaults();
    }
  }
}
