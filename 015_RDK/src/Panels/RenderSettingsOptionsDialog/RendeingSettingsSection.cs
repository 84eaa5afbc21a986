/*
 * Builds the Render page of document properties. RenderSettingsOptionsDialogPage keeps only a
 * document serial number, lazily creates a RenderingPanel and forwards activation and apply to it.
 * RenderingPanel stacks nine settings sections in a collapsible holder, all sharing one
 * RdkRenderingViewModel, while a natively created back end serves the lighting, background and
 * ground plane sections. Listeners are hooked only while the page is shown and are unhooked on
 * hide, apply and close. Unloading disposes everything and clears the back end, so the next Show
 * rebuilds the panel. RunScript drives the same settings from the command line through a throwaway
 * panel.
 */
namespace RDK.Panels.RenderSettingsOptionsDialog
{
  using Rhino.UI.Controls;
  using Rhino.Render.Controls.Definitions;
  using RDK.Rendering;
  using RDK.UiDynamicAccess;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Eto.Forms;
  using Rhino.Runtime;

  class RenderSettingsOptionsDialogPage : Rhino.UI.OptionsDialogPage
  {
    /// <summary>
    /// Only the serial number is kept; RenderingPanel and its sections look the document up from
    /// it.
    /// </summary>
    readonly uint m_doc_sn;

    RenderingPanel m_rendering_panel;

    /// <summary>
    /// Adds a single Render page to the list supplied by the caller.
    /// </summary>
    internal static void DocumentPropertiesDialogPages(Rhino.RhinoDoc doc, List<Rhino.UI.OptionsDialogPage> pages)
    {
      pages.Add(new RenderSettingsOptionsDialogPage(doc));
    }

    public RenderSettingsOptionsDialogPage(Rhino.RhinoDoc doc) : base("Render")
    {
      m_doc_sn = doc.RuntimeSerialNumber;
    }

    public override string LocalPageTitle
    {
      get { return Rhino.UI.Localization.LocalizeString("Render", 1018); }
    }

    /// <summary>
    /// The panel is built on first access and then reused, so OnActivate and OnApply do nothing
    /// until the page control has been requested.
    /// </summary>
    public override object PageControl
    {
      get
      {
        if (null == m_rendering_panel)
        {
          m_rendering_panel = new RenderingPanel(m_doc_sn);
        }
        return m_rendering_panel;
      }
    }

    public override void OnHelp()
    {
      Rhino.UI.RhinoHelp.Show("documentproperties/render.htm");
    }

    public override System.Drawing.Image PageImage
    {
      get
      {
        return Rhino.Resources.Assets
          .Rhino.SystemDrawing.Bitmaps.TryGet(
            Rhino.Resources.ResourceIds.RenderToolsStandardRenderSvgRenderToolsStandardRenderSvg,
            new System.Drawing.Size(128, 128))
          ;
      }
    }

    /// <summary>
    /// Always returns true, whatever the panel reports, and does nothing before the panel exists.
    /// </summary>
    public override bool OnActivate(bool active)
    {
      m_rendering_panel?.OnActivate(active);
      return true;
    }

    public override bool OnApply()
    {
      m_rendering_panel?.OnApply();
      return true;
    }

    /// <summary>
    /// A temporary panel is built only to collect its custom sections, so native scripting can
    /// include them alongside the built-in settings. DisposeEverything releases the back end, view
    /// models and holder before the using block disposes the panel itself. The native result
    /// integer is cast to Result.
    /// </summary>
    public override Rhino.Commands.Result RunScript(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      using (var panel = new RenderingPanel(m_doc_sn))
      {
        using (var sections = new DataSources.RhinoUiSectionsArray())
        {
          if (panel.CustomSectionAwareUI != null)
          {
            foreach (ICollapsibleSection section in panel.CustomSectionAwareUI.CustomSections)
            {
              sections.Append(section);
            }
          }

          var rc = UnsafeNativeMethods.RdkScriptRenderingSettings(doc.RuntimeSerialNumber, sections.CppPointer);
          panel.DisposeEverything();
          return (Rhino.Commands.Result)rc;
        }
      }
    }
  }

  class RenderingPanel : Panel
  {
    /// <summary>
    /// Created in InitializeLayout, exposed through CustomSectionAwareUI for RunScript, and
    /// disposed and cleared in DisposeEverything.
    /// </summary>
    RenderSettingsCustomSectionAwareUI m_custom_section_aware_ui;
    EtoCollapsibleSectionHolder m_holder;
    RdkRenderingCurrentRendererSection m_current_renderer_section;
    RdkRenderingViewSection m_view_section;
    RdkRenderingResolutionSection m_resolution_section;
    RdkRenderingBackgroundSection m_background_section;
    RdkRenderingGroundPlaneSection m_groundplane_section;
    RdkRenderingLightingSection m_lighting_section;
    RdkRenderingWireFrameSection m_wireframe_section;
    RdkRenderingDitheringColorAdjustmentSection m_dithering_section;
    RdkRenderingRenderChannelsSection m_render_channels_section;
    /// <summary>
    /// Created by InitializeComponents only when null; DisposeEverything sets it back to null, and
    /// Show treats null as the signal to rebuild every section.
    /// </summary>
    Rhino.Render.DataSources.RdkRenderSettingsBackEnd m_back_end;
    readonly uint m_doc_serial_number;

    public RenderSettingsCustomSectionAwareUI CustomSectionAwareUI => m_custom_section_aware_ui;

    public RenderingPanel(uint docSerialNumber)
    {
      m_doc_serial_number = docSerialNumber;
      InitializeComponents();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        // height is ignored on Mac. Without explicit height, the sections of RenderingPanel just get crushed and 
        // it has no height at all. Hard-code a height that should be enough to show at least one section
        Height = 900;
      }
    }

    /// <summary>
    /// Returns the result of Show or Hide, both of which always return true.
    /// </summary>
    public bool OnActivate(bool active)
    {
      if (active)
      {
        return Show();
      }
      return Hide();
    }

    /// <summary>
    /// Commits through the back end only on Windows; on every platform it then unhooks listeners as
    /// Close does and returns true.
    /// </summary>
    public bool OnApply()
    {
      if (HostUtils.RunningOnWindows && null != m_back_end)
      {
        // on Mac we use the Apply button when the user commits changes.
        // On Windows we use this method when the user commits changes.
        m_back_end.OnApply();
      }
      return Close();
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Listeners are unhooked first, so no section reacts to events while the back end and view
    /// models are being disposed.
    /// </summary>
    void OnUnLoad(object sender, EventArgs e)
    {
      Close();
      DisposeEverything();
    }

    /// <summary>
    /// The back end is set to null so that a later Show rebuilds, but the section fields and the
    /// holder keep their references. Only the view section also unregisters hidden events before
    /// its view model is disposed.
    /// </summary>
    public void DisposeEverything()
    {
      if (null != m_back_end)
      {
        m_back_end.Dispose();
        m_back_end = null;
      }
      if (null != m_view_section.ViewModel)
      {
        m_view_section.ViewModel.UnRegisterHiddenEvents();
        m_view_section.ViewModel.Dispose();
      }
      if (null != m_resolution_section.ViewModel)
      {
        m_resolution_section.ViewModel.Dispose();
      }
      if (null != m_background_section.ViewModel)
      {
        m_background_section.ViewModel.Dispose();
      }
      if (null != m_groundplane_section.ViewModel)
      {
        m_groundplane_section.ViewModel.Dispose();
      }
      if (null != m_lighting_section.ViewModel)
      {
        m_lighting_section.ViewModel.Dispose();
      }
      if (null != m_wireframe_section.ViewModel)
      {
        m_wireframe_section.ViewModel.Dispose();
      }
      if (null != m_dithering_section.ViewModel)
      {
        m_dithering_section.ViewModel.Dispose();
      }
      if (null != m_render_channels_section.ViewModel)
      {
        m_render_channels_section.ViewModel.Dispose();
      }

      // Cleared so that InitializeLayout can create a fresh instance when the panel is rebuilt.
      m_custom_section_aware_ui?.Dispose();
      m_custom_section_aware_ui = null;

      if (null != m_holder)
      {
        m_holder.Dispose();
      }
    }

    /// <summary>
    /// On Windows the sections run as modeless floating UI, elsewhere as a normal modal dialog. The
    /// same modality goes to the shared view model, to the dithering, background, lighting and
    /// ground plane sections, and to the native back end initializer.
    /// </summary>
    private void InitializeComponents()
    {
      m_holder = new EtoCollapsibleSectionHolder();

      var modality = RhRdkUiModalities.NormalModalDialog;

      if (HostUtils.RunningOnWindows)
      {
        modality = RhRdkUiModalities.ModelessFloating;
      }

      // One view model is assigned to all nine sections, so they all read and write the same
      // object.
      var view_model = new RdkRenderingViewModel(m_doc_serial_number);
      view_model.UIModality = modality;

      m_current_renderer_section = new RdkRenderingCurrentRendererSection();
      m_current_renderer_section.ViewModel = view_model;

      m_view_section = new RdkRenderingViewSection(Rhino.RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number));
      m_view_section.ViewModel = view_model;

      m_resolution_section = new RdkRenderingResolutionSection();
      m_resolution_section.ViewModel = view_model;

      m_background_section = new RdkRenderingBackgroundSection(m_doc_serial_number);
      m_background_section.ViewModel = view_model;

      m_groundplane_section = new RdkRenderingGroundPlaneSection(m_doc_serial_number);
      m_groundplane_section.ViewModel = view_model;

      m_lighting_section = new RdkRenderingLightingSection(m_doc_serial_number);
      m_lighting_section.ViewModel = view_model;

      m_wireframe_section = new RdkRenderingWireFrameSection();
      m_wireframe_section.ViewModel = view_model;

      m_dithering_section = new RdkRenderingDitheringColorAdjustmentSection();
      m_dithering_section.ViewModel = view_model;
      m_dithering_section.Modality = modality;

      m_render_channels_section = new RdkRenderingRenderChannelsSection();
      m_render_channels_section.ViewModel = view_model;

      m_background_section.Modality = modality;
      m_lighting_section.Modality = modality;
      m_groundplane_section.Modality = modality;

      if (null == m_back_end)
      {
        // The native initializer receives the modality as an unsigned value, the document serial
        // number and the view model's native pointer, which ties the back end to the model the
        // sections use.
        m_back_end = new Rhino.Render.DataSources.RdkRenderSettingsBackEnd(
          UnsafeNativeMethods.RdkInitializeRenderSettingsBackEnd((uint)modality, m_doc_serial_number, view_model.CppPointer));
      }

      // this needs to occur after the back end is created.
      m_lighting_section.BackEnd = m_back_end;
      m_background_section.BackEnd = m_back_end;
      m_groundplane_section.BackEnd = m_back_end;

      // Each section is activated against the shared view model. UnHookAllListeners then detaches
      // listeners, so sections respond only after Show hooks them again.
      m_current_renderer_section.OnViewModelActivated(this, new EventArgs());
      m_view_section.OnViewModelActivated(this, new EventArgs());
      m_resolution_section.OnViewModelActivated(this, new EventArgs());
      m_background_section.OnViewModelActivated(this, new EventArgs());
      m_groundplane_section.OnViewModelActivated(this, new EventArgs());
      m_lighting_section.OnViewModelActivated(this, new EventArgs());
      m_wireframe_section.OnViewModelActivated(this, new EventArgs());
      m_dithering_section.OnViewModelActivated(this, new EventArgs());
      m_render_channels_section.OnViewModelActivated(this, new EventArgs());

      UnHookAllListeners();
      InitializeLayout();
    }

    /// <summary>
    /// Sections are added to the holder in this fixed order. The custom-section UI needs the filled
    /// holder and the background view model's pointer, so it is created after the additions and
    /// before the holder becomes Content. Its modality is always ModelessFloating, whatever the
    /// platform.
    /// </summary>
    private void InitializeLayout()
    {
      m_holder.Add(m_current_renderer_section);
      m_holder.Add(m_view_section);
      m_holder.Add(m_resolution_section);
      m_holder.Add(m_background_section);
      m_holder.Add(m_groundplane_section);
      m_holder.Add(m_lighting_section);
      m_holder.Add(m_wireframe_section);
      m_holder.Add(m_dithering_section);
      m_holder.Add(m_render_channels_section);

      m_custom_section_aware_ui = new RenderSettingsCustomSectionAwareUI(m_holder, 
        m_background_section.ViewModel.CppPointer, RhRdkUiModalities.ModelessFloating, m_background_section.ViewModel);

      Content = m_holder;
    }

    /// <summary>
    /// The current renderer section is not listed here or in Show, so these methods never hook or
    /// unhook its listeners.
    /// </summary>
    private void UnHookAllListeners()
    {
      if (null != m_view_section)
      {
        m_view_section.UnHookListeners();
      }

      if (null != m_resolution_section)
      {
        m_resolution_section.UnHookListeners();
      }

      if (null != m_background_section)
      {
        m_background_section.UnHookListeners();
      }

      if (null != m_groundplane_section)
      {
        m_groundplane_section.UnHookListeners();
      }

      if (null != m_lighting_section)
      {
        m_lighting_section.UnHookListeners();
      }

      if (null != m_wireframe_section)
      {
        m_wireframe_section.UnHookListeners();
      }

      if (null != m_dithering_section)
      {
        m_dithering_section.UnHookListeners();
      }

      if (null != m_render_channels_section)
      {
        m_render_channels_section.UnHookListeners();
      }
    }

    /// <summary>
    /// Close and Hide do the same work: they unhook listeners and report success.
    /// </summary>
    private bool Close()
    {
      UnHookAllListeners();
      return true;
    }

    private bool Hide()
    {
      UnHookAllListeners();
      return true;
    }

    /// <summary>
    /// If DisposeEverything has run since the last build, the null back end triggers
    /// InitializeComponents, which creates new sections, a new holder and a new back end. Each
    /// section then hooks its listeners and fills its controls from current data.
    /// </summary>
    private bool Show()
    {
      if (null == m_back_end)
      {
        InitializeComponents();
      }

      if (null != m_view_section)
      {
        m_view_section.HookListeners();
        m_view_section.DisplayData();
      }

      if (null != m_resolution_section)
      {
        m_resolution_section.HookListeners();
        m_resolution_section.DisplayData();
      }

      if (null != m_background_section)
      {
        m_background_section.HookListeners();
        m_background_section.DisplayData();
      }

      if (null != m_groundplane_section)
      {
        m_groundplane_section.HookListeners();
        m_groundplane_section.DisplayData();
      }

      if (null != m_lighting_section)
      {
        m_lighting_section.HookListeners();
        m_lighting_section.DisplayData();
      }

      if (null != m_wireframe_section)
      {
        m_wireframe_section.HookListeners();
        m_wireframe_section.DisplayData();
      }

      if (null != m_dithering_section)
      {
        m_dithering_section.HookListeners();
        m_dithering_section.DisplayData();
      }

      if (null != m_render_channels_section)
      {
        m_render_channels_section.HookListeners();
        m_render_channels_section.DisplayData();
      }

      return true;
    }
  }
}
