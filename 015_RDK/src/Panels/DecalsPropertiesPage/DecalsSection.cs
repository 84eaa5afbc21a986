/*
 * Builds and drives an Eto panel that lists the decals on the selected Rhino objects and edits the
 * selected decal's mapping, position, sweep angles, UV bounds, transparency and texture.
 * DisplayData stores the object ids and, when the document changes, recreates the native back end
 * and the content picker; it then calls RefreshUI, which rebuilds the list and the
 * mapping-specific sections and copies view-model values into the controls. Edits from the
 * steppers, dropdowns and check box run inside m_page.ModifyPage, pass the selected decal's CRC by
 * ref to a ViewModel setter, and store the returned CRC back on the selected list item. View-model
 * DataChanged events come back through OnDataChanged, which either updates the list in place,
 * rebuilds the whole UI or assigns a texture. Two guarded pairs,
 * RegisterControls/UnRegisterControls and HookViewModel/UnHookViewModel, let code set control
 * values without those changes re-entering the handlers.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Render;
using Eto.Forms;
using Rhino.Geometry;
using Rhino.Input.Custom;
using RDK.Controls.Definitions;
using RDK.Controls.NewContentControl;
using Rhino.UI;
using Rhino.UI.Controls;
using Rdk = Rhino.Render.DataSources;
using Rk = Rhino.UI.Controls.DataSource;
using Splitter = Eto.Forms.Splitter;
using Slider = Rhino.UI.Controls.Slider;
using RDK.Utilities;

namespace RDK.Panels.DecalsPropertiesPage
{
  using RenderContent = Rhino.Render.RenderContent;
  class DecalsSection : RdkPropertiesPanel
  {
    /// <summary>
    /// Returned by SelectedDecalCRC when no list item is selected. It has no initializer and no
    /// static constructor, so it keeps the int default. TransferViewModelDataToControls compares
    /// against it to skip the transfer.
    /// </summary>
    private static readonly int NilDecalCRC;

    /// <summary>
    /// Owning page; its ModifyPage wraps every edit that writes to the decals.
    /// </summary>
    private readonly DecalsPropertiesPage m_page;

    public DecalsViewModel ViewModel { get; set; }

    private Splitter m_splitter;
    /// <summary>
    /// True while OnDataChanged and the content-control handlers are attached. It makes repeated
    /// HookViewModel or UnHookViewModel calls no-ops.
    /// </summary>
    private bool m_hook;
    /// <summary>
    /// True while the control event handlers are attached. It makes repeated RegisterControls or
    /// UnRegisterControls calls no-ops.
    /// </summary>
    private bool m_control_hook;

    /// <summary>
    /// Passed by ref to the native back-end initializer, which can fill it in. GetContentUI uses it
    /// to skip content UIs that belong to other editors; while it is Guid.Empty, no filtering
    /// happens.
    /// </summary>
    private Guid m_editor_uuid = Guid.Empty;
    /// <summary>
    /// Object ids rather than objects, so GetObjects resolves them against the document on every
    /// call and drops any that no longer exist.
    /// </summary>
    private List<Guid> m_id_objects;

    private Rdk.RdkBackEnd m_back_end;
    /// <summary>
    /// Material and texture picker created in CreateBackEnd. HookViewModel dereferences it, so it
    /// must exist before the view model is hooked.
    /// </summary>
    private NewContentCtrl m_ncc;

    private DecalsList m_decal_list;

    /// <summary>
    /// Origin steppers shown in the position section for Spherical and Cylindrical mapping.
    /// </summary>
    private NumericUpDownWithUnitParsing m_x_stepper;
    private NumericUpDownWithUnitParsing m_y_stepper;
    private NumericUpDownWithUnitParsing m_z_stepper;

    /// <summary>
    /// Origin steppers shown in the position section for Planar mapping; they feed the same
    /// SetOrigin call as the other set.
    /// </summary>
    private NumericUpDownWithUnitParsing m_planar_x_stepper;
    private NumericUpDownWithUnitParsing m_planar_y_stepper;
    private NumericUpDownWithUnitParsing m_planar_z_stepper;

    private NumericUpDownWithUnitParsing m_transparency_stepper;

    private NumericUpDownWithUnitParsing m_min_u_stepper;
    private NumericUpDownWithUnitParsing m_max_u_stepper;
    private NumericUpDownWithUnitParsing m_min_v_stepper;
    private NumericUpDownWithUnitParsing m_max_v_stepper;

    private NumericUpDownWithUnitParsing m_sweep_horz_start_stepper;
    private NumericUpDownWithUnitParsing m_sweep_horz_end_stepper;
    private NumericUpDownWithUnitParsing m_sweep_vert_start_stepper;
    private NumericUpDownWithUnitParsing m_sweep_vert_end_stepper;

    private NumericUpDownWithUnitParsing m_radius_stepper;
    private NumericUpDownWithUnitParsing m_height_stepper;

    private CheckBox m_map_to_inside_cb;

    private Label m_radius_lb;
    private Label m_height_lb;

    private Label m_start_lb;
    private Label m_end_lb;
    private Label m_horz_lb;
    private Label m_vert_lb;
    private Label m_u_lb;
    private Label m_v_lb;
    private Label m_min_lb;
    private Label m_max_lb;
    private Label m_transparency_lb;
    private Label m_direction_lb;

    private DropDown m_direction_dd;
    private DropDown m_mapping_dd;

    private ImageButton m_add_decal_btn;
    private Button m_pick_position_btn;
    private Panel m_decal_data_panel;

    /// <summary>
    /// Counter rather than flag, so nested view-model calls from list-item actions stack. While it
    /// is above zero, RefreshUI returns at once, so data changes raised by this panel's own delete,
    /// visibility or properties calls don't rebuild the UI mid-action.
    /// </summary>
    int m_InternalCall;
    /// <summary>
    /// Set when a list item gets MouseDown and cleared when MouseUp is consumed or an item action
    /// runs. A MouseUp without a matching MouseDown therefore doesn't change the selection.
    /// </summary>
    bool m_HandleMouseUp;

    private PanelWithBorder m_border_panel;
    private TableLayout m_button_table;
    private TableLayout m_list_table;

    private Panel m_ncc_preview_panel;

    private ImageButton m_buttonMoveUp;
    private ImageButton m_buttonMoveDown;

    /// <summary>
    /// Used as a one-shot delay: MappingChanged starts it and OnRefreshUITimer stops it before
    /// calling RefreshUI, so the rebuild happens 0.4 seconds after the mapping change.
    /// </summary>
    private readonly UITimer m_refresh_ui_timer;
    private Panel m_uicontent_panel;
    private Rdk.ContentUIArray m_contentUIs;

    Slider m_widget_transparency_slider;
    ImageButton m_toggle_widget_btn;

    /// <summary>
    /// True while GetWidgetTransparencyValue writes the slider, so OnTransparencyChanged ignores
    /// the PropertyChanged events that causes.
    /// </summary>
    bool m_populating_transparency;

    /// <summary>
    /// Last known splitter position for the non-phantom layout. The value -1 means it hasn't yet
    /// been read from DecalsPanelSettings.
    /// </summary>
    int _splitter_pos = -1;

    public DecalsSection(DecalsPropertiesPage page)
    {
      m_page = page;
      // Interval is in seconds.
      m_refresh_ui_timer = new UITimer { Interval = 0.4 };
      m_refresh_ui_timer.Elapsed += OnRefreshUITimer;
      InitializeControls();
      // At this point the back end doesn't exist yet. GetContentUI returns early if the view
      // model's content-UI reader is null.
      GetContentUI(false);

    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
    }

    
    private void InitializeControls()
    {
      // Controls are created once here and reused by every later layout rebuild in CreateUI. Their
      // event handlers are attached in RegisterControls, not here.
      ViewModel = new DecalsViewModel();


      m_buttonMoveUp = new ImageButton()
      {
        ToolTip = Localization.LocalizeString("Move Up", 1237)

      };
      // MoveUpEnabled is false while m_decal_list is still null, so both arrow buttons start with
      // the gray icon.
      m_buttonMoveUp.Image = MoveUpImage;

      m_buttonMoveDown = new ImageButton()
      {
        ToolTip = Localization.LocalizeString("Move Down", 1238)
      };
      m_buttonMoveDown.Image = MoveDownImage;

      m_ncc_preview_panel = new Panel();
      m_uicontent_panel = new Panel();

      // Stays hidden until GetContentUI finds a shown content UI for this editor.
      m_widget_transparency_slider = new Slider((Control)null, true)
      {
        Title = Localization.LocalizeString("Widget transparency", 2214),
        Visible = false
      };

      m_toggle_widget_btn = new ImageButton
      {
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_decalEditSvg, new Eto.Drawing.Size(16, 16)),
        ToolTip = Localization.LocalizeString("Toggle widget", 1236),
        Visible = false
      };

      m_transparency_lb = new Label
      {
        Text = Localization.LocalizeString("Transparency:", 706),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      m_direction_lb = new Label
      {
        Text = Localization.LocalizeString("Direction:", 707),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      m_u_lb = new Label
      {
        Text = Localization.LocalizeString("U:", 708),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      m_v_lb = new Label
      {
        Text = Localization.LocalizeString("V:", 709),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      m_min_lb = new Label
      {
        Text = Localization.LocalizeString("Min", 710),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      m_max_lb = new Label
      {
        Text = Localization.LocalizeString("Max", 711),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      m_start_lb = new Label
      {
        Text = Localization.LocalizeString("Start", 712),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      m_end_lb = new Label
      {
        Text = Localization.LocalizeString("End", 713),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      m_horz_lb = new Label
      {
        Text = Localization.LocalizeString("Horz:", 714),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      m_vert_lb = new Label
      {
        Text = Localization.LocalizeString("Vert:", 715),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      m_radius_lb = new Label
      {
        Text = Localization.LocalizeString("Radius:", 716),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      m_height_lb = new Label
      {
        Text = Localization.LocalizeString("Height:", 717),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      // The position steppers use DrawingChanges update mode. BeginEditBoxHack and EndEditBoxHack
      // switch them to ValueChanges mode and back. "Varies" is the alternate text these steppers
      // can show instead of a number.
      m_x_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        Increment = 0.1f,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      m_y_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        Increment = 0.1f,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      m_z_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        Increment = 0.1f,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      m_planar_x_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        Increment = 0.1f,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      m_planar_y_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        Increment = 0.1f,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,

        EscKeyDeletesValue = false
      };

      m_planar_z_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        Increment = 0.1f,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      // Limited to 0–100. The value goes to SetTransparency unscaled; only the widget slider
      // divides by 100.
      m_transparency_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 0.1f,
        MinValue = 0.0,
        MaxValue = 100.0,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      // The four UV bound steppers are limited to 0–1.
      m_min_u_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 0.1f,
        MinValue = 0.0,
        MaxValue = 1.0,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      m_max_u_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 0.1f,
        MinValue = 0.0,
        MaxValue = 1.0,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      m_min_v_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 0.1f,
        MinValue = 0.0,
        MaxValue = 1.0,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      m_max_v_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 0.1f,
        MinValue = 0.0,
        MaxValue = 1.0,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      // Horizontal sweep angles are limited to 0–360.
      m_sweep_horz_start_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 0.1f,
        MinValue = 0.0,
        MaxValue = 360.0,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      m_sweep_horz_end_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 0.1f,
        MinValue = 0.0,
        MaxValue = 360.0,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      // Vertical sweep angles are limited to −90 to 90.
      m_sweep_vert_start_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 0.1f,
        MinValue = -90.0,
        MaxValue = 90.0,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      m_sweep_vert_end_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 0.1f,
        MinValue = -90.0,
        MaxValue = 90.0,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      // Radius and height have a lower bound of 0 and no upper bound.
      m_radius_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 0.1f,
        MinValue = 0.0,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      m_height_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 0.1f,
        MinValue = 0.0,
        AlternateText = Localization.LocalizeString("Varies", 354),
        Width = 60,
        TextAlignment = TextAlignment.Left,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.DrawingChanges,
        EscKeyDeletesValue = false
      };

      m_map_to_inside_cb = new CheckBox
      {
        Text = Localization.LocalizeString("Map to inside", 718)
        ,
        ThreeState = false
      };

      m_add_decal_btn = new ImageButton
      {
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_propDecalsSvg, new Eto.Drawing.Size(16, 16)),
        UseOverlayIcon = true,
      };

      m_pick_position_btn = new Button
      {
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_pickSvg, new Eto.Drawing.Size(24, 24)),
        Width = 30
      };

      // The keys "0" to "2" are read by DirectionChanged and written by
      // InternalTransferViewModelDataToControls. Both switches and these keys must stay in step,
      // or the dropdown will show the wrong direction.
      m_direction_dd = new DropDown();
      m_direction_dd.Items.Add(Localization.LocalizeString("Forward", 720), "0");
      m_direction_dd.Items.Add(Localization.LocalizeString("Backward", 721), "1");
      m_direction_dd.Items.Add(Localization.LocalizeString("Both", 722), "2");

      // The keys "0" to "3" map to Planar, Cylindrical, Spherical and UV. MappingChanged and
      // InternalTransferViewModelDataToControls each switch on them.
      m_mapping_dd = new DropDown();
      m_mapping_dd.Items.Add(Localization.LocalizeString("Planar", 759), "0");
      m_mapping_dd.Items.Add(Localization.LocalizeString("Cylindrical", 768), "1");
      m_mapping_dd.Items.Add(Localization.LocalizeString("Spherical", 821), "2");
      m_mapping_dd.Items.Add(Localization.LocalizeString("UV", 948), "3");

      m_decal_data_panel = new Panel();

      m_border_panel = new PanelWithBorder();
      m_border_panel.BorderThickness = 1;
      // Border and background colours are applied once the panel has loaded rather than here.
      m_border_panel.LoadComplete += OnBorderPanelLoadComplete;

      // Restored from DecalsPanelSettings; SplitterPositionChanged writes it back whenever the
      // user finishes dragging.
      var position = DecalsPanelSettings.GetDecalsSplitterPosition();

      m_splitter = new Splitter
      {
        Orientation = Orientation.Vertical,
        Position = position,
        Panel1MinimumSize = 50
      };
    }

    private void OnBorderPanelLoadComplete(object sender, EventArgs e)
    {
      m_border_panel.BorderColor = RdkUtilities.BorderColor_MacWin();
      m_border_panel.BackgroundColor = RdkUtilities.EditBackgroundColor_MacWin();
    }

    /// <summary>
    /// Every path that sets control values from code calls UnRegisterControls first and this
    /// afterwards. Otherwise each programmatic assignment would fire ValueChanged and write the
    /// same value back to the decals.
    /// </summary>
    private void RegisterControls()
    {
      if (m_control_hook == false)
      {
        m_x_stepper.ValueChanged += XYZValueChanged;
        m_y_stepper.ValueChanged += XYZValueChanged;
        m_z_stepper.ValueChanged += XYZValueChanged;
        m_planar_x_stepper.ValueChanged += XYZPlanarValueChanged;
        m_planar_y_stepper.ValueChanged += XYZPlanarValueChanged;
        m_planar_z_stepper.ValueChanged += XYZPlanarValueChanged;
        m_transparency_stepper.ValueChanged += TransparencyValueChanged;
        m_min_u_stepper.ValueChanged += MinMaxUVChanged;
        m_max_u_stepper.ValueChanged += MinMaxUVChanged;
        m_min_v_stepper.ValueChanged += MinMaxUVChanged;
        m_max_v_stepper.ValueChanged += MinMaxUVChanged;
        m_sweep_horz_start_stepper.ValueChanged += HorzStartEndChanged;
        m_sweep_horz_end_stepper.ValueChanged += HorzStartEndChanged;
        m_sweep_vert_start_stepper.ValueChanged += VertStartEndChanged;
        m_sweep_vert_end_stepper.ValueChanged += VertStartEndChanged;
        m_radius_stepper.ValueChanged += RadiusChanged;
        m_height_stepper.ValueChanged += HeightChanged;
        m_map_to_inside_cb.CheckedChanged += MapToInsideChanged;

        m_add_decal_btn.MouseUp += OnAddDecalClick;
        m_pick_position_btn.Click += OnPickPositionClick;
        m_direction_dd.SelectedIndexChanged += DirectionChanged;
        m_mapping_dd.SelectedIndexChanged += MappingChanged;
        m_buttonMoveUp.Click += MoveUpClick;
        m_buttonMoveDown.Click += MoveDownClick;

        m_splitter.PositionChangeCompleted += SplitterPositionChanged;
        m_widget_transparency_slider.PropertyChanged += OnTransparencyChanged;
        m_toggle_widget_btn.MouseUp += OnToggleWidgetClick;

        // The static theme event is attached and detached together with the control handlers, so
        // this panel is subscribed only while its controls are registered.
        ThemeSettings.ThemeChanged += OnListBackgroundThemeChanged;

        m_control_hook = true;
      }
    }

    /// <summary>
    /// The tables and list are rebuilt by CreateUI and may not exist yet, hence the null checks.
    /// </summary>
    private void OnListBackgroundThemeChanged(object sender, EventArgs e)
    {
      if (m_button_table != null)
        m_button_table.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
      if (m_list_table != null)
        m_list_table.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
      if (m_decal_list != null)
        m_decal_list.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
    }

    /// <summary>
    /// Mirrors RegisterControls handler for handler. A handler added there must also be removed
    /// here, or it will be attached twice after the next register.
    /// </summary>
    private void UnRegisterControls()
    {
      if (m_control_hook == true)
      {
        m_x_stepper.ValueChanged -= XYZValueChanged;
        m_y_stepper.ValueChanged -= XYZValueChanged;
        m_z_stepper.ValueChanged -= XYZValueChanged;
        m_planar_x_stepper.ValueChanged -= XYZPlanarValueChanged;
        m_planar_y_stepper.ValueChanged -= XYZPlanarValueChanged;
        m_planar_z_stepper.ValueChanged -= XYZPlanarValueChanged;
        m_transparency_stepper.ValueChanged -= TransparencyValueChanged;
        m_min_u_stepper.ValueChanged -= MinMaxUVChanged;
        m_max_u_stepper.ValueChanged -= MinMaxUVChanged;
        m_min_v_stepper.ValueChanged -= MinMaxUVChanged;
        m_max_v_stepper.ValueChanged -= MinMaxUVChanged;
        m_sweep_horz_start_stepper.ValueChanged -= HorzStartEndChanged;
        m_sweep_horz_end_stepper.ValueChanged -= HorzStartEndChanged;
        m_sweep_vert_start_stepper.ValueChanged -= VertStartEndChanged;
        m_sweep_vert_end_stepper.ValueChanged -= VertStartEndChanged;
        m_radius_stepper.ValueChanged -= RadiusChanged;
        m_height_stepper.ValueChanged -= HeightChanged;
        m_map_to_inside_cb.CheckedChanged -= MapToInsideChanged;

        m_add_decal_btn.MouseUp -= OnAddDecalClick;
        m_pick_position_btn.Click -= OnPickPositionClick;
        m_direction_dd.SelectedIndexChanged -= DirectionChanged;
        m_mapping_dd.SelectedIndexChanged -= MappingChanged;
        m_buttonMoveUp.Click -= MoveUpClick;
        m_buttonMoveDown.Click -= MoveDownClick;

        m_splitter.PositionChangeCompleted -= SplitterPositionChanged;

        m_widget_transparency_slider.PropertyChanged -= OnTransparencyChanged;
        m_toggle_widget_btn.MouseUp -= OnToggleWidgetClick;

        ThemeSettings.ThemeChanged -= OnListBackgroundThemeChanged;

        m_control_hook = false;
      }
    }

    /// <summary>
    /// The slider works in percent while the view model takes a fraction: Value1 = 40 is sent as
    /// 0.4. A null Value1 sends nothing. The view model is unhooked around the call so its own
    /// DataChanged doesn't rebuild the panel.
    /// </summary>
    void OnTransparencyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (m_populating_transparency) return;
      
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        UnHookViewModel();

        if (m_widget_transparency_slider.Value1 != null)
        {
          var val = (double)m_widget_transparency_slider.Value1 / 100.0;
          ViewModel.SetWidgetTextureTransparency(val, GetObjects());
        }

        HookViewModel();
      }); 
    }

    /// <summary>
    /// Acts on every resolved object and doesn't use ModifyPage or unhook the view model.
    /// </summary>
    private void OnToggleWidgetClick(object sender, EventArgs e)
    {
      ViewModel.DeactivateWidgets(GetObjects());
    }

    private void SplitterPositionChanged(object sender, EventArgs e)
    {
      DecalsPanelSettings.SetDecalsSplitterPosition(m_splitter.Position);
    }

    /// <summary>
    /// Walks the list, remembering the item before the current one. The first selected item that
    /// has a predecessor is swapped with it. For example, with A, B, C and B selected, Move(A.CRC,
    /// B.CRC) runs and B stays selected. If the first item is selected, prev is still null and
    /// nothing happens.
    /// </summary>
    private void MoveUpClick(object sender, EventArgs e)
    {
      DecalListItem prev = null;
      foreach (var item in m_decal_list.m_list)
      {
        if (item.Selected && prev != null)
        {
          ViewModel.Move(GetObjects(), prev.CRC, item.CRC);
          // The data sections, texture picker, control values and arrow icons all depend on the
          // selection and its position, so each is refreshed after the swap.
          m_decal_list.SelectedItem = item;
          CreateDecalDataTableLayout();
          SelectTexture();
          TransferViewModelDataToControls();
          m_buttonMoveDown.Image = MoveDownImage;
          m_buttonMoveUp.Image = MoveUpImage;

          return;
        }

        prev = item;
      }
    }

    /// <summary>
    /// Once the selected item is seen, the next item visited is its successor; Move swaps the two
    /// and the selection stays on the moved decal (prev). If the selected item is last, the loop
    /// ends without moving anything.
    /// </summary>
    private void MoveDownClick(object sender, EventArgs e)
    {
      DecalListItem prev = null;
      var selected = false;
      foreach (var item in m_decal_list.m_list)
      {
        if (selected && item != null)
        {
          ViewModel.Move(GetObjects(), prev.CRC, item.CRC);
          m_decal_list.SelectedItem = prev;
          CreateDecalDataTableLayout();
          SelectTexture();
          TransferViewModelDataToControls();
          m_buttonMoveDown.Image = MoveDownImage;
          m_buttonMoveUp.Image = MoveUpImage;
          return;
        }

        if (item.Selected)
        {
          prev = item;
          selected = true;
        }
      }
    }

    /// <summary>
    /// Runs inside ModifyPage. A dropdown with no selection (-1) leaves the decal unchanged.
    /// </summary>
    private void DirectionChanged(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        if (m_direction_dd.SelectedIndex == -1)
          return;

        // Stays at this out-of-range value only if the selected key isn't "0", "1" or "2".
        DecalProjection projection = (DecalProjection)(-1);

        switch (Convert.ToInt32(m_direction_dd.SelectedKey))
        {
          case 0:
            projection = DecalProjection.ProjectForwards;
            break;

          case 1:
            projection = DecalProjection.ProjectBackwards;
            break;

          case 2:
            projection = DecalProjection.ProjectBoth;
            break;
        }

        // The CRC goes in by ref because SetDirection can return a different CRC for the edited
        // decal. SetDecalCRC stores it on the selected list item so later edits still find the
        // decal.
        int crc = SelectedDecalCRC();

        // Unhooked so the DataChanged raised by this edit doesn't reach OnDataChanged and rebuild
        // the panel while the handler is still running.
        UnHookViewModel();
        ViewModel.SetDirection(GetObjects(), ref crc, projection);
        HookViewModel();

        SetDecalCRC(crc);

      }); 
    }

    private void MappingChanged(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        if (m_mapping_dd.SelectedIndex == -1)
          return;

        DecalMapping mapping = (DecalMapping)(-1);

        switch (Convert.ToInt32(m_mapping_dd.SelectedKey))
        {
          case 0:
            mapping = DecalMapping.Planar;
            break;
          case 1:
            mapping = DecalMapping.Cylindrical;
            break;
          case 2:
            mapping = DecalMapping.Spherical;
            break;
          case 3:
            mapping = DecalMapping.UV;
            break;
        }

        UnHookViewModel();
        int crc = SelectedDecalCRC();
        ViewModel.SetMapping(GetObjects(), ref crc, mapping);
        HookViewModel();

        SetDecalCRC(crc);

        // The set of sections depends on the mapping, so the whole UI must be rebuilt. The timer
        // defers that rebuild until after this handler and ModifyPage have returned.
        m_refresh_ui_timer.Start();

      }); 
    }

    /// <summary>
    /// Stopping first makes the timer fire once per Start.
    /// </summary>
    private void OnRefreshUITimer(object sender, EventArgs e)
    {
      m_refresh_ui_timer.Stop();
      RefreshUI();
    }

    private void MapToInsideChanged(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        int crc = SelectedDecalCRC();

        UnHookViewModel();
        // ThreeState is false, so Checked is never null and the cast holds.
        ViewModel.SetMapToInside(GetObjects(), ref crc, (bool)m_map_to_inside_cb.Checked);
        HookViewModel();

        SetDecalCRC(crc);
      }); 
    }

    private void HorzStartEndChanged(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        var crc = SelectedDecalCRC();

        UnHookViewModel();
        // Start and end are always sent together, so a change in either stepper rewrites both
        // values of the sweep.
        ViewModel.SetHorzSweep(GetObjects(),
                                ref crc,
                                (double)m_sweep_horz_start_stepper.Value,
                                (double)m_sweep_horz_end_stepper.Value);
        HookViewModel();

        SetDecalCRC(crc);
      }); 
    }

    private void VertStartEndChanged(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        int crc = SelectedDecalCRC();

        UnHookViewModel();
        ViewModel.SetVertSweep(GetObjects(),
                                ref crc,
                                (double)m_sweep_vert_start_stepper.Value,
                                (double)m_sweep_vert_end_stepper.Value);
        HookViewModel();

        SetDecalCRC(crc);
      }); 
    }

    private void RadiusChanged(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {

        int crc = SelectedDecalCRC();

        UnHookViewModel();
        ViewModel.SetRadius(GetObjects(), ref crc, (double)m_radius_stepper.Value);
        HookViewModel();

        SetDecalCRC(crc);
      }); 
    }

    private void HeightChanged(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        int crc = SelectedDecalCRC();

        UnHookViewModel();
        ViewModel.SetHeight(GetObjects(), ref crc, (double)m_height_stepper.Value);
        HookViewModel();

        SetDecalCRC(crc);
      }); 
    }

    /// <summary>
    /// Shared by all four UV steppers; any one changing sends all four bounds.
    /// </summary>
    private void MinMaxUVChanged(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        int crc = SelectedDecalCRC();

        UnHookViewModel();
        // The argument order here is min U, max U, min V, max V. GetUVBounds returns them as min
        // U, min V, max U, max V.
        ViewModel.SetUVBounds(GetObjects(),
                              ref crc,
                              (double)m_min_u_stepper.Value,
                              (double)m_max_u_stepper.Value,
                              (double)m_min_v_stepper.Value,
                              (double)m_max_v_stepper.Value);
        HookViewModel();

        SetDecalCRC(crc);
      }); 
    }

    private void XYZValueChanged(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        int crc = SelectedDecalCRC();

        UnHookViewModel();

        // The three steppers are combined into one origin. For example, x = 1, y = 2, z = 3 sets
        // the origin to (1, 2, 3).
        var point = new Point3d((double)m_x_stepper.Value,
          (double)m_y_stepper.Value,
          (double)m_z_stepper.Value);
        ViewModel.SetOrigin(GetObjects(), ref crc, point);

        HookViewModel();

        SetDecalCRC(crc);
      }); 
    }

    /// <summary>
    /// Same as XYZValueChanged, but reads the Planar-layout steppers.
    /// </summary>
    private void XYZPlanarValueChanged(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        int crc = SelectedDecalCRC();

        UnHookViewModel();

        var point = new Point3d((double)m_planar_x_stepper.Value,
          (double)m_planar_y_stepper.Value,
          (double)m_planar_z_stepper.Value);
        ViewModel.SetOrigin(GetObjects(), ref crc, point);

        HookViewModel();

        SetDecalCRC(crc);
      }); 
    }

    private void TransparencyValueChanged(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        int crc = SelectedDecalCRC();

        UnHookViewModel();
        ViewModel.SetTransparency(GetObjects(), ref crc, (double)m_transparency_stepper.Value);
        HookViewModel();

        SetDecalCRC(crc);
      }); 
    }
    
    /// <summary>
    /// Attached to MouseUp rather than Click in RegisterControls.
    /// </summary>
    private void OnAddDecalClick(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        ViewModel.AddDecal(GetObjects());

      }); 
    }

    private void OnAddMaterialClick(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        ViewModel.AddDecal(GetObjects(), this, RenderContentKind.Material);

      }); 
    }

    private void OnAddTextureClick(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        ViewModel.AddDecal(GetObjects(), this, RenderContentKind.Texture);

      }); 
    }

    private void OnPickPositionClick(object sender, EventArgs e)
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        // Asks for a point interactively. Only a GetResult.Point result changes the origin;
        // cancelling or any other result leaves the decal untouched.
        var gp = new GetPoint();
        gp.SetCommandPrompt(Localization.LocalizeString("Position", 733));
        
        gp.ClearCommandOptions();

        var res = gp.Get();

        if (res == Rhino.Input.GetResult.Point)
        {
          var position = gp.Point();
          var crc = SelectedDecalCRC();
          // Unlike the stepper handlers, this doesn't unhook the view model, so the resulting
          // DataChanged reaches OnDataChanged.
          ViewModel.SetOrigin(GetObjects(), ref crc, position);
          SetDecalCRC(crc);
        }
      }); 
    }

    /// <summary>
    /// Attaches three things as one unit: the panel's DataChanged handler, the content control's
    /// own view-model hook and its edit-button handler.
    /// </summary>
    public void HookViewModel()
    {
      if (m_hook == false)
      {
        ViewModel.DataChanged += OnDataChanged;
        m_ncc.HookViewModel();
        m_ncc.OnEditClick += OnEditClick;
        m_hook = true;
      }
    }

    /// <summary>
    /// Detaches in the reverse order of HookViewModel.
    /// </summary>
    public void UnHookViewModel()
    {
      if (m_hook == true)
      {
        m_ncc.OnEditClick -= OnEditClick;
        m_ncc.UnHookViewModel();
        ViewModel.DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// The edit button of the content control triggers a full rebuild.
    /// </summary>
    void OnEditClick(object sender, EventArgs args)
    {
      RefreshUI();
    }

    /// <summary>
    /// Dispatches view-model notifications by provider id. The ContentUIs check is a separate if,
    /// so after reloading content UIs the chain below is still checked.
    /// </summary>
    private void OnDataChanged(object sender, Rk.EventInfoArgs args)
    {
      if (args.DataType == Rk.ProviderIds.ContentUIs)
      {
        GetContentUI(false);
      }

      if (args.DataType == Rk.ProviderIds.Decals)
      {
        // A decal event with details updates the list in place through UpdateList. One without
        // details falls back to a full RefreshUI.
        if (args.EventInfoPtr != IntPtr.Zero)
        {
          var dei = new Rdk.DecalEventInfo(args.EventInfoPtr);
          UpdateList(dei);
        }
        else
          RefreshUI();
      }
      else if (args.DataType == Rk.ProviderIds.ContentParam) // When assigning a texture from a bitmap.
      {
        if (args.EventInfoPtr != IntPtr.Zero)
        {
          var param = new Rdk.ContentParamEventInfo(args.EventInfoPtr);

          // Only Modified parameter events trigger a rebuild; other parameter events are ignored.
          if (param.Type() == Rdk.ContentParamEventInfo.Types.Modified)
          {
            RefreshUI();
          }
        }
      }
      else if (args.DataType == Rk.ProviderIds.ContentDatabase)
      {
        if (args.EventInfoPtr != IntPtr.Zero)
        {
          var cdb = new Rdk.ContentDatabaseEventInfo(args.EventInfoPtr);

          // Only opening or closing of the content database causes a rebuild.
          if (cdb.Type() == Rdk.ContentDatabaseEventInfo.Types.Closed || cdb.Type() == Rdk.ContentDatabaseEventInfo.Types.Opened)
          {
            RefreshUI();
          }
        }
      }
      else if (args.DataType == Rk.ProviderIds.ContentSelection) // When a texture in the content list.
      {
        AssignTextureToDecal();
      }
    }

    void AssignTextureToDecal()
    {
      m_page.ModifyPage(delegate(ObjectPropertiesPageEventArgs args)
      {
        // Unhooked because SetAssetInstanceId raises data changes. It is hooked again after the
        // assignment, or at the end if there is no selection or no first item.
        UnHookViewModel();
        // Only the first content in the picker's selection is used; any others are ignored.
        var selection = m_ncc.GetSelection();

        if (selection != null)
        {
          using (var contentCollectionIterator = selection.Iterator())
          {
            if (contentCollectionIterator != null)
            {
              var rc = contentCollectionIterator.First();
              if (rc != null)
              {
                var instance_id = rc.Id;

                var crc = SelectedDecalCRC();
                // The CRC can change with the new asset id, so the updated value is stored before
                // the list item is looked up below.
                ViewModel.SetAssetInstanceId(GetObjects(), ref crc, instance_id);

                HookViewModel();

                SetDecalCRC(crc);

                // The match uses the updated CRC. The item's display fields are copied from a
                // freshly built item instead of rebuilding the whole list, and Invalidate repaints
                // it.
                foreach (var item in m_decal_list.List)
                {
                  if (item.CRC == crc)
                  {
                    var new_item = ViewModel.GetNewDecalsListItem(GetObjects(), m_doc, crc);
                    if (new_item == null)
                      break;

                    item.TextureID = new_item.TextureID;
                    item.ShowProperties = new_item.ShowProperties;
                    item.ShowWidget = new_item.ShowWidget;
                    item.Label = new_item.Label;
                    item.Icon = new_item.Icon;
                    break;
                  }
                }

                m_decal_list.Invalidate();
              }
            }
          }
        }

        // On the success path the view model is already hooked, and the m_hook guard makes this
        // call a no-op.
        HookViewModel();
      }); 
    }

    /// <summary>
    /// Switches the six position steppers to ValueChanges update mode. The handlers are detached
    /// during the switch so the mode change can't fire them. EndEditBoxHack restores
    /// DrawingChanges.
    /// </summary>
    private void BeginEditBoxHack()
    {
      UnRegisterControls();

      m_x_stepper.ValueUpdateMode = m_y_stepper.ValueUpdateMode = m_z_stepper.ValueUpdateMode =
        m_planar_x_stepper.ValueUpdateMode = m_planar_y_stepper.ValueUpdateMode = m_planar_z_stepper.ValueUpdateMode =
          NumericUpDownWithUnitParsingUpdateMode.ValueChanges;

      RegisterControls();
    }

    private void EndEditBoxHack()
    {
      UnRegisterControls();

      m_x_stepper.ValueUpdateMode = m_y_stepper.ValueUpdateMode = m_z_stepper.ValueUpdateMode =
        m_planar_x_stepper.ValueUpdateMode = m_planar_y_stepper.ValueUpdateMode = m_planar_z_stepper.ValueUpdateMode =
          NumericUpDownWithUnitParsingUpdateMode.DrawingChanges;

      RegisterControls();
    }

    /// <summary>
    /// Returns only objects that still exist in m_doc, so the array can be shorter than
    /// m_id_objects, or empty. m_id_objects must already have been set by DisplayData.
    /// </summary>
    private RhinoObject[] GetObjects()
    {
      var l = new List<RhinoObject>();

      foreach (var id in m_id_objects)
      {
        var obj = m_doc.Objects.Find(id);

        if (obj != null)
          l.Add(obj);
      }

      return l.ToArray();
    }

    public override void DisplayData(RhinoDoc doc, RhinoObject[] objects)
    {
      // A null document leaves the stored ids and the current UI as they were.
      if (doc == null)
        return;

      // The id list is replaced on every call, not merged, so only the objects passed in this time
      // are edited.
      m_id_objects = new List<Guid>();

      foreach (var obj in objects)
        m_id_objects.Add(obj.Id);

      // The document's runtime serial number decides whether this is a new document. Only for a
      // new one, or the first call, is the native back end torn down and rebuilt; otherwise the UI
      // is just refreshed.
      if (m_doc == null || m_doc.RuntimeSerialNumber != doc.RuntimeSerialNumber)
      {
        m_doc = doc;

        if (m_back_end != null)
        {
          // The view model is unhooked before the old back end is disposed, so no handler stays
          // attached to the content control of the old document.
          UnHookViewModel();
          m_back_end.Dispose();
        }

        CreateBackEnd();
        RefreshUI();

        // RefreshUI already ends by hooking the view model, so the guard usually makes this call a
        // no-op.
        HookViewModel();
      }
      else
        RefreshUI();
    }

    /// <summary>
    /// Used to create the back end data for the non rdk version of this panel.
    /// This method creates only back end and should be called first on construction
    /// </summary>
    /// <param name="doc"></param>
    public void CreateBackEndWithoutUI(RhinoDoc doc)
    {
      m_doc = doc;
      // m_editor_uuid is passed by ref so the initializer can fill it for the content-UI filter in
      // GetContentUI.
      m_back_end = new Rdk.RdkBackEnd(UnsafeNativeMethods.RdkInitializeDecalsBackEnd(m_doc.RuntimeSerialNumber, ref m_editor_uuid, ViewModel.CppPointer));
    }

    void CreateBackEnd()
    {
      // Creates the same native back end as CreateBackEndWithoutUI, then adds the 40×40 material
      // and texture picker that the texture section shows.
      m_back_end = new Rdk.RdkBackEnd(UnsafeNativeMethods.RdkInitializeDecalsBackEnd(m_doc.RuntimeSerialNumber, ref m_editor_uuid, ViewModel.CppPointer));
      m_ncc = new NewContentCtrl(ViewModel.CppPointer, RenderContentKind.Material | RenderContentKind.Texture, Usage.kAny, 40, 40, false)
      {
        ShowEditButton = true
      };
      m_ncc.HookViewModel();
    }

    private void CreateUI()
    {
      // Controls are detached for the whole rebuild and reattached only after
      // TransferViewModelDataToControls has written their values.
      UnRegisterControls();

      // The selected row is carried over to the rebuilt list. A missing list or no selection falls
      // back to row 0.
      var current_row = -1;
      if (m_decal_list != null)
        current_row = m_decal_list.SelectedRow;

      if (current_row < 0)
        current_row = 0;

      m_decal_list = BuildList();
      m_decal_list.SelectedRow = current_row;

      m_buttonMoveDown.Image = MoveDownImage;
      m_buttonMoveUp.Image = MoveUpImage;

      // The list height is fixed; the splitter decides how much of the panel it actually gets.
      m_decal_list.Height = 120;

      m_button_table = new TableLayout
      {
        Padding = new Eto.Drawing.Padding(1),
        BackgroundColor = ThemeSettings.Content.List.Enabled.Background,
        Spacing = new Eto.Drawing.Size(2, 2),
        Rows =
        {
          new TableRow(m_add_decal_btn, m_buttonMoveUp, m_buttonMoveDown, null)
        }
      };

      m_list_table = new TableLayout
      {
        Rows =
        {
          new TableRow(m_decal_list){ScaleHeight = true},
          new TableRow(m_button_table){ScaleHeight=false}
        },
        BackgroundColor = ThemeSettings.Content.List.Enabled.Background
      };

      // List panel
      m_border_panel.Content = m_list_table;

      // Data panel
      var settings_td_data_layout = new TableLayout();
      // The decal data sections and the content-UI panel are only added when a decal is selected;
      // otherwise the lower pane holds just the widget row.
      if (CreateDecalDataTableLayout())
      {
        settings_td_data_layout.Rows.Add(new TableRow(m_decal_data_panel));
        settings_td_data_layout.Rows.Add(new TableRow(m_uicontent_panel));
      }

      var layout2 = new TableLayout();
      layout2.Rows.Add(new TableRow(m_border_panel){ScaleHeight = true});

      var content_td_layout = layout2;

      var stack = new StackLayout
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        VerticalContentAlignment = VerticalAlignment.Top,
        Width = 1
      };


      var scrollable_top = new Scrollable { Border = BorderType.None };

      stack.Items.Add(new StackLayoutItem(settings_td_data_layout, true));
      scrollable_top.Content = stack;
      scrollable_top.Padding = new Eto.Drawing.Padding(2);

      var btn_table = new TableLayout();
      btn_table.Rows.Add(null);
      btn_table.Rows.Add(new TableRow(m_toggle_widget_btn));


      var colors_section_left_table = new TableLayout();
      colors_section_left_table.Spacing = new Eto.Drawing.Size(5, 5);
      colors_section_left_table.Rows.Add(
        new TableRow(
          new TableCell(btn_table, false),
          new TableCell(m_widget_transparency_slider, true)
          )
        );

      var bottom_layout = new TableLayout
      {
        Rows =
        {
          new TableRow(colors_section_left_table),
          scrollable_top
        }
      };

      // The top pane holds the bordered list with its buttons; the bottom pane holds the widget
      // controls and the scrollable settings.
      m_splitter.Panel1 = content_td_layout;
      m_splitter.Panel2 = bottom_layout;

      m_splitter.Panel1.BackgroundColor = RdkUtilities.PanelBackgroundColor_MacWin();
      m_splitter.Panel2.BackgroundColor = RdkUtilities.PanelBackgroundColor_MacWin();

      var table = new RhinoPropertiesPageTableLayout();
      table.Padding = new Eto.Drawing.Padding(0);
      table.Rows.Add(new TableRow(m_splitter) {ScaleHeight = true});

      Content = table;

      TransferViewModelDataToControls();

      RegisterControls();
    }

    /// <summary>
    /// Finds the first content UI that is shown, has an EtoCollapsibleSectionHolder and, once the
    /// editor id is known, belongs to this editor. It puts that UI's control into
    /// m_uicontent_panel. The force parameter isn't read.
    /// </summary>
    public void GetContentUI(bool force = false)
    {
      var rcu = ViewModel.RdkContentUisReader;
      // Returns with the panel untouched when the view model has no reader yet, as happens during
      // construction.
      if (rcu is null)
      {
        return;
      }

      var uis = rcu.GetUIs();
      m_contentUIs = uis;

      bool found = false;

      for (int i=0; i < m_contentUIs.Count(); i++)
      {
        var ui = m_contentUIs.At(i);
        
        var coll_sec_holder = ui.ContentUIHolder() as EtoCollapsibleSectionHolder;

        if (coll_sec_holder == null)
          continue;

        if (!m_editor_uuid.Equals(Guid.Empty))
        {
          if (!ui.EditorUuid().Equals(m_editor_uuid))
          {
            continue;
          }
        }

        
        if (ui.IsShown())
        {
          // Save the ids so they are available inside the lambda function.
          // If this data isn't copied here, it may get freed before
          // the lambda function is executed.
          var content_ui_uuid = ui.Uuid();
          var content_ui_editor_uuid = ui.EditorUuid();

          // The control is inserted later on the UI thread, so m_uicontent_panel and the slider
          // change after this method returns. Suspending layout makes the swap one layout pass.
          Application.Instance.AsyncInvoke(() =>
          {
            SuspendLayout();
            var control = RDK_EtoUI.ContentUI.GetControl(content_ui_uuid, content_ui_editor_uuid);
            m_uicontent_panel.Content = control;
            m_uicontent_panel.Visible = true;
            m_widget_transparency_slider.Visible = true;

            var uicontrol = control as EtoCollapsibleSectionHolder;
            if (uicontrol != null)
            {
              uicontrol.UseScrollbars = false;
            }
            ResumeLayout();
          });

          found = true;
          break;
        }
      }

      // With no match, the content panel is cleared and both widget controls are hidden.
      if (!found)
      {
        m_uicontent_panel.Content = null;
        m_widget_transparency_slider.Visible = false;
        m_toggle_widget_btn.Visible = false;
      }
    }

    /// <summary>
    /// Returns false and clears the data panel when no decal is selected. Otherwise it builds the
    /// sections in this order: mapping, mapping-specific sections, texture. For example,
    /// Cylindrical gives mapping, position with the non-planar steppers, sweep, other settings and
    /// texture.
    /// </summary>
    private bool CreateDecalDataTableLayout()
    {
      DecalMapping mapping;

      if (GetSelectedDecalMapping(out mapping) == false)
      {
        m_decal_data_panel.Content = null;
        return false;
      }

      var sc = new EtoCollapsibleSectionHolder {UseScrollbars = false};
      ICollapsibleSectionHolder holder = sc;
      holder.LeftMargin = 5;
      holder.TopMargin = 5;
      holder.RightMargin = 5;
      holder.BottomMargin = 5;

      var mapping_section = new DecalMappingSection();
      mapping_section.SetSectionContent(CreateMappingSectionContent());
      sc.Add(mapping_section);

      // No default branch: a mapping outside these four gets only the mapping and texture
      // sections.
      switch (mapping)
      {
        case DecalMapping.Planar:
        {
          var position_section = new DecalPositionSection();
          position_section.SetSectionContent(CreatePositionSectionContent(true));
          sc.Add(position_section);
          var other_section = new DecalOtherSettingsSection();
          other_section.SetSectionContent(CreateOtherSettingsSectionContent(mapping));
          sc.Add(other_section);
          break;
        }

        case DecalMapping.UV:
        {
          var uv_section = new DecalUVSection();
          uv_section.SetSectionContent(CreateUVSectionContent());
          sc.Add(uv_section);
          var other_section = new DecalOtherSettingsSection();
          other_section.SetSectionContent(CreateOtherSettingsSectionContent(mapping));
          sc.Add(other_section);
          break;
        }

        case DecalMapping.Spherical:
        case DecalMapping.Cylindrical:
        {
          var position_section = new DecalPositionSection();
          position_section.SetSectionContent(CreatePositionSectionContent(false));
          sc.Add(position_section);
          var sweep_section = new DecalSweepAnglesSection();
          sweep_section.SetSectionContent(CreateSweepSectionContent());
          sc.Add(sweep_section);
          var other_section = new DecalOtherSettingsSection();
          other_section.SetSectionContent(CreateOtherSettingsSectionContent(mapping));
          sc.Add(other_section);

          // Cylindrical shows height and hides vertical sweep; Spherical is the reverse. Both
          // shared controls are set here on every rebuild.
          var height_visible = (mapping == DecalMapping.Cylindrical);
          m_height_lb.Visible = height_visible;
          m_height_stepper.Visible = height_visible;

          var vert_visible = (mapping == DecalMapping.Spherical);
          m_vert_lb.Visible = vert_visible;
          m_sweep_vert_start_stepper.Visible = vert_visible;
          m_sweep_vert_end_stepper.Visible = vert_visible;

          break;
        }
      }

      var texture_section = new DecalTextureSection();
      texture_section.SetSectionContent(CreateTextureSectionContent());
      sc.Add(texture_section);

      m_decal_data_panel.Content = sc;

      return true;
    }

    /// <summary>
    /// The same m_ncc and preview panel are reused; each call replaces the panel's content with a
    /// new table around the picker.
    /// </summary>
    private Control CreateTextureSectionContent()
    {
      var sectionarea_content_layout = new TableLayout();
      sectionarea_content_layout.Padding = 3;
      sectionarea_content_layout.Spacing = new Eto.Drawing.Size(5, 5);
      sectionarea_content_layout.Rows.Add(new TableRow(m_ncc));
      sectionarea_content_layout.Rows.Add(null);

      m_ncc_preview_panel.Content = sectionarea_content_layout;

      return m_ncc_preview_panel;
    }

    private Control CreateMappingSectionContent()
    {
      var mapping_section_td_layout = new TableLayout();
      mapping_section_td_layout.Spacing = new Eto.Drawing.Size(5, 5);
      mapping_section_td_layout.Rows.Add(new TableRow(m_mapping_dd));
      return mapping_section_td_layout;
    }

    /// <summary>
    /// The planar flag selects which stepper set goes into the section, matching the set that
    /// InternalTransferViewModelDataToControls fills for that mapping.
    /// </summary>
    private Control CreatePositionSectionContent(bool planar)
    {
      var x_stepper = planar ? m_planar_x_stepper : m_x_stepper;
      var y_stepper = planar ? m_planar_y_stepper : m_y_stepper;
      var z_stepper = planar ? m_planar_z_stepper : m_z_stepper;

      var position_content_layout = new TableLayout();
      position_content_layout.Spacing = new Eto.Drawing.Size(5, 5);
      position_content_layout.Rows.Add(new TableRow(new TableCell(x_stepper, false)));
      position_content_layout.Rows.Add(new TableRow(new TableCell(y_stepper, false)));
      position_content_layout.Rows.Add(new TableRow(new TableCell(z_stepper, false)));

      var position_section_content_td_layout = new TableLayout();
      position_section_content_td_layout.Spacing = new Eto.Drawing.Size(5, 5);
      position_section_content_td_layout.Rows.Add(new TableRow(new TableCell(position_content_layout, true),
                                                               new TableCell(m_pick_position_btn, false)));

      return position_section_content_td_layout;
    }

    private Control CreateUVSectionContent()
    {
      var u_v_section_content_td_layout = new TableLayout();
      u_v_section_content_td_layout.Spacing = new Eto.Drawing.Size(5, 5);
      u_v_section_content_td_layout.Rows.Add(new TableRow(new TableCell(null, false), 
                                                          new TableCell(m_min_lb, true), 
                                                          new TableCell(m_max_lb, true)));

      u_v_section_content_td_layout.Rows.Add(new TableRow(new TableCell(m_u_lb, false), 
                                                          new TableCell(m_min_u_stepper, true), 
                                                          new TableCell(m_max_u_stepper, true)));

      u_v_section_content_td_layout.Rows.Add(new TableRow(new TableCell(m_v_lb, false), 
                                                          new TableCell(m_min_v_stepper, true), 
                                                          new TableCell(m_max_v_stepper, true)));
      return u_v_section_content_td_layout;
    }

    private Control CreateSweepSectionContent()
    {
      var sweep_section_content_td_layout = new TableLayout();
      sweep_section_content_td_layout.Spacing = new Eto.Drawing.Size(5, 5);
      sweep_section_content_td_layout.Rows.Add(new TableRow(new TableCell(null, false), 
                                                            new TableCell(m_start_lb, true), 
                                                            new TableCell(m_end_lb, true)));

      sweep_section_content_td_layout.Rows.Add(new TableRow(new TableCell(m_horz_lb, false), 
                                                            new TableCell(m_sweep_horz_start_stepper, true), 
                                                            new TableCell(m_sweep_horz_end_stepper, true)));

      sweep_section_content_td_layout.Rows.Add(new TableRow(new TableCell(m_vert_lb, false),
                                                             new TableCell(m_sweep_vert_start_stepper, true),
                                                             new TableCell(m_sweep_vert_end_stepper, true)));
      return sweep_section_content_td_layout;
    }

    private Control CreateOtherSettingsSectionContent(DecalMapping mapping)
    {
      // Each mapping builds its own layout around the same shared transparency controls.
      TableLayout other_settings_layout;

      switch (mapping)
      {
        case DecalMapping.Planar:
        {
          other_settings_layout = new TableLayout();
          other_settings_layout.Spacing = new Eto.Drawing.Size(5, 5);
          other_settings_layout.Rows.Add(new TableRow(m_transparency_lb, 
                                                      m_transparency_stepper,
                                                      m_direction_lb, 
                                                      m_direction_dd));
            
          return other_settings_layout;
        }

        case DecalMapping.UV:
        {
          other_settings_layout = new TableLayout();
          other_settings_layout.Spacing = new Eto.Drawing.Size(5, 5);
          other_settings_layout.Rows.Add(new TableRow(new TableCell(m_transparency_lb, false), 
                                                      new TableCell(m_transparency_stepper, false),
                                                      null));
          return other_settings_layout;
        }

        default: // Cylindrical or Spherical
        {
          // Row 1
          other_settings_layout = new TableLayout();
          other_settings_layout.Spacing = new Eto.Drawing.Size(5, 5);
          // Height sits in the same row as radius; CreateDecalDataTableLayout hides it for
          // Spherical.
          other_settings_layout.Rows.Add(new TableRow(new TableCell(m_radius_lb, false), 
                                                      new TableCell(m_radius_stepper, true),
                                                      new TableCell(m_height_lb, true), 
                                                      new TableCell(m_height_stepper, true)));

          var row1 = other_settings_layout;

          // Row 2
          other_settings_layout = new TableLayout();
          other_settings_layout.Spacing = new Eto.Drawing.Size(5, 5);
          other_settings_layout.Rows.Add(new TableRow(new TableCell(m_transparency_lb, false), 
                                                      new TableCell(m_transparency_stepper, false),
                                                      m_map_to_inside_cb,
                                                      null));
          var row2 = other_settings_layout;

          // Container
          other_settings_layout = new TableLayout();
          other_settings_layout.Spacing = new Eto.Drawing.Size(5, 5);
          other_settings_layout.Rows.Add(new TableRow(row1));
          other_settings_layout.Rows.Add(new TableRow(row2));
          other_settings_layout.Rows.Add(null);

          return other_settings_layout;
        }
      }
    }

    /// <summary>
    /// Does nothing while no decal is selected. Otherwise the controls are detached while their
    /// values are set, so the assignments don't fire edits back into the decals.
    /// </summary>
    private void TransferViewModelDataToControls()
    {
      var crc = SelectedDecalCRC();

      if (crc != NilDecalCRC)
      {
        UnRegisterControls();

        InternalTransferViewModelDataToControls(crc);

        RegisterControls();
      }
    }

    /// <summary>
    /// Fills only the controls of the selected decal's mapping, reading each value for that CRC
    /// across all resolved objects.
    /// </summary>
    private void InternalTransferViewModelDataToControls(int crc)
    {
      DecalMapping mapping;

      if (GetSelectedDecalMapping(out mapping) == false)
        return;

      // Stays empty when the mapping isn't one of the four, so no dropdown item matches.
      var key = "";
      switch (mapping)
      {
        case DecalMapping.Planar:
          key = "0";
          break;
        case DecalMapping.Cylindrical:
          key = "1";
          break;
        case DecalMapping.Spherical:
          key = "2";
          break;
        case DecalMapping.UV:
          key = "3";
          break;
      }
      m_mapping_dd.SelectedKey = key;

      var objs = GetObjects();

      if (mapping == DecalMapping.Planar)
      {
        m_planar_x_stepper.Value = ViewModel.GetXValue(objs, crc);
        m_planar_y_stepper.Value = ViewModel.GetYValue(objs, crc);
        m_planar_z_stepper.Value = ViewModel.GetZValue(objs, crc);
        m_transparency_stepper.Value = ViewModel.GetTransparency(objs, crc);

        key = "";
        switch (ViewModel.GetDirection(objs, crc))
        {
        case DecalProjection.ProjectForwards:
          key = "0";
          break;
        case DecalProjection.ProjectBackwards:
          key = "1";
          break;
        case DecalProjection.ProjectBoth:
          key = "2";
          break;
        }
        m_direction_dd.SelectedKey = key;
      }
      else if (mapping == DecalMapping.UV)
      {
        double min_u, min_v, max_u, max_v;
        // The out order is min U, min V, max U, max V, which differs from the argument order of
        // SetUVBounds.
        ViewModel.GetUVBounds(objs, crc, out min_u, out min_v, out max_u, out max_v);

        m_min_u_stepper.Value = min_u;
        m_min_v_stepper.Value = min_v;
        m_max_u_stepper.Value = max_u;
        m_max_v_stepper.Value = max_v;

        m_transparency_stepper.Value = ViewModel.GetTransparency(objs, crc);
      }
      else if (mapping == DecalMapping.Spherical || mapping == DecalMapping.Cylindrical)
      {
        m_x_stepper.Value = ViewModel.GetXValue(objs, crc);
        m_y_stepper.Value = ViewModel.GetYValue(objs, crc);
        m_z_stepper.Value = ViewModel.GetZValue(objs, crc);

        m_map_to_inside_cb.Checked = ViewModel.GetMapToInside(objs, crc);
        m_transparency_stepper.Value = ViewModel.GetTransparency(objs, crc);

        m_radius_stepper.Value = ViewModel.GetRadius(objs, crc);
        m_height_stepper.Value = ViewModel.GetHeight(objs, crc);

        double start, end;
        ViewModel.GetHorzSweep(objs, crc, out start, out end);
        m_sweep_horz_start_stepper.Value = start;
        m_sweep_horz_end_stepper.Value = end;

        ViewModel.GetVertSweep(objs, crc, out start, out end);
        m_sweep_vert_start_stepper.Value = start;
        m_sweep_vert_end_stepper.Value = end;
      }
    }

    /// <summary>
    /// Reads the mapping from the selected list item. When nothing is selected, it returns false
    /// and sets m to an out-of-range value.
    /// </summary>
    bool GetSelectedDecalMapping(out DecalMapping m)
    {
      m = (DecalMapping)(-1);

      var selected_item = m_decal_list.SelectedItem;

      if (selected_item == null)
        return false;

      m = selected_item.Mapping;

      return true;
    }

    /// <summary>
    /// Does nothing when no item is selected, so a CRC returned by a setter is then dropped.
    /// </summary>
    void SetDecalCRC(int crc)
    {
      var selected_item = m_decal_list.SelectedItem;

      if (selected_item != null)
        selected_item.CRC = crc;
    }

    int SelectedDecalCRC()
    {
      var selected_item = m_decal_list.SelectedItem;

      if (selected_item == null)
        return NilDecalCRC;

      return selected_item.CRC;
    }

    /// <summary>
    /// pos ends at the index of the first selected item. Moving up is allowed only when such an
    /// item exists and isn't first; for example, a selected index of 2 gives true and 0 gives
    /// false.
    /// </summary>
    bool MoveUpEnabled
    {
      get
      {
        var pos = -1;
        var found = false;

        if (m_decal_list is null)
        {
          return false;
        }

        foreach (var item in m_decal_list.m_list)
        {
          pos++;

          if (item.Selected)
          {
            found = true;
            break;
          }
        }

        return found && pos != 0;
      }
    }

    /// <summary>
    /// Same scan as MoveUpEnabled, but false when the selected item is last: with Count = 3, a
    /// selected index of 2 gives false.
    /// </summary>
    bool MoveDownEnabled
    {
      get
      {
        var pos = -1;
        var found = false;

        if (m_decal_list is null)
        {
          return false;
        }

        foreach (var item in m_decal_list.m_list)
        {
          pos++;

          if (item.Selected)
          {
            found = true;
            break;
          }
        }

        return found && pos >= 0 && pos !=  m_decal_list.Count - 1;
      }
    }
    
    /// <summary>
    /// The up and down icons are recomputed on every get, so callers reassign them after anything
    /// that changes the selection or the order.
    /// </summary>
    public Eto.Drawing.Image MoveUpImage 
      => MoveUpEnabled 
      ? Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemUpHotSvg, new Eto.Drawing.Size(16, 16)) 
      : Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemUpGraySvg, new Eto.Drawing.Size(16, 16));

    public Eto.Drawing.Image MoveDownImage
      => MoveDownEnabled 
      ? Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemDownHotSvg, new Eto.Drawing.Size(16, 16)) 
      : Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemDownGraySvg, new Eto.Drawing.Size(16, 16));

    private void SelectTexture()
    {
      //When decal count drops to 0, there is no texture edit control
      var rcc = new RenderContentCollection();

      if (m_decal_list.Count > 0)
      {
        var selected_item = m_decal_list.SelectedItem;
        if (selected_item != null)
        {
          // The texture id of the selected item is looked up in the current document; an unknown
          // id leaves the collection empty.
          var rc = RenderContent.FromId(m_doc, selected_item.TextureID);
          if (rc != null)
          {
            // A child content is replaced by its top-level parent, so the picker is only given
            // top-level content.
            if (rc.TopLevel)
              rcc.Append(rc);
            else
            {
              var parent = rc.TopLevelParent;
              if (parent != null)
                rcc.Append(parent);
            }
          }
        }
      }

      if (rcc.Count() >= 0)
      {
        UnHookViewModel();
        // The Begin/End suppression calls are paired around the assignment-mode and selection
        // changes; anything added in between must not skip the End call.
        UnsafeNativeMethods.RdkBeginSuppressDocumentModificationFlag(false);
        m_ncc.SetAssignBy(Rdk.AssignBys.Decal); // "Assign by object" in History becomes unchecked when selecting a layer in the layer manager. Why?
        m_ncc.SelectContents(rcc);
        UnsafeNativeMethods.RdkEndSuppressDocumentModificationFlag();
        HookViewModel();
        m_ncc.DisplayData(true);
      }

      // The picker is hidden while the object has no decals.
      m_ncc.Visible = (m_decal_list.Count > 0);

      GetContentUI(false);
    }

    /// <summary>
    /// Replaces the list's items from the view model using the decal event. Only a Move operation
    /// restores the earlier selected row and refreshes the arrow icons.
    /// </summary>
    private void UpdateList(Rdk.DecalEventInfo dei)
    {
      if (m_decal_list == null)
        return;

      var selected = m_decal_list.SelectedRow;

      m_decal_list.List = ViewModel.UpdateList(GetObjects(), m_doc, dei);

      var op = dei.Operation();

      switch (op)
      {
      case Rhino.Render.DataSources.DecalEventInfo.Operations.Move:
        m_decal_list.SelectedRow = selected;
        m_buttonMoveDown.Image = MoveDownImage;
        m_buttonMoveUp.Image = MoveUpImage;
        break;
      }
    }

    /// <summary>
    /// Each rebuilt list gets OnItemEvent as its handler for item actions.
    /// </summary>
    private DecalsList BuildList()
    {
      var dlist = new DecalsList { List = GetDecalList(), BackgroundColor = ThemeSettings.Content.List.Enabled.Background };
      dlist.OnListItemEvent += OnItemEvent;

      return dlist;
    }

    private List<DecalListItem> GetDecalList()
    {
      return ViewModel.GetDecalList(GetObjects(), m_doc);
    }

    /// <summary>
    /// Selection is applied on MouseUp, not MouseDown, and only after a MouseDown on an item. Every
    /// item action clears m_HandleMouseUp, so clicking an action button doesn't also select the
    /// item.
    /// </summary>
    void OnItemEvent(object sender, ListItemEventArgs e)
    {
      if (e.EventValue == ListItemEvent.MouseDown)
      {
        m_HandleMouseUp = true;

        // Workaround numeric up down value error.
        // Unfocus numeric up down
        BeginEditBoxHack();
        // Focus numeric up down
        EndEditBoxHack();
      }
      else if (e.EventValue == ListItemEvent.MouseUp)
      {
        if (m_HandleMouseUp)
        {
          m_decal_list.SelectedItem = e.Item;
          CreateDecalDataTableLayout();
          SelectTexture();
          TransferViewModelDataToControls();

          m_buttonMoveDown.Image = MoveDownImage;
          m_buttonMoveUp.Image = MoveUpImage;

          m_HandleMouseUp = false;
        }
      }
      else if (e.EventValue == ListItemEvent.DeleteDecal)
      {
        var selected = m_decal_list.SelectedRow;

        // The counter blocks RefreshUI while the delete raises its data changes.
        m_InternalCall++;
        ViewModel.DeleteDecal(GetObjects(), e.Item.CRC);
        m_InternalCall--;

        // Deleting the selected row rebuilds everything. Deleting an earlier row shifts the
        // selection up by one: with row 3 selected, deleting row 1 selects row 2. Deleting a later
        // row leaves the selection as it is.
        if (selected == e.Item.Row)
          RefreshUI();
        else if (selected > e.Item.Row)
          m_decal_list.SelectedRow = selected-1;

        m_buttonMoveDown.Image = MoveDownImage;
        m_buttonMoveUp.Image = MoveUpImage;

        m_HandleMouseUp = false;
      }
      else if (e.EventValue == ListItemEvent.DuplicateDecal)
      {
        ViewModel.DuplicateDecal(GetObjects(), e.Item.CRC);
        m_HandleMouseUp = false;
      }
      else if (e.EventValue == ListItemEvent.ToggleWidget)
      {
        // Toggling a widget can change which objects are phantoms, so the slider layout is
        // recomputed right away.
        ViewModel.ToggleDecalWidget(GetObjects(), e.Item.CRC);
        m_HandleMouseUp = false;

        ShowHideSlider();
      }
      else if (e.EventValue == ListItemEvent.ToggleVisible)
      {
        m_InternalCall++;
        ViewModel.ToggleDecalVisible(GetObjects(), e.Item.CRC);
        m_InternalCall--;
        m_HandleMouseUp = false;
      }
      else if (e.EventValue == ListItemEvent.DecalProperties)
      {
        // Opening properties can change the decal's CRC, so the returned value is stored on the
        // selected item.
        var crc = e.Item.CRC;

        m_InternalCall++;
        ViewModel.ShowProperties(GetObjects(), ref crc);
        m_InternalCall--;

        SetDecalCRC(crc);

        m_HandleMouseUp = false;
      }
    }

    /// <summary>
    /// Full rebuild with the view model unhooked throughout. The steps run in order: build the UI
    /// between the edit-box mode switches, select the texture, load content UIs, recompute the
    /// splitter and slider, read the widget transparency and hook again. It does nothing while
    /// m_InternalCall is above zero.
    /// </summary>
    private void RefreshUI()
    {
      if (m_InternalCall > 0)
        return;

      UnHookViewModel();
      BeginEditBoxHack();

      CreateUI();
      SelectTexture();
      GetContentUI(false);

      EndEditBoxHack();

      ShowHideSlider();

      GetWidgetTransparencyValue();

      HookViewModel();
    }

    /// <summary>
    /// Turns the view model's fraction into slider percent: 0.25 becomes 25. A null value marks the
    /// slider as varying. The flag is cleared in finally so a failed read can't leave slider events
    /// suppressed.
    /// </summary>
    public void GetWidgetTransparencyValue()
    {
      m_populating_transparency = true;
      try
      {
        var trans = ViewModel.WidgetTextureTransparency(GetObjects());
        if (trans != null)
          m_widget_transparency_slider.Value1 = (double)trans * 100.0;
        else
          m_widget_transparency_slider.SetVaries(true);
      }
      finally { m_populating_transparency = false; }
    }

    /// <summary>
    /// If any resolved object is a phantom, the list pane collapses to zero height and the widget
    /// toggle is shown. Otherwise the stored splitter position and the 50-pixel minimum are
    /// restored and the list is shown.
    /// </summary>
    public void ShowHideSlider()
    {
      var show_slider = false;

      // Read lazily, on the first call only, so the restore branch has a position even if the
      // phantom branch has never run.
      if (_splitter_pos == -1)
      {
        _splitter_pos = DecalsPanelSettings.GetDecalsSplitterPosition();
      }

      foreach (var obj in GetObjects())
      {
        if (obj.ObjectType == ObjectType.Phantom)
          show_slider = true;
      }

      if (show_slider)
      {
        // The position is read from settings before collapsing, so returning to the normal layout
        // restores the last position the user saved.
        _splitter_pos = DecalsPanelSettings.GetDecalsSplitterPosition();
        // The minimum size must drop to 0 before the position can go to 0.
        m_splitter.Panel1MinimumSize = 0;
        m_splitter.Position = 0;
      }
      else
      {
        m_splitter.Position = _splitter_pos;
        m_splitter.Panel1MinimumSize = 50;
      }

      m_border_panel.Visible = !show_slider;
      m_toggle_widget_btn.Visible = show_slider;
    }

    #region RdkPropertiesPanel implementation

    public void ViewModelActivated()
    {
    }

    /// <summary>
    /// Data-change handling follows page visibility: hooked while the page is open and unhooked
    /// when it closes.
    /// </summary>
    public override void PageOpening(bool bOpening)
    {
      if (bOpening)
        HookViewModel();
      else
        UnHookViewModel();
    }

    public override void CleanUp()
    {
      base.CleanUp();

      // The picker is disposed and nulled, so a later hook or rebuild needs a new one from
      // CreateBackEnd.
      if (m_ncc != null)
      {
        m_ncc.Dispose();
        m_ncc = null;
      }

      if (m_back_end != null)
        m_back_end.Dispose();

      // Clearing the document makes the next DisplayData treat its document as new and recreate
      // the back end and picker.
      m_doc = null;
    }

    #endregion
  }
}
