/*
 * Keeps a render-settings panel and the document's render data sources in step, in both
 * directions. DisplayData reads RhinoSettings, environments, sun, skylight, ground plane, linear
 * workflow, dithering and render channels into fields through the property setters, and each
 * setter raises PropertyChanged. When that notification comes from the UI instead,
 * OnPropertyChanged writes the one changed value back through a writable data source, usually
 * inside a named undo record, and then commits it. The shared flag m_model_to_viewmodel_update
 * decides the direction: unhooking the control events sets it, and hooking them clears it, so the
 * setters DisplayData uses never write back. The resolution combo links a selected index, a Width
 * and Height in the current unit, and a pixel CustomSize, which convert into one another through
 * m_dpi.
 */
#pragma warning disable 1591

using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using RDK.Utilities;
using RDK.UiDynamicAccess;
using Rhino.Render;
using Rhino.Render.Controls.Definitions;
using Rhino.Render.DataSources;
using Rhino;
using Rhino.DocObjects;
using Rhino.Runtime.InteropWrappers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RDK.Rendering
{
  using Sun = Rhino.Render.Sun;
  using RenderContent = Rhino.Render.RenderContent;
  //Don't change this GUID. This is used in the persistence settings.
  [GuidAttribute("C8C2F18E-4C7B-423B-9786-8BE8B59CD0F5")]
  class RdkRenderingViewModel : Rhino.UI.Controls.InternalRdkViewModel, INotifyPropertyChanged
  {
    #region Private members

    //Track RDK_RenderSettings_CS.cpp
    //Track ON_3dmRenderSettings.cpp
    //Track ON_PostEffect.cpp

    private bool m_model_to_viewmodel_update;
    private String m_current_file_name = string.Empty;
    /// <summary>
    /// Document runtime serial. The native named-view, snapshot and viewport queries use it, and so
    /// does the redraw after a reflection-override change. The parameterless constructor leaves it
    /// at 0, and that skips the redraw.
    /// </summary>
    private readonly uint m_doc_serial;

    /// <summary>
    /// Combo entries. Entry 0 is the viewport size, entry 1 is the custom size, and entry i from 2
    /// on shows m_fixed_custom[i - 2]. UpdateCustomComboItemText and OnViewportSizeChanged replace
    /// entries in place, so the list must hold at least two entries once it is shown.
    /// </summary>
    private List<string> m_resolution_list;
    /// <summary>
    /// Custom image size in pixels. UpdateCustomSize recomputes it from Width and Height, and
    /// PopulateResolutionDropDown loads it from the stored ImageSize.
    /// </summary>
    private Size m_sizeCustom;
    /// <summary>
    /// Preset sizes listed after the first two combo entries. It stays null until
    /// PopulateResolutionDropDown runs, so ResolutionFromComboIndex can only resolve indexes of 2
    /// or more after a DisplayData.
    /// </summary>
    private List<Size> m_fixed_custom = null;
    private int m_selectedResolution;

    /// <summary>
    /// Width and height are held in the current UnitSystem, not in pixels. UnitsToPixels turns them
    /// into CustomSize, and PixelsToUnits turns a combo entry back into them.
    /// </summary>
    private double m_width;
    private double m_height;
    private bool m_aspect_lock;

    /// <summary>
    /// Stored as an int so that a combo index can bind to it. It is cast to AntialiasLevel when
    /// written back.
    /// </summary>
    private int m_antialiaslevel;

    private ResolutionUnitSystem m_unitSystem;
    /// <summary>
    /// Image dpi read from the render settings in DisplayData. Both unit conversions scale by it,
    /// and a value of 0 makes PixelsToUnits return a zero size.
    /// </summary>
    private double m_dpi;

    /// <summary>
    /// Wireframe flags mirrored from the render settings. A change to each one is written back by
    /// its own case in OnPropertyChanged.
    /// </summary>
    private bool m_render_points;
    private bool m_render_curves;
    private bool m_render_isoparams;
    private bool m_render_annotations;

    private bool m_sun_on = false;
    private bool m_intensity_enabled = false;
    private bool m_skylight_on = false;
    private bool m_skylighting_env_override = false;
    private bool m_use_hidden_lights = false;
    /// <summary>
    /// Intensity shown for the lighting environment. DisplayData reads it from the first child
    /// content's "intensity", "multiplier" or "rdk-texture-adjust-multiplier" parameter.
    /// </summary>
    private double m_intensity;

    private bool m_linear_workflow;
    private int m_dithering_method;
    private bool m_dithering_on;
    /// <summary>
    /// One gamma value. OnPropertyChanged writes it to both the pre-process and the post-process
    /// gamma of the linear workflow.
    /// </summary>
    private double m_post_process_gamma;
    private bool m_post_process_gamma_on;

    /// <summary>
    /// Background style flags. DisplayData derives all four from a single BackgroundStyle, so at
    /// most one of them is true after a refresh.
    /// </summary>
    private bool m_solid_color_on = false;
    private bool m_gradient_on = false;

    private bool m_background_env_on = false;
    private bool m_wallpaper_on;

    /// <summary>
    /// Current background and reflection environments. Their setters treat two instances with the
    /// same Id as unchanged.
    /// </summary>
    private RenderEnvironment m_background = null;
    private RenderEnvironment m_reflection = null;

    private bool m_stretch_to_fit;
    private bool m_transparent_background;
    private bool m_ground_plane;
    private bool m_reflection_env_override = false;

    private RenderSettings.RenderingSources m_rendersource;
    private string m_namedview;
    private string m_snapshot;
    private string m_specificviewport;

    /// <summary>
    /// Compared with the current screen port on each view modification, so that combo entry 0 is
    /// rebuilt only when the size really changed.
    /// </summary>
    private Size m_viewport_size; // Used to keep track of viewport size
    /// <summary>
    /// Named views and snapshots seen at the first DisplayData. Each later DisplayData compares a
    /// freshly queried list against them to decide whether to re-raise the combo's property.
    /// </summary>
    private string[] m_named_views_list;
    private string[] m_snapshots_list;

    private RenderChannels.Modes m_RchMode;
    /// <summary>
    /// Custom render-channel ids, kept sorted by the RenderChannelsCustomList setter so that
    /// comparisons ignore order.
    /// </summary>
    private List<Guid> m_RchCustomList = new List<Guid>();

    /// <summary>
    /// Key of the string list, in the plug-in's persistent settings, that holds the user-defined
    /// render sizes.
    /// </summary>
    private const string CustomRenderSizesSettingKey = "CustomRenderSizes";

    //These flags showing if the sections of the control are hidden or not
    private bool m_background_section_hidden;
    /// <summary>
    /// Each flag changes only through its property, which raises PropertyChanged. OnPropertyChanged
    /// has no case for any of them, so hiding a section never writes to the document.
    /// </summary>
    private bool m_groundplane_section_hidden;
    private bool m_groundplane_presets_section_hidden;
    private bool m_lighting_section_hidden;
    private bool m_studio_section_hidden;
    private bool m_exterior_section_hidden;
    private bool m_interior_section_hidden;
    private bool m_dithering_color_adjustement_section_hidden;
    private bool m_render_channels_section_hidden;
    private bool m_wireframe_section_hidden;
    private bool m_view_section_hidden;
    private bool m_resolution_section_hidden;

    /// <summary>
    /// Stored by the BackEnd setter. ResetToDefaults takes its own backend argument and does not
    /// read this field.
    /// </summary>
    private RdkRenderSettingsBackEnd m_backend;
    private Guid m_material_instance_id = Guid.Empty;
    private RenderSettingsCustomSectionAwareUI m_custom_aware_ui;
    /// <summary>
    /// Guards that keep RegisterControlEvents and RegisterHiddenEvents from subscribing a handler
    /// twice, and keep the unregister methods from removing a handler that is not attached.
    /// </summary>
    private bool m_hook;
    private bool m_hidden_hook;
    /// <summary>
    /// Azimuth of the reflection environment's texture, as GetAzimuth reports it. It is compared at
    /// 4-digit precision.
    /// </summary>
    private double m_azimuth;
    private bool m_shadows_only;
    #endregion

    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Raised by the string overload of OnHiddenChanged, with the caller's member name as the
    /// property name.
    /// </summary>
    public event PropertyChangedEventHandler HiddenChanged;
    #endregion

    #region Publics

    internal uint DocumentSerialNumber { get { return m_doc_serial; } }

    /// <summary>
    /// The writer uses GetData's default arguments, and the reader asks explicitly for non-writable
    /// access. LookUpRenderContent and GetAzimuth read; SetAzimuth writes.
    /// </summary>
    private RdkContentLookup RenderContentLookupWriter => GetData(ProviderIds.ContentLookup) as RdkContentLookup;
    private RdkContentLookup RenderContentLookupReader => GetData(ProviderIds.ContentLookup, false) as RdkContentLookup;

    public Guid CurrentRenderer
    {
      get
      {
        // Returns Guid.Empty when no settings reader is available. The setter does nothing in the
        // matching case of a null writer.
        return RhinoSettingsDocReader == null ? Guid.Empty : RhinoSettingsDocReader.GetCurrentRenderer();
      }
      set
      {
        var settings = RhinoSettingsDocWriter;
        settings?.SetCurrentRenderer(value);
      }
    }

    public RenderSettingsCustomSectionAwareUI CustomSectionAwareUI { set => m_custom_aware_ui = value; }

    public RdkRenderSettingsBackEnd BackEnd
    {
      set
      {
        m_backend = value;
      }
    }

    public string CurrentFileName
    {
      get => m_current_file_name;
      set => m_current_file_name = value;
    }

    /// <summary>
    /// A changed id reaches the MaterialInstanceId case of OnPropertyChanged, which stores it on
    /// the ground-plane writer under an undo record.
    /// </summary>
    public Guid MaterialInstanceId
    {
      get => m_material_instance_id;
      set {
        if (m_material_instance_id != value)
        {
          m_material_instance_id = value;
          OnPropertyChanged(nameof(MaterialInstanceId));
        }
      }
    }

    /// <summary>
    /// A change is written to the ground plane's ShadowOnly through OnPropertyChanged. DisplayData
    /// reloads it from GroundPlaneReader.
    /// </summary>
    public bool ShadowOnly
    {
      get => m_shadows_only;
      set
      {
        if(m_shadows_only != value)
        {
          m_shadows_only = value;
          OnPropertyChanged(nameof(ShadowOnly));
        }
      }
    }

    public static bool GetSetting()
    {
      // Reads the "presets" flag from the "RenderPresets" child of the RDK persistent settings,
      // obtained through AddChild. It falls back to true when the flag has no stored value.
      var settings = RdkUtilities.PersistentSettings();
      var render_presets = settings.AddChild("RenderPresets");
      return render_presets.GetBool("presets", true); //Default to true if not found.
    }

    public System.Drawing.Color TopColor()
    {
      // Returns white when either the settings reader or its render settings is unavailable.
      // BottomColor follows the same fallback.
      var settings = RhinoSettingsDocReader;
      if (settings != null)
      {
        var render_settings = settings.GetRenderSettings();
        if (render_settings != null)
          return render_settings.BackgroundColorTop;
      }

      return System.Drawing.Color.White;
    }

    public System.Drawing.Color BottomColor()
    {
      var settings = RhinoSettingsDocReader;
      if (settings != null)
      {
        var render_settings = settings.GetRenderSettings();
        if (render_settings != null)
          return render_settings.BackgroundColorBottom;
      }

      return System.Drawing.Color.White;
    }

    public void LoadEnvironemnts()
    {
      // Assigning through the environment properties raises PropertyChanged only when the null
      // state or the Id changes. OnPropertyChanged has no case for either property, so nothing is
      // written back.
      ICurrentEnvironment curEnvReader = CurrentEnvironmentReader;
      if (curEnvReader != null)
      {
        BackgroundEnvironment = curEnvReader.ForBackground;
        ReflectionEnvironment = curEnvReader.ForReflectionAndRefraction;
      }
    }

    //ground plane was made this way because this value is not in the undo list!
    public Guid MaterialInstanceIdDirectlyFromDatasource()
    {
      // Reads the ground plane's material id fresh from the reader, without going through the
      // cached MaterialInstanceId field. It returns Guid.Empty when there is no reader.
      var groundplane = GroundPlaneReader;
      return groundplane != null ? groundplane.MaterialInstanceId : Guid.Empty;
    }
    #endregion

    public override void RequiredDataSources(ref SimpleArrayGuid array)
    {
      // Collects the data-source ids this view model needs into the caller's array. The ids come
      // first from the native new-content-control list and then from a fixed set of providers.
      using (var rrds_array = new SimpleArrayGuid())
      {
        // The native call fills a temporary array, which the using block disposes after its ids
        // are copied into the caller's array.
        UnsafeNativeMethods.IRhRdkNewContentCtrl_RequiredDatasources(rrds_array.NonConstPointer());

        for (int i = 0; i < rrds_array.Count; i++)
        {
          Guid id = rrds_array[i];
          array.Append(id);
        }

        // Providers this panel reads or writes directly, appended after the native ids.
        // OnDataChanged only reacts to some of them.
        array.Append(ProviderIds.ContentManipulator);
        array.Append(ProviderIds.Sun);
        array.Append(ProviderIds.RhinoSettings);
        array.Append(ProviderIds.Skylight);
        array.Append(ProviderIds.LinearWorkflow);
        array.Append(ProviderIds.Dithering);
        array.Append(ProviderIds.CurrentEnvironment);
        array.Append(ProviderIds.Undo);
        array.Append(ProviderIds.ContentDatabase);
        array.Append(ProviderIds.RdkEdit);
        array.Append(ProviderIds.ContentSelection);
        array.Append(ProviderIds.ContentSelectionOverride);
        array.Append(ProviderIds.NewContentControlAssignBy);
        array.Append(ProviderIds.GroundPlane);
        array.Append(ProviderIds.RenderChannels);
      }
    }

    /// <summary>
    /// Exposes Mode. OnPropertyChanged opens undo records only while Mode is
    /// RenderDocumentProperties.
    /// </summary>
    public RhRdkUiModalities UIModality
    {
      get => Mode;
      set => Mode = value;
    }

    #region Properties
    #region Settings DataSources Readers / Writers

    /// <summary>
    /// Each access calls GetData again. Reader variants ask for non-writable access without undo
    /// sync. Writer variants ask for writable access with undo sync, so writes through them join
    /// the open undo record.
    /// </summary>
    private RhinoSettings RhinoSettingsDocReader => GetData(ProviderIds.RhinoSettings, writeable: false, sync_undo: false) as RhinoSettings;
    private RhinoSettings RhinoSettingsDocWriter => GetData(ProviderIds.RhinoSettings) as RhinoSettings;

    public Sun SunReader => GetData(ProviderIds.Sun, writeable: false, sync_undo: false) as Sun;
    private Sun SunWriter => GetData(ProviderIds.Sun, writeable: true, sync_undo: true) as Sun;

    private Skylight SkyLightReader => GetData(ProviderIds.Skylight, writeable: false, sync_undo: false) as Skylight;
    private Skylight SkyLightWriter => GetData(ProviderIds.Skylight, writeable: true, sync_undo: true) as Skylight;

    private LinearWorkflow LinearWorkflowReader => GetData(ProviderIds.LinearWorkflow, writeable: false, sync_undo: false) as LinearWorkflow;
    private LinearWorkflow LinearWorkflowWriter => GetData(ProviderIds.LinearWorkflow, writeable: true, sync_undo: true) as LinearWorkflow;

    private Dithering DitheringReader => GetData(ProviderIds.Dithering, writeable: false, sync_undo: false) as Dithering;
    private Dithering DitheringWriter => GetData(ProviderIds.Dithering, writeable: true, sync_undo: true) as Dithering;

    public GroundPlane GroundPlaneReader => GetData(ProviderIds.GroundPlane, writeable: false, sync_undo: false) as GroundPlane;
    public GroundPlane GroundPlaneWriter => GetData(ProviderIds.GroundPlane, writeable: true, sync_undo: true) as GroundPlane;

    private RenderChannels RenderChannelsReader => GetData(ProviderIds.RenderChannels, writeable: false, sync_undo: false) as RenderChannels;
    public RenderChannels RenderChannelsWriter => GetData(ProviderIds.RenderChannels, writeable: true, sync_undo: true) as RenderChannels;

    public RenderContentCollection RenderContentCollectionSelectionReader => GetData(ProviderIds.ContentSelection, writeable: false, sync_undo: false) as RenderContentCollection;
    public RenderContentCollection RenderContentCollectionSelectionWriter => GetData(ProviderIds.ContentSelection, writeable: true, sync_undo: true) as RenderContentCollection;

    public ICurrentEnvironment CurrentEnvironmentReader => GetData(ProviderIds.CurrentEnvironment, writeable: false, sync_undo: false) as ICurrentEnvironment;
    public ICurrentEnvironment CurrentEnvironmentWriter => GetData(ProviderIds.CurrentEnvironment, writeable: true, sync_undo: true) as ICurrentEnvironment;

    #endregion
    #region Section Hidden Properties

    /// <summary>
    /// The section-hidden properties all follow one pattern: set the flag only on a real change and
    /// raise PropertyChanged. No write-back case exists for them.
    /// </summary>
    public bool ResolutionSectionHidden
    {
      get
      {
        return m_resolution_section_hidden;
      }
      set
      {
        if(value != m_resolution_section_hidden)
        {
          m_resolution_section_hidden = value;
          OnPropertyChanged(nameof(ResolutionSectionHidden));
        }
      }
    }

    public bool ViewSectionHidden
    {
      get
      {
        return m_view_section_hidden;
      }
      set
      {
        if (value != m_view_section_hidden)
        {
          m_view_section_hidden = value;
          OnPropertyChanged(nameof(ViewSectionHidden));
        }
      }
    }

    public bool WireFrameSectionHidden
    {
      get
      {
        return m_wireframe_section_hidden;
      }
      set
      {
        if (value != m_wireframe_section_hidden)
        {
          m_wireframe_section_hidden = value;
          OnPropertyChanged(nameof(WireFrameSectionHidden));
        }
      }
    }

    public bool RenderChannelsSectionHidden
    {
      get
      {
        return m_render_channels_section_hidden;
      }
      set
      {
        if (value != m_render_channels_section_hidden)
        {
          m_render_channels_section_hidden = value;
          OnPropertyChanged(nameof(RenderChannelsSectionHidden));
        }
      }
    }

    public bool DitheringColorAdjustementSectionHidden
    {
      get
      {
        return m_dithering_color_adjustement_section_hidden;
      }
      set
      {
        if (value != m_dithering_color_adjustement_section_hidden)
        {
          m_dithering_color_adjustement_section_hidden = value;
          OnPropertyChanged(nameof(DitheringColorAdjustementSectionHidden));
        }
      }
    }

    public bool StudioSectionHidden
    {
      get
      {
        return m_studio_section_hidden;
      }
      set
      {
        if (value != m_studio_section_hidden)
        {
          m_studio_section_hidden = value;
          OnPropertyChanged(nameof(StudioSectionHidden));
        }
      }
    }

    public bool InteriorSectionHidden
    {
      get
      {
        return m_interior_section_hidden;
      }
      set
      {
        if (value != m_interior_section_hidden)
        {
          m_interior_section_hidden = value;
          OnPropertyChanged(nameof(InteriorSectionHidden));
        }
      }
    }

    public bool ExteriorSectionHidden
    {
      get
      {
        return m_exterior_section_hidden;
      }
      set
      {
        if (value != m_exterior_section_hidden)
        {
          m_exterior_section_hidden = value;
          OnPropertyChanged(nameof(ExteriorSectionHidden));
        }
      }
    }

    public bool BackgroundSectionHidden
    {
      get
      {
        return m_background_section_hidden;
      }
      set
      {
        if (value != m_background_section_hidden)
        {
          m_background_section_hidden = value;
          OnPropertyChanged(nameof(BackgroundSectionHidden));
        }
      }
    }

    public bool GroundPlaneSectionHidden
    {
      get
      {
        return m_groundplane_section_hidden;
      }
      set
      {
        if (value != m_groundplane_section_hidden)
        {
          m_groundplane_section_hidden = value;
          OnPropertyChanged(nameof(GroundPlaneSectionHidden));
        }
      }
    }

    public bool GroundPlanePresetsSectionHidden
    {
      get
      {
        return m_groundplane_presets_section_hidden;
      }
      set
      {
        if (value != m_groundplane_presets_section_hidden)
        {
          m_groundplane_presets_section_hidden = value;
          OnPropertyChanged(nameof(GroundPlanePresetsSectionHidden));
        }
      }
    }

    public bool LightingSectionHidden
    {
      get
      {
        return m_lighting_section_hidden;
      }
      set
      {
        if (value != m_lighting_section_hidden)
        {
          m_lighting_section_hidden = value;
          OnPropertyChanged(nameof(LightingSectionHidden));
        }
      }
    }
    #endregion
    #region Resolution Group

    /// <summary>
    /// There is no equality check and no notification for AspectLock itself. Switching it on
    /// immediately re-derives Height from Width when the custom resolution is selected, then
    /// recomputes CustomSize.
    /// </summary>
    public bool AspectLock
    {
      get => m_aspect_lock;
      set
      {
        m_aspect_lock = value;
        HandleAspectLock_Width();
        UpdateCustomSize();
      }
    }

    /// <summary>
    /// The setter compares references, so editing the existing list in place raises nothing. Code
    /// that mutates it calls OnPropertyChanged(nameof(ResolutionList)) itself.
    /// </summary>
    public List<string> ResolutionList
    {
      get => m_resolution_list;
      set
      {
        if (value != m_resolution_list)
        {
          m_resolution_list = value;
          OnPropertyChanged(nameof(ResolutionList));
        }
      }
    }

    /// <summary>
    /// A real change raises the CustomSize case of OnPropertyChanged, which stores the combo's
    /// pixel size in the render settings, and then rewrites the text of combo entry 1.
    /// </summary>
    public Size CustomSize
    {
      get => m_sizeCustom;
      set
      {
        if (m_sizeCustom != value)
        {
          m_sizeCustom = value;
          OnPropertyChanged(nameof(CustomSize));
          UpdateCustomComboItemText(); //Update "Custom" text combo item
        }
      }
    }

    public double Azimuth
    {
      // OnPropertyChanged has no case for Azimuth, so setting it only notifies the UI. SetAzimuth
      // is the method that writes the texture parameter.
      get => m_azimuth;

      set
      {
        if (false == value.Equals4DigitPrecision(m_azimuth))
        {
          m_azimuth = value;
          OnPropertyChanged(nameof(Azimuth));
        }
      }
    }

    public double Width
    {
      get => m_width;
      // Order matters here. The aspect lock first rewrites m_height directly, which avoids
      // re-entering the Height setter, then Width is announced, and last UpdateCustomSize pushes
      // the pixel size through CustomSize. Example: with the lock on, custom selected and a 1600 x
      // 900 viewport, a width of 8 makes the height 4.5.
      set
      {
        if (false == m_width.Equals3DigitPrecision(value))
        {
          m_width = value;
          HandleAspectLock_Width();
          OnPropertyChanged(nameof(Width));
          UpdateCustomSize(); //Update m_sizeCustom
        }
      }
    }

    public double Height
    {
      get => m_height;
      // The mirror of Width. The aspect lock recomputes m_width from the new height before
      // CustomSize is refreshed.
      set
      {
        if (false == m_height.Equals3DigitPrecision(value))
        {
          m_height = value;
          HandleAspectLock_Height();
          OnPropertyChanged(nameof(Height));
          UpdateCustomSize(); //Update m_sizeCustom
        }
      }
    }

    public int SelectedResolution
    {
      get => m_selectedResolution;
      // Negative indexes, such as -1 for a combo with nothing selected, are ignored. The
      // notification comes first, so the document receives the size for the new index. Width and
      // Height are then derived from that size, and CustomSize follows them.
      set
      {
        if (value != m_selectedResolution && value > -1)
        {
          m_selectedResolution = value;

          //Update width and height when the dropdown menu changes selection
          OnPropertyChanged(nameof(SelectedResolution));
          SetWidthAndHeightFromSelectedResolution();
          UpdateCustomSize(); //Update m_sizeCustom
        }
      }
    }

    public int AntialiasLevel
    {
      get => m_antialiaslevel;
      set
      {
        if (value != m_antialiaslevel)
        {
          m_antialiaslevel = value;
          OnPropertyChanged(nameof(AntialiasLevel));
        }
      }
    }

    public ResolutionUnitSystem UnitSystem
    {
      get => m_unitSystem;
      // Not written back by OnPropertyChanged. Example: at 72 dpi, a 1920-pixel entry becomes
      // 26.667 in inches, and switching to millimeters gives 677.33 computed from the pixels
      // again, not from 26.667.
      set
      {
        if (value != m_unitSystem)
        {
          m_unitSystem = value;
          OnPropertyChanged(nameof(UnitSystem));

          //Calling SetWidthAndHeightFromSelectedResolution converts ndefinitively the coordinates from pixels to whichever redefined units. E.g. non-alowed
          //imprecision can rapidly become big enough to be noticeable if more unit conversions are done.
          SetWidthAndHeightFromSelectedResolution();
        }
      }
    }

    /// <summary>
    /// Each wireframe flag is written into the render settings by its own OnPropertyChanged case.
    /// </summary>
    public bool RenderPoints
    {
      get => m_render_points;
      set
      {
        if (value != m_render_points)
        {
          m_render_points = value;
          OnPropertyChanged(nameof(RenderPoints));
        }
      }
    }

    public bool RenderCurves
    {
      get => m_render_curves;
      set
      {
        if (value != m_render_curves)
        {
          m_render_curves = value;
          OnPropertyChanged(nameof(RenderCurves));
        }
      }
    }

    public bool RenderIsoparams
    {
      get => m_render_isoparams;
      set
      {
        if (value != m_render_isoparams)
        {
          m_render_isoparams = value;
          OnPropertyChanged(nameof(RenderIsoparams));
        }
      }
    }

    public bool RenderAnnotations
    {
      get => m_render_annotations;
      set
      {
        if (value != m_render_annotations)
        {
          m_render_annotations = value;
          OnPropertyChanged(nameof(RenderAnnotations));
        }
      }
    }
    #endregion

    #region Background Group

    /// <summary>
    /// Written to ScaleBackgroundToFit in the render settings by OnPropertyChanged.
    /// </summary>
    public bool StretchToFit
    {
      get => m_stretch_to_fit;
      set
      {
        if (value != m_stretch_to_fit)
        {
          m_stretch_to_fit = value;
          OnPropertyChanged(nameof(StretchToFit));
        }
      }
    }

    public bool TransparentBackground
    {
      get => m_transparent_background;
      set
      {
        if (value != m_transparent_background)
        {
          m_transparent_background = value;
          OnPropertyChanged(nameof(TransparentBackground));
        }
      }
    }

    /// <summary>
    /// Written to the ground plane's Enabled through GroundPlaneWriter.
    /// </summary>
    public bool GroundPlaneOn
    {
      get => m_ground_plane;
      set
      {
        if (value != m_ground_plane)
        {
          m_ground_plane = value;
          OnPropertyChanged(nameof(GroundPlaneOn));
        }
      }
    }

    /// <summary>
    /// Written through the current-environment writer, after which the document's views are
    /// redrawn.
    /// </summary>
    public bool ReflectionEnvOverride
    {
      get => m_reflection_env_override;
      set
      {
        if (value != m_reflection_env_override)
        {
          m_reflection_env_override = value;
          OnPropertyChanged(nameof(ReflectionEnvOverride));
        }
      }
    }
    #endregion

    #region Lighting Groups

    public bool SunOn
    {
      get => m_sun_on;
      set
      {
        if (value != m_sun_on)
        {
          m_sun_on = value;
          OnPropertyChanged(nameof(SunOn));
        }
      }
    }

    /// <summary>
    /// DisplayData derives this flag, and OnPropertyChanged has no case for it, so it only drives
    /// the UI.
    /// </summary>
    public bool IntensityEnabled
    {
      get => m_intensity_enabled;
      set
      {
        if (value != m_intensity_enabled)
        {
          m_intensity_enabled = value;
          OnPropertyChanged(nameof(IntensityEnabled));
        }
      }
    }

    public bool SkylightOn
    {
      get => m_skylight_on;
      set
      {
        if (value != m_skylight_on)
        {
          m_skylight_on = value;
          OnPropertyChanged(nameof(SkylightOn));
        }
      }
    }

    public bool UseHiddenLights
    {
      get => m_use_hidden_lights;
      set
      {
        if (value != m_use_hidden_lights)
        {
          m_use_hidden_lights = value;
          OnPropertyChanged(nameof(UseHiddenLights));
        }
      }
    }

    /// <summary>
    /// DisplayData reads this flag from the render settings' skylighting environment override.
    /// OnPropertyChanged writes it to the skylight's CustomEnvironmentOn.
    /// </summary>
    public bool SkylightingEnvOverride
    {
      get => m_skylighting_env_override;
      set
      {
        if (value != m_skylighting_env_override)
        {
          m_skylighting_env_override = value;
          OnPropertyChanged(nameof(SkylightingEnvOverride));
        }
      }
    }

    /// <summary>
    /// A change is written straight onto the lighting environment's first child content. It is not
    /// wrapped in an undo record and is not committed through a data source.
    /// </summary>
    public double Intensity
    {
      get => m_intensity;
      set
      {
        if (false == m_intensity.Equals4DigitPrecision(value))
        {
          m_intensity = value;
          OnPropertyChanged(nameof(Intensity));
        }
      }
    }

    public bool LinearWorkflow
    {
      // A single flag. DisplayData reads it from PreProcessTextures, and OnPropertyChanged writes
      // both PreProcessTextures and PreProcessColors.
      get => m_linear_workflow;
      set
      {
        if (value != m_linear_workflow)
        {
          m_linear_workflow = value;
          OnPropertyChanged(nameof(LinearWorkflow));
        }
      }
    }

    public int DitheringMethod
    {
      get => m_dithering_method;
      set
      {
        // Negative values, such as an empty combo selection, are ignored. A stored value is cast
        // to Dithering.Methods when written.
        if (value != m_dithering_method && value > -1)
        {
          m_dithering_method = value;
          OnPropertyChanged(nameof(DitheringMethod));
        }
      }
    }

    public bool DitheringOn
    {
      get => m_dithering_on;
      set
      {
        if (value != m_dithering_on)
        {
          m_dithering_on = value;
          OnPropertyChanged(nameof(DitheringOn));
        }
      }
    }

    public double PostProcessGamma
    {
      // Written as a float to both PreProcessGamma and PostProcessGamma, without an undo record.
      get => m_post_process_gamma;
      set
      {
        if (false == m_post_process_gamma.Equals4DigitPrecision(value))
        {
          m_post_process_gamma = value;
          OnPropertyChanged(nameof(PostProcessGamma));
        }
      }
    }

    public bool PostProcessGammaOn
    {
      get => m_post_process_gamma_on;
      set
      {
        if (m_post_process_gamma_on != value)
        {
          m_post_process_gamma_on = value;
          OnPropertyChanged(nameof(PostProcessGammaOn));
        }
      }
    }
    #endregion

    #region Background Group
    
    /// <summary>
    /// A change to each background flag writes that flag's BackgroundStyle into the render
    /// settings. DisplayData then re-derives all four flags from the single stored style.
    /// </summary>
    public bool SolidColorOn
    {
      get => m_solid_color_on;
      set
      {
        if (value != m_solid_color_on)
        {
          m_solid_color_on = value;
          OnPropertyChanged(nameof(SolidColorOn));
        }
      }
    }

    public bool GradientOn
    {
      get => m_gradient_on;
      set
      {
        if (value != m_gradient_on)
        {
          m_gradient_on = value;
          OnPropertyChanged(nameof(GradientOn));
        }
      }
    }

    public bool BackgroundEnvOn
    {
      get => m_background_env_on;
      set
      {
        if (value != m_background_env_on)
        {
          m_background_env_on = value;
          OnPropertyChanged(nameof(BackgroundEnvOn));
        }
      }
    }

    public bool WallpaperOn
    {
      get => m_wallpaper_on;
      set
      {
        if (value != m_wallpaper_on)
        {
          m_wallpaper_on = value;
          OnPropertyChanged(nameof(WallpaperOn));
        }
      }
    }
    #endregion

    #region Render Source

    public ClassArrayString NamedViewList
    {
      get
      {
        // Builds a new native-backed string array on each access, filled by the document whose
        // serial is m_doc_serial. DisplayData calls it twice per refresh.
        var result = new ClassArrayString();
        UnsafeNativeMethods.ON_3dmSettings_GetNamedViews(m_doc_serial, result.NonConstPointer());
        return result;
      }
    }

    // Sequel to NamedViewList
    public ClassArrayString SnapshotList
    {
      get
      {
        // Same as NamedViewList, but filled with the document's snapshot names.
        var result = new ClassArrayString();
        UnsafeNativeMethods.ON_3dmSettings_GetSnapShots(m_doc_serial, result.NonConstPointer());
        return result;
      }
    }

    public ClassArrayString SpecificViewportList
    {
      get
      {
        // Same as NamedViewList, but filled with the document's specific viewport names.
        var result = new ClassArrayString();
        UnsafeNativeMethods.ON_3dmSettings_GetSpecificViewports(m_doc_serial, result.NonConstPointer());
        return result;
      }
    }

    public RenderSettings.RenderingSources RenderSource
    {
      // A change writes RenderSettings.RenderSource. Combo entry 0 takes its label from this value
      // through RenderSourceString.
      get => m_rendersource;
      set
      {
        if (value != m_rendersource)
        {
          m_rendersource = value;
          OnPropertyChanged(nameof(RenderSource));
        }
      }
    }

    public string NamedView
    {
      get => m_namedview;
      set
      {
        // The three branches together notify only when the value really changes between null,
        // non-null and a different string. Assigning null over null, or an equal string, raises
        // nothing. Snapshot and SpecificViewport use the same rule.
        if (m_namedview != null && value != null)
        {
          if (!m_namedview.Equals(value))
          {
            m_namedview = value;
            OnPropertyChanged(nameof(NamedView));
          }
        }
        else if (m_namedview != null && value == null)
        {
          m_namedview = value;
          OnPropertyChanged(nameof(NamedView));
        }
        else if (m_namedview == null && value != null)
        {
          m_namedview = value;
          OnPropertyChanged(nameof(NamedView));
        }
      }
    }

    public string Snapshot
    {
      get => m_snapshot;
      set
      {
        if (m_snapshot != null && value != null)
        {
          if (!m_snapshot.Equals(value))
          {
            m_snapshot = value;
            OnPropertyChanged(nameof(Snapshot));
          }
        }
        else if (m_snapshot != null && value == null)
        {
          m_snapshot = value;
          OnPropertyChanged(nameof(Snapshot));
        }
        else if (m_snapshot == null && value != null)
        {
          m_snapshot = value;
          OnPropertyChanged(nameof(Snapshot));
        }
      }
    }

    public string SpecificViewport
    {
      get => m_specificviewport;
      set
      {
        if (m_specificviewport != null && value != null)
        {
          if (!m_specificviewport.Equals(value))
          {
            m_specificviewport = value;
            OnPropertyChanged(nameof(SpecificViewport));
          }
        }
        else if (m_specificviewport != null && value == null)
        {
          m_specificviewport = value;
          OnPropertyChanged(nameof(SpecificViewport));
        }
        else if (m_specificviewport == null && value != null)
        {
          m_specificviewport = value;
          OnPropertyChanged(nameof(SpecificViewport));
        }
      }
    }

    public RenderChannels.Modes RenderChannelsMode
    {
      // A change is written to the render channels' Mode through RenderChannelsWriter.
      get => m_RchMode;
      set
      {
        if (m_RchMode != value)
        {
          m_RchMode = value;
          OnPropertyChanged(nameof(RenderChannelsMode));
        }
      }
    }

    public Guid[] RenderChannelsCustomList
    {
      // The getter returns a copy. The setter compares sorted copies, so {B, A} against a stored
      // {A, B} counts as unchanged, and on a real change it stores the sorted list.
      get => m_RchCustomList.ToArray();
      set
      {
        var ordered_old = new List<Guid>(m_RchCustomList);
        ordered_old.Sort();

        var ordered_new = new List<Guid>(value);
        ordered_new.Sort();

        if (!ordered_old.SequenceEqual(ordered_new))
        {
          m_RchCustomList = ordered_new;
          OnPropertyChanged(nameof(RenderChannelsCustomList));
        }
      }
    }

    public RenderContent LookUpRenderContent(Guid texture_id)
    {
      // Returns null when the content-lookup data source cannot be obtained. Otherwise the lookup
      // is done through the reader by content id.
      if (RenderContentLookupReader is null)
      {
        return null;
      }
      return RenderContentLookupReader.LookUpContent(texture_id);
    }

    #endregion
    #endregion

    #region Other
    public RenderEnvironment BackgroundEnvironment
    {
      get => m_background;
      set
      {
        // The three checks run in sequence. After either of the first two assigns, the third sees
        // equal Ids, so a single assignment notifies at most once.
        if(value == null && m_background != null)
        {
          m_background = value;
          OnPropertyChanged(nameof(BackgroundEnvironment));
        }
        if (value != null && m_background == null)
        {
          m_background = value;
          OnPropertyChanged(nameof(BackgroundEnvironment));
        }

        if (value != null && m_background != null && value.Id != m_background.Id)
        {
          m_background = value;
          OnPropertyChanged(nameof(BackgroundEnvironment));
        }
      }
    }

    public RenderEnvironment ReflectionEnvironment
    {
      get => m_reflection;
      set
      {
        // Same change rule as BackgroundEnvironment: a null transition or a different Id counts as
        // a change.
        if (value == null && m_reflection != null)
        {
          m_reflection = value;
          OnPropertyChanged(nameof(ReflectionEnvironment));
        }
        if (value != null && m_reflection == null)
        {
          m_reflection = value;
          OnPropertyChanged(nameof(ReflectionEnvironment));
        }
        if (value != null && m_reflection != null && value.Id != m_reflection.Id)
        {
          m_reflection = value;
          OnPropertyChanged(nameof(ReflectionEnvironment));
        }
      }
    }
    #endregion

    internal RhRdkUiModalities Mode { get; set; }

    #region Write Data
    public void WriteGroundPlaneData(GroundPlaneData data)
    {
      // All ground-plane fields are copied inside one undo record and committed once. Nothing is
      // committed if the writer is unavailable.
      using (NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings ground plane change", 2125)))
      {
        var gpw = GroundPlaneWriter;
        if (gpw == null)
          return;

        gpw.Enabled = data.On;
        gpw.ShowUnderside = data.ShowUnderside;
        gpw.Altitude = data.Altitude;
        gpw.MaterialInstanceId = data.UuidInstance;
        gpw.TextureOffset = data.VecTextureOffset;
        gpw.TextureSize = data.VecTextureSize;
        gpw.TextureRotation = data.TextureRotation;
        gpw.TextureOffsetLocked = data.OffsetLocked;
        gpw.TextureSizeLocked = data.RepeatLocked;
        gpw.AutoAltitude = data.AutoAltitude;
        gpw.ShadowOnly = data.ShadowOnly;
        Commit(ProviderIds.GroundPlane);
      }
    }

    public void WriteSunData(SunData data)
    {
      // Every sun field goes into one undo record. The date and time are set as local time before
      // the single Commit.
      using (NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings sun change", 2126)))
      {
        var sun_writer = SunWriter;
        sun_writer.North = data.North;
        sun_writer.Intensity = data.Intensity;
        sun_writer.Enabled = data.SunOn;
        sun_writer.TimeZone = data.TimeZone;
        sun_writer.DaylightSavingOn = data.DaylightSavingOn;
        sun_writer.DaylightSavingMinutes = data.DaylightSavingMins;
        sun_writer.Azimuth = data.Azimuth;
        sun_writer.Altitude = data.Altitude;
        sun_writer.Latitude = data.Latitude;
        sun_writer.Longitude = data.Longitude;
        sun_writer.SetDateTime(data.DateTime, DateTimeKind.Local);
        sun_writer.ManualControlOn = data.ManualControlOn;
        Commit(ProviderIds.Sun);
      }
    }
    #endregion

    #region Ctors
    public RdkRenderingViewModel(uint doc_serial)
    {
      // Both constructors start in RenderDocumentProperties mode and hook the control and hidden
      // events. Hooking clears m_model_to_viewmodel_update, so later UI edits are written back.
      m_doc_serial = doc_serial;
      m_resolution_list = new List<string>();
      Mode = RhRdkUiModalities.RenderDocumentProperties;
      RegisterControlEvents();
      RegisterHiddenEvents();
    }

    public RdkRenderingViewModel()
    {
      // Leaves m_doc_serial at 0. The native view lists then query with serial 0, and the
      // reflection-override redraw is skipped.
      m_resolution_list = new List<string>();
      Mode = RhRdkUiModalities.RenderDocumentProperties;
      RegisterControlEvents();
      RegisterHiddenEvents();
    }

    public void HookListeners()
    {
      // Re-hooks only the control events (data changes and view modification). Because of m_hook,
      // calling it twice subscribes once.
      RegisterControlEvents();
    }

    public void UnHookListeners()
    {
      // Unhooking also sets m_model_to_viewmodel_update, so from then on property changes only
      // notify the UI and write nothing back.
      UnRegisterControlEvents();
    }
    #endregion

    #region Control Events Listeners

    private void OnViewportSizeChanged(object sender, EventArgs e)
    {
      // Only the viewport-resolution entry (index 0) depends on the view's size, so no other
      // selection needs a refresh.
      if (SelectedResolution != 0)
        return;

      var settings = RhinoSettingsDocReader;
      if (settings == null)
        return;

      var viewInfo = settings.RenderingView();
      if (viewInfo == null || viewInfo.Viewport == null)
        return;

      // The rendering view's screen port gives the pixel size that is shown in entry 0.
      Size viewport_size = viewInfo.Viewport.ScreenPort.Size;
      if (m_viewport_size != viewport_size)
      {
        //Update viewport_size that is the last cached value.
        m_viewport_size = new Size(viewport_size.Width, viewport_size.Height);

        //Fix the combo item text
        ResolutionList.RemoveAt(0);
        // Entry 0 is rebuilt as, for example, "Viewport 1200 x 800 [3:2]". The list must already
        // hold at least one entry for RemoveAt(0) to succeed.
        String item_0_str = RenderSourceString() + " " + FullResolutionString(viewport_size);
        ResolutionList.Insert(0, item_0_str);
        OnPropertyChanged(nameof(ResolutionList));
      }
    }

    // Handling and notifying of changes in the settings.
    private void OnHiddenChanged(object sender, EventInfoArgs args)
    {
    }

    private void OnDataChanged(object sender, EventInfoArgs args)
    {
      // Refreshes only for the listed providers or NullGuid. Changes from the other required
      // providers, such as dithering or linear workflow, do not trigger DisplayData here.
      if (args.DataType == ProviderIds.RhinoSettings
        || args.DataType == ProviderIds.Sun
        || args.DataType == ProviderIds.CurrentEnvironment
        || args.DataType == ProviderIds.Skylight
        || args.DataType == ProviderIds.GroundPlane
        || args.DataType == ProviderIds.NullGuid
        || args.DataType == ProviderIds.ContentSelection
        || args.DataType == ProviderIds.RenderChannels)
      {
        // RhinoApp.InvokeRequired is true off the UI thread. Such notifications are dropped
        // instead of being marshalled, and the next notification on the UI thread refreshes
        // everything.
        if (RhinoApp.InvokeRequired == false)
        {
          DisplayData();
        }
      }
    }

    internal RenderEnvironment GetSkylightEnvironment(CurrentEnvironmentImpl cei)
    {
      IntPtr const_cei_ptr = cei.CppPointer;

      // Queries the native current environment for its skylighting environment. The cast yields
      // null if the content is not a RenderEnvironment.
      return RenderContent.FromPointer(UnsafeNativeMethods.IRhRdkCurrentEnvironment_GetSkylightingEnv(const_cei_ptr)) as RenderEnvironment;
    }

    internal RenderEnvironment GetBackgroundEnvironment(CurrentEnvironmentImpl cei)
    {
      IntPtr const_cei_ptr = cei.CppPointer;

      // Same as GetSkylightEnvironment, but for the 360 backdrop environment.
      return RenderContent.FromPointer(UnsafeNativeMethods.IRhRdkCurrentEnvironment_Get360BackdropEnv(const_cei_ptr)) as RenderEnvironment;
    }

    public void DisplayData()
    {
      // Unhooking sets m_model_to_viewmodel_update, so every setter below only raises
      // PropertyChanged and writes nothing. It also stops commits made during the refresh from
      // re-entering through OnDataChanged.
      InternalUnRegisterAllControlEvents();

      bool needs_to_update_named_view_combo = false;
      bool needs_to_update_snapshot_combo = false;

      try
      {
        var settings = RhinoSettingsDocReader;

        if (settings == null)
        {
          // The finally block still runs on this return and re-hooks the hidden events as well.
          // m_hook turns its second control-event registration into a no-op.
          RegisterControlEvents();
          return;
        }

        // This list is handed to PopulateResolutionDropDown, which becomes its owner and appends
        // the built-in and user sizes to it.
        List<Size> sizeCustom = settings.GetCustomRenderSizes();

        var render_settings = settings.GetRenderSettings();

        if (render_settings == null)
        {
          RegisterControlEvents();
          return;
        }

        ICurrentEnvironment curEnvReader = CurrentEnvironmentReader;
        if (curEnvReader != null)
        {
          BackgroundEnvironment = curEnvReader.ForBackground;
          ReflectionEnvironment = curEnvReader.ForReflectionAndRefraction;
        }

        // Read after the environments are assigned, because GetAzimuth looks up the texture of
        // ReflectionEnvironment.
        Azimuth = GetAzimuth();

        RenderSource = render_settings.RenderSource;
        NamedView = render_settings.NamedView;
        Snapshot = render_settings.Snapshot;
        SpecificViewport = render_settings.SpecificViewport;

        string[] new_named_view_list = null;
        // The first refresh seeds the cache, so it never flags a change. Later refreshes compare
        // the lengths and then each entry in order, and any difference causes a NamedView
        // notification in finally.
        if (m_named_views_list == null)
          m_named_views_list = NamedViewList.ToArray();

        new_named_view_list = NamedViewList.ToArray();

        if (new_named_view_list.Length != m_named_views_list.Length)
          needs_to_update_named_view_combo = true;
        else
        {
          for (int i = 0; i < m_named_views_list.Length; i++)
          {
            if (!m_named_views_list[i].Equals(new_named_view_list[i]))
            {
              needs_to_update_named_view_combo = true;
              break;
            }
          }
        }

        string[] new_snapshots_list = null;
        // The same cache-and-compare rule as for named views, applied to snapshots.
        if (m_snapshots_list == null)
          m_snapshots_list = SnapshotList.ToArray();

        new_snapshots_list = SnapshotList.ToArray();

        if (new_snapshots_list.Length != m_snapshots_list.Length)
          needs_to_update_snapshot_combo = true;
        else
        {
          for (int i = 0; i < m_snapshots_list.Length; i++)
          {
            if (!m_snapshots_list[i].Equals(new_snapshots_list[i]))
            {
              needs_to_update_snapshot_combo = true;
              break;
            }
          }
        }

      AntialiasLevel = (int)render_settings.AntialiasLevel;

      m_dpi = render_settings.ImageDpi;

      //If m_dpi is different from 72dpi write it back to the Rhino document
      if (m_dpi != 72)
      {
        // The value read is written back through the settings writer and committed. Events are
        // unhooked at this point, so the commit does not trigger another DisplayData.
        var settings_writer = RhinoSettingsDocWriter;
        var settings_writer_render_settings = settings_writer.GetRenderSettings();
        settings_writer_render_settings.ImageDpi = m_dpi;
        settings_writer.SetRenderSettings(settings_writer_render_settings);
        Commit(ProviderIds.RhinoSettings);
      }
      //Get the viewport size - To be used in Viewport Resolution
      Rectangle rect = new Rectangle();
      // The rectangle stays empty when there is no rendering view, and combo entry 0 then reads 0
      // x 0.
      var view_info = settings.RenderingView();
      if (view_info != null && view_info.Viewport != null)
        rect = view_info.Viewport.ScreenPort;

      // Cached so that OnViewportSizeChanged can tell whether the view really changed size.
      m_viewport_size = new Size(rect.Size.Width, rect.Size.Height);

      //Populate the custom sizes combo box
      PopulateResolutionDropDown(sizeCustom, settings, render_settings, rect);

      //Resize if necessary
      if (render_settings.UseViewportSize || settings.CustomImageSizeIsPreset)
        SetWidthAndHeightFromSelectedResolution();

      RenderPoints = render_settings.RenderPoints;
      RenderCurves = render_settings.RenderCurves;
      RenderIsoparams = render_settings.RenderIsoparams;
      RenderAnnotations = render_settings.RenderAnnotations;

      // Once the LinearWorkflowReader has been fetched, its values are read into the gamma and
      // linear-workflow fields.
      PostProcessGamma = LinearWorkflowReader.PostProcessGamma;
      PostProcessGammaOn = LinearWorkflowReader.PostProcessGammaOn;

      LinearWorkflow = LinearWorkflowReader.PreProcessTextures;

      DitheringMethod = (int)DitheringReader.Method;
      DitheringOn = DitheringReader.Enabled;

      var background_style = render_settings.BackgroundStyle;

      // Each flag compares against the one stored style, so a style outside these four leaves all
      // of them false.
      SolidColorOn = background_style == Rhino.Display.BackgroundStyle.SolidColor;
      GradientOn = background_style == Rhino.Display.BackgroundStyle.Gradient;
      BackgroundEnvOn = background_style == Rhino.Display.BackgroundStyle.Environment;
      WallpaperOn = background_style == Rhino.Display.BackgroundStyle.WallpaperImage;

      StretchToFit = render_settings.ScaleBackgroundToFit;
      TransparentBackground = render_settings.TransparentBackground;

      GroundPlaneOn = GroundPlaneReader.Enabled;
      MaterialInstanceId = GroundPlaneReader.MaterialInstanceId;
      ShadowOnly = GroundPlaneReader.ShadowOnly;

      // The concrete implementation is needed for the per-usage On query here and for the native
      // environment lookups further down.
      var cei = (CurrentEnvironmentImpl)CurrentEnvironmentReader;
      ReflectionEnvOverride = cei.On(RenderSettings.EnvironmentUsage.Reflection);

      SunOn = SunReader.Enabled;
      SkylightOn = SkyLightReader.Enabled;

      SkylightingEnvOverride = render_settings.RenderEnvironmentOverride(RenderSettings.EnvironmentUsage.Skylighting);

      UseHiddenLights = render_settings.UseHiddenLights;

      // Rule: when the background is an environment, intensity is editable; otherwise it follows
      // the skylighting override. It is cleared below when no environment or no first child is
      // found. Example: Gradient with the override off gives false.
      if (background_style != Rhino.Display.BackgroundStyle.Environment)
      {
        IntensityEnabled = SkylightingEnvOverride;
      }
      else
      {
        IntensityEnabled = true;
      }

      if (cei != null)
      {
        RenderEnvironment re = null;
        // The skylighting override takes priority. The backdrop environment is only used when the
        // background style itself is Environment.
        if (SkylightingEnvOverride)
        {
          re = GetSkylightEnvironment(cei);
        }
        else if (background_style == Rhino.Display.BackgroundStyle.Environment)
        {
          re = GetBackgroundEnvironment(cei);
        }

        if( re != null )
        {
          RenderContent cur_child = re.FirstChild;

          if (cur_child != null)
          {
            // Is FirstChild a physical sky?
            object value = cur_child.GetParameter("intensity");
            // The parameters are probed in order: "intensity", then "multiplier", then
            // "rdk-texture-adjust-multiplier", and the first one present is used. If none is
            // present, Intensity keeps its earlier value and IntensityEnabled is left as already
            // set.
            if (value != null)
            {
              Intensity = Convert.ToDouble(value);
            }
            else
            {
              // Is FirstChild a Environment Bitmap?
              value = cur_child.GetParameter("multiplier");
              if (value != null)
              {
                Intensity = Convert.ToDouble(value);
              }
              else
              {
                value = cur_child.GetParameter("rdk-texture-adjust-multiplier");
                if (value != null)
                {
                  Intensity = Convert.ToDouble(value);
                }
              }
            }
          }
          else
          {
            IntensityEnabled = false;
          }
        }
        else
        {
          IntensityEnabled = false;
        }
      }    
      else
      {
        IntensityEnabled = false;
      }

      // RenderChannelsReader supplies the mode and the custom list. The custom list setter stores
      // a sorted copy, so a reordered list from the reader raises nothing.
      RenderChannelsMode = RenderChannelsReader.Mode;
      RenderChannelsCustomList = RenderChannelsReader.CustomList;

      }
      catch (Exception)
      {
      }
      finally
      {
        // Any exception ends the refresh at the step where it occurred, and fields not yet reached
        // keep their earlier values. This block still runs, raising the combo notifications before
        // re-hooking so that they are not written back.
        if (needs_to_update_named_view_combo)
        {
          OnPropertyChanged(nameof(NamedView));
        }
        if (needs_to_update_snapshot_combo)
        {
          OnPropertyChanged(nameof(Snapshot));
        }

        // Re-hooking clears m_model_to_viewmodel_update, which makes later UI edits write to the
        // document again.
        InternalRegisterAllControlEvents();
      }
    }

    private void RegisterHiddenEvents()
    {
      // Subscribes the empty hidden-change handler once, guarded by m_hidden_hook.
      if (!m_hidden_hook)
      {
        DataChanged += OnHiddenChanged;
        m_hidden_hook = true;
      }
    }

    public void UnRegisterHiddenEvents()
    {
      if (m_hidden_hook)
      {
        // Public so that the hidden handler can be removed on its own. The control events are
        // unaffected.
        DataChanged -= OnHiddenChanged;
        m_hidden_hook = false;
      }
    }

    private void InternalRegisterAllControlEvents()
    {
      // Pairs with InternalUnRegisterAllControlEvents around document writes and refreshes. Only
      // the control half changes m_model_to_viewmodel_update.
      RegisterControlEvents();
      RegisterHiddenEvents();
    }

    private void InternalUnRegisterAllControlEvents()
    {
      UnRegisterControlEvents();
      UnRegisterHiddenEvents();
    }

    private void RegisterControlEvents()
    {
      if (!m_hook)
      {
        // RhinoView.Modified is a static event, so it keeps this instance referenced until
        // UnRegisterControlEvents removes the handler.
        DataChanged += OnDataChanged;
        Rhino.Display.RhinoView.Modified += OnViewportSizeChanged;
        m_model_to_viewmodel_update = false;
        m_hook = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_hook)
      {
        // Setting the flag here is what suppresses write-back while events are unhooked, both
        // during DisplayData and during the writes inside OnPropertyChanged.
        DataChanged -= OnDataChanged;
        Rhino.Display.RhinoView.Modified -= OnViewportSizeChanged;
        m_model_to_viewmodel_update = true;
        m_hook = false;
      }
    }
    #endregion

    #region Private Methods - Helpers

    private void UpdateCustomSize()
    {
      // Example: 8 x 4.5 inches at 72 dpi rounds to 576 x 324 pixels. Assigning through CustomSize
      // means the document and combo entry 1 are updated only if that size changed.
      Pixels p = UnitsToPixels(m_width, m_height);
      CustomSize = new Size((int)p.Width, (int)p.Height);
    }

    // FUNCTION: UpdateCustomComboItemText()
    // Update "Custom" text in Custom resolution item of combo.
    private void UpdateCustomComboItemText()
    {
      //Custom text to become 
      ResolutionList.RemoveAt(1);
      // Entry 1 is replaced in place. The list must hold at least two entries, and the explicit
      // notification is needed because the ResolutionList setter compares references only.
      string item_1_str = FullCustomResolutionString();
      ResolutionList.Insert(1, item_1_str);
      OnPropertyChanged(nameof(ResolutionList));
    }

    //Adjusts height to keep the viewport aspect ratio after a width change.
    private void HandleAspectLock_Width()
    {
      // Uses the active viewport's aspect, not the custom size's. Example: a 1600 x 900 viewport
      // gives 1.7778, so a width of 8 sets the height to 4.5. Writing m_height keeps the Height
      // setter from running again.
      if (AspectLock && IsCustomResolutionSelected())
      {
        var aspect = ActiveViewportAspectRatio();
        if (aspect > 0)
        {
          //Adjust height only when aspect > 0
          m_height = m_width / aspect; //Update internal value
          OnPropertyChanged(nameof(Height));
        }
      }
    }

    private void HandleAspectLock_Height()
    {
      // Example: a 1600 x 900 viewport and a height of 4.5 give a width of 8. A zero aspect, from
      // a view with no height, leaves the width unchanged.
      if (AspectLock && IsCustomResolutionSelected())
      {
        var aspect = ActiveViewportAspectRatio();
        if (aspect > 0)
        {
          //Adjust width only when aspect > 0
          m_width = m_height * aspect;//Update internal value
          OnPropertyChanged(nameof(Width));
        }
      }
    }

    private bool IsCustomResolutionSelected()
    {
      // Index 1 is the custom entry of the combo, where entry 0 is the viewport and entries from 2
      // on are presets.
      return (1 == SelectedResolution);
    }

    private double ActiveViewportAspectRatio()
    {
      // Returns 0 when the view has no height, and both aspect-lock handlers treat 0 as "do
      // nothing".
      var size = ActiveViewportResolution();
      if (size.Height == 0.0)
        return 0.0;

      return (double)size.Width / (double)size.Height;
    }

    private Size ActiveViewportResolution()
    {
      // Pixel size of the rendering view's screen port, or 0 x 0 when the settings reader or the
      // view is unavailable.
      var settings = RhinoSettingsDocReader;
      if (settings == null)
        return new Size(0, 0);

      Rectangle rect = new Rectangle();
      var view_info = settings.RenderingView();
      if (view_info != null && view_info.Viewport != null)
        rect = view_info.Viewport.ScreenPort;

      return new Size(rect.Width, rect.Height);
    }

    //NOTE: The viewport size is not cached here since it could possibly change.
    private Size ResolutionFromComboIndex(int index)
    {
      // Maps a combo index to pixels. Example: index 4 gives m_fixed_custom[2]. An index outside
      // the presets, including negative ones, yields 0 x 0, which
      // SetWidthAndHeightFromSelectedResolution ignores.
      Size size = new Size(0, 0);
      if (index == 0) // Viewport resolution
        size = ActiveViewportResolution();
      else if (1 == index) // Custom resolution
        size = m_sizeCustom;
      else
      {
        index -= 2;
        if (index >= 0 && index < m_fixed_custom.Count())
          size = m_fixed_custom[index];
      }

      return size;
    }

    private static double AspectRatio(Size size)
    {
      // Same guard as ActiveViewportAspectRatio: a zero height gives 0 instead of dividing by
      // zero.
      if (size.Height == 0.0)
        return 0.0;

      return (double)size.Width / (double)size.Height;
    }

    private static string AspectString(double aspect)
    {
      String str;
      // Named ratios are matched at 4-digit precision and wrapped in brackets. Example: 1920 x
      // 1080 gives "[16:9]", while 1000 x 300 matches none and gives "[3.33:1]".
      if (aspect.Equals4DigitPrecision(1.0)) //1:1 - 1
        str = "1:1";
      else if (aspect.Equals4DigitPrecision(4.0 / 3.0)) //4:3 - 1.3333
        str = "4:3";
      else if (aspect.Equals4DigitPrecision(5.0 / 3.0)) //5:3 - 1.6666
        str = "5:3";
      else if (aspect.Equals4DigitPrecision(1.25)) //5:4 - 1.25
        str = "5:4";
      else if (aspect.Equals4DigitPrecision(1.5)) //3:2 - 1.5
        str = "3:2";
      else if (aspect.Equals4DigitPrecision(2.2)) //11:5 - Cinema - 2.2
        str = "11:5";
      else if (aspect.Equals4DigitPrecision(16.0 / 9.0)) //16:9 - HD - 1.7777
        str = "16:9";
      else if (aspect.Equals4DigitPrecision(1.6)) //16:10 - 1.6
        str = "16:10";
      else if (aspect.Equals4DigitPrecision(7.0 / 3.0)) //21:9 - Cinema - 2.33333333
        str = "21:9";
      else if (aspect.Equals4DigitPrecision(2.1)) //21:10 - Cinema - 2.1
        str = "21:10";
      else
      {
        str = string.Format("{0:0.00}", aspect);
        str = $"{str }:1"; // standard aspect ratios are indicated with a similar ":1" notation e.g. 1:1, 1.5:1, 2.2:1
      }
      
      str = $"[{str}]" ;
      return str;
    }

    private static string SmartAspectString(Size size)
    {
      // Adds a localized label only for the exact pixel sizes listed. Example: 1920 x 1080 gives
      // "[16:9] Full HD", and 1921 x 1080 gets only its ratio.
      double aspect = AspectRatio(size);
      string ar_str = AspectString(aspect);
      if (size.Width == 640 && size.Height == 480)
        ar_str += " " + Rhino.UI.Localization.LocalizeString("SD", 1903);
      else if (size.Width == 1280 && size.Height == 720)
        ar_str += " " + Rhino.UI.Localization.LocalizeString("HD", 1904);
      else if (size.Width == 1920 && size.Height == 1080)
        ar_str += " " + Rhino.UI.Localization.LocalizeString("Full HD", 1905);
      else if (size.Width == 2560 && size.Height == 1440)
        ar_str += " " + Rhino.UI.Localization.LocalizeString("QHD", 1906);
      else if (size.Width == 2048 && size.Height == 1080)
        ar_str += " " + Rhino.UI.Localization.LocalizeString("2K", 1907);
      else if (size.Width == 3840 && size.Height == 2160)
        ar_str += " " + Rhino.UI.Localization.LocalizeString("4K", 1908);
      else if (size.Width == 7680 && size.Height == 4320)
        ar_str += " " + Rhino.UI.Localization.LocalizeString("8K", 1909);

      return ar_str;
    }

    private static string FullResolutionString(Size size, bool includeParentheses = false)
    {
      // Example: "1920 x 1080 [16:9] Full HD", or "(1920 x 1080) [16:9] Full HD" when parentheses
      // are requested.
      string res_string = size.Width.ToString() + " x " + size.Height.ToString();
      if (includeParentheses)
        res_string = "(" + res_string + ")";

      return res_string + " " + SmartAspectString(size);
    }

    private string FullCustomResolutionString()
    {
      // Example: an 800 x 600 custom size gives "Custom (800 x 600) [4:3]", with "Custom"
      // localized.
      string custom_str = Rhino.UI.Localization.LocalizeString("Custom", 1431);
      return custom_str + " " + FullResolutionString(m_sizeCustom, true);
    }

    private string RenderSourceString()
    {
      // Any RenderingSources value that is not listed falls back to the same "Viewport" label used
      // for the active viewport.
      switch (RenderSource)
      {
        case RenderSettings.RenderingSources.ActiveViewport:
          return Rhino.UI.Localization.LocalizeString("Viewport", 1077);
        case RenderSettings.RenderingSources.SpecificViewport:
          return Rhino.UI.Localization.LocalizeString("Viewport", 1078);
        case RenderSettings.RenderingSources.SnapShot:
          return Rhino.UI.Localization.LocalizeString("SnapShot", 1079);
        case RenderSettings.RenderingSources.NamedView:
          return Rhino.UI.Localization.LocalizeString("NamedView", 1080);
      }

      return Rhino.UI.Localization.LocalizeString("Viewport", 1077);
    }

    // == PLUGIN ID ======================================================
    // {16592D58-4A2F-401D-BF5E-3B87741C1B1B}
    private static readonly Guid RdkCorePlugInId = new Guid(0x16592D58, 0x4A2F, 0x401D, 0xBF, 0x5E, 0x3B, 0x87, 0x74, 0x1C, 0x1B, 0x1B);

    private static PersistentSettings RdkSettingsNode()
    {
      // Returns null when the plug-in's settings cannot be found. Callers skip their settings work
      // in that case.
      try
      {
        return PersistentSettings.FromPlugInId(RdkCorePlugInId);
      }
      catch (Exception)
      {
        // This can happen if the plug-in is currently being unloaded and we
        // are unable to locate it by its ID.
        return null;
      }
    }

    internal static void RegisterCustomRenderSizesSetting()
    {
      // Reads the key with an empty default and discards the result, so the call does nothing when
      // the settings node is null.
      RdkSettingsNode()?.GetStringList(CustomRenderSizesSettingKey, new string[0]);
    }

    // Custom render sizes are read from a string list in the RDK plug-in settings.
    // Empty entries and entries starting with a semicolon or "//" are ignored. All
    // other entries must contain exactly two whole numbers separated by space, comma,
    // dash, tab, x, or X. Width must be a positive whole number and height must be
    // zero or a positive whole number.
    private static List<Size> GetUserCustomRenderSizes()
    {
      // Always returns a list, which is empty when the node or key is unavailable. Entries that
      // fail to parse are skipped without raising an error.
      var result = new List<Size>();
      var settings = RdkSettingsNode();
      if (settings is null)
      {
        return result;
      }

      if (!settings.TryGetStringList(CustomRenderSizesSettingKey, out var entries) ||
        entries is null)
      {
        return result;
      }

      foreach (string entry in entries)
      {
        if (TryParseRenderSize(entry, out var size))
        {
          result.Add(size);
        }
      }

      return result;
    }

    // Parses one entry such as "1280x720", "640 480", "1600, 1200", or similar.
    private static bool TryParseRenderSize(string entry, out Size size)
    {
      // Example: "1280x720" splits on 'x' into 1280 and 720 and is accepted. "800x600x2" yields
      // three parts and is rejected. "0 480" fails the width rule, and "1280 0" is accepted.
      size = Size.Empty;

      if (string.IsNullOrWhiteSpace(entry))
      {
        return false;
      }

      string trimmed = entry.Trim();
      if (trimmed.StartsWith(";") || trimmed.StartsWith("//"))
      {
        return false;
      }

      string[] parts = trimmed.Split(new char[] { ' ', ',', '-', '\t', 'x', 'X' }, StringSplitOptions.RemoveEmptyEntries);
      if (parts.Length != 2)
      {
        return false;
      }

      if (!int.TryParse(parts[0], out int width) ||
        !int.TryParse(parts[1], out int height))
      {
        return false;
      }

      if (width < 1 || height < 0)
      {
        return false;
      }

      size = new Size(width, height);
      return true;
    }

    private void PopulateResolutionDropDown(List<Size> customRenderSizes, RhinoSettings settings, RenderSettings renderSettings, Rectangle rect)
    {
      // Sizes in the combo come in this order: the document's own custom sizes, then the built-in
      // list, then user sizes not already present. The list passed in is aliased as m_fixed_custom
      // and extended in place, so it must not be shared elsewhere.
      m_resolution_list.Clear();

      // Entry 0 describes the current viewport size, labelled with the render source.
      List<string> temp = new List<string> { RenderSourceString() + " " + FullResolutionString(rect.Size) };

      //FIXED CUSTOM SIZES
      m_fixed_custom = customRenderSizes;

      // Built-in presets. Only the user sizes below are de-duplicated, so a document size equal to
      // a built-in one appears twice.
      m_fixed_custom.Add(new Size(852, 480));
      m_fixed_custom.Add(new Size(1280, 960));
      m_fixed_custom.Add(new Size(1280, 720));
      m_fixed_custom.Add(new Size(1366, 768));
      m_fixed_custom.Add(new Size(1600, 1200));
      m_fixed_custom.Add(new Size(1920, 1080));
      m_fixed_custom.Add(new Size(2048, 1080));
      m_fixed_custom.Add(new Size(2048, 1536));
      m_fixed_custom.Add(new Size(2560, 1440));
      m_fixed_custom.Add(new Size(2560, 1920));
      m_fixed_custom.Add(new Size(3200, 2400));
      m_fixed_custom.Add(new Size(3840, 2160));

      var userCustomSizes = GetUserCustomRenderSizes();
      foreach (var userSize in userCustomSizes)
      {
        if (!m_fixed_custom.Contains(userSize))
        {
          m_fixed_custom.Add(userSize);
        }
      }

      // Update m_sizeCustom
      m_sizeCustom.Width = renderSettings.ImageSize.Width;
      m_sizeCustom.Height = renderSettings.ImageSize.Height;

      // m_sizeCustom was assigned field by field just above, bypassing the CustomSize setter. No
      // write-back and no in-place edit of the old list can happen here.
      string custom_str = FullCustomResolutionString();
      temp.Add(custom_str);

      //Combobox list index pointing to current size
      int currentSelectionIndex = !renderSettings.UseViewportSize ? 1 : 0;

      // A preset index is chosen only when the stored size is flagged as a preset and the viewport
      // size is not in use. If the size occurs more than once, the last match wins. Example: a
      // preset 1920 x 1080 selects the index of its entry plus 2.
      bool irs_custom_is_preset = settings.CustomImageSizeIsPreset && !renderSettings.UseViewportSize;

      //This combo list has two extra elements at the begining.
      //That's why index to be used is 2 + i instead of just i.
      for (int i = 0; i < m_fixed_custom.Count; ++i)
      {
        Size size = m_fixed_custom[i];
        string preset_size_str = FullResolutionString(size);

        temp.Add(preset_size_str);
        if (irs_custom_is_preset && size.Width == m_sizeCustom.Width && size.Height == m_sizeCustom.Height)
          currentSelectionIndex = i + 2;
      }

      // Assigning a new list raises its change. A changed selection then re-derives Width and
      // Height. The last call makes sure the UI re-reads the list even when the reference did not
      // change.
      ResolutionList = temp;
      SelectedResolution = currentSelectionIndex;
      OnPropertyChanged(nameof(ResolutionList));
    }

    private void SetWidthAndHeightFromSelectedResolution()
    {
      int current_index = SelectedResolution;
      if (current_index < 0)
        return;

      //Used to set Width and Height
      Size size = ResolutionFromComboIndex(current_index);
      // Skipped when either dimension is 0, for example when there is no view or the custom height
      // is 0. Width and Height are set one after the other through their setters, so the aspect
      // lock and CustomSize run at each step.
      if (size.Width != 0 && size.Height != 0)
      {
        Pixels p = PixelsToUnits(size.Width, size.Height);

        Width = p.Width;
        Height = p.Height;
      }
    }
    
    #endregion

    #region Render Setting Value conversion methods

    private Pixels PixelsToUnits(double width, double height)
    {
      // Units not listed keep a factor of 1, so pixel values pass through unchanged. Example: 1920
      // pixels at 300 dpi in centimeters gives 1920 * 2.54 / 300 = 16.256.
      double factor = 1.0;
      Pixels p = new Pixels();
      Pixels converted = new Pixels();

      p.Width = width;
      p.Height = height;

      //In case any user input invalid dpi value
      if (m_dpi == 0.0)
      {
        return converted;
      }

      //Sync unit system
      switch (m_unitSystem)
      {
        case ResolutionUnitSystem.Inches:
          factor = 1.0 / m_dpi;
          break;
        case ResolutionUnitSystem.Centimeters:
          factor = 2.54 / m_dpi;
          break;
        case ResolutionUnitSystem.Millimeters:
          factor = 25.4 / m_dpi;
          break;
      }

      converted.Width = p.Width * factor;
      converted.Height = p.Height * factor;

      return converted;
    }

    private Pixels UnitsToPixels(double width, double height)
    {
      // Adding 0.5 before the truncating cast rounds non-negative values to the nearest pixel.
      // Example: 16.256 cm at 300 dpi gives 1920. With m_dpi at 0, physical units map to 0 pixels.
      double factor = 1.0;
      Pixels p = new Pixels();
      Pixels converted = new Pixels();

      p.Width = width;
      p.Height = height;

      //Sync unit system
      switch (m_unitSystem)
      {
        case ResolutionUnitSystem.Inches:
          factor = m_dpi;
          break;
        case ResolutionUnitSystem.Centimeters:
          factor = m_dpi / 2.54;
          break;
        case ResolutionUnitSystem.Millimeters:
          factor = m_dpi / 25.4;
          break;
      }

      converted.Width = (int)(p.Width * factor + 0.5);
      converted.Height = (int)(p.Height * factor + 0.5);

      return converted;
    }
    #endregion

    #region Set Environment
    public void SetAzimuth(double azimuth)
    {
      // Looks up the reflection environment's "texture" child by Id through the writable content
      // lookup and sets its "azimuth" parameter. The commit runs even when no texture was found.
      var reflection = ReflectionEnvironment;
      var rcl = RenderContentLookupWriter;

      if (reflection != null)
      {
        RenderContent texture = reflection.FindChild("texture");
        if (texture != null)
        {
          RenderContent tex_upd = rcl.LookUpContent(texture.Id);
          tex_upd.SetParameter("azimuth", azimuth);
        }
      }

      Commit(ProviderIds.ContentLookup);
    }

    public double GetAzimuth()
    {
      // Returns 0.0 when there is no reflection environment, no "texture" child, or no "azimuth"
      // parameter on it.
      var reflection = ReflectionEnvironment;
      object azimuth = null;

      var rcl = RenderContentLookupReader;

      if (reflection != null)
      {
        RenderContent texture = reflection.FindChild("texture");
        if (texture != null)
        {
          RenderContent tex_upd = rcl.LookUpContent(texture.Id);
          azimuth = tex_upd.GetParameter("azimuth");
        }
      }

      if (azimuth != null)
        return Convert.ToDouble(azimuth);

      return 0.0;
    }

    public void SetGroundPlaneMaterial(RenderContent content)
    {
      // A null content clears the material to Guid.Empty. No undo record is opened when the id
      // does not change, and the MaterialInstanceId field is left for the next DisplayData to
      // refresh.
      Guid new_mat = Guid.Empty;
      Guid current_mat = GroundPlaneReader?.MaterialInstanceId ?? Guid.Empty;
      if (content != null)
        new_mat = content.Id;

      if (new_mat != current_mat)
      {
        using (NewUndoHelper(Rhino.UI.Localization.LocalizeString("Ground Plane material changed", 2127)))
        {
          var gpw = GroundPlaneWriter;
          if (gpw != null)
          {
            gpw.MaterialInstanceId = new_mat;
            Commit(ProviderIds.GroundPlane);
          }
        }
      }
    }
    #endregion

    #region INotifyPropertyChanged members
    private void OnHiddenChanged([CallerMemberName] string memberName = null)
    {
      // CallerMemberName supplies the calling member's name when no explicit name is passed.
      HiddenChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    //////////////// - EXTREMELY IMPORTANT PLS READ THIS -  //////////////////////
    // Name of memberName MUST MATCH NAME OF THE SOURCE PROPERTY/FIELD.
    // e.g.
    // int m_leftButton;
    //
    // This is WRONG:
    // public int PlayerLeftButton
    // {
    //   get {return m_leftButton; }
    //   set
    //   {
    //     m_leftButton = value;
    //     OnPropertyChanged(nameof(m_leftButton)); //"m_leftButton" IS USED IN THIS PROPERTY/FIELD. IT'S THE SAME NAME.
    //   }
    // }
    // This is CORRECT:
    // public int PlayerLeftButton
    // {
    //   get {return m_leftButton; }
    //   set
    //   {
    //     m_leftButton = value;
    //     OnPropertyChanged(nameof(PlayerLeftButton)); //"PlayerLeftButton" IS USED HERE. IT'S THE SAME NAME.
    //   }
    // }
    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      // The UI is always notified. Write-back then stops while a model-to-viewmodel refresh is in
      // progress, and it also stops for properties with no case below. "using (null)" is legal in
      // C# and simply skips the undo record outside RenderDocumentProperties mode.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));

      if (m_model_to_viewmodel_update) return;

      bool undo_on = (Mode == RhRdkUiModalities.RenderDocumentProperties);

      switch (memberName)
      {
        case nameof(AntialiasLevel):
          // The pattern used by every RhinoSettings case: read a copy of the render settings,
          // change one field, then store it with events unhooked so the resulting notification
          // cannot re-enter DisplayData. Re-hooking also clears the suppression flag. An early
          // return still disposes the undo helper.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings antialias level change", 2128)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.AntialiasLevel = (AntialiasLevel)m_antialiaslevel;

            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(SelectedResolution):
        case nameof(CustomSize):
          // Example: selection 0 stores the viewport size with UseViewportSize on. Selection 1
          // stores CustomSize. Selection 5 stores m_fixed_custom[3] and marks it as a preset.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings resolution change", 2129)) : null)
          {
            int new_selection = SelectedResolution;
            bool inside_fixed_custom_no_viewport = new_selection > 1;//First two options don't select a preset resolution.

            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            settings_writer.CustomImageSizeIsPreset = inside_fixed_custom_no_viewport;

            bool use_viewport_size = new_selection <= 0;//Size from viewport
            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.UseViewportSize = use_viewport_size;

            Size set_size = ResolutionFromComboIndex(new_selection);
            settings_writer_render_settings.ImageSize = set_size;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(SolidColorOn):
          // Each background flag stores its own style. The flags that do not match are reconciled
          // at the next DisplayData.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings background type change", 2130)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.BackgroundStyle = Rhino.Display.BackgroundStyle.SolidColor;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(GradientOn):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings background type change", 2131)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.BackgroundStyle = Rhino.Display.BackgroundStyle.Gradient;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(BackgroundEnvOn):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings background type change", 2132)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.BackgroundStyle = Rhino.Display.BackgroundStyle.Environment;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(WallpaperOn):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings background type change", 2133)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.BackgroundStyle = Rhino.Display.BackgroundStyle.WallpaperImage;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(StretchToFit):
          // Same read-modify-store pattern, applied to the ScaleBackgroundToFit field.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings wallpaper stretch to fit change", 2134)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.ScaleBackgroundToFit = StretchToFit;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(TransparentBackground):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings transparent background change", 2135)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.TransparentBackground = TransparentBackground;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(GroundPlaneOn):
          // Ground-plane writes go through their own writer and Commit, so the RhinoSettings
          // events do not need to be unhooked here.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings ground plane change", 2136)) : null)
          {
            var gpw = GroundPlaneWriter;
            if (gpw == null)
              return;

            gpw.Enabled = GroundPlaneOn;
            Commit(ProviderIds.GroundPlane);
          }
          break;
        case nameof(MaterialInstanceId):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings ground plane material changed", 2137)) : null)
          {
            var gpw = GroundPlaneWriter;
            if (gpw == null)
              return;

            gpw.MaterialInstanceId = MaterialInstanceId;
            Commit(ProviderIds.GroundPlane);
          }
          break;
        case nameof(ShadowOnly):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings ground plane shadow only change", 2138)) : null)
          {
            var gpw = GroundPlaneWriter;
            if (gpw == null)
              return;

            gpw.ShadowOnly = ShadowOnly;
            Commit(ProviderIds.GroundPlane);
          }
          break;
        case nameof(RenderChannelsMode):
          // Both render-channel cases write from the backing fields. The custom list is the sorted
          // copy kept by its setter.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings render channels mode change", 2139)) : null)
          {
            var rchan = RenderChannelsWriter;
            if (rchan == null)
              return;

            rchan.Mode = m_RchMode;
            Commit(ProviderIds.RenderChannels);
          }
          break;
        case nameof(RenderChannelsCustomList):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings render channels list change", 2140)) : null)
          {
            var rchan = RenderChannelsWriter;
            if (rchan == null)
              return;

            rchan.CustomList = m_RchCustomList.ToArray();
            Commit(ProviderIds.RenderChannels);
          }
          break;
        case nameof(ReflectionEnvOverride):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings reflection environment override change", 2141)) : null)
          {
            var write = CurrentEnvironmentWriter;
            if (write == null)
              return;

            var write_impl = (CurrentEnvironmentImpl)write;
            write_impl.SetOn(RenderSettings.EnvironmentUsage.Reflection, m_reflection_env_override);
            Commit(ProviderIds.CurrentEnvironment);
          }

          // Runs after the undo record has closed, and only when the view model was built with a
          // document serial that still resolves to a document.
          if (m_doc_serial != 0)
          {
            var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_serial);
            if (doc != null)
            {
              doc.Views.Redraw();
            }
          }
          break;
        case nameof(RenderPoints):
          // Each wireframe flag uses the same read-modify-store pattern on its own render-settings
          // field.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings render points change", 2142)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.RenderPoints = RenderPoints;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          } break;
        case nameof(RenderCurves):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings render curves change", 2143)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.RenderCurves = RenderCurves;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(RenderIsoparams):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings render isoparams change", 2144)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.RenderIsoparams = RenderIsoparams;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(RenderAnnotations):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings render annotations change", 2145)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.RenderAnnotations = RenderAnnotations;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(SunOn):
          // Only the sun's Enabled flag is written here. WriteSunData writes every sun field at
          // once.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings sun on change", 2146)) : null)
          {
            var sun_writer = SunWriter;
            if (sun_writer == null)
              return;

            sun_writer.Enabled = SunOn;
            Commit(ProviderIds.Sun);
          }
          break;
        case nameof(SkylightingEnvOverride):
          // The override is stored on the skylight data source, while DisplayData reads it back
          // from the render settings.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings skylighting environment override change", 2147)) : null)
          {
            var skylight_writer = SkyLightWriter;
            if (skylight_writer == null)
              return;

            skylight_writer.CustomEnvironmentOn = SkylightingEnvOverride;
            Commit(ProviderIds.Skylight);
          }
          break;
        case nameof(SkylightOn):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings skylight on change", 2148)) : null)
          {
            var sw = SkyLightWriter;
            if (sw == null)
              return;

            sw.Enabled = SkylightOn;
            Commit(ProviderIds.Skylight);
          }
          break;
        case nameof(UseHiddenLights):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings use hidden lights change", 2149)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.UseHiddenLights = UseHiddenLights;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(Intensity):
          // Targets the lighting environment, or the background one when the background is an
          // environment without a skylight override. The first child's parameters are probed in
          // the same order DisplayData reads them, and only the first match is changed, through
          // BeginChange and EndChange with no undo record.
          var cur_env_rw = CurrentEnvironmentReader;
          if (cur_env_rw != null)
          {
            RenderEnvironment lighting_env = cur_env_rw.ForLighting;

            if( BackgroundEnvOn && ! SkylightingEnvOverride )
            {
              lighting_env = cur_env_rw.ForBackground; 
            }


            if (lighting_env != null)
            {
              RenderContent cur_child = lighting_env.FirstChild;
              if (cur_child != null)
              {
                // Is FirstChild a physical sky?
                if (cur_child.GetParameter("intensity") != null)
                {
                  cur_child.BeginChange( RenderContent.ChangeContexts.UI );
                  cur_child.SetParameter("intensity", Intensity);
                  cur_child.EndChange();
                  return;
                }

                // Is FirstChild a Environment Bitmap?
                if (cur_child.GetParameter("multiplier") != null)
                {
                  cur_child.BeginChange(RenderContent.ChangeContexts.UI);
                  cur_child.SetParameter("multiplier", Intensity);
                  cur_child.EndChange();
                }
                else if (cur_child.GetParameter("rdk-texture-adjust-multiplier") != null)
                {
                  cur_child.BeginChange(RenderContent.ChangeContexts.UI);
                  cur_child.SetParameter("rdk-texture-adjust-multiplier", Intensity);
                  cur_child.EndChange();
                  return;
                }
              }
            }
          }
          break;
        case nameof(LinearWorkflow):
          // One flag drives both texture and color pre-processing.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings linear workflow on change", 2150)) : null)
          {
            var lnww = LinearWorkflowWriter;
            if (lnww == null)
              return;

            lnww.PreProcessTextures = LinearWorkflow;
            lnww.PreProcessColors = LinearWorkflow;
            Commit(ProviderIds.LinearWorkflow);
          }
          break;
        case nameof(PostProcessGamma):
          {
            var lnww = LinearWorkflowWriter;
            if (lnww == null)
              return;

            lnww.PreProcessGamma = (float)PostProcessGamma;
            lnww.PostProcessGamma = (float)PostProcessGamma;
            Commit(ProviderIds.LinearWorkflow);
          }
          break;
        case nameof(PostProcessGammaOn):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings gamma on change", 2151)) : null)
          {
            var lnww = LinearWorkflowWriter;
            if (lnww == null)
              return;

            lnww.PostProcessGammaOn = PostProcessGammaOn;
            Commit(ProviderIds.LinearWorkflow);
          }
          break;
        case nameof(DitheringOn):
          // The dithering cases write their value to the dithering data source under an undo
          // record when undo is on.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings dithering on change", 2152)) : null)
          {
            var ditw = DitheringWriter;
            if (ditw == null)
              return;

            ditw.Enabled = DitheringOn;
            Commit(ProviderIds.Dithering);
          }
          break;
        case nameof(DitheringMethod):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings dithering method change", 2153)) : null)
          {
            var ditw = DitheringWriter;
            if (ditw == null)
              return;

            ditw.Method = (Dithering.Methods)DitheringMethod;
            Commit(ProviderIds.Dithering);
          }
          break;
        case nameof(RenderSource):
          // Stores only the source kind. The named view, snapshot and viewport names each have
          // their own case below.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings render source change", 2154)) : null)
          {
            //This will set the values back in the document.
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.RenderSource = RenderSource;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(NamedView):
          // The named view, snapshot and specific viewport cases each store their string field
          // with the same unhooked read-modify-store pattern.
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings named view change", 2155)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.NamedView = NamedView;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(Snapshot):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings snapshot view change", 2156)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.Snapshot = Snapshot;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
        case nameof(SpecificViewport):
          using (undo_on ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Render settings specific viewport change", 2157)) : null)
          {
            var settings_writer = RhinoSettingsDocWriter;
            if (settings_writer == null)
              return;

            var settings_writer_render_settings = settings_writer.GetRenderSettings();
            settings_writer_render_settings.SpecificViewport = SpecificViewport;
            InternalUnRegisterAllControlEvents();
            settings_writer.SetRenderSettings(settings_writer_render_settings);
            InternalRegisterAllControlEvents();
            Commit(ProviderIds.RhinoSettings);
          }
          break;
      }
    }
    #endregion

    public void ResetToDefaults(RdkRenderSettingsBackEnd backend)
    {
      // Events stay unhooked while the backend resets, so its commits do not each trigger a
      // refresh. The reset forms one undo record, and the panel is refreshed once afterwards. A
      // null backend leaves only an empty undo record and the refresh.
      InternalUnRegisterAllControlEvents();

      using (NewUndoHelper(Rhino.UI.Localization.LocalizeString("Reset To Defaults", 1042)))
      {
        backend?.ResetToDefaults();
      }

      InternalRegisterAllControlEvents();
      DisplayData();
    }
  }
}
#pragma warning restore 1591
