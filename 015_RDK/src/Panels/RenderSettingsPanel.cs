/*
 * Builds a render settings panel from nine collapsible sections that share one rendering view
 * model. That model, and the lighting, background and ground plane sections, are wired to a native
 * back end created from the document serial number. The sections sit beneath a row of import,
 * export, reset, help and render buttons, and a flag keeps the button and renderer-change handlers
 * from being attached twice. PanelShow rebuilds everything once DisposeEditor has released the
 * back end, then hooks listeners and refreshes each section; HideEditor unhooks them. A second
 * class wraps named-item data sources and turns their change notifications into PropertyChanged
 * events.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

using Eto.Forms;
using Rhino.UI;
using RDK.UiDynamicAccess;
using System;
using System.Runtime.CompilerServices;
using UserControl = RDK.Controls.UserControl;
using RDK;
using Rhino.PlugIns;
using RDK.DragDrop;
using System.ComponentModel;
using RDK.Rendering;
using Rhino.Render.Controls.Definitions;
using RDK.Controls;
using Rhino.Render.DataSources;
using Rhino.UI.Controls;
using Rhino.Render;

namespace RDK.Panels
{
  using Utilities = Rhino.Render.Utilities;
  /// <summary>
  /// PanelId returns this Guid through typeof(...).GUID, so changing it changes the panel's
  /// identity.
  /// </summary>
  [System.Runtime.InteropServices.Guid("d9ac0269-811b-47d1-aa33-777986b13715")]
  public class RenderSettingsPanel : RdkPanel, Rhino.UI.IHelp
  {
    /// <summary>
    /// Wraps the section holder and the shared view model; PanelShow and HideEditor toggle its
    /// visibility, and it is told when the default render plug-in changes.
    /// </summary>
    private RenderSettingsCustomSectionAwareUI m_aware_ui;
    private Rhino.UI.Controls.EtoCollapsibleSectionHolder m_holder;
    private RdkRenderingCurrentRendererSection m_current_renderer_section;
    private RdkRenderingViewSection m_view_section;
    private RdkRenderingResolutionSection m_resolution_section;
    private RdkRenderingBackgroundSection m_background_section;
    private RdkRenderingGroundPlaneSection m_groundplane_section;
    private RdkRenderingLightingSection m_lighting_section;
    private RdkRenderingWireFrameSection m_wireframe_section;
    private RdkRenderingDitheringColorAdjustmentSection m_dithering_section;
    private RdkRenderingRenderChannelsSection m_render_channels_section;
    private Button m_render_btn;
    private ImageButton m_import_btn;
    private ImageButton m_export_btn;
    private ImageButton m_reset_to_defaults_btn;
    private ImageButton m_help_button;
    /// <summary>
    /// True while the render, import, export and reset click handlers and the RendererChanged
    /// handler are attached; lets the register and unregister methods be called repeatedly without
    /// double subscription.
    /// </summary>
    private bool m_control_hook;
    /// <summary>
    /// Set to null by DisposeEditor, and PanelShow treats that null as the signal to rebuild every
    /// component and layout.
    /// </summary>
    private RdkRenderSettingsBackEnd m_back_end;

    public string HelpUrl => "commands/rendering.htm";

    /// <summary>
    /// No serial number is supplied here, so the sections are built with whatever
    /// m_doc_serial_number the base class holds.
    /// </summary>
    public RenderSettingsPanel()
    {
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public RenderSettingsPanel(uint serialnumber) : base(serialnumber)
    {
      // A zero serial number leaves the base class value in place instead of overwriting it.
      if (serialnumber != 0)
        m_doc_serial_number = serialnumber;

      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    private void InitializeComponents()
    {
      m_holder = new EtoCollapsibleSectionHolder();
      // A single view model is given to every section, so all of them read and write the same
      // settings through it.
      var vm = new RdkRenderingViewModel(m_doc_serial_number);

      m_current_renderer_section = new RdkRenderingCurrentRendererSection();
      m_current_renderer_section.ViewModel = vm;

      // Unlike the other sections, the view section takes the document object itself, resolved
      // from the serial number.
      m_view_section = new RdkRenderingViewSection(RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number));
      m_view_section.ViewModel = vm;

      m_resolution_section = new RdkRenderingResolutionSection();
      m_resolution_section.ViewModel = vm;

      m_background_section = new RdkRenderingBackgroundSection(m_doc_serial_number);
      m_background_section.ViewModel = vm;

      m_groundplane_section = new RdkRenderingGroundPlaneSection(m_doc_serial_number);
      m_groundplane_section.ViewModel = vm;

      m_lighting_section = new RdkRenderingLightingSection(m_doc_serial_number);
      m_lighting_section.ViewModel = vm;
      // Lighting and dithering are the only sections given an explicit modality here.
      m_lighting_section.Modality = RhRdkUiModalities.None;

      m_wireframe_section = new RdkRenderingWireFrameSection();
      m_wireframe_section.ViewModel = vm;

      m_dithering_section = new RdkRenderingDitheringColorAdjustmentSection();
      m_dithering_section.ViewModel = vm;
      m_dithering_section.Modality = RhRdkUiModalities.None;

      m_render_channels_section = new RdkRenderingRenderChannelsSection();
      m_render_channels_section.ViewModel = vm;

      // The native back end is built from the view model's native pointer, so it must come after
      // the view model exists and before BackEnd is handed to the sections and the model.
      var unsafe_ptr = UnsafeNativeMethods.RdkInitializeRenderSettingsBackEnd(0, m_doc_serial_number, vm.CppPointer);
      m_back_end = new RdkRenderSettingsBackEnd(unsafe_ptr);

      m_lighting_section.BackEnd = m_back_end;
      m_background_section.BackEnd = m_back_end;
      m_groundplane_section.BackEnd = m_back_end;
      vm.BackEnd = m_back_end;

      // Force rebuild of sub layouts
      m_view_section.OnViewModelActivated(this, new EventArgs());
      // Each section gets the same activation call with the panel as sender, so each rebuilds
      // against the view model and back end assigned above.
      m_current_renderer_section.OnViewModelActivated(this, new EventArgs());
      m_resolution_section.OnViewModelActivated(this, new EventArgs());
      m_background_section.OnViewModelActivated(this, new EventArgs());
      m_groundplane_section.OnViewModelActivated(this, new EventArgs());
      m_lighting_section.OnViewModelActivated(this, new EventArgs());
      m_wireframe_section.OnViewModelActivated(this, new EventArgs());
      m_dithering_section.OnViewModelActivated(this, new EventArgs());
      m_render_channels_section.OnViewModelActivated(this, new EventArgs());

      // Hide any existing render setting dialogs so only one shows at a time.
      HideEditor(m_doc_serial_number);

      // Only the render button shows text beside its 20x20 icon; the other buttons are image
      // buttons with a localized caption.
      m_render_btn = new Button
      {
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.RenderToolsStandardRenderSvgRenderToolsStandardRenderSvg, new Eto.Drawing.Size(20,20)),
        Text = Localization.LocalizeString("Render", 1019)
      };
      m_import_btn = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemImportFrom3dmFileHotSvg, Localization.LocalizeString("Import Render Settings", 2256));
      m_export_btn = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemSaveHotSvg, Localization.LocalizeString("Export Render Settings", 2257));
      m_reset_to_defaults_btn = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemRestoreHotSvg, Localization.LocalizeString("Reset To Defaults", 1020));
      m_help_button = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemHelpSvg, Localization.LocalizeString("Help", 2178));
      // The help handler is attached once, here, and is not part of the register and unregister
      // pair, so it stays attached across unload and load.
      m_help_button.Click += (sender, args) =>
      {
        RhinoHelp.Show(HelpUrl);
      };

      // Register sections in the holder in the proper order for this panel layout.
      m_holder.Add(m_current_renderer_section);
      // The order of these Add calls is the top-to-bottom order of the sections in the panel.
      m_holder.Add(m_view_section);
      m_holder.Add(m_resolution_section);
      m_holder.Add(m_background_section);
      m_holder.Add(m_groundplane_section);
      m_holder.Add(m_lighting_section);
      m_holder.Add(m_wireframe_section);
      m_holder.Add(m_dithering_section);
      m_holder.Add(m_render_channels_section);

      // Created after every section is in the holder, and given the background section's view
      // model, which is the shared model assigned above.
      m_aware_ui = new RenderSettingsCustomSectionAwareUI(m_holder, m_background_section.ViewModel.CppPointer, RhRdkUiModalities.None, m_background_section.ViewModel);
      // The view model keeps a reference to the aware UI, so the aware UI must exist before the
      // model needs it.
      vm.CustomSectionAwareUI = m_aware_ui;
    }

    private void InitializeLayout()
    {
      var buttons_layout = new TopRowButtonLayout
      {
        ItemPadding = Eto.Drawing.Padding.Empty,
        Items =
        {
          m_import_btn,
          m_export_btn,
          m_reset_to_defaults_btn,
          m_help_button
        }
      };

      // The button row takes the expanding cell and the render button keeps its natural width at
      // the right.
      var buttons_layout_outer = new StackLayout
      {
        Orientation = Orientation.Horizontal,
        Spacing = 4,
        VerticalContentAlignment = VerticalAlignment.Top,
        Items =
        {
          new StackLayoutItem(buttons_layout, true),
          new StackLayoutItem(m_render_btn, false)
        }
      };

      var holder = new TableRow();
      // ScaleHeight lets the section holder take all vertical space left below the button row.
      holder.ScaleHeight = true;
      holder.Cells.Add(m_holder);

      var panel_layout = new TableLayout
      {
        Rows = { buttons_layout_outer, holder }
      };

      Content = new RhinoPanelTableLayout
      {
        Rows = { panel_layout },
      };
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      // Handlers are attached only once the panel has loaded and are removed on unload, so a
      // hidden, unloaded panel does not react to clicks or renderer changes.
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
      // Guarded by m_control_hook so a second call adds nothing.
      if (!m_control_hook)
      {
        RhinoApp.RendererChanged += RenderChanged;
        m_render_btn.Click += OnRenderClick;
        m_import_btn.Click += OnImportClick;
        m_export_btn.Click += OnExportClick;
        m_reset_to_defaults_btn.Click += OnResetToDefaultsClick;
        m_control_hook = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        RhinoApp.RendererChanged -= RenderChanged;
        m_render_btn.Click -= OnRenderClick;
        m_import_btn.Click -= OnImportClick;
        m_export_btn.Click -= OnExportClick;
        m_reset_to_defaults_btn.Click -= OnResetToDefaultsClick;

        m_control_hook = false;
      }
    }

    /// <summary>
    /// Ignores the sender and looks up the current default render plug-in by id; it forwards to the
    /// aware UI only when that plug-in is loaded, is a RenderPlugIn and the aware UI exists.
    /// </summary>
    private void RenderChanged(object sender, EventArgs e)
    {
      Guid id = Utilities.DefaultRenderPlugInId;
      if (PlugIn.GetLoadedPlugIn(id) is RenderPlugIn rdk && m_aware_ui != null)
      {
        m_aware_ui.OnPlugInLoaded(rdk);
      }
    }

    private void OnRenderClick(object sender, EventArgs e)
    {
      // Each button runs a Rhino command script with echo off instead of changing settings
      // directly.
      RhinoApp.RunScript("_Render", false);
    }

    private void OnImportClick(object sender, EventArgs e)
    {
      RhinoApp.RunScript("_ImportRenderSettings", false);
    }

    private void OnExportClick(object sender, EventArgs e)
    {
      RhinoApp.RunScript("_ExportRenderSettings", false);
    }
    private void OnResetToDefaultsClick(object sender, EventArgs e)
    {
      var result = MessageBox.Show(Localization.LocalizeString("Are you sure you want to reset all render settings to defaults?", 1021),
                                   Localization.LocalizeString("ResetRenderSettingsToDefaults", 1022),
                                   MessageBoxButtons.YesNo, MessageBoxType.Question, MessageBoxDefaultButton.OK);

      // The reset runs through the shared view model with the back end, and only when the user
      // answers Yes.
      if (result == DialogResult.Yes)
        m_view_section?.ViewModel?.ResetToDefaults(m_back_end);
    }

    public static Guid PanelId
      => typeof(RenderSettingsPanel).GUID;

    protected override void OnLoad(EventArgs e) => base.OnLoad(e);

    protected override void OnShown(EventArgs e) => base.OnShown(e);

    protected override void OnUnLoad(EventArgs e) => base.OnUnLoad(e);

    /// <summary>
    /// Unhooks every section first, then disposes the back end and nulls it so the next PanelShow
    /// rebuilds the panel.
    /// </summary>
    public override void DisposeEditor()
    {
      HideEditor(m_doc_serial_number);
      if (m_back_end != null)
      {
        m_back_end.Dispose();
        m_back_end = null;
      }
      // Hidden-event registrations are removed before the view model is disposed.
      if (m_view_section.ViewModel != null)
      {
        m_view_section.ViewModel.UnRegisterHiddenEvents();
        m_view_section.ViewModel.Dispose();
      }
      m_resolution_section.ViewModel?.Dispose();
      m_background_section.ViewModel?.Dispose();
      m_groundplane_section.ViewModel?.Dispose();
      m_lighting_section.ViewModel?.Dispose();
      m_wireframe_section.ViewModel?.Dispose();
      m_dithering_section.ViewModel?.Dispose();
      m_render_channels_section.ViewModel?.Dispose();

      // The holder is hidden before it is disposed.
      m_aware_ui?.HolderVisible(false);

      m_holder?.Dispose();
    }

    /// <summary>
    /// Each section stops listening for changes, and the aware UI's holder is hidden; the sections
    /// themselves are kept for the next PanelShow.
    /// </summary>
    public override void HideEditor(uint documentSerialNumber)
    {
      m_view_section?.UnHookListeners();
      m_resolution_section?.UnHookListeners();
      m_background_section?.UnHookListeners();
      m_groundplane_section?.UnHookListeners();
      m_lighting_section?.UnHookListeners();
      m_wireframe_section?.UnHookListeners();
      m_dithering_section?.UnHookListeners();
      m_render_channels_section?.UnHookListeners();

      m_aware_ui?.HolderVisible(false);
    }

    public override void PanelShow(uint documentSerialNumber)
    {
      // After DisposeEditor, InitializeComponents creates new buttons. Handlers are detached from
      // the old ones first and attached to the new ones only if they were attached before.
      if (m_back_end == null)
      {
        var was_hooked = m_control_hook;
        UnRegisterControlEvents();
        InitializeComponents();
        InitializeLayout();
        if (was_hooked)
          RegisterControlEvents();
      }

      if (m_view_section != null)
      {
        // Listeners are hooked before DisplayData so changes made after the refresh are still
        // picked up; the same pair repeats for every section.
        m_view_section.HookListeners();
        m_view_section.DisplayData();
      }
      if(m_resolution_section != null)
      {
        m_resolution_section.HookListeners();
        m_resolution_section.DisplayData();
      }
      if (m_background_section != null)
      {
        m_background_section.HookListeners();
        m_background_section.DisplayData();
      }
      if (m_groundplane_section != null)
      {
        m_groundplane_section.HookListeners();
        m_groundplane_section.DisplayData();
      }
      if (m_lighting_section != null)
      {
        m_lighting_section.HookListeners();
        m_lighting_section.DisplayData();
      }
      if (m_wireframe_section != null)
      {
        m_wireframe_section.HookListeners();
        m_wireframe_section.DisplayData();
      }
      if (m_dithering_section != null)
      {
        m_dithering_section.HookListeners();
        m_dithering_section.DisplayData();
      }
      if (m_render_channels_section != null)
      {
        m_render_channels_section.HookListeners();
        m_render_channels_section.DisplayData();
      }
      // Shown last, after every section has refreshed its data.
      m_aware_ui?.HolderVisible(true);
    }
  }

  /// <summary>
  /// Exposes named-item data of the given type through the generic controller's data sources. It
  /// commits edits and drops, and reports data changes as PropertyChanged events whose property
  /// names act as signals to the UI.
  /// </summary>
  internal class NamedItemsViewModel : GenericController, INotifyPropertyChanged
  {
    #region Fields

    private readonly UnsafeNativeMethods.NamedItemTypes m_type;

    private bool m_display_to_data_commit; // Used internally to handle when data is committed from Display to Data
    private readonly UITimer m_timer_lazy_update; // For lazy response updates to the UI.

    /// <summary>
    /// True while OnDataChanged is subscribed to DataChanged; guards the register and unregister
    /// pair.
    /// </summary>
    private bool m_events_enabled;

    // UI events
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion // Fields

    // Constructor
    public NamedItemsViewModel(UnsafeNativeMethods.NamedItemTypes type)
    {
      m_type = type;
      m_display_to_data_commit = false;
      // The interval is 0.1 seconds; the timer is not started here.
      m_timer_lazy_update = new UITimer { Interval = 0.1 };
      m_timer_lazy_update.Elapsed += OnTimerLazyUpdate;

      // The view model listens for data changes from construction onward.
      RegisterControlEvents();
    }

    #region Methods

    /// <summary>
    /// The reader asks for the named-item source without write access; the writer asks for it
    /// writable, and both come back null if the source is not NamedItems.
    /// </summary>
    public Rhino.Render.DataSources.NamedItems NamedItemsReader => GetData(Rhino.UI.Controls.DataSource.ProviderIds.NamedItem, false, false) as Rhino.Render.DataSources.NamedItems;
    public Rhino.Render.DataSources.NamedItems NamedItemsWriter => GetData(Rhino.UI.Controls.DataSource.ProviderIds.NamedItem, true, true) as Rhino.Render.DataSources.NamedItems;

    public DragDrop.DragDropDataCollection DragDropDataCollection
    {
      get
      {
        // Fetched read-only; the drop path below asks for the same provider writable.
        var f = GetData(Rhino.UI.Controls.DataSource.ProviderIds.DragDropNamedItems, false, true) as DragDrop.DragDrop;
        return f.GetDragDataCollection();
      }
    }

    public bool DropContents(DragDropDataCollection collection, IntPtr ptrBeforeItem, DragDrop.DragDrop.DragOperation dragOperation)
    {
      var rc = false;
      // The write and its commit sit inside one undo record, so a drop can be undone as a single
      // step.
      using (NewUndoHelper(Localization.LocalizeString("named item dropped", 1337)))
      {
        var f = GetData(Rhino.UI.Controls.DataSource.ProviderIds.DragDropNamedItems, true, true) as DragDrop.DragDrop;
        rc = f.SetDragDataCollection(collection, ptrBeforeItem, dragOperation);
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.DragDropNamedItems);
      }
      // Reports whether SetDragDataCollection accepted the collection; the commit runs either way.
      return rc;
    }

    public void DisplayToData()
    {
      // The flag is set only for the length of the commit, so OnDataChanged can tell that this
      // commit came from DisplayToData.
      m_display_to_data_commit = true;
      Commit(Rhino.UI.Controls.DataSource.ProviderIds.NamedItem);
      m_display_to_data_commit = false;
    }

    public override void RequiredDataSources(ref Rhino.Runtime.InteropWrappers.SimpleArrayGuid array)
    {
      // These three providers are the data sources this controller declares as required: named
      // items, named-item drag and drop, and undo.
      array.Append(Rhino.UI.Controls.DataSource.ProviderIds.NamedItem);
      array.Append(Rhino.UI.Controls.DataSource.ProviderIds.DragDropNamedItems);
      array.Append(Rhino.UI.Controls.DataSource.ProviderIds.Undo);
    }

    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    private void OnDataChanged(object sender, Rhino.UI.Controls.DataSource.EventInfoArgs args)
    {
      // Changes to any other provider, such as the drag and drop source, are ignored.
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.NamedItem)
      {
        if (!m_display_to_data_commit)
        {
          // When the change did not come from DisplayToData, any pending lazy update is cancelled
          // because the data has already changed.
          m_timer_lazy_update.Stop(); // In case the named items are committed during the lazy update.
        }

        // The handler detaches itself while raising PropertyChanged, so listeners that commit data
        // during the notification do not re-enter it; it reattaches afterwards.
        UnRegisterControlEvents();

        // A non-zero event info pointer is sent as "UpdateCmdButtons"; a zero pointer is sent as a
        // general "OnDataChanged".
        if (args.EventInfoPtr != IntPtr.Zero)
        {
          OnPropertyChanged("UpdateCmdButtons");
        }
        else
        {
          OnPropertyChanged("OnDataChanged");
        }

        RegisterControlEvents();
      }
    }
    public void RegisterControlEvents()
    {
      if (!m_events_enabled)
      {
        DataChanged += OnDataChanged;
        m_events_enabled = true;
      }
    }

    public void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        DataChanged -= OnDataChanged;
        m_events_enabled = false;
      }
    }

    /// <summary>
    /// One-shot: the timer stops itself before raising "OnTimerLazyUpdate", with data-change
    /// handling detached during the notification.
    /// </summary>
    private void OnTimerLazyUpdate(object sender, EventArgs e)
    {
      m_timer_lazy_update.Stop();

      UnRegisterControlEvents();

      OnPropertyChanged("OnTimerLazyUpdate");

      RegisterControlEvents();
    }

    /// <summary>
    /// Only detaches the data-change handler; the timer and data sources are left as they are.
    /// </summary>
    public void RhinoDocClosed()
    {
      UnRegisterControlEvents();
    }
    #endregion
  }
}
