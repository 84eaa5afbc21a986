/*
 * Implements a dockable lights manager for one Rhino document. A tree grid lists the sun, the
 * skylight, ordinary lights and expandable light groups, and a splitter separates it from a pane
 * of sun, skylight and selected-light controls. Edits made in the grid or the controls go to an
 * RdkLightsViewModel, and that view model's PropertyChanged notifications flow back to replace the
 * grid collection, restore expansion, sort, reselect rows and refresh control values. The grid
 * works in flat row indices while m_collection is a tree, so most handlers translate between the
 * two by counting top-level items plus the children of expanded items only. Value handlers are
 * attached and detached as one block through RegisterControlEvents and UnRegisterControlEvents,
 * guarded by m_control_hook, and code that writes into controls detaches them first so those
 * writes do not echo back into the view model.
 */
#pragma warning disable 1591

using Eto.Forms;
using Rhino.Render;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Rhino.UI.Controls;
using EtoDrawing = Eto.Drawing;
using System.Collections.ObjectModel;
using Rhino.PlugIns;
using Rhino.Geometry;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using System.Linq;
using Rhino;
using RDK.Controls;
using RDK.Rendering;
using RDK.Utilities;
using Slider = Rhino.UI.Controls.Slider;
using ColorButton = RDK.Controls.ColorButton;

namespace RDK.Panels
{
  using Definitions = RDK.Controls.Definitions;
  /// <summary>
  /// The GUID attribute fixes typeof(RdkLightsPanel).GUID, which PanelId returns as the panel's
  /// identifier.
  /// </summary>
  [System.Runtime.InteropServices.Guid("86777b3d-3d68-4965-84f8-9e019c402433")]
  public class RdkLightsPanel : RdkPanel, IHelp
  {
  #region Classes & Enums ..........................................................................................................

    /// <summary>
    /// Actions offered by the row context menu; each value selects both the caption set in
    /// ModifyCommand's constructor and the branch taken in its OnExecuted.
    /// </summary>
    public enum ModifyCommandType { On, Off, Delete, Properties, UnSoloAll, Group, UnGroup, Edit }

    /// <summary>
    /// Menu command that captures the clicked rows, the collection and the panel when the menu is
    /// built, and applies one ModifyCommandType when chosen. The captured rows are flat grid
    /// indices and are turned back into LightElement objects through the panel's
    /// GetLightElementFromCollection only at execution time.
    /// </summary>
    public class ModifyCommand : Command
    {
      readonly ModifyCommandType m_type;
      /// <summary>
      /// Flat grid row indices of the selection the menu was built for; Delete, Properties, UnGroup
      /// and Edit act on the first entry only, On, Off and Group on every entry.
      /// </summary>
      readonly int[]             m_row;
      /// <summary>
      /// Collection captured at menu build time; only UnSoloAll reads it, and only its top-level
      /// items.
      /// </summary>
      readonly SortableTreeGridItemCollection       m_collection;
      /// <summary>
      /// Set only for a single selection, because SetupModifyContextMenu leaves both false when
      /// several rows are selected; Properties uses them to choose the sun or rendering command
      /// instead of the properties display.
      /// </summary>
      readonly bool              m_isSun;
      readonly bool              m_isSkylight;
      readonly RdkLightsViewModel   m_view_model;
      readonly RdkLightsPanel       m_panel;
      readonly TreeGridView      m_grid;

      /// <summary>
      /// bEnabled decides whether the entry can be clicked; SetupModifyContextMenu chooses it per
      /// type, for example On is disabled for a light that is already on and Delete for the sun or
      /// skylight.
      /// </summary>
      public ModifyCommand(ModifyCommandType type, int[] row, SortableTreeGridItemCollection collection, bool isSun, bool isSkylight, RdkLightsPanel panel, bool bEnabled)
      {
        m_type          = type;
        m_row           = row;
        m_collection    = collection;
        m_isSun         = isSun;
        m_isSkylight    = isSkylight;
        m_panel         = panel;
        // View model and grid are read from the panel once here, so execution uses the references
        // current when the menu was opened.
        m_view_model    = panel.ViewModel;
        m_grid          = panel.Grid;
        this.Enabled    = bEnabled;

        // Exactly one branch matches because m_type holds a single enum value, so each command
        // gets one localized caption.
        if (m_type == ModifyCommandType.On)
        {
          this.MenuText = Localization.LocalizeString("Turn On", 41);
        }

        if (m_type == ModifyCommandType.Off)
        {
          this.MenuText = Localization.LocalizeString("Turn Off", 42);
        }

        if (m_type == ModifyCommandType.Delete)
        {
          this.MenuText = Localization.LocalizeString("Delete", 43);
        }

        if (m_type == ModifyCommandType.Properties)
        {
          this.MenuText = Localization.LocalizeString("Properties", 44);
        }

        if (m_type == ModifyCommandType.UnSoloAll)
        {
          this.MenuText = Localization.LocalizeString("UnIsolate All", 220);
        }

        if (m_type == ModifyCommandType.Group)
        {
          this.MenuText = Localization.LocalizeString("Group", 46);
        }

        if (m_type == ModifyCommandType.UnGroup)
        {
          this.MenuText = Localization.LocalizeString("UnGroup", 47);
        }

        if (m_type == ModifyCommandType.Edit)
        {
          this.MenuText = Localization.LocalizeString("Edit", 48);
        }
      }
      /// <summary>
      /// Runs the chosen action. On, Off and Group resolve every captured row; Delete, Properties,
      /// UnGroup and Edit use only the first row; UnSoloAll ignores the rows and passes every
      /// top-level item of the captured collection to the view model.
      /// </summary>
      protected override void OnExecuted(EventArgs e)
      {
        base.OnExecuted(e);

        if (m_type == ModifyCommandType.On)
        {
          // Rows are resolved one by one; an index past the end of the displayed rows resolves to
          // null and that null is added to the list as is.
          List<LightElement> light_gelements = new List<LightElement>();
          for (int i = 0; i < m_row.Length; i++)
          {
            LightElement element = m_panel.GetLightElementFromCollection(m_row[i]);
            light_gelements.Add(element);
          }
          m_view_model.EnableLights(light_gelements, true);
          // The captured rows are selected again after the change, so the same rows stay selected
          // in the grid.
          m_grid.SelectedRows = m_row.ToArray();
        }

        if (m_type == ModifyCommandType.Off)
        {
          List<LightElement> light_gelements = new List<LightElement>();
          for (int i = 0; i < m_row.Length; i++)
          {
            LightElement element = m_panel.GetLightElementFromCollection(m_row[i]);
            light_gelements.Add(element);
          }
          m_view_model.EnableLights(light_gelements, false);
          m_grid.SelectedRows = m_row.ToArray();
        }

        if (m_type == ModifyCommandType.Delete)
        {
          // Only the first captured row is deleted, and nothing happens when that row no longer
          // resolves to a light.
          LightElement light_gelement = m_panel.GetLightElementFromCollection(m_row[0]);
          if (null != light_gelement)
            m_panel.ViewModel.DeleteLight(light_gelement);
        }

        if (m_type == ModifyCommandType.Properties)
        {
          LightElement light_gelement = m_panel.GetLightElementFromCollection(m_row[0]);

          // Group rows have no properties action. For a single light the sun opens the _Sun
          // command, the skylight the _Rendering command, and any other light the view model's
          // properties display for just that light.
          if (!light_gelement.Expandable)
          {
            if (m_isSun)
            {
              // The second argument of RunScript echoes the command text as if it had been typed
              // on the command line.
              RhinoApp.RunScript("_Sun", true);
            }
            else
            {
              if (m_isSkylight)
              {
                RhinoApp.RunScript("_Rendering", true);
              }
              else
              {
                List<LightElement> light_gelements = new List<LightElement>() { light_gelement };
                m_panel.ViewModel.ShowLightsProperties(light_gelements);
              }
            }
          }
        }

        if (m_type == ModifyCommandType.UnSoloAll)
        {
          // Builds the list from top-level items only; the children of groups are not added here.
          List<LightElement> light_gelements = new List<LightElement>();
          for (int i = 0; i < m_collection.Count; i++)
          {
            LightElement element = m_collection[i];
            light_gelements.Add(element);
          }
          m_panel.ViewModel.UnSoloAll(light_gelements);
        }

        if (m_type == ModifyCommandType.Group)
        {
          List<LightElement> light_gelements = new List<LightElement>();
          for (int i = 0; i < m_row.Length; i++)
          {
            LightElement element = m_panel.GetLightElementFromCollection(m_row[i]);
            light_gelements.Add(element);
          }
          // GroupLights with true groups the passed lights; the UnGroup branch below calls the
          // same method with false.
          m_panel.ViewModel.GroupLights(light_gelements, true);
        }

        if (m_type == ModifyCommandType.UnGroup)
        {
          // UnGroup expects the first row to be a group; for a non-expandable row the list stays
          // empty and GroupLights still receives that empty list.
          LightElement light_element = m_panel.GetLightElementFromCollection(m_row[0]);
          if (null != light_element)
          {
            List<LightElement> light_gelements = new List<LightElement>();
            if (light_element.Expandable)
            {
              foreach (LightElement element in light_element.Children)
              {
                light_gelements.Add(element);
              }
            }
            m_panel.ViewModel.GroupLights(light_gelements, false);
          }
        }

        if (m_type == ModifyCommandType.Edit)
        {
          // -1 stands for no row, so an empty capture leaves editing untouched.
          int row = -1;
          if (0 != m_row.Length)
            row = m_row[0];

          if (-1 != row)
          {
            // The panel flag is raised before BeginEdit so the macOS check in CellEditing, which
            // cancels edits while a grid context menu is attached, lets this edit through;
            // ContextMenuModifyClosed lowers the flag again.
            m_panel.EditMenuTaskExecuting = true;
            m_grid.SelectedRow = row;
            // Column index 1 is the Name column, the second column added in InitializeComponents
            // after Enabled.
            m_grid.BeginEdit(row, 1);
          }
        }
      }
    }

    /// <summary>
    /// Light kinds offered by the add-light menu; each maps to exactly one creation command in
    /// LightCommand.OnExecuted.
    /// </summary>
    public enum LightCommandType { PointLight, SpotLight, DirectionalLight, LinearLight, RectangularLight }

    /// <summary>
    /// Add-menu entry that shows a localized caption and a 32 by 32 icon for its light kind and,
    /// when chosen, runs the matching light-creation command through RhinoApp.RunScript.
    /// </summary>
    public class LightCommand : Command
    {
      private readonly LightCommandType m_type;

      public LightCommand(LightCommandType type)
      {
        m_type = type;

        Eto.Drawing.Image img;

        if (m_type == LightCommandType.PointLight)
        {
          MenuText = Localization.LocalizeString("Point Light", 36);
          var icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.LightsRenderToolsPointLightSvg, new Size(32, 32));
          img = icon;
          Image = icon;
          Image = img;
        }

        if (m_type == LightCommandType.SpotLight)
        {
          MenuText = Localization.LocalizeString("Spot Light", 37);
          var icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.LightsSvg, new Size(32, 32));
          img = icon;
          Image = icon;
          Image = img;
        }

        if (m_type == LightCommandType.DirectionalLight)
        {
          MenuText = Localization.LocalizeString("Directional Light", 38);
          var icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.LightsRenderToolsDirectionalLightSvg, new Size(32, 32));
          img = icon;
          Image = icon;
          Image = img;
        }

        if (m_type == LightCommandType.LinearLight)
        {
          MenuText = Localization.LocalizeString("Linear Light", 39);
          var icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.LightsRenderToolsLinearLightSvg, new Size(32, 32));
          img = icon;
          Image = icon;
          Image = img;
        }

        if (m_type == LightCommandType.RectangularLight)
        {
          MenuText = Localization.LocalizeString("Rectangular Light", 40);
          var icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet( Rhino.Resources.ResourceIds.LightsRenderToolsRectangularLightSvg, new Size(32, 32));
          img = icon;
          Image = icon;
          Image = img;
        }
      }

      /// <summary>
      /// Runs the creation command for the stored kind; nothing in this method touches the grid,
      /// which changes only through the view model's notifications.
      /// </summary>
      protected override void OnExecuted(EventArgs e)
      {
        base.OnExecuted(e);

        if (m_type == LightCommandType.PointLight)
        {
          RhinoApp.RunScript("_PointLight", true);
        }

        if (m_type == LightCommandType.SpotLight)
        {
          RhinoApp.RunScript("_SpotLight", true);
        }

        if (m_type == LightCommandType.DirectionalLight)
        {
          RhinoApp.RunScript("_DirectionalLight", true);
        }

        if (m_type == LightCommandType.LinearLight)
        {
          RhinoApp.RunScript("_LinearLight", true);
        }

        if (m_type == LightCommandType.RectangularLight)
        {
          RhinoApp.RunScript("_RectangularLight", true);
        }
      }
    }

    #endregion // Classes & Enums

    /// <summary>
    /// Relative help topic passed to RhinoHelp.Show by the help button.
    /// </summary>
    public string HelpUrl { get { return "commands/lights.htm"; } }

    /// <summary>
    /// Filter and tools button; InitializeComponents replaces this initial instance with a
    /// configured one.
    /// </summary>
    private ImageButton m_filterButton = new ImageButton();

    #region Fields ...................................................................................................................

    /// <summary>
    /// Row height shared by the grid rows and the heights of the date and time sliders.
    /// </summary>
    private const int row_heigth = 20;
    private TreeGridView m_gv;
    /// <summary>
    /// Tree of top-level LightElement items bound to the grid; ViewModelChanged replaces it with
    /// the view model's collection, and SortCollection reorders it in place.
    /// </summary>
    private SortableTreeGridItemCollection m_collection;
    private SortableObservableCollection<LightElement> m_collection_button_row;
    private ContextMenu m_context_menu_add;
    private ContextMenu m_context_menu_modify;
    private GridColumn m_name_column; 
    /// <summary>
    /// Column key used by SortCollection; each m_sort_*_asc flag keeps its own direction and is
    /// flipped only when its own column header is clicked.
    /// </summary>
    private SortByType m_sort_type;
    private bool m_sort_name_asc;
    private bool m_sort_lightype_asc;
    private bool m_sort_falloff_asc;
    private bool m_sort_intensity_asc;
    private bool m_sort_layer_asc;
    private bool m_sort_group_asc;
    private Panel m_add_button_panel;
    private ImageButton m_add_button;
    /// <summary>
    /// Snapshot of the document sun taken before the modal sun dialog opens and written back if the
    /// dialog is cancelled.
    /// </summary>
    private readonly SunData m_sun_data = new SunData();
    /// <summary>
    /// Ids of the groups the user has expanded; SetExpandedState reapplies them to every new
    /// collection and drops ids that no longer exist.
    /// </summary>
    private List<ExpandedItem> m_expanded_state;
    private RdkLightsViewModel ViewModel;
    /// <summary>
    /// One-shot timers: the color timer opens the color dialog after a click in the Color column,
    /// the properties timer delays the properties display after a double-click on macOS.
    /// </summary>
    private UITimer m_color_timer;
    private UITimer m_properties_timer;
    /// <summary>
    /// Light whose color the pending color timer will edit.
    /// </summary>
    private LightElement m_color_light;
    private List<LightElement> m_properties_lights;
    /// <summary>
    /// Light pressed at the last mouse-down in the Color, Name or Intensity column; OnMouseUp opens
    /// the color dialog only if the release lands on the same light.
    /// </summary>
    private LightElement m_light_on_mouse_down;
    /// <summary>
    /// True from CellEditing until CellEdited, so the Delete key does not delete lights while a
    /// cell is being edited.
    /// </summary>
    private bool m_light_editing;
    private Font m_font;
    /// <summary>
    /// Raised by the Edit menu command before it starts an edit, so the macOS cancel check in
    /// CellEditing does not stop that edit.
    /// </summary>
    private bool m_bEditMenuTaskExecuting;
    /// <summary>
    /// Guards RegisterControlEvents and UnRegisterControlEvents so each handler is attached at most
    /// once and removed only while attached.
    /// </summary>
    private bool m_control_hook;

    private CheckBox m_sun_manual_control_cb;
    private Slider m_sun_intensity_slider;
    private Button m_sun_on_button;
    private Slider m_skylight_intensity_slider;
    private Button m_skylight_on_button;
    private RotationDial m_skylight_angle;
    private AzimuthDial m_dial_azimuth;
    private AltitudeDial m_dial_altitude;
    private DateTimePicker m_datetime_picker;
    private TimeSlider m_slider_time;
    private DateSlider m_slider_date;
    private LabelSeparator m_sun_lb;
    private LabelSeparator m_skylight_lb;
    private Button m_now_btn;
    private Button m_here_btn;
    private Button m_more_settings_btn;
    private ImageButton m_help_btn;
    private Splitter m_splitter;
    private TableLayout m_grid_table;

    /// <summary>
    /// Pixel sizes for the on/off icons and the intensity-style row icons; both are 24 on every
    /// platform.
    /// </summary>
    private readonly int m_on_off_button_size;
    private readonly int m_intensity_button_size;

    private Slider m_selected_light_intensity_slider;
    private ButtonWithState m_selected_light_on_button;
    private ColorButton m_selected_light_color_btn;
    private DropDown m_selected_light_drop_down;
    private TableLayout m_selected_light_table;
    private Slider m_selected_light_shadow_intensity_slider;
    private Slider m_selected_light_spotlight_hardness_slider;
    private ImageView m_intensity_img;
    private ImageView m_shadow_intensity_img;
    private ImageView m_spotlight_hardness_img;

    /// <summary>
    /// Three images for the selected-light on/off button: all selected lights on, all off, and a
    /// mix.
    /// </summary>
    private readonly Image m_light_on_icon; 
    private readonly Image m_light_off_icon; 
    private readonly Image m_light_on_off_icon; 

    private TableLayout m_selected_lights_spotlight_slider_table;

    private Slider m_selected_light_radius_slider;
    private Slider m_selected_light_width_slider;
    private Slider m_selected_light_length_slider;
    private ImageView m_selected_light_radius_img;
    private ImageView m_selected_light_width_img;
    private ImageView m_selected_light_length_img;
    private Image m_selected_light_radius_icon;
    /// <summary>
    /// The radius row icon switches between the radius image and this angle image when only
    /// directional lights are selected, see SetSelectedLightsValuesToUI.
    /// </summary>
    private Image m_selected_light_angle_icon;
    private TableLayout m_selected_lights_radius_table;
    private TableLayout m_selected_lights_width_table;
    private TableLayout m_selected_lights_length_table;

    /// <summary>
    /// Grid column showing each light's layer on/off image; visible only while lights on layers
    /// that are off are shown.
    /// </summary>
    private GridColumn layer_enabled_column;
    private ColorDialog m_color_dialog;

    #endregion // Fields

    /// <summary>
    /// Write-only from outside; only CellEditing reads the backing field.
    /// </summary>
    public bool EditMenuTaskExecuting { set { m_bEditMenuTaskExecuting = value; } }

    /// <summary>
    /// Counts by enumerating SelectedRows, returns true for two or more rows and false before the
    /// grid exists.
    /// </summary>
    public bool AreMultipleLightsSelected
    {
      get
      {
        bool multi = false;
        if (null != m_gv)
        {
          int count = 0;
          foreach (var selected_row in m_gv.SelectedRows) { count++; }
          multi = count > 1;
        }
        return multi;
      }
    }

    /// <summary>
    /// Exposed for ModifyCommand, which selects rows and starts edits on this grid.
    /// </summary>
    public TreeGridView Grid { get { return m_gv; } }

    #region Constructor ..............................................................................................................

    /// <summary>
    /// Builds the controls and the layout before hooking the load events, then, for a nonzero
    /// serial number, looks up the document and creates the view model; the layer column's
    /// visibility is then taken from the view model's setting.
    /// </summary>
    public RdkLightsPanel(uint serialnumber) : base(serialnumber)
    {
      m_on_off_button_size = 24;
      m_intensity_button_size = 24;

      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        m_on_off_button_size = 24;
        m_intensity_button_size = 24;
      }

      m_light_on_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.LayerOnSvg, new Size(m_on_off_button_size, m_on_off_button_size));
      m_light_off_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.LayerOffSvg, new Size(m_on_off_button_size, m_on_off_button_size));
      m_light_on_off_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.LayerOffPersistSvg, new Size(m_on_off_button_size, m_on_off_button_size));
      
      // InitializeComponents must run first because InitializeLayout places the controls it
      // creates and also creates the timers.
      InitializeComponents();
      InitializeLayout();
     
      // Value handlers are attached on load and removed on unload, not in the constructor, so a
      // panel that is not loaded does not forward control changes.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

      if( serialnumber != 0 ) SetViewModel(RhinoDoc.FromRuntimeSerialNumber(serialnumber));

      layer_enabled_column.Visible = ViewModel.ShowLightsOnLayersOff;
    }

    #endregion // Constructor

    #region Components ...............................................................................................................

    /// <summary>
    /// Finalizer stops and releases the timers; DisposeTimers nulls each timer, so running after
    /// DisposeEditor does nothing further.
    /// </summary>
    ~RdkLightsPanel()
    {
      DisposeTimers();
    }

    #endregion

    /// <summary>
    /// Creates every control, the add-light menu and the grid columns. The only handlers attached
    /// here are expand, collapse, add, filter and help, which stay attached for the panel's
    /// lifetime; all value handlers wait for RegisterControlEvents.
    /// </summary>
    private void InitializeComponents()
    {
      Font font = SystemFonts.Default();

      m_intensity_img = new ImageView 
        {
          ToolTip = Localization.LocalizeString("Intensity", 1062),
          Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_LightsPanelIntensitySvg, new Size(m_intensity_button_size, m_intensity_button_size))
        };
      m_shadow_intensity_img = new ImageView
        {
          ToolTip = Localization.LocalizeString("Shadow Intensity", 1247),
          Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_LightsPanelShadowIntensitySvg, new Size(m_intensity_button_size, m_intensity_button_size))
        };
      m_spotlight_hardness_img = new ImageView
        {
          ToolTip = Localization.LocalizeString("Spotlight hardness", 1303),
          Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_LightsPanelSpotlightHardnessSvg, new Size(m_intensity_button_size, m_intensity_button_size))
        };

      // Intensity slider spans 0 to 5 with two decimals, and its value goes to SetIntensityLights
      // without conversion.
      m_selected_light_intensity_slider = new Slider("LightsPanelSelectedLightsIntensitySlider", null, false)
        {
          Height = 28,
          Decimals = 2,
          MultipleValues = false,
          AllowValuesToCross = false,
          AllowValuesToCrossRange = true,
          AllowValuesToCrossMinRange = false,
          DrawNumberUnderPoint = true,
          DrawArrows = true,
          NewUIStyle = true,
          ToolTip = Localization.LocalizeString("Intensity", 490)
        };
      m_selected_light_intensity_slider.SetMinMax(0, 5);

      // Shadow intensity and spotlight hardness sliders show percentages:
      // SetSelectedLightsValuesToUI multiplies the stored 0 to 1 value by 100, and the change
      // handlers divide by 100. Example: a stored 0.25 shows as 25.
      m_selected_light_shadow_intensity_slider = new Slider("LightsPanelSelectedLightsShadowIntensitySlider", null, true)
        {
          Height = 28,
          Decimals = 2,
          NewUIStyle = true,
          ToolTip = Localization.LocalizeString("Shadow intensity", 883)
        };

      m_selected_light_spotlight_hardness_slider = new Slider("LightsPanelSelectedLightsSpotlightHardnessSlider", null, true)
        {
          Height = 28,
          Decimals = 2,
          NewUIStyle = true,
          ToolTip = Localization.LocalizeString("Spotlight hardness", 2000)
        };

      // Size row icons reuse the intensity icon size so every row icon in the details table has
      // the same width.
      m_selected_light_radius_img = MakeSizeIcon(Rhino.Resources.ResourceIds.Svg_SetRadius24x24Svg, Localization.LocalizeString("Radius", 2245));
      m_selected_light_width_img  = MakeSizeIcon(Rhino.Resources.ResourceIds.Svg_SetWidth24x24Svg,  Localization.LocalizeString("Width", 2246));
      m_selected_light_length_img = MakeSizeIcon(Rhino.Resources.ResourceIds.Svg_SetLength24x24Svg, Localization.LocalizeString("Length", 2247));

      // Keeps the original radius image so it can be restored after the row has been switched to
      // the angle image.
      m_selected_light_radius_icon = m_selected_light_radius_img.Image;
      m_selected_light_angle_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_SetAngle24x24Svg, new Size(m_intensity_button_size, m_intensity_button_size));

      m_selected_light_radius_slider = CreateSizeSlider("LightsPanelSelectedLightsRadiusSlider", Localization.LocalizeString("Radius", 2248));
      m_selected_light_width_slider = CreateSizeSlider("LightsPanelSelectedLightsWidthSlider", Localization.LocalizeString("Width", 2249));
      m_selected_light_length_slider = CreateSizeSlider("LightsPanelSelectedLightsLengthSlider", Localization.LocalizeString("Length", 2250));

      m_selected_light_on_button = new ButtonWithState
      {
        Size = new Size(24, 24),
        Image = m_light_on_icon,
        ButtonEnabled = true,
        ToolTip = Localization.LocalizeString("Selected light(s) on/off", 1304)
      };

      m_selected_light_color_btn = new ColorButton
      {
        Size = new Size(30, 25)
      };

      // Item order matters: index 0 is Constant, 1 Linear, 2 Inverse Squared, matching the index
      // passed to SetFallOffLights and the values given to FalloffCommand.
      m_selected_light_drop_down = new DropDown() { };

      m_selected_light_drop_down.Items.Add(Localization.LocalizeString("Constant", 1477), "Constant");
      m_selected_light_drop_down.Items.Add(Localization.LocalizeString("Linear", 1478), "Linear");
      m_selected_light_drop_down.Items.Add(Localization.LocalizeString("Inverse Squared", 1479), "Inverse Squared");
      
      // setup the context menu
      m_context_menu_add = new ContextMenu();
      m_context_menu_add.Items.Add(new LightCommand(LightCommandType.PointLight));
      m_context_menu_add.Items.Add(new LightCommand(LightCommandType.SpotLight));
      m_context_menu_add.Items.Add(new LightCommand(LightCommandType.DirectionalLight));
      m_context_menu_add.Items.Add(new LightCommand(LightCommandType.LinearLight));
      m_context_menu_add.Items.Add(new LightCommand(LightCommandType.RectangularLight));

      m_bEditMenuTaskExecuting = false;

      // Two-state, so Checked always holds true or false; ManualControlChanged and
      // EnableDisableControls read Checked.Value.
      m_sun_manual_control_cb = new CheckBox
      {
        Text = Localization.LocalizeString("Manual control", 1386),
        ThreeState = false
      };
      
      m_sun_intensity_slider = new Slider("LightsSunIntensitySlider", null, false)
      {
        Height = 28,
        Decimals = 2,
        MultipleValues = false,
        AllowValuesToCross = false,
        AllowValuesToCrossRange = true,
        AllowValuesToCrossMinRange = false,
        DrawNumberUnderPoint = true,
        DrawArrows = true,
        NewUIStyle = true,
        ToolTip = Localization.LocalizeString("Intensity", 2001)
      };
      m_sun_intensity_slider.SetMinMax(0, 5);

      m_sun_on_button = new Button
      {
        Size = new Size(24, 24),
        ToolTip = Localization.LocalizeString("Sun on/off.", 1387)
      };

      // AlternateText holds the hint for when the skylight is off; EnableDisableControls disables
      // this slider in that state.
      m_skylight_intensity_slider = new Slider("LightsPanelSkylightIntensitySlider", null, false)
      {
        Height = 28,
        Decimals = 2,
        MultipleValues = false,
        AllowValuesToCross = false,
        AllowValuesToCrossRange = true,
        AllowValuesToCrossMinRange = false,
        DrawNumberUnderPoint = true,
        DrawArrows = true,
        AlternateText = Localization.LocalizeString("Enable skylight to change", 1558),
        NewUIStyle = true,
        ToolTip = Localization.LocalizeString("Intensity", 2002)
      };
      m_skylight_intensity_slider.SetMinMax(0, 5);

      m_skylight_on_button = new Button
      {
        Size = new Size(24, 24),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_LightsPanelSkylightOnSvg, new Size(m_on_off_button_size, m_on_off_button_size)),
        ToolTip = Localization.LocalizeString("Skylight on/off", 1559)
      };

      // The skylight dial label font is scaled to 75 percent of the system font, or 60 percent on
      // macOS.
      float height_factor = 0.75f;
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        height_factor = 0.6f;
      }
      m_skylight_angle = new RotationDial
      {
        Font = new Font(font.Family, font.Size * height_factor, font.FontStyle, font.FontDecoration),
        ToolTip = Localization.LocalizeString("Skylight angle", 2003)
      };

      m_dial_azimuth = new AzimuthDial
      {
        Size = new Size(65, 65),
        Font = new Font(font.Family, font.Size * 0.75f, font.FontStyle, font.FontDecoration),
        ManualControl = true,
        ToolTip = Localization.LocalizeString("Azimuth", 2004)
      };
      m_dial_altitude = new AltitudeDial
      {
        Size = new Size(65, 65),
        Font = new Font(font.Family, font.Size * 0.75f, font.FontStyle, font.FontDecoration),
        ManualControl = true,
        ToolTip = Localization.LocalizeString("Altitude", 2005)
      };

      m_now_btn = new Button
      {
        Text = Localization.LocalizeString("Now", 1561)
      };

      m_here_btn = new Button
      {
        Width = 30,
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_SunDialogHereSvg, new Size(24, 24)),
        ToolTip = Localization.LocalizeString("Current location", 876)
      };

      m_more_settings_btn = new Button
      {
        Text = Localization.LocalizeString("More settings...", 2193)
      };

      m_slider_date = new DateSlider
      {
        Size = new Size(100, row_heigth),
        BackgroundColor = Colors.White
      };
      m_slider_time = new TimeSlider
      {
        Size = new Size(100, row_heigth),
        BackgroundColor = Colors.White
      };

      m_datetime_picker = new DateTimePicker { Mode = DateTimePickerMode.DateTime };

      m_sun_lb = new LabelSeparator
      {
        Text = Localization.LocalizeString("Sun", 1562)
      };
      m_skylight_lb = new LabelSeparator
      {
        Text = Localization.LocalizeString("Skylight", 1563)
      };
     
      // Windows uses the normal font for the layer labels and other platforms the small one.
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        m_font = Rhino.Resources.EtoFonts.NormalFont; // osx does not like this font
      }
      else
      {
        m_font = Rhino.Resources.EtoFonts.SmallFont;
      }

      m_collection = new SortableTreeGridItemCollection();
      m_collection_button_row = new SortableObservableCollection<LightElement>();
      //  setup the grid
      m_gv = new CustomGridView
      {
        GridLines = GridLines.None,
        RowHeight = row_heigth,
        AllowMultipleSelection = true,
      };

      // Enabled column cells are created per row as an image view bound to the row element's
      // on/off image and tooltip, so the icon follows the LightElement it is given.
      CustomCell customCell = new CustomCell
      {
        CreateCell = e =>
        {
          var imageView = new ImageView();
          imageView.BindDataContext(c => c.Image, (LightElement m) => m.Image);
          imageView.BindDataContext(c => c.ToolTip, (LightElement m) => m.OnOffText);

          return imageView;
        }
      };
      // Column ID strings such as "Enabled", "Name", "Color", "Intensity", "Type", "Layer" and
      // "Falloff" are compared literally in the mouse, click, editing, formatting and header
      // handlers, so a changed ID here must be changed in those comparisons too.
      GridColumn gridEnabledColumn = new GridColumn
      {
        DataCell = customCell,
        ID = "Enabled",
        Width = Rhino.Runtime.HostUtils.RunningOnOSX ? 25 : 35,
        Editable = false,
        Sortable = false,
        AutoSize = true
      };
      m_gv.Columns.Add(gridEnabledColumn);
      
      // Name is the only text-edit column; AutoSelectMode.Always selects the whole text when
      // editing starts.
      m_name_column = new GridColumn()
      {
        DataCell = new TextBoxCell
        {
          Binding = Eto.Forms.Binding.Property((LightElement r) => r.Name),
          AutoSelectMode = AutoSelectMode.Always,
          Style = "no-mouse-drag"
        },
        HeaderText = Localization.LocalizeString("Name", 12),
        ID = "Name", Width = 80,
        Editable = true,
        Sortable = true,
        AutoSize = true
      };
      m_gv.Columns.Add(m_name_column);
     
      m_gv.Columns.Add(new GridColumn
      {
        DataCell = new ColorCell(),
        HeaderText = Localization.LocalizeString("Color", 15),
        ID = "Color",
        Width = Rhino.Runtime.HostUtils.RunningOnOSX ? 30 : 30
      });

      // Isolate column check box is hidden for rows whose ShowCheckBox is false and its checked
      // state is bound to the element's Solo flag.
      customCell = new CustomCell
      {
        CreateCell = e =>
        {
          var checkPanel = new CheckBoxPanel();
          checkPanel.BindDataContext(c => c.Visible, (LightElement m) => m.ShowCheckBox);
          checkPanel.CheckBox.CheckedBinding.BindDataContext((LightElement m) => m.Solo);

          return checkPanel;
        }
      };

      m_gv.Columns.Add(new GridColumn
      {
        DataCell = customCell,
        HeaderText = Localization.LocalizeString("Isolate", 45),
        ID = "Isolate",
        Width = Rhino.Runtime.HostUtils.RunningOnOSX ? 35 : 35
      });

      customCell = new CustomCell {
        CreateCell = e =>
        {
          var imageView = new ImageView();
          imageView.BindDataContext(c => c.Image, (LightElement m) => m.TypeImage);
          imageView.BindDataContext(c => c.ToolTip, (LightElement m) => m.TypeText);

          return imageView;
        }
      };
      m_gv.Columns.Add(new GridColumn
      {
        DataCell = customCell,
        HeaderText = Localization.LocalizeString("Type", 13),
        ID = "Type",
        Width = Rhino.Runtime.HostUtils.RunningOnOSX ? 45 : 35,
        Editable = false,
        Sortable = true
      });

      // Intensity is editable in the grid; CellEditing blocks the edit for groups and for lights
      // whose intensity is read-only.
      GridColumn intensityColumn = new GridColumn
      {
        DataCell = new NumericCell(),
        HeaderText = Localization.LocalizeString("Intensity", 14),
        ID = "Intensity",
        Width = 50,
        Editable = true,
        Sortable = true
      };
      m_gv.Columns.Add(intensityColumn);

      layer_enabled_column = new GridColumn
      {
        DataCell = new ImageViewCell { Binding = Eto.Forms.Binding.Property((LightElement r) => r.LayerImage) },
        ID = "LayerEnabled",
        Width = Rhino.Runtime.HostUtils.RunningOnOSX ? 25 : 35,
        Editable = false,
        Sortable = false,
        AutoSize = true
      };
      m_gv.Columns.Add(layer_enabled_column);

      // Layer column uses a label drawn in the dimmed text color; ConfigureCell reassigns the data
      // context and recolors a reused label, so a selected row gets the highlight-based variant.
      m_gv.Columns.Add(new GridColumn
      {
        DataCell = new CustomCell 
        { 
          CreateCell = e =>
          {
            var label = new Label
            {
              Font = m_font,
              VerticalAlignment = VerticalAlignment.Center,
              TextColor = DisabledTextColor(e.IsSelected)
            };

            label.BindDataContext(c => c.Text, (LightElement m) => m.Layer ?? string.Empty);

            return label;
          },
          ConfigureCell = (e, control) =>
          {
            // ConfigureCell can be called without a control, and then there is nothing to update.
            if (null == control)
              return;

            control.DataContext = e.Item;
            if (control is Label label)
              label.TextColor = DisabledTextColor(e.IsSelected);
          }
        },
        HeaderText = Localization.LocalizeString("Layer", 16),
        ID = "Layer",
        Width = 50,
        Editable = false, 
        Sortable = true, 
      });

      m_gv.Columns.Add(new GridColumn
      {
        DataCell = new FalloffCell(),
        HeaderText = Localization.LocalizeString("Falloff", 1476),
        ID = "Falloff",
        Width = Rhino.Runtime.HostUtils.RunningOnOSX ? 45 : 85,
        Editable = false,
        Sortable = true
      });

      // Expand and collapse handlers keep m_expanded_state current so expansion survives
      // collection rebuilds.
      m_gv.Collapsed += ItemCollapsed;
      m_gv.Expanded += ItemExpanded;
      m_gv.AllowColumnReordering = false;
      m_gv.Border = BorderType.None;

      // Default sort is by name ascending, so the first click on the Name header flips it to
      // descending.
      m_sort_type = SortByType.Name;
      m_sort_name_asc = true;
      m_sort_lightype_asc = true;
      m_sort_falloff_asc = true;
      m_sort_intensity_asc = true;
      m_sort_group_asc = true;
      m_sort_layer_asc = true;

      m_add_button_panel = new Panel();
      m_add_button = new ImageButton(Rhino.Resources.ResourceIds.Tabs_TabLightManagerIcoSvg, Localization.LocalizeString("Add light", 2026))
      {
        UseOverlayIcon = true
      };
      m_add_button.Click += AddButtonClicked;
      m_filterButton = new ImageButton(Rhino.Resources.ResourceIds.FilterMenuBlueSvg, Localization.LocalizeString("Filters and tools", 2027));
      m_filterButton.MouseDown += OnFilterButtonClicked;
      m_expanded_state = new List<ExpandedItem>();
      m_light_editing = false;

      m_help_btn = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemHelpSvg, Localization.LocalizeString("Help", 2170));
      m_help_btn.Click += (sender,args) => { Rhino.UI.RhinoHelp.Show(HelpUrl); };
    }

    /// <summary>
    /// Builds and shows the filter menu below the button. Any cell edit in progress is committed
    /// first. The three view model flags are reloaded from persisted settings before the check
    /// items are created, so each check mark reflects the stored value.
    /// </summary>
    private void OnFilterButtonClicked(object sender, MouseEventArgs args)
    {
      if (m_gv.IsEditing)
      {
        m_gv.CommitEdit();
      }

      var button = sender as ImageButton;

      if (ViewModel == null || button == null)
      {
        return;
      }

      ViewModel.ShowLightsOnLayersOff = Definitions.LightsPanelSettings.GetShowLightsOnLayersOff();
      ViewModel.ShowGroups = Definitions.LightsPanelSettings.GetShowGroups();
      ViewModel.SelectionToViewport = Definitions.LightsPanelSettings.GetSelectionToViewport();

      var selectToViewportMenuItem = new CheckMenuItem
      {
        Text = Localization.LocalizeString("Light selection to viewport", 1383),
        Checked = ViewModel.SelectionToViewport
      };
      selectToViewportMenuItem.Click += OnViewportSelectionClick;

      var showGroupsMenuItem = new CheckMenuItem
      {
        Text = Localization.LocalizeString("Show groups", 1385),
        Checked = ViewModel.ShowGroups
      };
      showGroupsMenuItem.Click += OnShowGroupsClick;


      var showLightsOnLayersOffMenuItem = new CheckMenuItem
      {
        Text = Localization.LocalizeString("Show lights on layers that are off", 1381),
        Checked = ViewModel.ShowLightsOnLayersOff
      };
      showLightsOnLayersOffMenuItem.Click += OnLightsOnLayersOffClick;

      // open context menu
      var menu = new ContextMenu();
      menu.Items.Add(selectToViewportMenuItem);
      menu.Items.Add(new SeparatorMenuItem());
      menu.Items.Add(showGroupsMenuItem);
      menu.Items.Add(showLightsOnLayersOffMenuItem);
      // Anchors the menu at the button's bottom-left corner: X is 0 and Y is the button's height.
      var location = new PointF { X = 0, Y = button.Height };

      menu.Show(button, location);
    }

    /// <summary>
    /// Each toggle flips the view model flag, applies it, which makes the view model display its
    /// data again, and then persists it so the next OnFilterButtonClicked reads the new value.
    /// </summary>
    private void OnViewportSelectionClick(object sender, EventArgs e)
    {
      ViewModel.SelectionToViewport = !ViewModel.SelectionToViewport;
      ViewportSelection(ViewModel.SelectionToViewport);
      Definitions.LightsPanelSettings.SetSelectionToViewport(ViewModel.SelectionToViewport);
    }

    private void OnShowGroupsClick(object sender, EventArgs e)
    {
      ViewModel.ShowGroups = !ViewModel.ShowGroups;
      ShowGroups(ViewModel.ShowGroups);
      Definitions.LightsPanelSettings.SetShowGroups(ViewModel.ShowGroups);
    }

    private void OnLightsOnLayersOffClick(object sender, EventArgs e)
    {
      ViewModel.ShowLightsOnLayersOff = !ViewModel.ShowLightsOnLayersOff;
      LightsLayer(ViewModel.ShowLightsOnLayersOff);
      // The layer on/off column is shown or hidden together with the flag it depends on.
      layer_enabled_column.Visible = ViewModel.ShowLightsOnLayersOff;
      Definitions.LightsPanelSettings.SetShowLightsOnLayersOff(ViewModel.ShowLightsOnLayersOff);
    }

    /// <summary>
    /// Lays out the panel: the grid in the first splitter pane, the sun, skylight and
    /// selected-light groups stacked in the second, and a top row with the add, filter and help
    /// buttons. A null row in a TableLayout is an empty scaling row that takes up leftover space.
    /// Also creates both timers.
    /// </summary>
    private void InitializeLayout()
    {
      TableLayout sun_table = new TableLayout
      {
        Rows =
        {
          new TableRow(m_sun_on_button, m_sun_manual_control_cb)
        }
      };

      // Null rows above and below the slider share the spare height, centering the slider beside
      // the azimuth and altitude dials.
      TableLayout sun_intensity_table = new TableLayout
      {
        Rows =
        {
          null,
          new TableRow(new TableCell(m_sun_intensity_slider, true)),
          null
        }
      };

      TableLayout sun_intensity_dials_table = new TableLayout
      {
        Rows =
        {
          new TableRow(new TableCell(sun_intensity_table, true), new TableCell(m_dial_azimuth), new TableCell(m_dial_altitude)),
        }
      };

      TableLayout skylight_on_table = new TableLayout
      {
        Rows =
        {
          null,
          new TableRow(new TableCell(m_skylight_on_button))
        }
      };

      TableLayout skylight_intensity_table = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(4, 4),
        Rows =
        {
          null,
          new TableRow(new TableCell(skylight_on_table), new TableCell(m_skylight_intensity_slider, true)),
          null
        }
      };

      TableLayout skylight_angle_dial_table = new TableLayout
      {
        Rows =
        {
          new TableRow(m_skylight_angle)
        }
      };

      TableLayout skylight_table = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(2, 2),
        Rows =
        {
          new TableRow(new TableCell(skylight_intensity_table, true), new TableCell(skylight_angle_dial_table))
        }
      };


      TableLayout more_table = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(2, 2),
        Rows =
        {
          new TableRow(new TableCell(m_more_settings_btn), null),
          null
        }
      };
      TableLayout sun_datetime_table = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(2, 2),
        Rows =
        {
          new TableRow { Cells = { new TableCell(m_datetime_picker, true), new TableCell(m_now_btn), new TableCell(m_here_btn) } },
          new TableRow { Cells = { more_table } }
        }
      };

      TableLayout sun_time_date_table = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow
          {
            Cells = { new TableCell(m_slider_time, true), new TableCell(m_slider_date, true) },
          }
        }
      };

      // Time and date sliders sit above the date-time picker with its Now and Here buttons and the
      // More settings button.
      TableLayout light_time_date_table = new TableLayout
      {
        Rows =
        {
          new TableRow(sun_time_date_table),
          new TableRow(sun_datetime_table)
        }
      };

      TableLayout selected_light_color_and_fall_off_table = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(m_selected_light_on_button, m_selected_light_color_btn, m_selected_light_drop_down),
          null
        }
      };

      // Adds 7 pixels above the hardness slider within its row.
      TableLayout selected_lights_spotlight_row1_widget = new TableLayout
        {
          Padding = new Padding(0, 7, 0, 0),
          Rows =
          {
            new TableRow(new TableCell(m_selected_light_spotlight_hardness_slider, true)),
            null
          }
        };
      m_selected_lights_spotlight_slider_table = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(2, 2),
        Rows =
        {
          new TableRow(new TableCell(m_spotlight_hardness_img), new TableCell(selected_lights_spotlight_row1_widget, true)),
          null
        }
      };

      TableLayout selected_lights_intensity_row1_widget = new TableLayout
      {
        Padding = new Padding(0, 7, 0, 0),
        Rows =
        {
          new TableRow(new TableCell(m_selected_light_shadow_intensity_slider, true)),
          null
        }
      };
      TableLayout selected_lights_intensity_row = new TableLayout
      {
        Rows =
        {
          new TableRow(new TableCell(m_intensity_img), new TableCell(m_selected_light_intensity_slider, true), new TableCell(m_shadow_intensity_img), new TableCell(selected_lights_intensity_row1_widget, true)),
          null
        }
      };

      // The three size rows share the CreateSizeRow layout; SetSelectedLightsValuesToUI shows each
      // only when some selected light has that dimension.
      m_selected_lights_radius_table = CreateSizeRow(m_selected_light_radius_img, m_selected_light_radius_slider);
      m_selected_lights_width_table  = CreateSizeRow(m_selected_light_width_img,  m_selected_light_width_slider);
      m_selected_lights_length_table = CreateSizeRow(m_selected_light_length_img, m_selected_light_length_slider);

      TableLayout selected_light_details_table = new TableLayout
      {
        Rows =
        {
          selected_lights_intensity_row,
          m_selected_lights_spotlight_slider_table,
          m_selected_lights_radius_table,
          m_selected_lights_width_table,
          m_selected_lights_length_table,
          null
        }
      };

      m_selected_light_table = new TableLayout
      {
        Rows =
        {
          new TableRow(selected_light_color_and_fall_off_table),
          new TableRow(selected_light_details_table),
          null
        }
      };

      // Lower splitter pane; its left and right padding is taken from Rhino's table layout padding
      // and its rows stack sun, sun dials, date and time, skylight and selected-light groups.
      TableLayout buttons_layout = new TableLayout
      {
        Padding = new Eto.Drawing.Padding(RhinoLayout.Padding(RhinoLayout.PaddingType.TableLayout).Left, 0, RhinoLayout.Padding(RhinoLayout.PaddingType.TableLayout).Right, 0),
        Spacing = new Eto.Drawing.Size(2, 2),
        Rows =
        {
          new TableRow(sun_table),
          sun_intensity_dials_table,
          light_time_date_table,
          new TableRow(skylight_table),
          new TableRow(m_selected_light_table),
          null
        }
      };


      m_add_button_panel.Content = m_add_button;

      TopRowButtonLayout filter_layout = new TopRowButtonLayout() {ItemPadding = new Padding(0)};
      filter_layout.Items.Add(m_add_button_panel);
      filter_layout.Items.Add(m_filterButton);
      filter_layout.Items.Add(m_help_btn);

      // Grid background follows the theme's list color; OnGridTableThemeChanged updates it when
      // the theme changes.
      m_grid_table = new TableLayout { BackgroundColor = ThemeSettings.Content.List.Enabled.Background, Rows = { new TableRow(m_gv) { ScaleHeight = true } } };

      // Starts vertical; DockLocationChanged switches to horizontal when docked top or bottom, and
      // the saved relative position is loaded per orientation.
      m_splitter = new Splitter { 
        Orientation = Orientation.Vertical, 
        SplitterWidth = RhinoLayout.SplitterWidth,
        FixedPanel = SplitterFixedPanel.None, 
        Panel1 = m_grid_table, 
        Panel2 = buttons_layout,
        Panel1MinimumSize = 50
      };

      TableLayout content = new TableLayout { Rows = { new TableRow(m_splitter) { ScaleHeight = true } } };

      // Only the splitter row scales with the panel's height; the button row keeps its natural
      // height.
      this.Content = new RhinoPanelTableLayout { Rows = { new TableRow(filter_layout), new TableRow(content) { ScaleHeight = true } } };

      // Intervals are in seconds: 0.05 before the color dialog, 0.1 before the properties display.
      m_color_timer = new UITimer { Interval = 0.05 };
      m_color_timer.Elapsed += OnColorTimer;

      m_properties_timer = new UITimer { Interval = 0.1 };
      m_properties_timer.Elapsed += OnPropertiesTimer;
    }

    /// <summary>
    /// Chooses the settings key from the dock location so top or bottom docking and side docking
    /// keep separate positions. A stored value is clamped into 0 to 1, and with no stored settings
    /// the split is placed at 0.8. Example: a stored 1.3 becomes 1.0 and a stored -0.2 becomes 0.0.
    /// </summary>
    private void UpdateSplitterPosition()
    {
      if (DockLocation == DockLocation.Top || DockLocation == DockLocation.Bottom)
      {
        if (LoadSplitterPosition("splitter_horizontal", out var pos))
          m_splitter.RelativePosition = Math.Max(0.0, Math.Min(1.0, pos));
        else
          m_splitter.RelativePosition = 0.8;
      }
      else
      {
        if (LoadSplitterPosition("splitter_vertical", out var pos))
          m_splitter.RelativePosition = Math.Max(0.0, Math.Min(1.0, pos));
        else
          m_splitter.RelativePosition = 0.8;
      }
    }

    /// <summary>
    /// One-shot: the timer stops itself before acting, so each Start leads to one properties
    /// display for the lights stored by OnMouseDoubleClick.
    /// </summary>
    private void OnPropertiesTimer(object sender, EventArgs e)
    {
      m_properties_timer.Stop();

      if (m_properties_lights != null)
      {
        ViewModel.ShowLightsProperties(m_properties_lights);
      }
    }

    /// <summary>
    /// One-shot handler for a click in the Color column. Sun, skylight and group rows are skipped;
    /// otherwise a color dialog opens at the light's current color, and every ColorChanged writes
    /// the new color straight into the light while the dialog is open.
    /// </summary>
    private void OnColorTimer(object sender, EventArgs e)
    {
      m_color_timer.Stop();

      if (m_color_light == null) return;

      bool is_sun = m_color_light.IsSun || m_color_light.IsSkyLight;

      if (!is_sun && !m_color_light.Expandable)
      {
        m_color_dialog = new ColorDialog
        {
          Color = m_color_light.ColorValue,
          AllowAlpha = true,
        };
        m_color_dialog.ColorChanged += delegate
        {
          m_color_light.ColorValue = m_color_dialog.Color;
        };
        m_color_dialog.ShowDialog(null);
      }
    }

    /// <summary>
    /// Records an expanded group's id once; ContainsExpandedItem prevents duplicate records.
    /// </summary>
    private void ItemExpanded(object sender, TreeGridViewItemEventArgs e)
    {
      LightElement light = (LightElement)e.Item;

      if (!ContainsExpandedItem(light.Id))
      {
        m_expanded_state.Add(new ExpandedItem(light.Id, true));
      }
    }

    /// <summary>
    /// Linear search of the stored expansion ids.
    /// </summary>
    private bool ContainsExpandedItem(Guid uuid)
    {
      foreach (var item in m_expanded_state)
      {
        if (item.Id == uuid) 
          return true;
      }
      return false;
    }

    /// <summary>
    /// Removes the first record with the collapsed item's id; the break leaves the loop right after
    /// Remove, before the enumerator would advance over the changed list.
    /// </summary>
    private void ItemCollapsed(object sender, TreeGridViewItemEventArgs e)
    {
      LightElement light = (LightElement)e.Item;

      foreach (ExpandedItem item in m_expanded_state)
      {
        if (item.Id == light.Id)
        {
          m_expanded_state.Remove(item);
          break;
        }
      }
    }

    private void AddButtonClicked(object sender, EventArgs e)
    {
      ShowAddMenu();
    }

    /// <summary>
    /// The add menu is shown relative to the parent window, and its Closed event goes to
    /// ContextMenuClosed, whose body is empty.
    /// </summary>
    private void ShowAddMenu()
    {
      m_add_button_panel.ContextMenu = m_context_menu_add;
      m_add_button_panel.ContextMenu.Show(ParentWindow);
      m_add_button_panel.ContextMenu.Closed += ContextMenuClosed;
    }

    /// <summary>
    /// On load the saved splitter position is applied for the current dock location, then the value
    /// handlers are attached.
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      UpdateSplitterPosition();
      RegisterControlEvents();
    }

    /// <summary>
    /// Handlers removed here are attached again by the next load's RegisterControlEvents.
    /// </summary>
    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Attaches every handler that forwards control changes to the view model. Code that sets
    /// control values calls UnRegisterControlEvents first and this afterwards, so those writes do
    /// not call back into the view model; m_control_hook makes repeated calls harmless.
    /// </summary>
    private void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_gv.MouseDoubleClick += OnMouseDoubleClick;

        m_gv.CellClick += CellClick;
        m_gv.MouseDown += OnMouseDown;
        m_gv.MouseUp += OnMouseUp;
        
        m_gv.ColumnHeaderClick += HeaderClick;
        
        m_filterButton.MouseUp += OnFilterButtonClicked;

        m_gv.SelectedRowsChanged += SelectedRowsChanged;
        m_gv.CellEditing += CellEditing;
        m_gv.CellEdited += CellEdited;
        m_gv.CellFormatting += OnCellFormatting;

        m_sun_manual_control_cb.CheckedChanged += ManualControlChanged;
        m_sun_on_button.Click += SunOnChanged;
        m_skylight_on_button.Click += SkylightOnChanged;
        m_sun_intensity_slider.PropertyChanged += SunIntensityChanged;
        m_skylight_intensity_slider.PropertyChanged += SkylightIntensityChanged;
        m_dial_altitude.AngleChanged += SunAltitudeChanged;
        m_dial_azimuth.AngleChanged += SunAzimuthChanged;
        m_datetime_picker.ValueChanged += OnDateTimePickerChanged;
        m_slider_date.ValueChanged += OnDateSliderValueChanged;
        m_slider_time.ValueChanged += OnTimeSliderValueChanged;
        m_skylight_angle.AngleChanged += SkylightRotationChanged;
        
        m_now_btn.Click += OnNowButtonClicked;
        m_here_btn.Click += OnHereButtonClicked;
        m_more_settings_btn.Click += OnMoreSettingsClicked;

        m_splitter.PositionChanged += OnSplitterPositionChanged;

        m_selected_light_on_button.Click += SelectedLightOnChanged;
        m_selected_light_color_btn.PropertyChanged += SelectedLightColorValueChanged;
        m_selected_light_drop_down.SelectedIndexChanged += SelectedLightDropDownIndexChanged;

        m_selected_light_intensity_slider.PropertyChanged += OnSelectedLightIntensityValueChanged;
        m_selected_light_shadow_intensity_slider.PropertyChanged += OnSelectedLightShadowIntensityValueChanged;
        m_selected_light_spotlight_hardness_slider.PropertyChanged += OnSelectedLightSpotlightHardnessValueChanged;

        m_selected_light_radius_slider.PropertyChanged += OnSelectedLightRadiusSliderChanged;
        m_selected_light_width_slider.PropertyChanged += OnSelectedLightWidthSliderChanged;
        m_selected_light_length_slider.PropertyChanged += OnSelectedLightLengthSliderChanged;

        ThemeSettings.ThemeChanged += OnGridTableThemeChanged;
        m_control_hook = true;
      }
    }

    /// <summary>
    /// On a theme change the grid background takes the new list color and the view model is asked
    /// to display its data again.
    /// </summary>
    void OnGridTableThemeChanged(object sender, EventArgs e)
    {
      if (m_grid_table != null)
        m_grid_table.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
      if (ViewModel != null)
        ViewModel.DisplayData();
    }

    /// <summary>
    /// Mirror of RegisterControlEvents; a handler added there must also be removed here, otherwise
    /// each unregister and register cycle would attach it one more time.
    /// </summary>
    private void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_gv.MouseDoubleClick -= OnMouseDoubleClick;

        m_gv.CellClick -= CellClick;
        m_gv.MouseUp -= OnMouseUp;
        m_gv.MouseDown -= OnMouseDown;
        m_gv.ColumnHeaderClick -= HeaderClick;
        m_filterButton.MouseUp -= OnFilterButtonClicked;
     
        m_gv.SelectedRowsChanged -= SelectedRowsChanged;
        m_gv.CellEditing -= CellEditing;
        m_gv.CellEdited -= CellEdited;
        m_gv.CellFormatting -= OnCellFormatting;

        m_sun_manual_control_cb.CheckedChanged -= ManualControlChanged;
        m_sun_on_button.Click -= SunOnChanged;
        m_skylight_on_button.Click -= SkylightOnChanged;
        m_sun_intensity_slider.PropertyChanged -= SunIntensityChanged;
        m_skylight_intensity_slider.PropertyChanged -= SkylightIntensityChanged;
        m_dial_altitude.AngleChanged -= SunAltitudeChanged;
        m_dial_azimuth.AngleChanged -= SunAzimuthChanged;
        m_datetime_picker.ValueChanged -= OnDateTimePickerChanged;
        m_slider_date.ValueChanged -= OnDateSliderValueChanged;
        m_slider_time.ValueChanged -= OnTimeSliderValueChanged;
        m_skylight_angle.AngleChanged -= SkylightRotationChanged;

        m_now_btn.Click -= OnNowButtonClicked;
        m_here_btn.Click -= OnHereButtonClicked;
        m_more_settings_btn.Click -= OnMoreSettingsClicked;

        m_splitter.PositionChanged -= OnSplitterPositionChanged;

        m_selected_light_on_button.Click -= SelectedLightOnChanged;
        m_selected_light_color_btn.PropertyChanged -= SelectedLightColorValueChanged;
        m_selected_light_drop_down.SelectedIndexChanged -= SelectedLightDropDownIndexChanged;

        m_selected_light_intensity_slider.PropertyChanged -= OnSelectedLightIntensityValueChanged;
        m_selected_light_shadow_intensity_slider.PropertyChanged -= OnSelectedLightShadowIntensityValueChanged;
        m_selected_light_spotlight_hardness_slider.PropertyChanged -= OnSelectedLightSpotlightHardnessValueChanged;

        m_selected_light_radius_slider.PropertyChanged -= OnSelectedLightRadiusSliderChanged;
        m_selected_light_width_slider.PropertyChanged -= OnSelectedLightWidthSliderChanged;
        m_selected_light_length_slider.PropertyChanged -= OnSelectedLightLengthSliderChanged;

        ThemeSettings.ThemeChanged -= OnGridTableThemeChanged;
        m_control_hook = false;
      }
    }

    /// <summary>
    /// Shows only the control groups that fit the focused row (the grid's SelectedItem): sun
    /// controls for the sun, skylight controls for the skylight, and none when no row is selected.
    /// Inside the sun group the manual check box picks between the azimuth and altitude dials and
    /// the date and time controls. Whenever a row is selected the selected-light values and ranges
    /// are refreshed at the end.
    /// </summary>
    private void EnableDisableControls()
    {
      LightElement light = m_gv.SelectedItem as LightElement;
      if (null != light)
      {
        if (light.IsSun)
        {
          m_sun_manual_control_cb.Visible = true;
          m_sun_on_button.Visible = true;
          m_sun_intensity_slider.Visible = true;

          // Checked has a value because the check box is two-state.
          if (m_sun_manual_control_cb.Checked.Value)
          {
            m_dial_altitude.Visible = true;
            m_dial_azimuth.Visible = true;
            m_datetime_picker.Visible = false;
            m_slider_time.Visible = false;
            m_slider_date.Visible = false;
            m_now_btn.Visible = false;
            m_here_btn.Visible = false;
            m_more_settings_btn.Visible = true;
          }
          else
          {
            m_dial_altitude.Visible = false;
            m_dial_azimuth.Visible = false;
            m_datetime_picker.Visible = true;
            m_slider_time.Visible = true;
            m_slider_date.Visible = true;
            m_now_btn.Visible = true;
            m_here_btn.Visible = true;
            m_more_settings_btn.Visible = true;
          }
          // Uses the blue off icon unless the view model reports the sun on.
          string sun_icon = Rhino.Resources.ResourceIds.Svg_LightsPanelSunOffBlueSvg;
          if (ViewModel.SunOn)
          {
            sun_icon = Rhino.Resources.ResourceIds.Svg_LightsPanelSunOnSvg;
          }
          m_sun_on_button.Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(sun_icon, new Size(m_on_off_button_size, m_on_off_button_size));
        }
        else
        {
          m_dial_altitude.Visible = false;
          m_dial_azimuth.Visible = false;
          m_datetime_picker.Visible = false;
          m_slider_time.Visible = false;
          m_slider_date.Visible = false;
          m_now_btn.Visible = false;
          m_here_btn.Visible = false;
          m_more_settings_btn.Visible = false;
          m_sun_manual_control_cb.Visible = false;
          m_sun_on_button.Visible = false;
          m_sun_intensity_slider.Visible = false;
        }

        if (light.IsSkyLight)
        {
          m_skylight_on_button.Visible = true;
          m_skylight_intensity_slider.Visible = true;
          m_skylight_angle.Visible = true;
         
          // A null SkylightOn leaves the icon and the enabled state of the skylight controls as
          // they were.
          if (ViewModel.SkylightOn != null)
          {
            if (ViewModel.SkylightOn.Value)
            {
              m_skylight_on_button.Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_LightsPanelSkylightOnSvg, new Size(m_on_off_button_size, m_on_off_button_size));
              m_skylight_intensity_slider.Enabled = true;
              m_skylight_angle.Enabled = true;
            }
            else
            {
              m_skylight_on_button.Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_LightsPanelSkylightOffBlueSvg, new Size(m_on_off_button_size, m_on_off_button_size));
              m_skylight_intensity_slider.Enabled = false;
              m_skylight_angle.Enabled = false;
            }
          }
         
        }
        else
        { 
          m_skylight_on_button.Visible = false;
          m_skylight_intensity_slider.Visible = false;
          m_skylight_angle.Visible = false;
        }

        // The selection changed, so size ranges are reset too; SetSelectedLightsValuesToUI hides
        // the selected-light table when the selection holds no leaf light, for example only the
        // sun.
        List<LightElement> selected_light_elements = GetSelectedLightElements();
        SetSelectedLightsValuesToUI(selected_light_elements, setSizeRange: true);
      }
      else
      {
        m_dial_altitude.Visible = false;
        m_dial_azimuth.Visible = false;
        m_datetime_picker.Visible = false;
        m_slider_time.Visible = false;
        m_slider_date.Visible = false;
        m_now_btn.Visible = false;
        m_here_btn.Visible = false;
        m_more_settings_btn.Visible = false;
        m_sun_manual_control_cb.Visible = false;
        m_sun_on_button.Visible = false;
        m_sun_intensity_slider.Visible = false;
        m_skylight_on_button.Visible = false;
        m_skylight_intensity_slider.Visible = false;
        m_skylight_angle.Visible = false;
        // With no row selected the selected-light table is hidden here directly.
        m_selected_light_table.Visible = false;
      }
    }

    /// <summary>
    /// Example: 90 degrees gives PI / 2, about 1.5708 radians.
    /// </summary>
    private static double DegreesToRadians(float deg)
    {
      return deg * System.Math.PI / 180.0;
    }

    /// <summary>
    /// Example: PI radians gives 180 degrees.
    /// </summary>
    private static double RadiansToDegrees(double rad)
    {
      return (rad / System.Math.PI) * 180.0;
    }

    /// <summary>
    /// The selected-light handlers share one pattern: each selected row is resolved to its element,
    /// a group row contributes its children instead of itself, and the leaf list goes to one view
    /// model setter. Here a null color, which marks a mixed selection, is not applied.
    /// </summary>
    private void SelectedLightColorValueChanged(object sender, EventArgs e)
    {
      List<LightElement> light_gelements = new List<LightElement>();
      foreach (var selected_row in m_gv.SelectedRows)
      {
        LightElement light_gelement = GetLightElementFromCollection(selected_row);
        if (light_gelement.Expandable)
        {
          foreach (LightElement element in light_gelement.Children)
          {
            light_gelements.Add(element);
          }
          continue;
        }
        light_gelements.Add(light_gelement);
      }
      if (m_selected_light_color_btn.Color.HasValue)
        ViewModel.SetColorLights(light_gelements, m_selected_light_color_btn.Color.Value);
    }

    /// <summary>
    /// ButtonEnabled holds the selection's common state: true when all are on, false when all are
    /// off, null when mixed. A click inverts it and a mixed selection is turned on. Example: all
    /// off gives false, so EnableLights receives true.
    /// </summary>
    private void SelectedLightOnChanged(object sender, EventArgs e)
    {
      List<LightElement> light_gelements = new List<LightElement>();
      foreach (var selected_row in m_gv.SelectedRows)
      {
        LightElement light_gelement = GetLightElementFromCollection(selected_row);
        if (light_gelement.Expandable)
        {
          foreach (LightElement element in light_gelement.Children)
          {
            light_gelements.Add(element);
          }
          continue;
        }
        light_gelements.Add(light_gelement);
      }
      if (m_selected_light_on_button.ButtonEnabled != null)
        ViewModel.EnableLights(light_gelements, !m_selected_light_on_button.ButtonEnabled.Value);
      else
        ViewModel.EnableLights(light_gelements, true);
    }

    private void SelectedLightDropDownIndexChanged(object sender, EventArgs e)
    {
      List<LightElement> light_gelements = new List<LightElement>();
      foreach (var selected_row in m_gv.SelectedRows)
      {
        LightElement light_gelement = GetLightElementFromCollection(selected_row);
        if (light_gelement.Expandable)
        {
          foreach (LightElement element in light_gelement.Children)
          {
            light_gelements.Add(element);
          }
          continue;
        }
        light_gelements.Add(light_gelement);
      }
      // SelectedIndex -1 marks a mixed falloff and is not sent.
      if (m_selected_light_drop_down.SelectedIndex != -1)
      {
        ViewModel.SetFallOffLights(light_gelements, m_selected_light_drop_down.SelectedIndex);
      }
    }

    private void OnSelectedLightIntensityValueChanged(object sender, PropertyChangedEventArgs e)
    {
      List<LightElement> light_gelements = new List<LightElement>();
      foreach (var selected_row in m_gv.SelectedRows)
      {
        LightElement light_gelement = GetLightElementFromCollection(selected_row);
        if (light_gelement.Expandable)
        {
          foreach (LightElement element in light_gelement.Children)
          {
            light_gelements.Add(element);
          }
          continue;
        }
        light_gelements.Add(light_gelement);
      }

      // The changed property name is passed through to the view model along with the value.
      if (m_selected_light_intensity_slider.Value1 != null)
        ViewModel.SetIntensityLights(light_gelements, m_selected_light_intensity_slider.Value1.Value, e.PropertyName);
    }

    private void OnSelectedLightShadowIntensityValueChanged(object sender, PropertyChangedEventArgs e)
    {
      List<LightElement> light_gelements = new List<LightElement>();
      foreach (var selected_row in m_gv.SelectedRows)
      {
        LightElement light_gelement = GetLightElementFromCollection(selected_row);
        if (light_gelement.Expandable)
        {
          foreach (LightElement element in light_gelement.Children)
          {
            light_gelements.Add(element);
          }
          continue;
        }
        light_gelements.Add(light_gelement);
      }

      // The slider shows percent, so the value is divided by 100 back to the 0 to 1 range.
      // Example: 40 becomes 0.4.
      if (m_selected_light_shadow_intensity_slider.Value1 != null)
        ViewModel.SetShadowIntensityLights(light_gelements, m_selected_light_shadow_intensity_slider.Value1.Value / 100.0, e.PropertyName);
    }

    private void OnSelectedLightSpotlightHardnessValueChanged(object sender, PropertyChangedEventArgs e)
    {
      List<LightElement> light_gelements = new List<LightElement>();
      foreach (var selected_row in m_gv.SelectedRows)
      {
        LightElement light_gelement = GetLightElementFromCollection(selected_row);
        if (light_gelement.Expandable)
        {
          foreach (LightElement element in light_gelement.Children)
          {
            light_gelements.Add(element);
          }
          continue;
        }
        light_gelements.Add(light_gelement);
      }

      // Same percent conversion as the shadow intensity handler.
      if (m_selected_light_spotlight_hardness_slider.Value1 != null)
        ViewModel.SetSpotlightHardnessLights(light_gelements, m_selected_light_spotlight_hardness_slider.Value1.Value / 100.0, e.PropertyName);
    }

    /// <summary>
    /// Size sliders collect lights through GetSelectedLeafLights, and the SizeKind tells
    /// SetSizeLights which dimension to change.
    /// </summary>
    private void OnSelectedLightRadiusSliderChanged(object sender, PropertyChangedEventArgs e)
    {
      if (m_selected_light_radius_slider.Value1 != null)
        ViewModel.SetSizeLights(GetSelectedLeafLights(), RdkLightsViewModel.SizeKind.Radius, m_selected_light_radius_slider.Value1.Value, e.PropertyName);
    }

    private void OnSelectedLightWidthSliderChanged(object sender, PropertyChangedEventArgs e)
    {
      if (m_selected_light_width_slider.Value1 != null)
        ViewModel.SetSizeLights(GetSelectedLeafLights(), RdkLightsViewModel.SizeKind.Width, m_selected_light_width_slider.Value1.Value, e.PropertyName);
    }

    private void OnSelectedLightLengthSliderChanged(object sender, PropertyChangedEventArgs e)
    {
      if (m_selected_light_length_slider.Value1 != null)
        ViewModel.SetSizeLights(GetSelectedLeafLights(), RdkLightsViewModel.SizeKind.Length, m_selected_light_length_slider.Value1.Value, e.PropertyName);
    }

    /// <summary>
    /// Saves under the key for the current dock orientation, the same key UpdateSplitterPosition
    /// reads.
    /// </summary>
    private void OnSplitterPositionChanged(object sender, EventArgs e)
    {
      if (DockLocation == DockLocation.Top || DockLocation == DockLocation.Bottom)
        SaveSplitterPosition("splitter_horizontal", m_splitter.RelativePosition);
      else
        SaveSplitterPosition("splitter_vertical", m_splitter.RelativePosition);
    }

    /// <summary>
    /// Horizontal split when docked top or bottom, vertical otherwise; the saved position for that
    /// orientation is then applied.
    /// </summary>
    public override void DockLocationChanged()
    {
      if (DockLocation == DockLocation.Top || DockLocation == DockLocation.Bottom)
      {
        m_splitter.Orientation = Orientation.Horizontal;
      }
      else
      {
        m_splitter.Orientation = Orientation.Vertical;
      }

      UpdateSplitterPosition();
    }

    /// <summary>
    /// Copies the view model's date and time into the picker and both sliders; if the focused row
    /// is the sun, its color is read again from the view model and its row reloaded.
    /// </summary>
    public void UpdateDateTimeInUI()
    {
      m_datetime_picker.Value = ViewModel.DateTimeValue;
      m_slider_date.DateTime = ViewModel.DateTimeValue;
      m_slider_time.DateTime = ViewModel.DateTimeValue;

      LightElement light = m_gv.SelectedItem as LightElement;

      if (null != light)
      { 
        if (light.IsSun)
        {
          light.ColorValue = ViewModel.GetSunColor();
          m_gv.ReloadItem(light, true);
        }
      }
    }

    private void OnMoreSettingsClicked(object sender, EventArgs e)
    {
      OpenModalSunDialog();
    }

    /// <summary>
    /// Takes the current location; the time zone comes from the nearest known city and stays 0 when
    /// none is found.
    /// </summary>
    private void OnHereButtonClicked(object sender, EventArgs e)
    {
      Rhino.Render.Sun.Here(out double lat, out double lon);
      double timezone = 0;

      City nearest = City.FindNearest(lat, lon);
      if (nearest != null)
      {
        timezone = nearest.TimeZone;
      }
      ViewModel.SetLocationTimeZone(lat, lon, timezone);
    }

    /// <summary>
    /// DateTime.Now is already local time, so ToLocalTime returns it unchanged.
    /// </summary>
    private void OnNowButtonClicked(object sender, EventArgs e)
    {
      ViewModel.SetSunDateTime(DateTime.Now.ToLocalTime());
      UpdateDateTimeInUI();
    }

    /// <summary>
    /// The date slider carries a full DateTime, which becomes the sun's time, and all three date
    /// controls are then synchronized from the view model.
    /// </summary>
    private void OnDateSliderValueChanged(object sender, EventArgs e)
    {
      ViewModel.SetSunDateTime(m_slider_date.DateTime);
      UpdateDateTimeInUI();
    }

    /// <summary>
    /// The dial works in degrees and the view model stores radians. Nothing is sent while
    /// SkylightRotation is null, and the rotation is set only when Equals reports it differs from
    /// the converted dial angle.
    /// </summary>
    private void SkylightRotationChanged(object sender, EventArgs e)
    {
      if (ViewModel.SkylightRotation != null)
      {
        if (!ViewModel.SkylightRotation.Equals(DegreesToRadians(m_skylight_angle.Angle)))
          ViewModel.SetSkylightRotation(DegreesToRadians(m_skylight_angle.Angle));
      }
    }

    private void OnTimeSliderValueChanged(object sender, EventArgs e)
    {
      ViewModel.SetSunDateTime(m_slider_time.DateTime);
      UpdateDateTimeInUI();
    }

    private void OnDateTimePickerChanged(object sender, EventArgs e)
    {
      // A cleared picker sends nothing, but the date controls are still synchronized from the view
      // model.
      if (m_datetime_picker.Value != null)
        ViewModel.SetSunDateTime(m_datetime_picker.Value.Value);

      UpdateDateTimeInUI();
    }

    /// <summary>
    /// Dial angles go to the view model without unit conversion.
    /// </summary>
    private void SunAltitudeChanged(object sender, EventArgs e)
    {
      ViewModel.SetSunAltitude(m_dial_altitude.Angle);
    }

    private void SunAzimuthChanged(object sender, EventArgs e)
    {
      ViewModel.SetSunAzimuth(m_dial_azimuth.Angle);
    }

    /// <summary>
    /// Sends the slider value together with the changed property name to the view model.
    /// </summary>
    private void SunIntensityChanged(object sender, PropertyChangedEventArgs e)
    {
      ViewModel.SetSunIntensity(m_sun_intensity_slider.Value1.Value, e.PropertyName);
    }

    private void SkylightIntensityChanged(object sender, PropertyChangedEventArgs e)
    {
      ViewModel.SetSkylightIntensity(m_skylight_intensity_slider.Value1.Value, e.PropertyName);
    }

    /// <summary>
    /// After the view model change, visibility is recomputed so the dials or the date controls
    /// appear.
    /// </summary>
    private void ManualControlChanged(object sender, EventArgs e)
    {
      ViewModel.SetSunManualControlOn(m_sun_manual_control_cb.Checked.Value);
      EnableDisableControls();
    }

    /// <summary>
    /// The sun and skylight buttons toggle their state in the view model, and visibility and icons
    /// are then recomputed.
    /// </summary>
    private void SunOnChanged(object sender, EventArgs e)
    {
      ViewModel.SetSunOnOff();
      EnableDisableControls();
    }

    private void SkylightOnChanged(object sender, EventArgs e)
    {
      ViewModel.SetSkylightOnOff();
      EnableDisableControls();
    }

    /// <summary>
    /// Stores a double under the LightsPanel child of this plug-in's persistent settings, marking
    /// both levels hidden from the settings user interface. Returns false when the plug-in or its
    /// settings cannot be found.
    /// </summary>
    public static bool SaveSplitterPosition(string key, double pos)
    {
      var plugin = PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      if (null == plugin)
        return false;

      var ps = PersistentSettings.FromPlugInId(plugin.Id);
      if (null == ps)
        return false;
      ps.HiddenFromUserInterface = true;

      var child = ps.AddChild("LightsPanel");
      child.HiddenFromUserInterface = true;

      child.SetDouble(key, pos);

      return true;
    }

    /// <summary>
    /// Reads a value saved by SaveSplitterPosition. Returns false with pos 0 when there is no
    /// plug-in, no settings or no LightsPanel child; when the child exists but the key does not,
    /// the GetDouble default of 0.8 is returned with true.
    /// </summary>
    public static bool LoadSplitterPosition(string key, out double pos)
    {
      pos = 0.0;

      var plugin = PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      if (null == plugin)
        return false;

      var ps = PersistentSettings.FromPlugInId(plugin.Id);
      if (null == ps)
        return false;

      if (false == ps.TryGetChild("LightsPanel", out var child))
        return false;

      pos = child.GetDouble(key, 0.8);

      return true;
    }

    /// <summary>
    /// Picks the sort key from the clicked header's ID and flips only that column's direction, then
    /// sorts. Clicking a different column flips that column's flag and leaves the previous column's
    /// flag as it was; an ID without a branch, such as Color, keeps the current key and direction
    /// and sorts again.
    /// </summary>
    private void HeaderClick(object sender, GridColumnEventArgs e)
    {
      if (e.Column.ID == null) return;

      if (e.Column.ID.Equals("Name"))
      {
        m_sort_type = SortByType.Name;
        m_sort_name_asc = !m_sort_name_asc;
      }

      if (e.Column.ID.Equals("Type"))
      {
        m_sort_type = SortByType.LightType;
        m_sort_lightype_asc = !m_sort_lightype_asc;
      }

      if (e.Column.ID.Equals("Falloff"))
      {
        m_sort_type = SortByType.Falloff;
        m_sort_falloff_asc = !m_sort_falloff_asc;
      }

      if (e.Column.ID.Equals("Intensity"))
      {
        m_sort_type = SortByType.Intensity;
        m_sort_intensity_asc = !m_sort_intensity_asc;
      }

      if (e.Column.ID.Equals("Group"))
      {
        m_sort_type = SortByType.Group;
        m_sort_group_asc = !m_sort_group_asc;
      }

      if (e.Column.ID.Equals("Layer"))
      {
        m_sort_type = SortByType.Layer;
        m_sort_layer_asc = !m_sort_layer_asc;
      }

      Sort();
    }

    /// <summary>
    /// Invoke runs SortCollection on the user interface thread, where it reassigns the grid's
    /// DataStore.
    /// </summary>
    private void Sort()
    {
      Application.Instance.Invoke(SortCollection);
    }

    /// <summary>
    /// Compares by Id, so a rebuilt element for the same light still matches.
    /// </summary>
    private bool CheckIfMouseDownLight(LightElement light)
    {
      if ((null != m_light_on_mouse_down) && (light.Id == m_light_on_mouse_down.Id))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Remembers which light was pressed in the Color, Name or Intensity column; any other column
    /// clears it. On Windows a press in Intensity starts editing at once. On macOS a right press is
    /// handled here: it may show a column menu, otherwise it adjusts the selection, selects those
    /// lights in the document immediately and opens the row menu. Windows handles the right button
    /// in OnMouseUp.
    /// </summary>
    private void OnMouseDown(object sender, MouseEventArgs e)
    {        
      PointF pt = e.Location;
      TreeGridCell cell = m_gv.GetCellAt(pt);
      if (null == cell)
        return;

      if (null == cell.Column)
        return;

      if (cell.Column.ID.Equals("Color"))
      {
        m_light_on_mouse_down = (LightElement)cell.Item;
      }
      else if (cell.Column.ID.Equals("FallOff"))
      {
        m_light_on_mouse_down = (LightElement)cell.Item;
      }
      else if (cell.Column.ID.Equals("Intensity"))
      {
        m_light_on_mouse_down = (LightElement)cell.Item;
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          if (cell.Item != null)
          {

            var light = cell.Item as LightElement;
            // The flat row index is recomputed from the element for BeginEdit.
            int row = GetRowIndexOfLight(light);
            m_gv.BeginEdit(row, cell.ColumnIndex);
          }
        }
      }
      else if (cell.Column.ID.Equals("Name"))
      {
        m_light_on_mouse_down = (LightElement)cell.Item;
      }
      else
      {
        m_light_on_mouse_down = null;
      }

      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        List<int> rows = new List<int>();
        if (e.Buttons == MouseButtons.Alternate)
        {
          // Any edit in progress is cancelled before the menu opens.
          m_gv.CancelEdit();

          LightElement light_gelement = (LightElement)cell.Item;
          if (null == light_gelement)
            return;

          if (TryShowColumnContextMenu(cell))
          {
            e.Handled = true;
            return;
          }

          int row = GetRowIndexOfLight(light_gelement);
          if (-1 == row)
            return;

          var keys = Keyboard.Modifiers;
           
          foreach (int r in m_gv.SelectedRows)
          {
            rows.Add(r);
          }

          // On macOS the Command key (Keys.Application) adds the clicked row to the selection;
          // without it, a click outside the selection selects only that row. A click on an already
          // selected row keeps the whole selection for the menu.
          if (Keys.Application == keys)
          {
            if (!rows.Contains(row))
            {
             
              rows.Add(row);
              m_gv.SelectedRows = rows.ToArray();
            }
          }
          else
          {
            if (!rows.Contains(row))
            {
              rows.Clear();
              m_gv.SelectedRow = row;
              rows.Add(row);
            }
          }

          // The menu's rows are turned into light ids and selected in the document before the menu
          // is built.
          List<Guid> ids = new List<Guid>();
          for (int i = 0; i < rows.Count; i++)
          {
            light_gelement = GetLightElementFromCollection(rows[i]);
            if (null != light_gelement)
            { 
              ids.Add(light_gelement.Id);
            }
          }

          ViewModel.SelectLightsInstant(ids);

          if (rows.Count > 0)
          {
            e.Handled = true;
            ClearGridContextMenu();
            SetupModifyContextMenu(rows.ToArray());

            if (null != m_context_menu_modify)
            {
              m_gv.ContextMenu = m_context_menu_modify;
              m_gv.ContextMenu.Closed += ContextMenuModifyClosed;
              m_gv.ContextMenu.Show(ParentWindow);
            }
          }
        }
      }
    }

    /// <summary>
    /// Handles two release gestures. A right click on Windows builds the row menu with the same
    /// selection rules as the macOS path in OnMouseDown, using Control instead of Command. A
    /// primary click in the Color column starts the color timer only if the press happened on the
    /// same light, so a drag from another row opens nothing; every primary click then tries the
    /// Falloff or Type column menu.
    /// </summary>
    private void OnMouseUp(object sender, MouseEventArgs e)
    {
      PointF pt = e.Location;

      List<int> rows = new List<int>();

      if (Rhino.Runtime.HostUtils.RunningOnWindows && e.Buttons == MouseButtons.Alternate)
      {
        m_gv.CancelEdit();

        TreeGridCell cell = m_gv.GetCellAt(pt);
        LightElement light_gelement = (LightElement)cell.Item;
        if (null == light_gelement)
          return;

        if (TryShowColumnContextMenu(cell))
          return;

        int row = GetRowIndexOfLight(light_gelement);
        if (-1 == row)
          return;

        var keys = Keyboard.Modifiers;
        foreach (int r in m_gv.SelectedRows)
        {
          rows.Add(r);
        }

        if (Keys.Control == keys)
        {
          if (!rows.Contains(row))
          {
            rows.Add(row);
            m_gv.SelectedRows = rows.ToArray();
          }
        }
        else
        {
          if (!rows.Contains(row))
          {
            rows.Clear();
            m_gv.SelectedRow = row;
            rows.Add(row);
          }
        }
        

        if (rows.Count > 0)
        {
          ClearGridContextMenu();
          SetupModifyContextMenu(rows.ToArray());

          if (null != m_context_menu_modify)
          {
            m_gv.ContextMenu = m_context_menu_modify;
            m_gv.ContextMenu.Closed += ContextMenuModifyClosed;
            m_gv.ContextMenu.Show(ParentWindow);
          }
        }
      }

      if (e.Buttons == MouseButtons.Primary)
      {
        TreeGridCell cell = m_gv.GetCellAt(pt);
        // Releases outside any column or row end here.
        if (null == cell.Column || null == cell.Item)
          return;

        if (null == cell.Column.ID)
          return;
       
        if (cell.Column.ID.Equals("Color"))
        {
          var light = cell.Item as LightElement;
          if (null == light)
            return;

          if (!CheckIfMouseDownLight(light))
            return;

          m_color_light = light;
          // The dialog opens from OnColorTimer 0.05 seconds later rather than inside the mouse
          // handler.
          m_color_timer.Start();
        }

        TryShowColumnContextMenu(cell);
      }
    }

    /// <summary>
    /// Shows a picker menu for the Falloff or Type cell of an ordinary light and returns true when
    /// it did. It returns false for other columns, missing cells, groups, the sun and the skylight,
    /// letting callers fall back to the row menu. Each picker first clears any earlier grid menu
    /// and clears itself again when closed.
    /// </summary>
    private bool TryShowColumnContextMenu(TreeGridCell cell)
    {
      if (null == cell || null == cell.Column?.ID)
        return false;

      var light = cell.Item as LightElement;
      if (null == light)
        return false;

      if (light.Expandable || light.IsSun || light.IsSkyLight)
        return false;

      if (cell.Column.ID.Equals("Falloff"))
      {
        ClearGridContextMenu();
        m_gv.ContextMenu = new ContextMenu();
        // Falloff values 0, 1 and 2 follow the same order as the drop-down items in
        // InitializeComponents.
        m_gv.ContextMenu.Items.Add(new FalloffCommand(Localization.LocalizeString("Constant", 1477), 0, ViewModel, light));
        m_gv.ContextMenu.Items.Add(new FalloffCommand(Localization.LocalizeString("Linear", 1478), 1, ViewModel, light));
        m_gv.ContextMenu.Items.Add(new FalloffCommand(Localization.LocalizeString("Inverse Squared", 1479), 2, ViewModel, light));
        m_gv.ContextMenu.Closed += OnFalloffContextMenuClosed;
        m_gv.ContextMenu.Show(ParentWindow);
        return true;
      }

      if (cell.Column.ID.Equals("Type"))
      {
        ClearGridContextMenu();
        m_gv.ContextMenu = new ContextMenu();
        m_gv.ContextMenu.Items.Add(new LightTypeCommand(Localization.LocalizeString("Point", 67), LightStyle.WorldPoint, ViewModel, light, true));
        m_gv.ContextMenu.Items.Add(new LightTypeCommand(Localization.LocalizeString("Spot", 68), LightStyle.WorldSpot, ViewModel, light, true));
        m_gv.ContextMenu.Items.Add(new LightTypeCommand(Localization.LocalizeString("Directional", 65), LightStyle.WorldDirectional, ViewModel, light, true));
        m_gv.ContextMenu.Items.Add(new LightTypeCommand(Localization.LocalizeString("Linear", 66), LightStyle.WorldLinear, ViewModel, light, true));
        m_gv.ContextMenu.Items.Add(new LightTypeCommand(Localization.LocalizeString("Rectangular", 69), LightStyle.WorldRectangular, ViewModel, light, true));
        m_gv.ContextMenu.Closed += OnLightTypeContextMenuClosed;
        m_gv.ContextMenu.Show(ParentWindow);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Turns an element into the flat row index the grid uses by counting top-level items and the
    /// children of expanded items in order; it returns 0 for the sun and 1 for the skylight without
    /// searching. Example: items A, expanded with two children, and B give A row 0, its children
    /// rows 1 and 2, and B row 3. Returns -1 when the light is not found.
    /// </summary>
    private int GetRowIndexOfLight(LightElement light)
    {
      int ret = 0;

      if (light.IsSun)
        return 0;

      if (light.IsSkyLight)
        return 1;

      foreach (LightElement item in m_collection)
      {
        if (item.Id.Equals(light.Id))
        {
          return ret;
        }

        ret++;

        if (item.Expanded)
        {
          foreach (LightElement item_element in item.Children)
          {
            if (item_element.Id.Equals(light.Id))
            {
              return ret;
            }

            ret++;
          }
        }
      }
      return -1;
    }

    /// <summary>
    /// Toggles lights on or off when the Enabled column is clicked and restores the grid selection
    /// afterwards. A single light flips its own state; for a group every child is changed together.
    /// On Windows, clicks whose X position is below 20 are ignored.
    /// </summary>
    private void CellClick(object sender, GridCellMouseEventArgs e)
    {
      GridColumn column = e.GridColumn;
      if (null == column)
        return;

      // Since we are a little callous in setting the LayerImageCell column non-editable in CellEditing
      // we'd better make sure to set it back and allow it to happen again if someone clicks on us.
      column.Editable = true;

      if (column.ID == null)
        return;

      if (column.ID.Equals("Enabled"))
      {
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          var location = e.Location;
          if (location.X < 20)
          {
            return;
          }
        }
        LightElement light_gelement = e.Item as LightElement;
        if (null == light_gelement)
          return;

        List<LightElement> light_gelements = new List<LightElement>();
        if (!light_gelement.Expandable)
        {
          // A single light's Enabled is read with .Value, so it must hold a known state.
          bool enabled = light_gelement.Enabled.Value;
            
          light_gelements.Add(light_gelement);
          // The selection is copied before EnableLights and reassigned after it.
          List<int> selected_rows = new List<int>();
          foreach (var selected_row in m_gv.SelectedRows)
          { 
            selected_rows.Add(selected_row);
          }

          ViewModel.EnableLights(light_gelements, !enabled);

          m_gv.SelectedRows = selected_rows.ToArray();
          return;
        }
        
        // A null Enabled on a group means its children differ; the click then turns them all on.
        // Example: children on and off both become on, while a group that is all on becomes all
        // off.
        if (light_gelement.Enabled == null)
        {
          foreach (LightElement element in light_gelement.Children)
          {
            light_gelements.Add(element);
          }
          List<int> selected_rows = new List<int>();
          foreach (var selected_row in m_gv.SelectedRows)
          { 
            selected_rows.Add(selected_row);
          }
          ViewModel.EnableLights(light_gelements, true);
          m_gv.SelectedRows = selected_rows.ToArray();
        }
        else
        {
          bool enabled = light_gelement.Enabled.Value;
          foreach (LightElement element in light_gelement.Children)
          { 
            light_gelements.Add(element);
          }
          List<int> selected_rows = new List<int>();
          foreach (var selected_row in m_gv.SelectedRows)
          { 
            selected_rows.Add(selected_row);
          }

          ViewModel.EnableLights(light_gelements, !enabled);

          m_gv.SelectedRows = selected_rows.ToArray();
        }
      }
    }

    /// <summary>
    /// Removes all three possible Closed handlers before dropping the menu; removing a handler that
    /// was never added has no effect, so this works whichever menu is attached.
    /// </summary>
    private void ClearGridContextMenu()
    {
      if (null != m_gv.ContextMenu)
      {
        m_gv.ContextMenu.Closed -= ContextMenuModifyClosed;
        m_gv.ContextMenu.Closed -= OnFalloffContextMenuClosed;
        m_gv.ContextMenu.Closed -= OnLightTypeContextMenuClosed;
        m_gv.ContextMenu = null;
      }
    }

    /// <summary>
    /// Each picker menu clears itself on close, so the grid has no context menu left attached for
    /// the next click.
    /// </summary>
    private void OnFalloffContextMenuClosed(object sender, EventArgs e)
    {
      ClearGridContextMenu();
    }

    private void OnLightTypeContextMenuClosed(object sender, EventArgs e)
    {
      ClearGridContextMenu();
    }
    /// <summary>
    /// Opens the editor that fits the double-clicked row: the modal sun dialog for the sun, the
    /// rendering command for the skylight, and the properties display for an ordinary light; groups
    /// get nothing. On macOS the light is first selected in the document and the properties display
    /// waits for m_properties_timer, while Windows shows it immediately.
    /// </summary>
    private void OnMouseDoubleClick(object sender, MouseEventArgs e)
    {
      TreeGridCell cell = m_gv.GetCellAt(e.Location);
      if (null == cell)
        return;

      LightElement light_gelement = cell.Item as LightElement;
      if (null == light_gelement)
        return;  

      if (light_gelement.IsSun)
      {
        // open the sun dialog with current values for ok or cancel / escape
        OpenModalSunDialog();
        return;
      }

      if (light_gelement.IsSkyLight)
      {
        RhinoApp.RunScript("_Rendering", true);
        return;
      }

      if (!light_gelement.Expandable)
      { 
        List<LightElement> light_gelements = new List<LightElement>() { light_gelement };

        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          List<Guid> ids = new List<Guid>();

          if (null != light_gelement)
          {
            ids.Add(light_gelement.Id);
          }
          ViewModel.SelectLightsInstant(ids);
        }

        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          ViewModel.ShowLightsProperties(light_gelements);
        }

        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          //  messy but we need to give the selected light time to change
          m_properties_lights = light_gelements;
          // The timer is started only when idle, so repeated double-clicks do not restart it; the
          // most recently stored lights are used when it fires.
          if (!m_properties_timer.Started)
          {
            m_properties_timer.Start();
          }
        }

      }
    }

    /// <summary>
    /// Copies the sun before showing the dialog and writes the copy back only when ShowModal
    /// returns false, so changes made in a cancelled dialog are undone.
    /// </summary>
    private void OpenModalSunDialog()
    {
      CopyDocumentSun();

      // Create a model dialog and run it
      var dlg = new SunModalDlg(m_doc_serial_number);
      dlg.RestorePosition();
      bool ok = dlg.ShowModal(RhinoEtoApp.MainWindow);
      if (!ok)
      {
        RestoreDocumentSun();
      }
    }

    /// <summary>
    /// Captures every sun field that RestoreDocumentSun writes back, so a field added to one method
    /// must be added to the other. The date is stored as local time, and nothing happens when the
    /// document is gone.
    /// </summary>
    private void CopyDocumentSun()
    {
      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);
      if (null == doc)
        return;
      Rhino.Render.Sun sun = doc.Lights.Sun;
      m_sun_data.North = sun.North;
      m_sun_data.Intensity = sun.Intensity;
      m_sun_data.SunOn = sun.Enabled;
      m_sun_data.ManualControlOn = sun.ManualControlOn;
      m_sun_data.Azimuth = sun.Azimuth;
      m_sun_data.Altitude = sun.Altitude;
      m_sun_data.DaylightSavingOn = sun.DaylightSavingOn;
      m_sun_data.DateTime = sun.GetDateTime(DateTimeKind.Local);
      m_sun_data.DaylightSavingMins = sun.DaylightSavingMinutes;
      m_sun_data.Longitude = sun.Longitude;
      m_sun_data.Latitude = sun.Latitude;
      m_sun_data.TimeZone = sun.TimeZone;
    }

    /// <summary>
    /// Writes the snapshot back to the document sun; the date and time are set as local time to
    /// match how CopyDocumentSun read them.
    /// </summary>
    private void RestoreDocumentSun()
    {
      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);
      if (null == doc)
        return;



      Rhino.Render.Sun sun = doc.Lights.Sun;
      sun.North = m_sun_data.North;
      sun.Intensity = m_sun_data.Intensity;
      sun.Enabled = m_sun_data.SunOn; // sun on
      sun.Azimuth = m_sun_data.Azimuth;
      sun.Altitude = m_sun_data.Altitude;
      sun.DaylightSavingOn = m_sun_data.DaylightSavingOn;
      sun.DaylightSavingMinutes = m_sun_data.DaylightSavingMins;
      sun.TimeZone = m_sun_data.TimeZone;
      sun.Latitude = m_sun_data.Latitude;
      sun.Longitude = m_sun_data.Longitude;
      sun.SetDateTime(m_sun_data.DateTime, DateTimeKind.Local);
      sun.ManualControlOn = m_sun_data.ManualControlOn;
    }

    /// <summary>
    /// Dims the text of read-only cells, which at present means only the Name cells of the sun and
    /// skylight rows, using the highlight-based variant for selected rows.
    /// </summary>
    private void OnCellFormatting(object sender, GridCellFormatEventArgs e)
    {
      if (e.Column?.ID == null)
        return;

      var light = e.Item as LightElement;
      if (light == null)
        return;

      if (IsReadOnlyCell(e.Column.ID, light))
        e.ForegroundColor = DisabledTextColor(IsRowSelected(e.Row));
    }

    /// <summary>
    /// Linear Contains over the selected rows; a negative row or a missing grid counts as not
    /// selected.
    /// </summary>
    private bool IsRowSelected(int row)
    {
      if (row < 0 || m_gv == null)
        return false;

      var selectedRows = m_gv.SelectedRows;
      return selectedRows != null && selectedRows.Contains(row);
    }

    /// <summary>
    /// Name is read-only only for the fixed Sun/Sky Light rows.
    /// </summary>
    private static bool IsReadOnlyCell(string columnId, LightElement light)
    {
      return columnId == "Name" && (light.IsSun || light.IsSkyLight);
    }

    /// <summary>
    /// macOS uses the system control text color, other platforms Rhino's control text paint color.
    /// </summary>
    internal static Eto.Drawing.Color EnabledTextColor()
    {
      if (Rhino.Runtime.HostUtils.RunningOnOSX) return Eto.Drawing.SystemColors.ControlText;
      return Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.ControlText).ToEto();
    }

    internal static Eto.Drawing.Color DisabledTextColor() => DisabledTextColor(false);

    /// <summary>
    /// Dimmed text is a blend from a text color toward a second color. Selected rows blend
    /// highlight text 35 percent toward the highlight color; macOS blends control text halfway
    /// toward the disabled text color; elsewhere the paint colors are blended 50 percent in dark
    /// mode and 70 percent otherwise.
    /// </summary>
    internal static Eto.Drawing.Color DisabledTextColor(bool rowSelected)
    {
      Eto.Drawing.Color text, background;
      float mix = 0.5f;
      if (rowSelected)
      {
        text = Eto.Drawing.SystemColors.HighlightText;
        background = Eto.Drawing.SystemColors.Highlight;
        mix = 0.35f;
      }
      else if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        text = Eto.Drawing.SystemColors.ControlText;
        background = Eto.Drawing.SystemColors.DisabledText;
      }
      else
      {
        text = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.ControlText).ToEto();
        background = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.DisabledText).ToEto();
        if (!Rhino.Runtime.HostUtils.RunningInDarkMode) mix = 0.7f;
      }
      return Blend(text, background, mix);
    }

    /// <summary>
    /// Linear interpolation of each channel including alpha: t of 0 returns from and t of 1 returns
    /// to. Example: a red channel going from 1.0 toward 0.0 at t 0.35 gives 0.65.
    /// </summary>
    private static Eto.Drawing.Color Blend(Eto.Drawing.Color from, Eto.Drawing.Color to, float t) =>
      new Eto.Drawing.Color(from.R + (to.R - from.R) * t, from.G + (to.G - from.G) * t, from.B + (to.B - from.B) * t, from.A + (to.A - from.A) * t);

    /// <summary>
    /// Decides whether a cell edit may proceed. Type, Layer and Falloff never edit; Name is blocked
    /// for the sun and skylight, Intensity for groups and read-only intensities. Blocking marks the
    /// column non-editable, which CellClick undoes, and on macOS also cancels the edit. On macOS an
    /// edit that starts while a grid menu is attached is cancelled unless the Edit command started
    /// it. An unnamed light's placeholder name is cleared so editing starts from an empty box.
    /// </summary>
    private void CellEditing(object sender, GridViewCellEventArgs e)
    { 
      GridColumn column = e.GridColumn;

      // Editable is reset first, so a block left from an earlier edit does not carry over to this
      // one.
      column.Editable = true;

      m_light_editing = true;
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        if (null != m_gv.ContextMenu)
        {
          if (!m_bEditMenuTaskExecuting)
          {
            m_gv.CancelEdit();
          }
        }
      }

      if (column.ID == null)
        return;

      if (column.ID.Equals("Type"))
      {
        column.Editable = false;
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
          m_gv.CancelEdit();

        return;
      }

      if (column.ID.Equals("Layer"))
      {
        column.Editable = false;
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
          m_gv.CancelEdit();
        return;
      }

      if (column.ID.Equals("Falloff"))
      {
        column.Editable = false;
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
          m_gv.CancelEdit();
        return;
      }

      if (column.ID.Equals("Name"))
      {
        var light = e.Item as LightElement;

        if (null == light)
          return;

        // Sky Light and Sun renaming not allowed.
        if (light.IsSkyLight || light.IsSun)
        {
          column.Editable = false;
          if (Rhino.Runtime.HostUtils.RunningOnOSX)
            m_gv.CancelEdit();
          return;
        }
      }

      if (column.ID.Equals("Intensity"))
      {
        LightElement light_gelement = e.Item as LightElement;

        if (null == light_gelement)
          return;

        if (light_gelement.Expandable || light_gelement.IntensityReadOnly)
        {
          column.Editable = false;
          if (Rhino.Runtime.HostUtils.RunningOnOSX)
            m_gv.CancelEdit();
          return;
        }
      }

      if (column.ID.Equals("Name"))
      {
        LightElement light_gelement = e.Item as LightElement;
        if (null == light_gelement)
          return;
        // CancelEdit is raised on the element around the programmatic rename and lowered
        // afterwards; on Windows the row is reloaded and editing restarted so the box shows the
        // empty text.
        if (light_gelement.Name.Equals(Localization.LocalizeString("Unnamed", 35)))
        {
          light_gelement.CancelEdit = true;
          light_gelement.Name = "";
          if (Rhino.Runtime.HostUtils.RunningOnWindows)
          {
            m_gv.ReloadItem(light_gelement);
            m_gv.BeginEdit(e.Row, e.Column);
            m_gv.SelectRow(e.Row);
          }

          light_gelement.CancelEdit = false;
        }
      }
    }

    /// <summary>
    /// After an edit, an empty name that CheckLightName rejects is replaced by the localized
    /// Unnamed placeholder, the same text CellEditing clears; the flag blocking the Delete key is
    /// then lowered.
    /// </summary>
    private void CellEdited(object sender, GridViewCellEventArgs e)
    {
      LightElement light_gelement = e.Item as LightElement;
      if (null == light_gelement)
        return;

      if (light_gelement.Name.Equals("") && !ViewModel.CheckLightName(light_gelement, ""))
      {
        light_gelement.CancelEdit = true;
        light_gelement.Name = Localization.LocalizeString("Unnamed", 35);
        m_gv.ReloadItem(light_gelement);
        light_gelement.CancelEdit = false;
      }

      m_light_editing = false;
    }
    
    /// <summary>
    /// These three helpers set one filter flag on the view model and make it display its data
    /// again; they do nothing without a view model.
    /// </summary>
    private void ViewportSelection(bool b)
    {
      if (null != ViewModel)
      {
        ViewModel.SelectionToViewport = b;
        ViewModel.DisplayData();
      }
    }

    private void ShowGroups(bool b)
    {
      if (null != ViewModel)
      {
        ViewModel.ShowGroups = b;
        ViewModel.DisplayData();
      }
    }

    private void LightsLayer(bool b)
    {
      if (null != ViewModel)
      {
        ViewModel.ShowLightsOnLayersOff = b;
        ViewModel.DisplayData();
      }
    }

    /// <summary>
    /// Mirrors the grid selection into the elements' Selected flags and into a list of light ids.
    /// Sun and skylight rows are flagged but never added to the ids, and a group row adds its
    /// children instead of itself. The top-level flags are then reconciled against that list, with
    /// the sun and skylight flags taken from whether their rows were selected. The ids go to the
    /// document only when selection is synchronized to the viewport, and controls are refreshed. A
    /// row that does not resolve stops the whole update.
    /// </summary>
    private void SelectedRowsChanged(object sender, EventArgs e)
    {
      if (null == m_gv)
        return;

      List<Guid> ids = new List<Guid>();
      List<LightElement> lights = new List<LightElement>();

      bool sun_selected = false;
      bool skylight_selected = false;
      foreach (int selected_row in m_gv.SelectedRows)
      {
        LightElement light_gelement = GetLightElementFromCollection(selected_row);
        if (null == light_gelement)
          return;

        if (!light_gelement.IsSkyLight && !light_gelement.IsSun && !light_gelement.Expandable)
        {
          ids.Add(light_gelement.Id);
          lights.Add(light_gelement);
        }

        light_gelement.Selected = true;
        if (light_gelement.IsSun && light_gelement.Selected )
          sun_selected = true;
        if (light_gelement.IsSkyLight && light_gelement.Selected)
          skylight_selected = true;

        if (light_gelement.Expandable)
        {
          foreach (LightElement element in light_gelement.Children)
          {
            light_gelement.Selected = true;
            ids.Add(element.Id);
            lights.Add(element);
          }
        }
      }

      foreach (LightElement light_gelement in m_collection)
      {
        bool is_selected = false;
        if (light_gelement.IsSun)
          light_gelement.Selected = sun_selected;

        if (light_gelement.IsSkyLight)
          light_gelement.Selected = skylight_selected;

        foreach (Guid id in ids)
        {
          if (light_gelement.Id == id)
          {
            is_selected = true;
          }
          if (!is_selected)
          {
            light_gelement.Selected = false;
          }
        }
      }

      if (ViewModel.SelectionToViewport)
      {
        ViewModel.SelectLights(ids);
      }

      EnableDisableControls();
    }

    /// <summary>
    /// Leaf lights of the selection: ordinary rows as themselves, group rows as their children, sun
    /// and skylight left out, and rows that do not resolve skipped. Feeds EnableDisableControls and
    /// the view model's refresh request.
    /// </summary>
    private List<LightElement> GetSelectedLightElements()
    {
      List<LightElement> selected_light_elements = new List<LightElement>();

      foreach (var selected_row in m_gv.SelectedRows)
      {
        LightElement light_gelement = GetLightElementFromCollection(selected_row);
        if (null != light_gelement)
        {
          if (!light_gelement.IsSkyLight && !light_gelement.IsSun && !light_gelement.Expandable)
          {
            selected_light_elements.Add(light_gelement);
          }
          if (light_gelement.Expandable)
          {
            foreach (LightElement element in light_gelement.Children)
            {
              selected_light_elements.Add(element);
            }
          }
        }
      }
      return selected_light_elements;
    }
    /// <summary>
    /// True only when the view model reports every listed light as a spotlight; an empty list gives
    /// true and a missing view model false.
    /// </summary>
    private bool AllLightsAreSpotlights(List<LightElement> selected_light_elements)
    {
      if (ViewModel == null)
        return false;
      foreach (LightElement element in selected_light_elements)
      {
        if (!ViewModel.LightIsSpotlight(element)) return false;
      }
      return true;
    }

    #region Size sliders (Radius/Width/Length for spot/point/rect lights)

    /// <summary>
    /// Build a slider configured like the intensity slider above the size group, then set its
    /// range. Range depends on which kind of light is selected (see SetSelectedLightsValuesToUI).
    /// </summary>
    private static Slider CreateSizeSlider(string settingsName, string tooltip)
    {
      // Three decimals and an initial 0 to 10 range; SetSelectedLightsValuesToUI later replaces
      // the radius slider's range when asked to.
      var slider = new Slider(settingsName, null, false)
      {
        Height = 28,
        Decimals = 3,
        MultipleValues = false,
        AllowValuesToCross = false,
        AllowValuesToCrossRange = true,
        AllowValuesToCrossMinRange = false,
        DrawNumberUnderPoint = true,
        DrawArrows = true,
        NewUIStyle = true,
        ToolTip = tooltip
      };
      slider.SetMinMax(0, 10);
      return slider;
    }

    /// <summary>
    /// Instance method because the icon size comes from m_intensity_button_size.
    /// </summary>
    private ImageView MakeSizeIcon(string resourceId, string tooltip)
    {
      return new ImageView
      {
        ToolTip = tooltip,
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(resourceId, new Size(m_intensity_button_size, m_intensity_button_size))
      };
    }

    /// <summary>
    /// The icon cell keeps its width while the slider cell scales; the slider gets 7 pixels of
    /// bottom padding and the trailing null row takes any leftover height.
    /// </summary>
    private static TableLayout CreateSizeRow(Control label, Slider slider)
    {
      TableLayout slider_column = new TableLayout
      {
        Padding = new Padding(0, 0, 0, 7),
        Rows = { new TableRow(new TableCell(slider, true)) }
      };
      return new TableLayout
      {
        Spacing = new Size(2, 2),
        Rows = { new TableRow(new TableCell(label, false), new TableCell(slider_column, true)), null }
      };
    }

    /// <summary>
    /// Concrete leaf lights (folders are expanded into their children) to push a size to.
    /// Mirrors what OnSelectedLightIntensityValueChanged does for intensity.
    /// </summary>
    private List<LightElement> GetSelectedLeafLights()
    {
      // Unlike GetSelectedLightElements, sun and skylight rows are kept here as they are.
      List<LightElement> lights = new List<LightElement>();
      foreach (var selected_row in m_gv.SelectedRows)
      {
        LightElement light = GetLightElementFromCollection(selected_row);
        if (light.Expandable)
        {
          foreach (LightElement element in light.Children)
            lights.Add(element);
          continue;
        }
        lights.Add(light);
      }
      return lights;
    }

    /// <summary>True if at least one selected concrete light has a value for the given size kind.</summary>
    private static bool AnySelectedLightHasSize(List<LightElement> lights, RdkLightsViewModel.SizeKind kind)
    {
      // Example: a selection holding one light with a radius and one without still shows the
      // radius row.
      return lights.Any(light => !light.Expandable && SizeValueOf(light, kind) != null);
    }

    /// <summary>
    /// Maps a SizeKind to the element's nullable property; null means the light has no such
    /// dimension.
    /// </summary>
    private static double? SizeValueOf(LightElement light, RdkLightsViewModel.SizeKind kind)
    {
      switch (kind)
      {
        case RdkLightsViewModel.SizeKind.Radius: return light.Radius;
        case RdkLightsViewModel.SizeKind.Width: return light.Width;
        case RdkLightsViewModel.SizeKind.Length: return light.Length;
      }
      return null;
    }

    /// <summary>
    /// Collects that size from the leaf lights and shows it only if all of them agree. Example:
    /// radii 1.5 and 1.5 show 1.5, while 1.5 and 2 clear the handle.
    /// </summary>
    private static void PushSizeValueToUI(List<LightElement> lights, RdkLightsViewModel.SizeKind kind, Slider slider)
    {
      List<object> values = new List<object>();
      foreach (LightElement light in lights)
      {
        if (light.Expandable)
          continue;
        double? v = SizeValueOf(light, kind);
        if (v != null)
          values.Add(v);
      }

      // No concrete light here has this size - leave the slider alone rather than blanking it.
      if (values.Count == 0)
        return;

      // Match the other sliders' behavior: blank the handle when the selection is mixed, show the
      // common value otherwise.
      slider.Value1 = !values.Distinct().Skip(1).Any() ? (double)values[0] : (double?)null;
    }

    #endregion

    /// <summary>
    /// Writes the selection's common values into the selected-light controls with handlers
    /// detached, so the writes are not sent back to the view model. For each property the leaf
    /// values are compared: one distinct value is shown, several give a mixed state (null or -1),
    /// and no values leave the control unchanged. Row visibility and the radius row's icon, tooltip
    /// and optional range follow the kinds of lights selected.
    /// </summary>
    private void SetSelectedLightsValuesToUI(List<LightElement> selected_light_elements, bool setSizeRange = false)
    {
      UnRegisterControlEvents();

      if (selected_light_elements.Count > 0)
      {
        //  show the light rows
        m_selected_light_table.Visible = true;

        //  show/hide the spotlight slider row
        m_selected_lights_spotlight_slider_table.Visible = AllLightsAreSpotlights(selected_light_elements);

        //  show/hide each size row - only when a lamp type that carries that size parameter is in the selection
        m_selected_lights_radius_table.Visible = AnySelectedLightHasSize(selected_light_elements, RdkLightsViewModel.SizeKind.Radius);
        m_selected_lights_width_table.Visible  = AnySelectedLightHasSize(selected_light_elements, RdkLightsViewModel.SizeKind.Width);
        m_selected_lights_length_table.Visible = AnySelectedLightHasSize(selected_light_elements, RdkLightsViewModel.SizeKind.Length);

        bool any_directional = false;
        bool any_radius_type = false;
        foreach (LightElement element in selected_light_elements)
        {
          if (element.Expandable)
            continue;
          // A light counts as directional first and as a radius-type light only when it is not
          // directional.
          if (ViewModel.IsDirectionalLight(element.Id))
            any_directional = true;
          else if (ViewModel.IsRadiusTypeLight(element.Id))
            any_radius_type = true;
        }
        //  directional lights without radius-type lights show the radius row as an angle
        bool use_directional_radius_range = any_directional && !any_radius_type;
        m_selected_light_radius_img.Image = use_directional_radius_range ? m_selected_light_angle_icon : m_selected_light_radius_icon;
        m_selected_light_radius_img.ToolTip = use_directional_radius_range ? Localization.LocalizeString("Angle", 2251) : Localization.LocalizeString("Radius", 2252);
        // Range is 0 to 45 for the angle form and 0 to 12.5 for radius; it is reset only when the
        // caller asks, which EnableDisableControls does on selection changes and ViewModelChanged
        // does not.
        if (setSizeRange)
          m_selected_light_radius_slider.SetMinMax(0, use_directional_radius_range ? 45 : 12.5);
      }
      else
      {
        m_selected_light_table.Visible = false;
      }

      List<object> light_values = new List<object>();

      //  Light on/off buttons
      foreach (LightElement light_gelement in selected_light_elements)
      {
        if (!light_gelement.Expandable)
          light_values.Add(light_gelement.Enabled);
      }

      if (light_values.Count > 0)
      {
        if (!light_values.Distinct().Skip(1).Any())
        {
          // Example: lights on and on give the on image and true; on and off give the mixed image
          // and null, which SelectedLightOnChanged treats as turn all on.
          if ((bool)light_values[0])
          {
            m_selected_light_on_button.Image = m_light_on_icon;
            m_selected_light_on_button.ButtonEnabled = true; // we need to know if all the items were on, in this case they are
          }
          else
          {
            m_selected_light_on_button.Image = m_light_off_icon;
            m_selected_light_on_button.ButtonEnabled = false; // we need to know if all the items were off, in this case they are
          }
        }
        else
        {
          m_selected_light_on_button.Image = m_light_on_off_icon;
          m_selected_light_on_button.ButtonEnabled = null;
        }
      }

      //  intensity slider
      light_values = new List<object>();
      foreach (LightElement light_gelement in selected_light_elements)
      {
        if (!light_gelement.Expandable)
          light_values.Add(light_gelement.Intensity);
      }

      if (light_values.Count > 0)
      {
        if (!light_values.Distinct().Skip(1).Any())
        {
          m_selected_light_intensity_slider.Value1 = (double)light_values[0];
        }
        else
        {
          m_selected_light_intensity_slider.Value1 = null;
        }
      }

      //  shadow intensity slider
      light_values = new List<object>();
      foreach (LightElement light_gelement in selected_light_elements)
      {
        if (!light_gelement.Expandable)
          light_values.Add(light_gelement.ShadowIntensity);
      }

      if (light_values.Count > 0)
      {
        if (!light_values.Distinct().Skip(1).Any())
        {
          // Stored as 0 to 1 and shown in percent.
          m_selected_light_shadow_intensity_slider.Value1 = (double)light_values[0] * 100.0;
        }
        else
        {
          m_selected_light_shadow_intensity_slider.Value1 = null;
        }
      }

      //  Hot spot slider
      light_values = new List<object>();
      foreach (LightElement light_gelement in selected_light_elements)
      {
        // Lights without a HotSpot are left out, so a spotlight selected together with other light
        // types still shows its own hardness.
        if (!light_gelement.Expandable && light_gelement.HotSpot != null)
          light_values.Add(light_gelement.HotSpot);
      }
      
      if (light_values.Count > 0)
      {  
        if (!light_values.Distinct().Skip(1).Any())
        {
          m_selected_light_spotlight_hardness_slider.Value1 = (double)light_values[0] * 100.0;
        }
        else
        {
          m_selected_light_spotlight_hardness_slider.Value1 = null;
        }
      }

      //  Size sliders (Radius/Width/Length) - see PushSizeValueToUI
      PushSizeValueToUI(selected_light_elements, RdkLightsViewModel.SizeKind.Radius, m_selected_light_radius_slider);
      PushSizeValueToUI(selected_light_elements, RdkLightsViewModel.SizeKind.Width,  m_selected_light_width_slider);
      PushSizeValueToUI(selected_light_elements, RdkLightsViewModel.SizeKind.Length, m_selected_light_length_slider);

      //  Color picker
      light_values = new List<object>();
      foreach (LightElement light_gelement in selected_light_elements)
      {
        if (!light_gelement.Expandable)
          light_values.Add(light_gelement.ColorValue);
      }

      if (light_values.Count > 0)
      {
        if (!light_values.Distinct().Skip(1).Any())
        {
          m_selected_light_color_btn.Color = (Eto.Drawing.Color)light_values[0];
        }
        else
        {
          m_selected_light_color_btn.Color = null;
        }
      }

      //  Fall off
      light_values = new List<object>();
      foreach (LightElement light_gelement in selected_light_elements)
      {
        if (!light_gelement.Expandable)
          light_values.Add(ViewModel.GetLightFallOff(light_gelement));
      }

      if (light_values.Count > 0)
      {
        if (!light_values.Distinct().Skip(1).Any())
        {
          // Falloff values are compared as Vector3d and turned into the drop-down index by
          // LightsPanel.FallOffIndex.
          m_selected_light_drop_down.SelectedIndex = LightsPanel.FallOffIndex((Vector3d)light_values[0]);
        }
        else
        {
          m_selected_light_drop_down.SelectedIndex = -1;
        }
      }

      RegisterControlEvents();
    }


    /// <summary>
    /// Besides dropping the menu, lowers the Edit flag raised by ModifyCommand.
    /// </summary>
    private void ContextMenuModifyClosed(object sender, EventArgs e)
    {
      ClearGridContextMenu();
      m_bEditMenuTaskExecuting = false;
    }

    /// <summary>
    /// Builds the row menu and decides which entries are enabled. For one ordinary light, On or Off
    /// is enabled opposite to its state, Delete, UnIsolate All and Edit are disabled for the sun
    /// and skylight, and Group and UnGroup are disabled. For one group row, Delete, Properties and
    /// Group are disabled and UnGroup is enabled. For several rows only On, Off, UnIsolate All and
    /// Group are offered enabled. The multiple-selection test reads the grid, not the rows
    /// argument.
    /// </summary>
    private void SetupModifyContextMenu(int[] rows)
    { 
      m_context_menu_modify = new ContextMenu();

      bool bIsSun = false;
      bool bIsSkylight = false;

      bool bMultipleSelected = AreMultipleLightsSelected;

      int row = rows[0];
        
      LightElement light_gelement = GetLightElementFromCollection(row);

      if (!bMultipleSelected)
      {
        bIsSun = light_gelement.IsSun;
        bIsSkylight = light_gelement.IsSkyLight;

        if (!light_gelement.Expandable)
        {
          // A leaf light's Enabled is read with .Value, so it must hold a known state.
          bool enabled = light_gelement.Enabled.Value;
          if (enabled)
          {
            m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.On, rows, m_collection, bIsSun, bIsSkylight, this, false));
            m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Off, rows, m_collection, bIsSun, bIsSkylight, this, true));
          }
          else
          {
            m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.On, rows, m_collection, bIsSun, bIsSkylight, this, true));
            m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Off, rows, m_collection, bIsSun, bIsSkylight, this, false));
          }

          m_context_menu_modify.Items.AddSeparator();

          bool noswitch = (bIsSun || bIsSkylight);

          if (noswitch)
            m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Delete, rows, m_collection, bIsSun, bIsSkylight, this, false));
          else
            m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Delete, rows, m_collection, bIsSun, bIsSkylight, this, true));

          m_context_menu_modify.Items.AddSeparator();
          m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Properties, rows, m_collection, bIsSun, bIsSkylight, this, true));
          m_context_menu_modify.Items.AddSeparator();

          if (noswitch)
            m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.UnSoloAll, rows, m_collection, bIsSun, bIsSkylight, this, false));
          else
            m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.UnSoloAll, rows, m_collection, bIsSun, bIsSkylight, this, true));

          m_context_menu_modify.Items.AddSeparator();
          m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Group, rows, m_collection, bIsSun, bIsSkylight, this, false));
          m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.UnGroup, rows, m_collection, bIsSun, bIsSkylight, this, false));
          m_context_menu_modify.Items.AddSeparator();

          if (noswitch)
            m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Edit, rows, m_collection, bIsSun, bIsSkylight, this, false));
          else
            m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Edit, rows, m_collection, bIsSun, bIsSkylight, this, true));
          
        }
        else
        {
          m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.On, rows, m_collection, bIsSun, bIsSkylight, this, true));
          m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Off, rows, m_collection, bIsSun, bIsSkylight, this, true));
          m_context_menu_modify.Items.AddSeparator();
          m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Delete, rows, m_collection, bIsSun, bIsSkylight, this, false));
          m_context_menu_modify.Items.AddSeparator();
          m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Properties, rows, m_collection, bIsSun, bIsSkylight, this, false));
          m_context_menu_modify.Items.AddSeparator();
          m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.UnSoloAll, rows, m_collection, bIsSun, bIsSkylight, this, true));
          m_context_menu_modify.Items.AddSeparator();
          m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Group, rows, m_collection, bIsSun, bIsSkylight, this, false));
          m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.UnGroup, rows, m_collection, bIsSun, bIsSkylight, this, true));
        }
      }
      else
      {
        m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.On, rows, m_collection, bIsSun, bIsSkylight, this, true));
        m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Off, rows, m_collection, bIsSun, bIsSkylight, this, true));
        m_context_menu_modify.Items.AddSeparator();
        m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.UnSoloAll, rows, m_collection, bIsSun, bIsSkylight, this, true));
        m_context_menu_modify.Items.AddSeparator();
        m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.Group, rows, m_collection, bIsSun, bIsSkylight, this, true));
        m_context_menu_modify.Items.Add(new ModifyCommand(ModifyCommandType.UnGroup, rows, m_collection, bIsSun, bIsSkylight, this, false));
      }
    }

    private void ContextMenuClosed(object sender, EventArgs e)
    {
    }

    private void RdkLightsPanel_VisibleChanged(object sender, EventArgs e)
    {
    }

    private void RdkLightsPanel_Disposed(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Returns the GUID fixed by the class attribute.
    /// </summary>
    public static Guid PanelId
    {
      get
      {
        return typeof(RdkLightsPanel).GUID;
      }
    }

    /// <summary>
    /// Creates the view model on the first call only, subscribes to it, loads the three filter
    /// flags from saved settings, asks for its data, binds the grid to m_collection and applies the
    /// splitter position. Each call adds the two subscriptions.
    /// </summary>
    public void SetViewModel(RhinoDoc doc)
    {
      if (null == ViewModel)
        ViewModel = new RdkLightsViewModel(doc);

      ViewModel.PropertyChanged += ViewModelChanged;
      ViewModel.OnLightItemModified += OnLightElementModified;

      ViewModel.ShowLightsOnLayersOff = Definitions.LightsPanelSettings.GetShowLightsOnLayersOff();
      ViewModel.ShowGroups = Definitions.LightsPanelSettings.GetShowGroups();
      ViewModel.SelectionToViewport = Definitions.LightsPanelSettings.GetSelectionToViewport();
      ViewModel.DisplayData();

      // Binds whatever m_collection holds now; ViewModelChanged swaps in the view model's
      // collection when Collection is raised.
      m_gv.DataStore = m_collection;

      UpdateSplitterPosition();
    }

    /// <summary>
    /// Reloads only the changed row; its children are reloaded too except on macOS, which is what
    /// the second argument selects.
    /// </summary>
    private void OnLightElementModified(object sender, LightModifiedEventArgs e)
    {
      if (null != e.LightItem)
      {
        m_gv.ReloadItem(e.LightItem, !Rhino.Runtime.HostUtils.RunningOnOSX);
      }
    }

    /// <summary>
    /// Dispatches view model notifications by property name. Collection brings a new tree that is
    /// expanded, sorted and reselected; value names update one control with handlers detached so
    /// the write is not echoed back; SunOn and SkylightOn recompute visibility. Selection changes
    /// from the document are followed only while selection is synchronized to the viewport.
    /// </summary>
    private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
        return;

      // Order matters: expansion is restored before sorting and selecting, because row indices
      // count the children of expanded items only.
      if (e.PropertyName.Equals("Collection"))
      {
        m_collection = ViewModel.Collection;
        SetExpandedState();
        Sort();
        SelectLights();
      }

      // Refresh request from the view model; size ranges are kept as they are here.
      if (e.PropertyName.Equals("SetSelectedLightsValuesToUI"))
      {
        List<LightElement> selected_light_elements = GetSelectedLightElements();
        SetSelectedLightsValuesToUI(selected_light_elements, setSizeRange: false);
      }

      // The check box is written with handlers detached, so ManualControlChanged does not send the
      // value back.
      if (e.PropertyName.Equals("SunManualControlOn"))
      {
        UnRegisterControlEvents();
        m_sun_manual_control_cb.Checked = ViewModel.SunManualControlOn;
        RegisterControlEvents();
      }
      
      if (e.PropertyName.Equals("SunOn"))
      {
        EnableDisableControls();
      }

      if (e.PropertyName.Equals("SkylightOn"))
      {
        EnableDisableControls();
      }
      
      if (e.PropertyName.Equals("SunIntensity"))
      {
        UnRegisterControlEvents();
        m_sun_intensity_slider.Value1 = ViewModel.SunIntensity;
        RegisterControlEvents();
      }

      if (e.PropertyName.Equals("SkylightIntensity"))
      {
        UnRegisterControlEvents();
        m_skylight_intensity_slider.Value1 = ViewModel.SkylightIntensity;
        RegisterControlEvents();
      }

      if (e.PropertyName.Equals("SunAltitude"))
      {
        UnRegisterControlEvents();
        m_dial_altitude.Angle = (float)ViewModel.SunAltitude;
        RegisterControlEvents();
      }

      if (e.PropertyName.Equals("SunAzimuth"))
      {
        UnRegisterControlEvents();
        m_dial_azimuth.Angle = (float)ViewModel.SunAzimuth;
        RegisterControlEvents();
      }

      if (e.PropertyName.Equals("DateTimeValue"))
      {
        UnRegisterControlEvents();
        m_datetime_picker.Value = ViewModel.DateTimeValue;
        m_slider_date.DateTime = ViewModel.DateTimeValue;
        m_slider_time.DateTime = ViewModel.DateTimeValue;
        RegisterControlEvents();
      }

      if (e.PropertyName.Equals("SkylightRotation"))
      {
        UnRegisterControlEvents();
        if (ViewModel.SkylightRotation != null)
          if (!m_skylight_angle.Equals((float)RadiansToDegrees((double)ViewModel.SkylightRotation.Value)))
            m_skylight_angle.Angle = (float)RadiansToDegrees((double)ViewModel.SkylightRotation.Value);
        RegisterControlEvents();
      }

      // Document-driven selection changes reach the grid only in this mode; otherwise the grid
      // keeps its own selection.
      if (ViewModel.SelectionToViewport)
      {
        if (e.PropertyName.Equals("SelectedLights"))
        {
          m_collection = ViewModel.Collection;
          SetExpandedState();
          SelectLights();
        }
        if (e.PropertyName.Equals("DeSelectedLights"))
        {
          m_collection = ViewModel.Collection;
          SetExpandedState();
          DeSelectLights();
        }
        // Clears the grid selection with handlers detached, so SelectedRowsChanged does not send
        // an empty selection back, then hides the controls.
        if (e.PropertyName.Equals("DeSelectAll"))
        {
          m_collection = ViewModel.Collection;
          SetExpandedState();
          UnRegisterControlEvents();
          m_gv.UnselectAll();
          RegisterControlEvents();
          EnableDisableControls();
        }
      }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
    }

    /// <summary>
    /// Delete on key release removes the selected rows' lights, unless a cell is being edited.
    /// </summary>
    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
      if (Keys.Delete == e.Key && !m_light_editing)
      {
        DeleteLights();
      }
    }

    /// <summary>
    /// Rows are copied first and then resolved; group rows are passed as group elements, not
    /// expanded into their children.
    /// </summary>
    private void DeleteLights()
    {
      var rows = new List<Int32>();
      var data = new List<LightElement>();

      foreach (int selected_row in m_gv.SelectedRows)
      {
        rows.Add(selected_row);
      }

      foreach (int row in rows)
      {
        LightElement light_element = GetLightElementFromCollection(row);
        if (null != light_element)
          data.Add(light_element);
      }
      ViewModel.DeleteLights(data);
    }

    /// <summary>
    /// Runs on the user interface thread. Marks each stored group as expanded in the new
    /// collection, matching top-level items by id, and forgets ids without a match. Indices are
    /// removed from the highest down so the lower ones stay valid. Example: misses at indices 1 and
    /// 3 remove 3 first, then 1.
    /// </summary>
    private void SetExpandedState()
    {
      Application.Instance.Invoke(() =>
      {
        bool res_gfound = false;
        List<int> expand_indexes_to_remove = new List<int>();


        for (int i = 0; i < m_expanded_state.Count; i++)
        {
          ExpandedItem s_item = m_expanded_state[i];
          res_gfound = false;
          foreach (LightElement light in m_collection)
          {
            if (s_item.Id == light.Id)
            {
              {
                light.Expanded = true;
                res_gfound = true;
              }
            }
          }
          if (!res_gfound)
          {
            expand_indexes_to_remove.Add(i);
          }
        }

        for (int i = expand_indexes_to_remove.Count - 1; i >= 0; i--)
        {
          m_expanded_state.RemoveAt(expand_indexes_to_remove[i]);
        }
      });
    }


    /// <summary>
    /// Runs on the user interface thread with handlers detached: grid rows of top-level elements
    /// not flagged Selected, and of their unflagged children, are unselected, then the controls are
    /// refreshed.
    /// </summary>
    private void DeSelectLights()
    {
      Application.Instance.Invoke(() =>
      {
        UnRegisterControlEvents();

        var selectedRows = new List<Int32>();
        for (int i = 0; i < m_collection.Count; i++)
        {
          LightElement light_gelement = m_collection[i];
          if (!light_gelement.Selected)
          {
            int row = GetRowIndexForLigthInCollection(light_gelement);
            if (-1 != row)
            {
              m_gv.UnselectRow(row);
            }

            for (int j = 0; j < light_gelement.Children.Count; j++) 
            {
              row++;

              LightElement child = light_gelement.Children[j];
              if (!child.Selected)
              {
                row = GetRowIndexForLigthInCollection(child);
                if (-1 != row)
                {
                  m_gv.UnselectRow(row);
                }
              }
            }
          }
        }
        m_gv.SelectedRows = selectedRows.ToArray();

        EnableDisableControls();

        RegisterControlEvents();
      });
    }

    /// <summary>
    /// Runs on the user interface thread with handlers detached, so SelectedRowsChanged does not
    /// send the selection back. Rows of flagged elements and flagged children are collected; a
    /// group row is also added when all its children are flagged, which holds for a group with no
    /// children. The grid selection is then replaced and the controls refreshed.
    /// </summary>
    private void SelectLights()
    {
      Application.Instance.Invoke(() =>
      {
        UnRegisterControlEvents();

        var selectedRows = new List<Int32>();
        for (int i = 0; i < m_collection.Count; i++)
        {
          LightElement light_gelement = m_collection[i];
          if (light_gelement.Selected)
          {
            int row = GetRowIndexForLigthInCollection(light_gelement);
            if (-1 != row)
              selectedRows.Add(row);
          }

          if (light_gelement.Expandable)
          {
            //  select the super folder of a light folder if all lights are selected
            bool children_selected = true;
            int super_folder_row = GetRowIndexForLigthInCollection(light_gelement);
            for (int j = 0; j < light_gelement.Children.Count; j++)
            {
              int row = super_folder_row + 1;

              LightElement child = light_gelement.Children[j];
              if (child.Selected)
              {
                row = GetRowIndexForLigthInCollection(child);
                if (-1 != row)
                  selectedRows.Add(row);
              }
              else
              {
                children_selected = false;
              }
            }
          
            if (children_selected)
            {
              selectedRows.Add(super_folder_row);
            }
          }
        }
        m_gv.UnselectAll();
        m_gv.SelectedRows = selectedRows.ToArray();

        EnableDisableControls();

        RegisterControlEvents();
      });
    }

    /// <summary>
    /// Same counting as GetRowIndexOfLight, 0 for the sun and 1 for the skylight, but a child also
    /// needs its parent's id to match the light's parent's id. Example: A, expanded with two
    /// children, then B gives A row 0, the children rows 1 and 2, and B row 3; -1 when not found.
    /// </summary>
    private int GetRowIndexForLigthInCollection(LightElement light)
    {
      int ret = 0;

      if (light.IsSun)
        return 0;

      if (light.IsSkyLight)
        return 1;

      for (int i = 0; i < m_collection.Count; i++)
      {
        LightElement item = m_collection[i];
          
        if (item.Id == light.Id)
        {
          return ret;
        }

        if (item.Expanded)
        {
          for (int j = 0; j < item.Children.Count; j++)
          {
            ret++;
    
            LightElement item_element = item.Children[j];

            LightElement item_parent = (LightElement)light.Parent;
            LightElement item_element_parent = (LightElement)item_element.Parent;

            if (item_element.Parent == null)
            {
              if (item_element.Id == light.Id)
              {
                return ret;
              }
            }
            else
            {
              if (item_element.Id == light.Id && item_element_parent.Id == item_parent.Id)
              {
                return ret;
              }
            }
          }
        }
        ret++;
      }

      return -1;
    }

    /// <summary>
    /// Reverse of the row lookups: walks top-level items and the children of expanded items in
    /// display order until the counter reaches the row. Example: with A expanded with two children,
    /// then B, row 2 is A's second child and row 3 is B; a negative row or one past the end returns
    /// null.
    /// </summary>
    public LightElement GetLightElementFromCollection(int row)
    {
      LightElement ret = null;

      int index = 0;
      for (int i = 0; i < m_collection.Count; i++)
      {
        LightElement item = m_collection[i];

        if (index == row)
        {
          return item;
        }

        index++;

        if (item.Expanded)
        {
          for (int j = 0; j < item.Children.Count; j++)
          {
            LightElement item_element = item.Children[j];
            if (index == row)
            {
              return item_element;
            }
            index++;
          }
        }
      }

      return ret;
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
    }

    /// <summary>
    /// Stops, unhooks, disposes and nulls each timer; the null checks make a second call, such as
    /// the finalizer after DisposeEditor, do nothing.
    /// </summary>
    private void DisposeTimers()
    {
      if (m_color_timer != null)
      {
        m_color_timer.Stop();
        m_color_timer.Elapsed -= OnColorTimer;
        m_color_timer.Dispose();
        m_color_timer = null;
      }

      if (m_properties_timer != null)
      {
        m_properties_timer.Stop();
        m_properties_timer.Elapsed -= OnPropertiesTimer;
        m_properties_timer.Dispose();
        m_properties_timer = null;
      }
    }

    /// <summary>
    /// Tells the view model the document closed before disposing it, and stops the timers;
    /// afterwards ViewModel is null, and the null checks in ViewModelChanged, OnFilterButtonClicked
    /// and the filter helpers return early.
    /// </summary>
    public override void DisposeEditor()
    {
      ViewModel?.RhinoDocClosed();

      DisposeTimers();

      if (ViewModel != null)
      {
        ViewModel.Dispose();
        ViewModel = null;
      }
    }

    /// <summary>
    /// Hiding removes the control handlers and the view model's listeners; PanelShow reattaches
    /// both and asks for the data again.
    /// </summary>
    public override void HideEditor(uint documentSerialNumber)
    {
      if (ViewModel != null)
      {
        UnRegisterControlEvents();
        ViewModel.UnHookListeners();
      }
    }

    public override void PanelShow(uint documentSerialNumber)
    {
      if (ViewModel != null)
      {
        RegisterControlEvents();
        ViewModel.HookListeners();
        ViewModel.DisplayData();
      }
    }

    /// <summary>
    /// Sorts m_collection in place by the chosen key and direction, then reassigns the DataStore so
    /// the grid shows the new order.
    /// </summary>
    private void SortCollection()
    {
      if (m_sort_type == SortByType.Name)
      {
        if (m_sort_name_asc)
        {
          m_collection.Sort(x => x.Name, System.ComponentModel.ListSortDirection.Ascending);
        }
        else
        {
          m_collection.Sort(x => x.Name, System.ComponentModel.ListSortDirection.Descending);
        }
      }

      if (m_sort_type == SortByType.LightType)
      {
        if (m_sort_lightype_asc)
        {
          m_collection.Sort(x => x.TypeText, System.ComponentModel.ListSortDirection.Ascending);
        }
        else
        {
          m_collection.Sort(x => x.TypeText, System.ComponentModel.ListSortDirection.Descending);
        }
      }

      if (m_sort_type == SortByType.Falloff)
      {
        if (m_sort_falloff_asc)
        {
          m_collection.Sort(x => x.FallOff, System.ComponentModel.ListSortDirection.Ascending);
        }
        else
        {
          m_collection.Sort(x => x.FallOff, System.ComponentModel.ListSortDirection.Descending);
        }
      }

      if (m_sort_type == SortByType.Intensity)
      {
        if (m_sort_intensity_asc)
        {
          m_collection.Sort(x => x.Intensity, System.ComponentModel.ListSortDirection.Ascending);
        }
        else
        {
          m_collection.Sort(x => x.Intensity, System.ComponentModel.ListSortDirection.Descending);
        }
      }

      if (m_sort_type == SortByType.Layer)
      {
        if (m_sort_layer_asc)
        {
          m_collection.Sort(x => x.Layer, System.ComponentModel.ListSortDirection.Ascending);
        }
        else
        {
          m_collection.Sort(x => x.Layer, System.ComponentModel.ListSortDirection.Descending);
        }
      }
      
      if (m_sort_type == SortByType.Group)
      {
        if (m_sort_group_asc)
        {
          m_collection.Sort(x => x.Group, System.ComponentModel.ListSortDirection.Ascending);

        }
        else
        {
          m_collection.Sort(x => x.Group, System.ComponentModel.ListSortDirection.Descending);
        }
      }

      m_gv.DataStore = m_collection;
    }
  }
}

#pragma warning restore 1591
