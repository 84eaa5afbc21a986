/*
 * Shows and edits preview settings: the geometry shape and its size, whether the object or the
 * camera rotates and by what X/Y angles, the background and the lighting. All of these live in a
 * PreviewPropertiesViewModel that is filled from a native controller pointer. The constructor
 * builds the controls, copies the native data into the view model, reads the document's unit and
 * distance-display settings, and lays the controls out; control events are attached only on
 * LoadComplete and detached on UnLoad. Control handlers write the user's choice into the view
 * model. The view model's DataChanged event then pushes values back into the controls through
 * DisplayData or the background refresh. Sizes are converted between stored and displayed units
 * with the document's model-unit factor.
 */
#pragma warning disable 1591

using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;

using Eto.Forms;
using Eto.Drawing;

using Rhino.Render;
using Rhino.UI.Controls;

using RDK.Controls;
using RDK.Utilities;
using static RDK.DataSources.PreviewProperties;

namespace RDK.Panels.PreviewPropertiesDlg
{

  /// <summary>
  /// The fixed Guid here is what PanelId returns through typeof(...).GUID, so changing it changes
  /// the dialog's external identifier.
  /// </summary>
  [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("9D3BCA29-1CDC-4949-9BF5-F7BB14D71C73")]
  internal class PreviewPropertiesDlg : RdkDialog
  {
    /// <summary>
    /// The order matters: m_pController must be stored before InitializeControllerComponents, which
    /// passes it to the native copy call. InitializeLayout runs last because it places controls
    /// that the earlier step creates, including the content control.
    /// </summary>
    public PreviewPropertiesDlg(nint con)
    {
      m_pController = con;
      
      InitializeControllerComponents();
      InitializeLayout();

      // Control events are deliberately not attached here; OnLoadComplete attaches them and then
      // fills the controls from the view model.
      LoadComplete += OnLoadComplete;     // Register the event handler to be called when the dialog is loaded but not yet visible.
      UnLoad += OnUnLoad;                 // Register the event handler to be called when the dialog is unloaded.
    }

    /// <summary>
    /// Call this from the constructor to initialize the components of this dialog.
    /// This implementation is not necessary but is a recommended way to organize
    /// the initialization of more complex dialogs.
    /// </summary>
    void InitializeComponents()
    {
      // Creates every control without attaching handlers; InitializeControllerComponents calls it
      // first and later adjusts m_units_stepper to the document's units.
      WindowState = WindowState.Normal;

      // Minimum size
      {
        // Windows gets a taller minimum height than macOS (370 against 340). On any other platform
        // neither branch runs and no minimum size is set.
        if ( HostUtils.RunningOnOSX )
          MinimumSize = new Size(515, 340);

        // The two checks are independent ifs, so at most one of them applies on a given host.
        if ( HostUtils.RunningOnWindows )
          MinimumSize = new Size(515, 370);
      }

      // Title
      Title = Rhino.UI.Localization.LocalizeString("Preview Properties", 986);

      // Resizable
      Resizable = true;

      // Make sure that the dialog result is false so that closing the dialog without using
      // the OK or cancel buttons works as if the user clicked cancel.
      Result = false;

      // Default button
      {
        // The default button reads "OK" on Windows and "Apply" elsewhere. Its Click is wired to
        // OnOkClick only in RegisterControlEvents.
        var ok = new Button {Text = HostUtils.RunningOnWindows ? Rhino.UI.Localization.LocalizeString("OK", 222) : Rhino.UI.Localization.LocalizeString("Apply", 223)};
        // The button is reached afterwards only through DefaultButton, so the layout and the event
        // wiring both go through that property rather than a field.
        DefaultButton = ok;
      }

      // Cancel button
      {
        // Reached later only through AbortButton, which InitializeLayout places and
        // RegisterControlEvents wires to OnCancelClick.
        var cancel = new Button {Text = Rhino.UI.Localization.LocalizeString("Cancel", 224)};
        // AbortButton is what Escape triggers in Eto; because Result starts false, closing this
        // way or by the window frame both report false.
        AbortButton = cancel;
      }

      // Make sure things look nice with the native renderer on various platforms.
      var standardPadding = new Eto.Drawing.Padding(2, 8, 2, 0);

      // Geometry

      m_geometry_group = new GroupBox {Padding = standardPadding, Text = Rhino.UI.Localization.LocalizeString("Geometry", 987)};

      // These seven radios are created without a shared controller. The geometry handlers
      // therefore clear the other six by hand to keep a single choice.
      m_sphere_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Sphere", 988)};
      m_cube_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Cube", 989)};
      m_cone_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Cone", 990)};
      m_pyramid_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Pyramid", 991)};
      m_torus_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Torus", 992)};
      m_plane_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Plane", 993)};
      m_scene_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Scene", 994)};

      // Labels are left-aligned and vertically centred so they line up with the stepper in the
      // same table row.
      m_size_label = new Label {Text = Rhino.UI.Localization.LocalizeString("Size:", 995), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center};

      // Shows the geometry size in display units: SetSize converts the stored value with
      // ConvertSizeForRead, and OnSizeChanged converts back with ConvertSizeForWrite. The one
      // decimal place set here is replaced by the document precision when a document with decimal
      // display is found.
      m_units_stepper = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 1.0,
        Increment = 1.0,
        DecimalPlaces = 1,
        EscKeyDeletesValue = false
      };

      // View

      m_view_group = new GroupBox {Padding = standardPadding, Text = Rhino.UI.Localization.LocalizeString("View", 1002)};

      // The object and camera radios are kept exclusive by hand in OnRotateObjectClick and
      // OnRotateCameraClick.
      m_object_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Rotate object", 1003)};
      m_camera_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Rotate camera", 1004)};

      // The Y label is created before the X label, but InitializeLayout places X in the left
      // column and Y in the right.
      m_y_label = new Label {Text = Rhino.UI.Localization.LocalizeString("Y angle:", 1005), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center};
      m_x_label = new Label {Text = Rhino.UI.Localization.LocalizeString("X angle:", 1006), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center};

      // The X stepper holds an angle in degrees. When the view model reports an X angle outside 0
      // to 360, SetRotation shows the "Varies" alternate text instead of assigning a value.
      m_x_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        Increment = 0.1,
        MinValue = 0.0,
        MaxValue = 380.0,
        AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 269),
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      // Configured the same as m_x_stepper. SetRotation treats its range check and alternate text
      // independently, so X and Y can differ.
      m_y_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        Increment = 0.1,
        MinValue = 0.0,
        MaxValue = 380.0,
        AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 269),
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      // Background

      m_background_group = new GroupBox {Padding = standardPadding, Text = Rhino.UI.Localization.LocalizeString("Background", 1007)};

      // The four background radios map to Backgrounds.None, Checker, Scene and Custom in
      // SetBackground. The "Studio" radio corresponds to Backgrounds.Scene.
      m_background_none_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("None", 1008)};
      m_background_checkered_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Checkered", 1009)};
      m_background_studio_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Studio", 1010)};
      m_background_custom_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Custom", 1011)};

      // Lighting

      m_lighting_group = new GroupBox {Padding = standardPadding, Text = Rhino.UI.Localization.LocalizeString("Lighting", 1012)};
      // There are only two lighting choices; SetLighting leaves both unchecked if the view model
      // returns any other value.
      m_simple_light_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Simple lighting", 1013)};
      m_skylight_radio = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Skylighting", 1014)};

      // Buttons
      m_save_as_default_button = new Button {Text = Rhino.UI.Localization.LocalizeString("Save As Defaults", 1015)};
      // The two defaults buttons are wired in RegisterControlEvents. Loading from defaults also
      // refreshes every control; saving does not refresh, since the controls already show what is
      // saved.
      m_load_from_defaults_button = new Button {Text = Rhino.UI.Localization.LocalizeString("Load From Defaults", 1016)};
    }

    /// <summary>
    /// Call this from the constructor to initialize the components of this dialog that touch the
    /// viewmodel and/or the controller flows out to the native code.
    /// </summary>
    void InitializeControllerComponents()
    {
        // First: initialize the components of this dialog.
        InitializeComponents();

        // Second: copy the properties from the native controller to our view-model, and set up the view-model
        m_view_model = new PreviewPropertiesViewModel();
        // The native controller's data sources are copied into the view model through its
        // CppPointer, so every later Get/Set call on m_view_model works on this copy.
        UnsafeNativeMethods.ControllerCopyDataSources(m_pController, m_view_model.CppPointer);

        // Third: Create content ctrl for background section
        m_background_content_ctrl = new ContentCtrl
        {
          ShowCheckBox = false,
          ShowNumericUpDown = false,
          Controller = m_view_model,
          AllowedKinds = RenderContentKind.Environment
        };

        // InitializeCtrl must come before DisplayData so the control is set up before it shows the
        // view model's current content.
        m_background_content_ctrl.InitializeCtrl();
        m_background_content_ctrl.DisplayData();

        // Fourth: create reader for model distance display settings.
      var contents = m_view_model.ContentSelectionForSetParamsReader;
      // Only the first content in the selection is checked for a document. If the selection is
      // empty, or that content has no document, m_doc stays null: ConvertSizeForRead and
      // ConvertSizeForWrite then return values unchanged, and the stepper keeps one decimal place.
      var iterator = contents.Iterator();
      var content = iterator.First();

      if ( null != content )
      {
        var doc = content.DocumentAssoc;

        if ( null != doc )
        {
          // m_doc is kept for the size conversions, which read its ModelUnits each time they run.
          m_doc = doc;

          // Decimal is the fallback. The switch below only replaces it for native codes 1
          // (Fractional) and 2 (FeetInches); 0 or any other code stays Decimal.
          var mode = DistanceDisplayMode.Decimal;
          var native_dist_type = UnsafeNativeMethods.CRhinoDocProperties_GetDistanceDisplayMode(m_doc.RuntimeSerialNumber, false);

          switch ( native_dist_type )
          {
            case 1:
              mode = DistanceDisplayMode.Fractional;
              break;
            case 2:
              mode = DistanceDisplayMode.FeetInches;
              break;
          }

          // The document's unit system is set on the stepper in every display mode, before
          // choosing between distance-display formatting and plain decimal places.
          m_units_stepper.SetFormatUnitSystem(doc);

          // Fractional and feet-inches display are handed to the stepper's distance-display mode,
          // while decimal display only changes the number of decimal places.
          if ( mode == DistanceDisplayMode.FeetInches || mode == DistanceDisplayMode.Fractional)
          {
            m_units_stepper.UseDistanceDisplayMode = true;
          }
          else
          {
            // This overrides the DecimalPlaces = 1 set in InitializeComponents. For example, a
            // document precision of 3 shows a stored size as 12.500 rather than 12.5.
            m_units_stepper.DecimalPlaces = m_doc.ModelDistanceDisplayPrecision;
          }
        }
      }

      // The null-conditional call is a no-op if Iterator() returned null; otherwise the iterator
      // is released once the first content has been read.
      iterator?.Dispose();

      // Fifth: hook up the view-model events.
      HookViewModel();
    }

    /// <summary>
    /// This method lays out the controls defined in InitializeComponents().
    /// </summary>
    void InitializeLayout()
    {
      // make a table for our buttons
      var table_buttons = new TableLayout
      {
        Spacing = new Size(5, 5)
      };

      // A leading empty scaling cell pushes both buttons to the right. Windows puts the default
      // button first and other platforms put Cancel first.
      if (HostUtils.RunningOnWindows)
        table_buttons.Rows.Add(new TableRow(new TableCell(null, true), DefaultButton, AbortButton));
      else
        table_buttons.Rows.Add(new TableRow(new TableCell(null, true), AbortButton, DefaultButton));

      // make the geometry table
      var geometry_table = new TableLayout();
      {
        TableLayout table;

        table = new TableLayout();
        table.Spacing  = new Size(5, 5);

        // The geometry radios form a two-column grid with sphere, cube and cone on the left and
        // pyramid, torus and plane on the right.
        table.Rows.Add(new TableRow(new TableCell(m_sphere_radio, true), new TableCell(m_pyramid_radio, true)));
        table.Rows.Add(new TableRow(new TableCell(m_cube_radio, true), new TableCell(m_torus_radio, true)));
        table.Rows.Add(new TableRow(new TableCell(m_cone_radio, true), new TableCell(m_plane_radio, true)));
        // The scene radio sits alone in the right column, with an empty scaling cell keeping the
        // left column aligned.
        table.Rows.Add(new TableRow(new TableCell(null, true), new TableCell(m_scene_radio, true)));
        // The trailing null row gives spare height to an empty row, so the radio rows keep their
        // natural height.
        table.Rows.Add(null);

        TableLayout table_1 = table;

        table = new TableLayout();

        table.Spacing  = new Size(5, 5);

        // The size label and the unit stepper share one row under the radio grid.
        table.Rows.Add(new TableRow(m_size_label, m_units_stepper));
        table.Rows.Add(null);

        TableLayout table_2 = table;

        table = new TableLayout();

        // The geometry group stacks the radio grid (table_1) above the size row (table_2).
        table.Rows.Add(new TableRow(table_1));
        table.Rows.Add(new TableRow(table_2));
        table.Rows.Add(null);

        geometry_table = table;
        m_geometry_group.Content = geometry_table;
      }

      var view_table = new TableLayout();
      {
        TableLayout table;

        table = new TableLayout();
        table.Spacing = new Size(5, 5);

        // The rotate-object and rotate-camera radios are stacked in one column above the angle
        // steppers.
        table.Rows.Add(new TableRow(m_object_radio));
        table.Rows.Add(new TableRow(m_camera_radio));
        table.Rows.Add(null);

        TableLayout table_1 = table;

        table = new TableLayout();

        table.Spacing  = new Size(5, 5);

        // The labels and steppers form two columns, with X on the left and Y on the right; each
        // cell scales so both columns share the width equally.
        table.Rows.Add(new TableRow(new TableCell(m_x_label, true), new TableCell(m_y_label, true)));
        table.Rows.Add(new TableRow(new TableCell(m_x_stepper, true), new TableCell(m_y_stepper, true)));
        table.Rows.Add(null);

        TableLayout table_2 = table;

        table = new TableLayout();
        table.Spacing = new Size(5, 5);

        table.Rows.Add(new TableRow(table_1));
        table.Rows.Add(new TableRow(table_2));
        table.Rows.Add(null);

        view_table = table;
      }

      var background_table = new TableLayout();
      {
        TableLayout table;

        table = new TableLayout();
        // The 10-pixel left padding indents the environment content control under the radios it
        // belongs to.
        table.Padding = new Padding(10, 0, 0, 0);
        table.Rows.Add(new TableRow(m_background_content_ctrl));
        table.Rows.Add(null);

        TableLayout table_3 = table;

        table = new TableLayout();
        // The group's content is assigned before the rows are added; because table is the same
        // object, the rows added below still appear in the group.
        m_background_group.Content = table;

        table.Spacing = new Size(5, 5);

        table.Rows.Add(new TableRow(m_background_none_radio));
        table.Rows.Add(new TableRow(m_background_checkered_radio));
        table.Rows.Add(new TableRow(m_background_studio_radio));
        table.Rows.Add(new TableRow(m_background_custom_radio));
        // The content control row comes after the Custom radio; EnableDisableControls and
        // SetBackground decide whether it is enabled.
        table.Rows.Add(new TableRow(table_3));
        table.Rows.Add(null);

        background_table = table;
      }

      var lighting_table = new TableLayout();
      {
        TableLayout table;

        table = new TableLayout();
        // As with the background table, the lighting radios are added after the table is already
        // attached to m_lighting_group.
        m_lighting_group.Content = table;

        table.Spacing = new Size(5, 5);

        table.Rows.Add(new TableRow(m_simple_light_radio));
        table.Rows.Add(new TableRow(m_skylight_radio));
        table.Rows.Add(null);

        TableLayout table_1 = table;

        TableRow row;

        row = new TableRow{ScaleHeight = true};
        row.Cells.Add(m_lighting_group);

        table = new TableLayout();

        table.Spacing = new Size(5, 5);

        // The right-hand column stacks the lighting group above the Save As Defaults and Load From
        // Defaults buttons.
        table.Rows.Add(new TableRow(m_lighting_group));
        table.Rows.Add(new TableRow(m_save_as_default_button));
        table.Rows.Add(new TableRow(m_load_from_defaults_button));

        TableLayout table_2 = table;

        // The view table is attached to its group only here; the geometry, background and lighting
        // groups received their content earlier.
        m_view_group.Content = view_table;

        table = new TableLayout();
        table.Padding = new Padding(10);
        table.Spacing = new Size(5, 5);

        // The top row pairs geometry with background; the second row pairs view with the lighting
        // column (table_2). All cells scale, so the two columns split the width.
        table.Rows.Add(new TableRow(new TableCell(m_geometry_group, true), new TableCell(m_background_group, true)));
        table.Rows.Add(new TableRow(new TableCell(m_view_group, true), new TableCell(table_2, true)));
        // This empty row scales in height and absorbs extra space when the dialog grows, which
        // keeps the OK/Cancel row at the bottom.
        table.Rows.Add(new TableRow{ScaleHeight = true, Cells = {null}});
        // The button row uses only the right-hand column; the left cell is an empty scaling
        // spacer.
        table.Rows.Add(new TableRow(new TableCell(null, true), new TableCell(table_buttons, true)));

        Content  = table;

        return;
      }
    }

    #region Event handling

    /// <summary>
    /// Runs once the content has loaded but before it becomes visible. It attaches the control
    /// events, tints the buttons on Windows, and fills the controls from the view model.
    /// </summary>
    void OnLoadComplete(object sender, System.EventArgs e)
    {
      RegisterControlEvents();                      // Register control events only after the dialog content is finished loading to prevent issues from ill-timed events.

      if (HostUtils.RunningOnWindows)
      {
        {
          // The buttons are tinted 10% from the panel background toward the disabled-text colour,
          // so they stand out slightly from the panel.
          var color = Color.Blend(RdkUtilities.PanelBackgroundColor(), RdkUtilities.TextDisabledColor(), 0.1f);

          m_save_as_default_button.BackgroundColor = color;
          m_load_from_defaults_button.BackgroundColor = color;
          DefaultButton.BackgroundColor = color;
          AbortButton.BackgroundColor = color;
        }
      }

      // DisplayData detaches the control events, writes every control and reattaches them. Filling
      // the controls therefore triggers none of the handlers just registered.
      DisplayData();
    }

    /// <summary>
    /// This is the UnLoad event handler, an overload of the protected OnUnLoad override below.
    /// Detaching here stops the handlers from running once the dialog is unloaded.
    /// </summary>
    void OnUnLoad(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Hook into events on the view-model.
    /// </summary>
    void HookViewModel()
    {
      // The m_hook guard makes repeated calls harmless; without it, each extra call would add
      // another OnDataChanged subscription and trigger duplicate refreshes.
      if (!m_hook)
      {
        m_view_model.DataChanged += OnDataChanged;
        m_hook = true;
      }
    }

    /// <summary>
    /// Un-hook events from the view-model.
    /// </summary>
    void UnHookViewModel()
    {
      // Called from OnClosing; the flag makes a second call a no-op.
      if (m_hook)
      {
        m_view_model.DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    void RegisterControlEvents()
    {
      // The m_control_hook flag makes attaching idempotent. A second call, for example from
      // DisplayData inside OnLoadFromDefaultsClick, adds no duplicate handlers.
      if (!m_control_hook)
      {
        // Every subscription added here has a matching removal in UnRegisterControlEvents; a
        // handler added in only one of the two would be attached repeatedly or never removed.
        AbortButton.Click += OnCancelClick;
        DefaultButton.Click += OnOkClick;

        m_sphere_radio.CheckedChanged += OnSphereClick;
        m_cube_radio.CheckedChanged += OnCubeClick;
        m_cone_radio.CheckedChanged += OnConeClick;
        m_pyramid_radio.CheckedChanged += OnPyramidClick;
        m_torus_radio.CheckedChanged += OnTorusClick;
        m_plane_radio.CheckedChanged += OnPlaneClick;
        m_scene_radio.CheckedChanged += OnSceneClick;
        m_units_stepper.ValueChanged += OnSizeChanged;

        m_object_radio.CheckedChanged += OnRotateObjectClick;
        m_camera_radio.CheckedChanged += OnRotateCameraClick;

        m_x_stepper.ValueChanged += OnXChanged;
        m_y_stepper.ValueChanged += OnYChanged;

        m_background_none_radio.CheckedChanged += OnBackgroundNoneClick;
        m_background_checkered_radio.CheckedChanged += OnBackgroundCheckeredClick;
        m_background_studio_radio.CheckedChanged += OnBackgroundStudioClick;
        m_background_custom_radio.CheckedChanged += OnBackgroundCustomClick;

        m_simple_light_radio.CheckedChanged += OnSimpleLightClick;
        m_skylight_radio.CheckedChanged += OnSkylightClick;
        m_save_as_default_button.Click += OnSaveAsDefaultsClick;
        m_load_from_defaults_button.Click += OnLoadFromDefaultsClick;
        m_control_hook = true;
      }
    }

    void UnRegisterControlEvents()
    {
      // Every handler calls this before changing controls or the view model. Its guard means
      // nested calls, such as DisplayData running inside a handler, only detach once.
      if (m_control_hook)
      {
        AbortButton.Click -= OnCancelClick;
        DefaultButton.Click -= OnOkClick;

        m_sphere_radio.CheckedChanged -= OnSphereClick;
        m_cube_radio.CheckedChanged -= OnCubeClick;
        m_cone_radio.CheckedChanged -= OnConeClick;
        m_pyramid_radio.CheckedChanged -= OnPyramidClick;
        m_torus_radio.CheckedChanged -= OnTorusClick;
        m_plane_radio.CheckedChanged -= OnPlaneClick;
        m_scene_radio.CheckedChanged -= OnSceneClick;
        m_units_stepper.ValueChanged -= OnSizeChanged;

        m_object_radio.CheckedChanged -= OnRotateObjectClick;
        m_camera_radio.CheckedChanged -= OnRotateCameraClick;

        m_x_stepper.ValueChanged -= OnXChanged;
        m_y_stepper.ValueChanged -= OnYChanged;

        m_background_none_radio.CheckedChanged -= OnBackgroundNoneClick;
        m_background_checkered_radio.CheckedChanged -= OnBackgroundCheckeredClick;
        m_background_studio_radio.CheckedChanged -= OnBackgroundStudioClick;
        m_background_custom_radio.CheckedChanged -= OnBackgroundCustomClick;

        m_simple_light_radio.CheckedChanged -= OnSimpleLightClick;
        m_skylight_radio.CheckedChanged -= OnSkylightClick;
        m_save_as_default_button.Click -= OnSaveAsDefaultsClick;
        m_load_from_defaults_button.Click -= OnLoadFromDefaultsClick;
        m_control_hook = false;
      }
    }

    /// <summary>
    /// A PreviewProperties change refreshes every control. A ContentCtrlInfo change, from the
    /// environment content control, only updates the environment id and the background controls.
    /// Any other DataType is ignored.
    /// </summary>
    void OnDataChanged(object sender, DataSource.EventInfoArgs args)
    {
      if (args.DataType.Equals(Rhino.UI.Controls.DataSource.ProviderIds.PreviewProperties))
      {
        DisplayData();
      }
      else if (args.DataType.Equals(Rhino.UI.Controls.DataSource.ProviderIds.ContentCtrlInfo))
      {
        // SetEnvironment runs first so that the background refresh below reads state that already
        // includes the newly chosen environment.
        SetEnvironment();
        SetBackground();
      }
    }

    /// <summary>
    /// The displayed size is converted back to stored units before it is written. For example, with
    /// a model-unit factor of 0.001, a displayed 50 is stored as 0.05.
    /// </summary>
    void OnSizeChanged(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();
      m_view_model.SetSize(ConvertSizeForWrite(m_units_stepper.Value));
      RegisterControlEvents();
    }

    /// <summary>
    /// Loading the defaults changes the view model behind the controls, so DisplayData is called
    /// explicitly to redisplay it. Its own detach and attach pair nests inside this one without
    /// effect.
    /// </summary>
    void OnLoadFromDefaultsClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();
      m_view_model.LoadFromDefaults();
      DisplayData();
      RegisterControlEvents();
    }

    void OnSaveAsDefaultsClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();
      m_view_model.SaveAsDefaults();
      RegisterControlEvents();
    }

    /// <summary>
    /// Every radio handler follows the same pattern. CheckedChanged also fires when a radio becomes
    /// unchecked, so the work happens only when this radio turned on: it clears its siblings and
    /// sends the choice to the view model.
    /// </summary>
    void OnSkylightClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_skylight_radio.Checked == true)
      {
        // Events are detached at this point, so unchecking the simple-lighting radio does not
        // re-enter OnSimpleLightClick.
        m_simple_light_radio.Checked = false;
        m_view_model.SetLighting(Lightings.Skylight);
      }

      RegisterControlEvents();
    }

    void OnSimpleLightClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_simple_light_radio.Checked == true)
      {
        m_skylight_radio.Checked = false;
        m_view_model.SetLighting(Lightings.Simple);
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// The background handlers also call EnableDisableControls after reattaching events, because
    /// the chosen background can change which other controls are enabled, including the environment
    /// content control. That call only sets Enabled, so it raises no CheckedChanged.
    /// </summary>
    void OnBackgroundNoneClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_background_none_radio.Checked == true)
      {
        m_background_checkered_radio.Checked = false;
        m_background_studio_radio.Checked = false;
        m_background_custom_radio.Checked = false;
        // Backgrounds.None is written only when this radio turned on; unchecking it does nothing,
        // and leaves the choice to whichever radio's handler turned on.
        m_view_model.SetBackground(Backgrounds.None);
      }

      RegisterControlEvents();
      EnableDisableControls();
    }

    void OnBackgroundCheckeredClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_background_checkered_radio.Checked == true)
      {
        m_background_none_radio.Checked = false;
        m_background_studio_radio.Checked = false;
        m_background_custom_radio.Checked = false;
        m_view_model.SetBackground(Backgrounds.Checker);
      }

      RegisterControlEvents();
      EnableDisableControls();
    }

    void OnBackgroundStudioClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_background_studio_radio.Checked == true)
      {
        m_background_checkered_radio.Checked = false;
        m_background_none_radio.Checked = false;
        m_background_custom_radio.Checked = false;
        // The "Studio" radio stores Backgrounds.Scene, matching the mapping in SetBackground.
        m_view_model.SetBackground(Backgrounds.Scene);
      }

      RegisterControlEvents();
      EnableDisableControls();
    }

    void OnBackgroundCustomClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_background_custom_radio.Checked == true)
      {
        m_background_checkered_radio.Checked = false;
        m_background_studio_radio.Checked = false;
        m_background_none_radio.Checked = false;
        m_view_model.SetBackground(Backgrounds.Custom);
      }

      RegisterControlEvents();
      EnableDisableControls();
    }

    /// <summary>
    /// The angle is written in degrees directly, with no unit conversion, unlike the size stepper.
    /// </summary>
    void OnYChanged(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();
      m_view_model.SetRotationYDegrees(m_y_stepper.Value);
      RegisterControlEvents();
    }

    void OnXChanged(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();
      m_view_model.SetRotationXDegrees(m_x_stepper.Value);
      RegisterControlEvents();
    }

    void OnRotateObjectClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_object_radio.Checked == true)
      {
        m_camera_radio.Checked = false;
        // SetRoatationType is the view model's method name as it stands; the camera handler below
        // calls the same method.
        m_view_model.SetRoatationType(RotationTypes.Object);
      }

      RegisterControlEvents();
    }

    void OnRotateCameraClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_camera_radio.Checked == true)
      {
        m_object_radio.Checked = false;
        m_view_model.SetRoatationType(RotationTypes.Camera);
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// The seven geometry handlers differ only in which radio is tested and which Geometries value
    /// is written. Each one clears the other six radios because they share no group controller.
    /// </summary>
    void OnSphereClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_sphere_radio.Checked == true)
      {
        m_cube_radio.Checked = false;
        m_cone_radio.Checked = false;
        m_pyramid_radio.Checked = false;
        m_torus_radio.Checked = false;
        m_plane_radio.Checked = false;
        m_scene_radio.Checked = false;
        m_view_model.SetGeometry(Geometries.Sphere);
      }

      RegisterControlEvents();
    }

    void OnCubeClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_cube_radio.Checked == true)
      {
        m_sphere_radio.Checked = false;
        m_cone_radio.Checked = false;
        m_pyramid_radio.Checked = false;
        m_torus_radio.Checked = false;
        m_plane_radio.Checked = false;
        m_scene_radio.Checked = false;
        m_view_model.SetGeometry(Geometries.Cube);
      }

      RegisterControlEvents();
    }

    void OnConeClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_cone_radio.Checked == true)
      {
        m_cube_radio.Checked = false;
        m_sphere_radio.Checked = false;
        m_pyramid_radio.Checked = false;
        m_torus_radio.Checked = false;
        m_plane_radio.Checked = false;
        m_scene_radio.Checked = false;
        m_view_model.SetGeometry(Geometries.Cone);
      }

      RegisterControlEvents();
    }

    void OnPyramidClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_pyramid_radio.Checked == true)
      {
        m_cube_radio.Checked = false;
        m_cone_radio.Checked = false;
        m_sphere_radio.Checked = false;
        m_torus_radio.Checked = false;
        m_plane_radio.Checked = false;
        m_scene_radio.Checked = false;
        m_view_model.SetGeometry(Geometries.Pyramid);
      }

      RegisterControlEvents();
    }

    void OnTorusClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_torus_radio.Checked == true)
      {
        m_cube_radio.Checked = false;
        m_cone_radio.Checked = false;
        m_pyramid_radio.Checked = false;
        m_sphere_radio.Checked = false;
        m_plane_radio.Checked = false;
        m_scene_radio.Checked = false;
        m_view_model.SetGeometry(Geometries.Torus);
      }

      RegisterControlEvents();
    }

    void OnPlaneClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_plane_radio.Checked == true)
      {
        m_cube_radio.Checked = false;
        m_cone_radio.Checked = false;
        m_pyramid_radio.Checked = false;
        m_torus_radio.Checked = false;
        m_sphere_radio.Checked = false;
        m_scene_radio.Checked = false;
        m_view_model.SetGeometry(Geometries.Plane);
      }

      RegisterControlEvents();
    }

    void OnSceneClick(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_scene_radio.Checked == true)
      {
        m_cube_radio.Checked = false;
        m_cone_radio.Checked = false;
        m_pyramid_radio.Checked = false;
        m_torus_radio.Checked = false;
        m_plane_radio.Checked = false;
        m_sphere_radio.Checked = false;
        m_view_model.SetGeometry(Geometries.Scene);
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Pushes the whole view model into the controls. Events are detached first so the many
    /// programmatic Checked and Value assignments do not run the handlers and write the same values
    /// back. EnableDisableControls runs after the values are set.
    /// </summary>
    void DisplayData()
    {
      UnRegisterControlEvents();
      SetGeometry();
      SetRotation();
      SetBackground();
      SetLighting();
      SetSize();
      EnableDisableControls();
      RegisterControlEvents();
    }

    /// <summary>
    /// The stored size is converted to display units before being shown; with no document, or a
    /// zero factor, it is shown unchanged.
    /// </summary>
    void SetSize()
    {
      var size = m_view_model.GetSize();
      m_units_stepper.Value = ConvertSizeForRead(size);
    }

    void SetLighting()
    {
      // Both radios are cleared first, so a value other than Simple or Skylight leaves neither
      // checked.
      var lighting = m_view_model.GetLighting();

      m_simple_light_radio.Checked = false;
      m_skylight_radio.Checked = false;

      if (lighting == Lightings.Simple)
        m_simple_light_radio.Checked = true;

      if (lighting == Lightings.Skylight)
        m_skylight_radio.Checked = true;
    }

    /// <summary>
    /// Only a selection of exactly one content sets the environment id. An empty or multiple
    /// selection leaves the view model's environment as it was.
    /// </summary>
    void SetEnvironment()
    {
      var contents = m_view_model.GetContentCtrlContents();

      if (contents.Count() == 1)
      {
        m_view_model.SetEnvironmentInstanceId(contents.ContentAt(0).Id);
      }
    }

    /// <summary>
    /// All four radios are cleared and then at most one is checked; a value outside the four cases
    /// leaves all unchecked. The content control's enabled state is refreshed here as well, because
    /// OnDataChanged calls this method without EnableDisableControls.
    /// </summary>
    void SetBackground()
    {
      m_background_none_radio.Checked = false;
      m_background_checkered_radio.Checked = false;
      m_background_studio_radio.Checked = false;
      m_background_custom_radio.Checked = false;

      switch(m_view_model.GetBackground())
      {
        case Backgrounds.None:
          m_background_none_radio.Checked = true;
          break;
        case Backgrounds.Checker:
          m_background_checkered_radio.Checked = true;
          break;
        case Backgrounds.Scene:
          m_background_studio_radio.Checked = true;
          break;
        case Backgrounds.Custom:
          m_background_custom_radio.Checked = true;
          break;
      };

      m_background_content_ctrl.Enabled = m_view_model.IsEncCtrlEnabled();
      // The content control redisplays its own data after the background choice has been updated.
      m_background_content_ctrl.DisplayData();
    }

    void SetRotation()
    {
      // The rotation radios are cleared before one is checked, so an unrecognised rotation type
      // leaves neither selected.
      var rot = m_view_model.GetRotationType();

      m_object_radio.Checked = false;
      m_camera_radio.Checked = false;

      if (rot == RotationTypes.Object)
        m_object_radio.Checked = true;

      if (rot == RotationTypes.Camera)
        m_camera_radio.Checked = true;

      var x = m_view_model.RotationXDegrees();
      var y = m_view_model.RotationYDegrees();

      // An angle outside 0 to 360 is shown as "Varies" and the stepper's previous value is kept.
      // For example, x = -1 shows "Varies", while x = 45 hides the alternate text and shows 45.00.
      if (x < 0.0 || x > 360.0)
      {
        m_x_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        m_x_stepper.IsAlternateTextVisible = false;
        // The view model is read again here rather than using x, but within a DisplayData pass
        // both reads give the same value.
        m_x_stepper.Value = m_view_model.RotationXDegrees();
      }

      // Y is checked separately from X, so one stepper can show "Varies" while the other shows a
      // number.
      if (y < 0.0 || y > 360.0)
      {
        m_y_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        m_y_stepper.IsAlternateTextVisible = false;
        m_y_stepper.Value = m_view_model.RotationYDegrees();
      }
    }

    void SetGeometry()
    {
      // Every geometry radio is cleared first. The default branch returns with none checked when
      // the view model returns a value outside the seven cases.
      m_scene_radio.Checked = false;
      m_cube_radio.Checked = false;
      m_cone_radio.Checked = false;
      m_pyramid_radio.Checked = false;
      m_torus_radio.Checked = false;
      m_plane_radio.Checked = false;
      m_sphere_radio.Checked = false;
      var geometry = m_view_model.GetGeometry();
      switch(geometry)
      {
        default:
          return;
        case Geometries.Cone:
          m_cone_radio.Checked = true;
          return;
        case Geometries.Cube:
          m_cube_radio.Checked = true;
          return;
        case Geometries.Plane:
          m_plane_radio.Checked = true;
          return;
        case Geometries.Pyramid:
          m_pyramid_radio.Checked = true;
          return;
        case Geometries.Scene:
          m_scene_radio.Checked = true;
          return;
        case Geometries.Sphere:
          m_sphere_radio.Checked = true;
          return;
        case Geometries.Torus:
          m_torus_radio.Checked = true;
          return;
      };
    }

    /// <summary>
    /// Close(true) makes the dialog result true. The cancel path, Escape and the window frame all
    /// end with false, the Result set in InitializeComponents.
    /// </summary>
    void OnOkClick(object sender, System.EventArgs e)
    {
      Close(true);
    }

    void OnCancelClick(object sender, System.EventArgs e)
    {
      Close(false);
    }

    #endregion // Event handling

    #region helpers

    /// <summary>
    /// Asks the view model which options are available and enables or disables each background,
    /// geometry and lighting radio, plus the environment content control. Only Enabled is set, so
    /// no CheckedChanged events fire. The rotation and size controls are not touched here.
    /// </summary>
    void EnableDisableControls()
    {
      m_background_content_ctrl.Enabled = m_view_model.IsEncCtrlEnabled();
      m_background_none_radio.Enabled = m_view_model.IsBackgroundEnabled(Backgrounds.None);
      m_background_checkered_radio.Enabled = m_view_model.IsBackgroundEnabled(Backgrounds.Checker);
      m_background_studio_radio.Enabled = m_view_model.IsBackgroundEnabled(Backgrounds.Scene);
      m_background_custom_radio.Enabled = m_view_model.IsBackgroundEnabled(Backgrounds.Custom);

      m_sphere_radio.Enabled = m_view_model.IsGeometryEnabled(Geometries.Sphere);
      m_cube_radio.Enabled = m_view_model.IsGeometryEnabled(Geometries.Cube);
      m_cone_radio.Enabled = m_view_model.IsGeometryEnabled(Geometries.Cone);
      m_pyramid_radio.Enabled = m_view_model.IsGeometryEnabled(Geometries.Pyramid);
      m_torus_radio.Enabled = m_view_model.IsGeometryEnabled(Geometries.Torus);
      m_plane_radio.Enabled = m_view_model.IsGeometryEnabled(Geometries.Plane);
      m_scene_radio.Enabled = m_view_model.IsGeometryEnabled(Geometries.Scene);

      m_simple_light_radio.Enabled = m_view_model.IsLightingEnabled(Lightings.Simple);
      m_skylight_radio.Enabled = m_view_model.IsLightingEnabled(Lightings.Skylight);
    }

    #endregion

    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
      Justification = "This is the external identifier for this dialog (used by scripts).")]
    public static System.Guid PanelId
    {
#pragma warning disable 618
      get { return typeof(PreviewPropertiesDlg).GUID; }
#pragma warning restore 618
    }

    protected override void OnLoad(System.EventArgs e)
    {
      // These overrides only defer to the base class. The base calls let Eto raise the Load, Shown
      // and UnLoad events; the constructor relies on UnLoad to detach the control events.
      base.OnLoad(e);
    }

    protected override void OnShown(System.EventArgs e)
    {
      base.OnShown(e);
    }

    protected override void OnUnLoad(System.EventArgs e)
    {
      base.OnUnLoad(e);
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      // The view model's DataChanged subscription is removed only here, on closing, not on UnLoad.
      // A closed dialog therefore no longer refreshes when the view model changes.
      base.OnClosing(e);
      UnHookViewModel();
    }

    /// <summary>
    /// Convert from Rhino internal units to distance display units.
    /// </summary>
    public double ConvertSizeForRead(double value)
    {
      // Divides the stored value by the document's model-unit factor. With a factor of 0.001, a
      // stored 0.05 displays as 50. With no document, or a factor of exactly 0, the value is
      // returned unchanged and no division by zero happens.
      if (null != m_doc)
      {
        var factor = m_doc.ModelUnits.Size(LengthUnit.Meters);

        if (!factor.Equals(0.0))
          return value / factor;
      }

      return value;
    }

    /// <summary>
    /// Convert from distance display units to Rhino internal units.
    /// </summary>
    double ConvertSizeForWrite(double value)
    {
      // The inverse of ConvertSizeForRead: it multiplies by the same factor, so 50 with a factor
      // of 0.001 becomes 0.05. It has the same pass-through when there is no document or the
      // factor is zero.
      if (null != m_doc)
      {
        var factor = m_doc.ModelUnits.Size(LengthUnit.Meters);

        if (!factor.Equals(0.0))
          return value * factor;
      }

      return value;
    }

    #region data

    /// <summary>
    /// This pointer is used only once, in InitializeControllerComponents, to copy the data sources
    /// into the view model.
    /// </summary>
    private readonly nint m_pController = 0;
    private PreviewPropertiesViewModel m_view_model;
    /// <summary>
    /// True while the control event handlers are attached. Register and UnRegister test this flag
    /// so they can nest without adding or removing handlers twice.
    /// </summary>
    private bool m_control_hook;
    /// <summary>
    /// True while OnDataChanged is subscribed to the view model. It is set by HookViewModel and
    /// cleared by UnHookViewModel.
    /// </summary>
    private bool m_hook;

    #region Controls.
    private GroupBox m_geometry_group;
    private RadioButton m_sphere_radio;
    private RadioButton m_cube_radio;
    private RadioButton m_cone_radio;
    private RadioButton m_pyramid_radio;
    private RadioButton m_torus_radio;
    private RadioButton m_plane_radio;
    private RadioButton m_scene_radio;
    private NumericUpDownWithUnitParsing m_units_stepper;
    private Label m_size_label;

    private GroupBox m_view_group;
    private RadioButton m_object_radio;
    private RadioButton m_camera_radio;
    private Label m_x_label;
    private Label m_y_label;
    private NumericUpDownWithUnitParsing m_x_stepper;
    private NumericUpDownWithUnitParsing m_y_stepper;

    private GroupBox m_background_group;
    private RadioButton m_background_none_radio;
    private RadioButton m_background_checkered_radio;
    private RadioButton m_background_studio_radio;
    private RadioButton m_background_custom_radio;
    private ContentCtrl m_background_content_ctrl;

    private GroupBox m_lighting_group;
    private RadioButton m_simple_light_radio;
    private RadioButton m_skylight_radio;

    private Button m_save_as_default_button;
    private Button m_load_from_defaults_button;
    /// <summary>
    /// The document of the first selected content, found during InitializeControllerComponents. It
    /// stays null if there is none, and the size conversions then pass values through.
    /// </summary>
    private RhinoDoc m_doc;

    #endregion

    #endregion

  }
}
