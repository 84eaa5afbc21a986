/*
 * Builds the tone-mapping tab: a collapsible holder holding a selector section, the sections each
 * tone-mapping post effect contributes through a temporary native UI object, and a histogram
 * section last, with optional general buttons below. While loaded the panel listens for the view
 * model's PostEffectsChanged and refreshes its sections from the model's reader, but only while
 * OnTabVisibilityChanged has marked it visible; becoming visible triggers a catch-up refresh and a
 * full histogram update.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;

using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Render.PostEffects;
using Rhino.UI.Controls;

namespace RDK.Panels.Render
{

  class ToneMappingPanel : Panel
  {
    private EtoCollapsibleSectionHolder m_holder;
    private PostEffectToneMappingHistogramSection m_histogram_section;
    private bool m_events_enabled;
    private bool m_visible_to_user;
    public RenderViewModel Controller { get; }
    private PostEffectGeneralButtons m_general_buttons_panel;
    private bool _isDisposed;

    private void PepAddSections(ICollapsibleSectionHolder holder, IntPtr controller_ptr, PostEffect pep)
    {
      // The temporary UI object binds the holder's and the controller's native pointers, the
      // effect adds its sections through it, and it is deleted once the effect returns.
      var pep_ui = new PostEffectUI(UnsafeNativeMethods.RhRdkRenderingPostEffect_CreatePostEffectUI(((IHasCppImplementation)holder).CppPointer, Controller.CppPointer));
      pep.AddUISections(pep_ui);
      UnsafeNativeMethods.RhRdkRenderingPostEffect_DeletePostEffectUI(pep_ui.CppPointer);
    }

    private void AddSectionsUI()
    {
      var pe = Controller.PostEffectsReader;
      // Without a reader no sections are built at all, including the histogram.
      if (null == pe) return;
      
      // Built first, but added only after the controller loop below, so it sits last and is not
      // handed the controller there.
      m_histogram_section = new PostEffectToneMappingHistogramSection(this, Controller);
      
      m_holder.Add(new PostEffectToneMappingSelectorSection(Controller));

      var peps = pe.GetPostEffects(PostEffectType.ToneMapping);
      foreach (var p in peps)
        PepAddSections(m_holder, Controller.CppPointer, p);

      // Managed PostEffectSection instances get the view model directly; every other section
      // receives the native controller pointer.
      foreach (var tx in m_holder.Sections)
      {
        if (tx is PostEffectSection s)
        {
          s.SetController(Controller);
        }
        else
        {
          UnsafeNativeMethods.IRhinoUiSection_SetControllerSharedPtr(((IHasCppImplementation)tx).CppPointer, Controller.CppPointer);
        }
      }

      m_holder.Add(m_histogram_section);
    }

    public bool IsVisible => m_visible_to_user;

    public ToneMappingPanel(RenderViewModel vm)
    {
      Controller = vm;
      InitializeComponents();
      InitializeLayout();
      this.LoadComplete += new EventHandler<EventArgs>(OnLoadComplete);
      this.UnLoad += new EventHandler<EventArgs>(OnUnLoad);
    }

    protected override void Dispose(bool disposing)
    {
      if (_isDisposed)
      {
        return;
      }

      if (disposing)
      {
        m_holder?.Dispose();
        m_holder = null;

        m_general_buttons_panel?.Dispose();
        m_general_buttons_panel = null;
      }

      _isDisposed = true;
      base.Dispose(disposing);
    }

    void InitializeComponents()
    {
      m_holder = new EtoCollapsibleSectionHolder();
      this.AddSectionsUI();
    }

    void InitializeLayout()
    {
      // Without rendering support the button panel stays null and its row is left empty.
      if (Controller.SupportsRendering)
        m_general_buttons_panel = new PostEffectGeneralButtons(Controller);

      TableLayout l = new TableLayout();
      l.Rows.Add(new TableRow(m_holder) { ScaleHeight = true });
      l.Rows.Add(new TableRow(m_general_buttons_panel));
      Content = l;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    void RegisterControlEvents()
    {
      // Both the null controller check and the flag keep the handler from being attached twice.
      if (Controller != null && !m_events_enabled)
      {
        Controller.PostEffectsChanged += OnPostEffectsChanged;
        m_events_enabled = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (Controller != null && m_events_enabled)
      {
        Controller.PostEffectsChanged -= OnPostEffectsChanged;
        m_events_enabled = false;
      }
    }

    void OnRenderingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      var r = Controller.RenderingReader; if (null == r) return;
      var s = r.Session(); // The render session.

      if (UnsafeNativeMethods.RdkRenderSession_Status.ContentDone == UnsafeNativeMethods.RdkRenderSession_GetState(s))
        DisplayData();
    }
    
    void OnPostEffectsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      DisplayData();
    }

    public void OnTabVisibilityChanged(bool bVisible)
    {
      m_visible_to_user = bVisible;
      if (bVisible)
      {
        // Updates skipped while hidden are recovered here, since UpdateSectionsUI returns early
        // when the tab is not visible.
        DisplayData();                // Pick up changes that happened while hidden, without closing and reopening.
        m_histogram_section?.ForceFullUpdate();
      }
    }

    void DisplayData()
    {
      // Handlers are detached while sections refresh so changes the refresh causes do not re-enter
      // DisplayData.
      UnRegisterControlEvents();
      UpdateSectionsUI();
      RegisterControlEvents();
    }

    void UpdateSectionsUI()
    {
      if (!m_visible_to_user)
        return;

      var pe = Controller.PostEffectsReader;
      if (null == pe) return;

      var sel_id = pe.GetSelection(PostEffectType.ToneMapping);
      // With no tone-mapping selection nothing is refreshed, leaving the sections as they were.
      if (Guid.Empty == sel_id) return;

      foreach (var tx in m_holder.Sections)
      {
        // Post-effect sections recompute visibility, then redisplay and update enabled state; the
        // selector only redisplays, and others such as the histogram are skipped.
        if(tx is PostEffectSection section)
        {
          section.UpdateVisibilityState();
          section.DisplayData();
          section.EnableDisableControls();
        }
        else if (tx is PostEffectToneMappingSelectorSection selector)
        {
          selector.DisplayData();
        }
      }
    }
  }

}
