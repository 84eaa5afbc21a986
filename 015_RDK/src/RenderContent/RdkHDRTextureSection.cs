/*
 * Edits a high dynamic range texture through its view model: a preview with image info, a file
 * name combo with browse and edit buttons, input and output projection drop downs, sun azimuth and
 * altitude dials paired with numeric boxes, and a multiplier slider. Control events write user
 * changes into the ViewModel, converting angles from degrees to radians. View model property
 * notifications come back through ViewModelChanged to the Set methods. Those methods unregister
 * the control events while they write to controls, so a programmatic update does not echo back
 * into the ViewModel. DisplayData refreshes the whole section, and image updates are marshalled
 * onto the UI thread before the preview is redrawn.
 */
#pragma warning disable 1591

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;

using Eto.Drawing;
using Eto.Forms;
using OpenFileDialog = Eto.Forms.OpenFileDialog;

using Rhino.UI;
using Rhino.UI.Controls;

using RDK;
using RDK.Controls;
using RDK.Utilities;
using Slider = Rhino.UI.Controls.Slider;

namespace RDK.RenderContent
{
  [Guid("B5AC65C1-3D95-49DC-9BF7-45B3ABEF5FF4")]
  class RdkHDRTextureSection : HDRTextureSection
  {
    // UI
    PreviewDrawableCtrl m_preview;      // Shows the HDRi image preview
    TextDrawableCtrl m_image_info_lb;   // Shows image properties
    Label m_filename_lb;                // "Filename:" label
    ComboBox m_filename_dd;             // Editable drop down
    Button m_filename_btn;              // 'Find file' button beside m_filename_dd
    Button m_filename_edit_btn;         // "Edit" button.  Opens file in associated editor, e.g. Photoshop
    DropDown m_input_projection_dd;     // Original projection drop down
    DropDown m_output_projection_dd;    // Output projection drop down
    Label m_input_projection_lb;        // and label
    Label m_output_projection_lb;       // image mapping label
    RotationDial m_azimuth_dial;        // Azimuth of the sun in degrees
    AltitudeDial m_altitude_dial;       // Altitude of the sun in degrees
    Label m_azimuth_lb;                 // "Azimuth" label
    Label m_altitude_lb;                // "Altitude" label
    NumericUpDownWithUnitParsing m_azimuth_ud;  // Azimuth numeric UpDown
    NumericUpDownWithUnitParsing m_altitude_ud; // Altitude numeric UpDown
    Slider m_multiplier_ud;             // Multiplier slider/numeric up/down
    Label m_found_lb;                   // "Found at" label
    Label m_found_edit;                 // Found file name

    // UI Handling
    bool m_image_update_hook;           // True if ViewModel.OnItemImageUpdate has been hooked, or false if not
    /// <summary>
    /// Created once in the constructor and handed out by NewHeaderButtonHandler;
    /// OnViewModelActivated gives it the current ViewModel.
    /// </summary>
    HDRButtonHandler m_hdr_button_handler;
    /// <summary>
    /// Its Content is swapped by SetFilenameLayout between a one-row and a two-row arrangement, so
    /// the outer table never has to be rebuilt.
    /// </summary>
    Panel m_filename_layout;                // Panel to place the filename and buttons
    /// <summary>
    /// Made visible by SetPreview whenever the ViewModel has no preview image.
    /// </summary>
    Label m_file_not_found_lb;              // Label to display file not found

    /// <summary>
    /// Starts at -1 and is updated only when a file name selection lands on an actual item of the
    /// combo.
    /// </summary>
    private int m_last_good_selected_index = -1;

    public override LocalizeStringPair Caption
    {
      // Pairs the English caption with its localized text, string id 382.
      get { return new LocalizeStringPair("High Dynamic Range Texture Settings", Localization.LocalizeString("High Dynamic Range Texture Settings", 382)); }
    }
    public override int SectionHeight
    {
      get { return 70; }
    }
    public override Guid ViewModelId
    {
      // The view model type is identified by the Guid of RdkHDRTextureViewModel.
      get { return typeof(RdkHDRTextureViewModel).GUID; }
    }

    public override IHeaderButtonHandler NewHeaderButtonHandler()
    {
      // Returns the same instance on every call, so the ViewModel assigned to it later is seen by
      // every caller.
      return m_hdr_button_handler;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public RdkHDRTextureSection()
    { 
      // The order below matters: the layout places the controls built by InitializeComponents, and
      // event registration needs those controls to exist.
      m_hdr_button_handler = new HDRButtonHandler();    // For the section heading background

      InitializeComponents();             // Create controls
      InitializeLayout();                 // And locate them
      RegisterControlEvents();            // Register events
    }
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      // Zero-size notifications, such as those before the first real layout pass, are ignored so
      // the filename row is not rebuilt for nothing.
      if (Width > 0 && Height > 0)
      {
        SetFilenameLayout();
      }
    }

    private void SetFilenameLayout()
    {
      // Only macOS switches layouts, and on other platforms the one-row layout built in
      // InitializeLayout stays in place.
      if(Rhino.Runtime.HostUtils.RunningOnOSX)
      { 
        // big_layout records the current arrangement, so Content is rebuilt only when the width
        // crosses 350. For example, resizing from 400 to 300 switches once to two rows, and
        // further shrinking does nothing.
        if (Width > 350 && !big_layout)
        {
          TableLayout t;

          t = new TableLayout();
          t.Spacing = new Size(0, 2);
          t.Rows.Add(new TableRow(
            new TableCell(m_filename_dd, true),
            new TableCell(m_filename_btn),
            new TableCell(m_filename_edit_btn)));

          m_filename_layout.Content = t;
          big_layout = true;
        }
        else if(Width <= 350 && big_layout)
        {
          TableLayout t;
          t = new TableLayout();
          t.Spacing = new Size(0, 2);
          // The empty scaling cell pushes the two buttons to the right, under the combo.
          t.Rows.Add(new TableRow(
            new TableCell("", true),
            new TableCell(m_filename_btn),
            new TableCell(m_filename_edit_btn)));

          TableLayout filename_tbl2 = t;

          TableLayout filename_tbl = new TableLayout();
          filename_tbl.Spacing = new Size(0, 2);
          // In the narrow layout the combo gets a whole row of its own above the buttons.
          filename_tbl.Rows.Add(new TableRow(m_filename_dd));
          filename_tbl.Rows.Add(new TableRow(filename_tbl2));

          m_filename_layout.Content = filename_tbl;
          big_layout = false;
        }
      }
    }
    /// <summary>
    /// Starts true because InitializeLayout installs the wide one-row filename layout.
    /// </summary>
    bool big_layout = true;
    
    /// <summary>
    /// Instantiate the section contents.  Called once only from the constructor
    /// </summary>
    private void InitializeComponents()
    {
      m_filename_layout = new Panel();
      // Hidden until SetPreview finds that the ViewModel has no preview.
      m_file_not_found_lb = new Label() { Text = Localization.LocalizeString("File not found", 1118), Visible = false };
      m_preview = new PreviewDrawableCtrl() { Size = new Size(140, 140) };
      m_image_info_lb = new TextDrawableCtrl();
      m_found_lb = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Found at:", 1787), Eto.Forms.WrapMode.None);
      m_found_edit = new Label();
      m_filename_lb = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Filename:", 430), Eto.Forms.WrapMode.None);
      m_filename_dd = new ComboBox() { Width = 200 };
      m_filename_btn = new Button() { Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemImportFrom3dmFileHotSvg, new Size(24,24)), Size = new Size(32, 24) };
      m_filename_edit_btn = new Button() { ToolTip = Localization.LocalizeString("Edit", 1277), Image = Icon.FromResource("RDK.Resources.pencil.ico", (System.Reflection.Assembly)null).WithSize(20, 20), Size = new Size(24, 24) };
      // The projection drop downs are read and written through SelectedKey, and that key is the
      // value stored in the ViewModel.
      m_input_projection_dd = new DropDown();
      PopulateDropDown(m_input_projection_dd, "HDRTextureInputProjection");
      m_output_projection_dd = new DropDown();
      PopulateDropDown(m_output_projection_dd, "HDRTextureOutputProjection");
      m_input_projection_lb = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Original projection:", 447), Eto.Forms.WrapMode.None);
      m_output_projection_lb = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Output projection:", 448), Eto.Forms.WrapMode.None);
      m_azimuth_dial = new RotationDial();
      m_altitude_dial = new AltitudeDial() { Size = new Size(75, 75), ManualControl = true };
      m_azimuth_lb = new Label() { Text = Localization.LocalizeString("Azimuth", 449), TextAlignment = Eto.Forms.TextAlignment.Center, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      m_altitude_lb = new Label() { Text = Localization.LocalizeString("Altitude", 450), TextAlignment = Eto.Forms.TextAlignment.Center, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      // Accepts 0 to 360 degrees with one decimal. Because ValueUpdateMode is TextChanged, each
      // edit of the text raises ValueChanged and reaches the ViewModel through
      // OnNumericAzimuthChanged. The alternate "Varies" text is shown when the ViewModel has no
      // single azimuth.
      m_azimuth_ud = new NumericUpDownWithUnitParsing(useNoSize: true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 1,
        MinValue = 0,
        MaxValue = 360,
        AlternateText = Localization.LocalizeString("Varies", 451),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.TextChanged,
        TextAlignment = Eto.Forms.TextAlignment.Left,
        Suffix = "°",
        EscKeyDeletesValue = false,
        ShowStepper = false
      };
      // Altitude runs from -90 to 90 degrees. Otherwise it behaves like the azimuth box, including
      // updates on every text change.
      m_altitude_ud = new NumericUpDownWithUnitParsing(useNoSize: true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 1,
        MinValue = -90,
        MaxValue = 90,
        AlternateText = Localization.LocalizeString("Varies", 452),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.TextChanged,
        TextAlignment = Eto.Forms.TextAlignment.Left,
        Suffix = "°",
        EscKeyDeletesValue = false,
        ShowStepper = false
      };
      // Range 0.01 to 10 with two decimals; it reports changes through PropertyChanged, which
      // OnMultiplierChanged handles by property name.
      m_multiplier_ud = new Slider("HDRTextureMultiplierSlider", this);
      m_multiplier_ud.SetMinMax(.01f, 10d);
      m_multiplier_ud.Decimals = 2;
      m_multiplier_ud.Title = Localization.LocalizeString("HDR multiplier", 428);
    }
    /// <summary>
    /// Locate the section controls in their layout
    /// </summary>
    private void InitializeLayout()
    {
      // The outer table stacks nested tables top to bottom: preview and info, filename, not-found
      // label, found-at, the two projections, the dials, then the multiplier.
      TableLayout table_layout = new TableLayout();
      TableLayout image_table_layout = new TableLayout();
      TableLayout filename_table_layout = new TableLayout();
      TableLayout filename_buttons_table_layout = new TableLayout();
      TableLayout found_table_layout = new TableLayout();
      TableLayout original_projection_table_layout = new TableLayout();
      TableLayout output_projection_table_layout = new TableLayout();
      TableLayout azimuth_altitude_table_layout = new TableLayout();
      TableLayout multiplier_table_layout = new TableLayout();

      table_layout.Spacing = new Size(0, 5);
      image_table_layout.Spacing = new Size(4, 0);
      filename_buttons_table_layout.Spacing = new Size(0, 2);
      filename_table_layout.Spacing = new Size(0, 2);
      found_table_layout.Spacing = new Size(0, 2);
      original_projection_table_layout.Spacing = new Size(0, 2);
      output_projection_table_layout.Spacing = new Size(0, 2);
      azimuth_altitude_table_layout.Spacing = new Size(5, 5);
      multiplier_table_layout.Spacing = new Size(10, 10);

      image_table_layout.Rows.Add(new TableRow(
        new TableCell(m_preview),
        new TableCell(m_image_info_lb)));

      filename_buttons_table_layout.Rows.Add(new TableRow(
        new TableCell(m_filename_dd, true),
        new TableCell(m_filename_btn),
        new TableCell(m_filename_edit_btn)));

      // This initial one-row content matches big_layout being true.
      m_filename_layout.Content = filename_buttons_table_layout;

      filename_table_layout.Rows.Add(new TableRow(
        new TableCell(m_filename_lb, true)));
      // The swappable panel is added as a row here, so SetFilenameLayout only has to replace the
      // panel's Content.
      filename_table_layout.Rows.Add(m_filename_layout);

      found_table_layout.Rows.Add(new TableRow(
        new TableCell(m_found_lb, true)));
      found_table_layout.Rows.Add(new TableRow(
        new TableCell(m_found_edit, true)));

      original_projection_table_layout.Rows.Add(new TableRow(
        new TableCell(m_input_projection_lb)));
      original_projection_table_layout.Rows.Add(new TableRow(
        new TableCell(m_input_projection_dd)));

      output_projection_table_layout.Rows.Add(new TableRow(
        new TableCell(m_output_projection_lb)));
      output_projection_table_layout.Rows.Add(new TableRow(
        new TableCell(m_output_projection_dd)));

      azimuth_altitude_table_layout.Rows.Add(new TableRow(
        new TableCell(m_azimuth_lb, true),
        new TableCell(m_altitude_lb, true)));
      azimuth_altitude_table_layout.Rows.Add(new TableRow(
        new TableCell(m_azimuth_dial, true),
        new TableCell(m_altitude_dial, true)));
      azimuth_altitude_table_layout.Rows.Add(new TableRow(
        new TableCell(m_azimuth_ud, true),
        new TableCell(m_altitude_ud, true)));

      multiplier_table_layout.Rows.Add(new TableRow(
        new TableCell(m_multiplier_ud, true)));

      table_layout.Padding = m_table_padding;
      table_layout.Rows.Add(new TableRow(image_table_layout));
      table_layout.Rows.Add(new TableRow(filename_table_layout));
      table_layout.Rows.Add(new TableRow(m_file_not_found_lb));
      table_layout.Rows.Add(new TableRow(found_table_layout));
      table_layout.Rows.Add(new TableRow(original_projection_table_layout));
      table_layout.Rows.Add(new TableRow(output_projection_table_layout));
      table_layout.Rows.Add(new TableRow(azimuth_altitude_table_layout));
      table_layout.Rows.Add(new TableRow(multiplier_table_layout));
      // The trailing empty row takes up leftover height, which keeps the controls packed at the
      // top.
      table_layout.Rows.Add(null);

      Content = table_layout;
    }
    private void OnLoadComplete(object sender, EventArgs e)
    {

    }
    private void OnUnLoad(object sender, EventArgs e)
    {

    }
    public override void RegisterControlEvents()
    {
      // m_control_hook keeps registration idempotent, so the Unregister and Register pairs used
      // throughout never subscribe a handler twice.
      if (!m_control_hook)
      {
        m_filename_dd.SelectedKeyChanged += OnFilenameDropDown;
        m_filename_dd.LostFocus += OnFileNameLostFocus;
        m_filename_dd.KeyDown += OnKeyDownFileName;
        m_input_projection_dd.SelectedIndexChanged += OnInputProjectionChanged;
        m_output_projection_dd.SelectedIndexChanged += OnOutputProjectionChanged;
        m_azimuth_dial.AngleChanged += OnAzimuthChanged;
        m_altitude_dial.AngleChanged += OnAltitudeChanged;
        m_azimuth_ud.ValueChanged += OnNumericAzimuthChanged;
        m_altitude_ud.ValueChanged += OnNumericAltitudeChanged;
        m_multiplier_ud.PropertyChanged += OnMultiplierChanged;
        m_filename_edit_btn.Click += OnFileEditClick;
        m_filename_btn.Click += OnFileOpenClick;
        m_control_hook = true;
      }
    }

    /// <summary>
    /// Every Set method and the dial and numeric handlers bracket their writes to controls with
    /// this call and RegisterControlEvents, so those writes do not fire handlers that push values
    /// back to the ViewModel.
    /// </summary>
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_filename_dd.SelectedKeyChanged -= OnFilenameDropDown;
        m_filename_dd.LostFocus -= OnFileNameLostFocus;
        m_filename_dd.KeyDown -= OnKeyDownFileName;
        m_input_projection_dd.SelectedIndexChanged -= OnInputProjectionChanged;
        m_output_projection_dd.SelectedIndexChanged -= OnOutputProjectionChanged;
        m_azimuth_dial.AngleChanged -= OnAzimuthChanged;
        m_altitude_dial.AngleChanged -= OnAltitudeChanged;
        m_azimuth_ud.ValueChanged -= OnNumericAzimuthChanged;
        m_altitude_ud.ValueChanged -= OnNumericAltitudeChanged;
        m_multiplier_ud.PropertyChanged -= OnMultiplierChanged;
        m_filename_edit_btn.Click -= OnFileEditClick;
        m_filename_btn.Click -= OnFileOpenClick;
        m_control_hook = false;
      }
    }
    /// <summary>
    /// Attach the ItemImageUpdate event since this element, and only this element has an image
    /// associated with it.
    /// </summary>
    public override void HookViewModel()
    {
      // If ViewModel is null the flag stays false, so a later call can still attach the handler.
      base.HookViewModel();
      if (!m_image_update_hook)
      {
        if (ViewModel == null)
          return;
        ViewModel.OnItemImageUpdate += OnImageUpdate;
        m_image_update_hook = true;
      }
    }

    /// <summary>
    /// Remove previously hooked ItemImageUpdate event listener
    /// </summary>
    public override void UnHookViewModel()
    {
      // The handler is detached only if a hook was recorded and a ViewModel is present.
      base.UnHookViewModel();
      if (m_image_update_hook)
      {
        if (ViewModel == null)
          return;
        ViewModel.OnItemImageUpdate -= OnImageUpdate;
        m_image_update_hook = false;
      }
    }

    private void OnImageUpdate(object sender, EventArgs e)
    {
      // AsyncInvoke queues the refresh onto the UI thread. ViewModel is checked again inside the
      // lambda because it may have changed before the lambda runs.
      Application.Instance.AsyncInvoke(() =>
      {
        if (ViewModel == null)
          return;
        SetPreview();
        SetImageInfo();
        SetFileName();
      });
    }

    #region UI
    private void OnFileOpenClick(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;
      // The dialog starts from the resolved (found) file name rather than the name originally
      // stored.
      string fn = ViewModel.FoundFileName;

      // Whether that file exists decides the starting folder: the file's own folder, or otherwise
      // the libraries folder.
      bool fe = File.Exists(fn);
      OpenFileDialog ofd = new OpenFileDialog
      {
        FileName = fn
      };
      FileFilter all_filter = new FileFilter
      {
        Name = Localization.LocalizeString("All supported formats", 1278),
        Extensions = new string[] { ".hdr", ".hdri", ".exr" }
      };
      FileFilter hdr_filter = new FileFilter
      {
        Name = Localization.LocalizeString("HDRi files (*.hdri, *.hdri)", 1279),
        Extensions = new string[] { ".hdr", ".hdri" }
      };
      FileFilter exr_filter = new FileFilter
      {
        Name = Localization.LocalizeString("OpenEXR files (*.exr)", 1280),
        Extensions = new string[] { ".exr" }
      };
      FileFilter all_files_filter = new FileFilter
      {
        Name = Localization.LocalizeString("All files (*.*)", 1281),
        Extensions = new string[] { ".*" }
      };

      ofd.Filters.Add(all_filter);
      ofd.Filters.Add(hdr_filter);
      ofd.Filters.Add(exr_filter);
      ofd.Filters.Add(all_files_filter);

      // "All supported formats" (.hdr, .hdri, .exr) is preselected.
      ofd.CurrentFilter = all_filter;

      if (fe)
      {
        ofd.Directory = new Uri(Path.GetDirectoryName(fn));
      }
      else
      {
        // A custom libraries path from the support options wins. When it is null, the native RDK
        // fills a StringHolder with the libraries root folder.
        string s = Rhino.Render.SupportOptions.Libraries_CustomPath();
        string t;
        if (s == null)
        {
          using (var sh = new Rhino.Runtime.InteropWrappers.StringHolder())
          {
            IntPtr pString = sh.NonConstPointer();
            UnsafeNativeMethods.Rdk_Globals_RhRdkLibrariesRootFolder(pString);
            t = sh.ToString();
          }
        }
        else
        {
          t = s;
        }
        // An empty folder string leaves the dialog's default starting directory in place.
        if (t != string.Empty)
          ofd.Directory = new Uri(t);
      }

      DialogResult r = ofd.ShowDialog(ParentWindow);
      // Both Ok and Yes count as acceptance. The chosen file goes to the ViewModel, and
      // DisplayData then refreshes every control from it.
      if (r == DialogResult.Ok || r == DialogResult.Yes)
      {
        ViewModel.SetTextureFileName(ofd.FileName);
        DisplayData();
      }
    }
    private void OnFileEditClick(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;
      // Opens the resolved file location, which can differ from the name shown in the combo.
      RdkUtilities.EditImageFile(ViewModel.FoundFileName);
    }
    private void OnNumericAzimuthChanged(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;

      // The dial is moved with events off, so OnAzimuthChanged does not fire and write back into
      // the numeric box.
      UnRegisterControlEvents();
      m_azimuth_dial.Angle = (float)m_azimuth_ud.Value;
      RegisterControlEvents();
      // The ViewModel stores radians, so typing 90 stores about 1.5708. This runs on every text
      // change of the box.
      ViewModel.Azimuth = DegreesToRadians((float)m_azimuth_ud.Value);
    }
    private void OnNumericAltitudeChanged(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;
      // Same pattern as the azimuth box: the dial follows silently, then the ViewModel receives
      // radians, so -45 becomes about -0.7854.
      UnRegisterControlEvents();
      m_altitude_dial.Angle = (float)m_altitude_ud.Value;
      RegisterControlEvents();
      ViewModel.Altitude = DegreesToRadians((float)m_altitude_ud.Value);
    }
    /// <summary>
    /// Lives from the slider's OnBeginChange notification until OnEndChanged disposes it.
    /// </summary>
    private InternalRdkViewModel.NewUndoRecord m_multiplier_undo;
    private void OnMultiplierChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
        return;
      // Every slider notification is passed to ViewPortUpdate before it is filtered by property
      // name.
      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        // The previous event priority is saved, the default priority is used only for the
        // Multiplier assignment, and then the saved priority is restored.
        var p = ViewModel.SetEventPriority(default(InternalRdkViewModel.EventPriority));
        ViewModel.Multiplier = m_multiplier_ud.Value1;
        ViewModel.SetEventPriority(p);
      }
      if (e.PropertyName.Equals("OnBeginChange"))
      {
        m_multiplier_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("HDR multiplier changed", 459), ViewModel);
      }
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        // The null check covers an end notification that arrives with no earlier begin.
        if(m_multiplier_undo != null)
          m_multiplier_undo.Dispose();
      }
    }
    private void OnAltitudeChanged(object sender, AngleChangedEvent e)
    {
      if (ViewModel == null)
        return;
      UnRegisterControlEvents();
      // The numeric box tracks the dial on every angle change, but the ViewModel is written only
      // on MouseUp. Dragging from 10 to 45 shows each angle in the box, and only 45, converted to
      // radians, is stored.
      m_altitude_ud.Value = (double)m_altitude_dial.Angle;
      RegisterControlEvents();
      if (e.Type == AngleChangedType.MouseUp)
      {
        ViewModel.Altitude = DegreesToRadians(m_altitude_dial.Angle);
      }
    }
    private void OnAzimuthChanged(object sender, AngleChangedEvent e)
    {
      if (ViewModel == null)
        return;

      UnRegisterControlEvents();
      // As with altitude, the box follows the dial at once, and the ViewModel receives the azimuth
      // only when the mouse is released.
      m_azimuth_ud.Value = (double)m_azimuth_dial.Angle;
      RegisterControlEvents();
      if (e.Type == AngleChangedType.MouseUp)
      {
        ViewModel.Azimuth = DegreesToRadians(m_azimuth_dial.Angle);
      }
    }
    private void OnInputProjectionChanged(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;
      // The selected key is stored as the projection value, mirrored by SetInputProjection when
      // the ViewModel changes.
      ViewModel.InputProjection = m_input_projection_dd.SelectedKey;
    }
    private void OnOutputProjectionChanged(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;
      ViewModel.OutputProjection = m_output_projection_dd.SelectedKey;
    }
    #endregion  // UI

    /// <summary>
    /// Setup the section's controls when the view model is activated
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);

      // The header handler must receive the new ViewModel before DisplayData refreshes the
      // section.
      if (m_hdr_button_handler != null)
        m_hdr_button_handler.m_vm = ViewModel;

      DisplayData();      // Populate controls with data
    }

    /// <summary>
    /// Show loaded image in the small area provided
    /// </summary>
    private void SetPreview()
    {
      if (ViewModel == null)
        return;
      m_preview.Image = ViewModel.Preview.ToEto();
      // A null preview means no image could be shown, so the file-not-found label appears. Any
      // preview hides the label again.
      if (ViewModel.Preview == null)
        m_file_not_found_lb.Visible = true;
      else
        m_file_not_found_lb.Visible = false;
    }

    private void SetImageInfo()
    {
      if (ViewModel == null)
        return;
      m_image_info_lb.Text = ViewModel.ImageInfo;
    }

    /// <summary>
    /// Return true if s is in the file name drop down list
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private bool DropDownContains(string s)
    {
      // Items are matched on Key, and SetFileName adds each file name with the same text as both
      // key and display text.
      foreach (var itm in m_filename_dd.Items)
      {
        if (itm.Key == s)
          return true;
      }
      return false;
    }

    private void SetFileName()
    {
      if (ViewModel == null)
        return;
      UnRegisterControlEvents();

      // Only non-empty names that are not already listed are added, so repeated refreshes do not
      // duplicate entries.
      if (!DropDownContains(ViewModel.OriginalFileName) && ViewModel.OriginalFileName != null && ViewModel.OriginalFileName.Length > 0)
      {
        // If the file name isn't in the drop down, add it and select it.
        m_filename_dd.Items.Add(ViewModel.OriginalFileName, ViewModel.OriginalFileName);
      }
      // The selection is set even for a null or empty name; the last good index changes only if an
      // item actually ended up selected.
      m_filename_dd.SelectedKey = ViewModel.OriginalFileName;
      if (m_filename_dd.SelectedIndex != -1)
        m_last_good_selected_index = m_filename_dd.SelectedIndex;

      // The resolved location may differ from the original name, and EnableDisableControls decides
      // whether it is shown.
      m_found_edit.Text = ViewModel.FoundFileName;
      RegisterControlEvents();
    }

    private void OnFilenameDropDown(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;

      // A null key means no listed item is selected, as when text has been typed. Typed text is
      // handled by FilenameComboBoxLostFocus instead.
      if (m_filename_dd.SelectedKey != null)
      {
        ViewModel.SetTextureFileName(m_filename_dd.SelectedKey);
        // DisplayData refreshes every control from the ViewModel after the new file is set.
        DisplayData();
        if(m_filename_dd.SelectedIndex != -1)
          m_last_good_selected_index = m_filename_dd.SelectedIndex;
      }
    }
    private void OnKeyDownFileName(object sender, KeyEventArgs e)
    {
      if ((int)e.Key == 71)   // Return Key
        FilenameComboBoxLostFocus();
    }

    private void OnFileNameLostFocus(object sender, EventArgs e)
    {
      FilenameComboBoxLostFocus();
    }

    /// <summary>
    /// Used to handle when the user types a filename in the filename
    /// combo box text area and hits return.  If the file exists
    /// use it.  Else clear the texture file name.
    /// </summary>
    private void FilenameComboBoxLostFocus()
    {
      // Only free text, with no list item selected, is checked here; picking an item goes through
      // OnFilenameDropDown.
      if (m_filename_dd.SelectedIndex == -1)
      {
        string s = m_filename_dd.Text;
        bool retval = false;

        // File.Exists returns false for null, empty or invalid paths, so any such text clears the
        // texture file name to an empty string.
        retval = File.Exists(s);

        if (ViewModel == null)
          return;
        if (retval)
        {
          ViewModel.SetTextureFileName(s);
        }
        else
        {
          m_filename_dd.SelectedIndex = -1;
          ViewModel.SetTextureFileName("");
        }
      }
    }

    private void SetInputProjection()
    {
      if (ViewModel == null)
        return;
      UnRegisterControlEvents();
      m_input_projection_dd.SelectedKey = ViewModel.InputProjection;
      RegisterControlEvents();
    }

    private void SetOutputProjection()
    {
      if (ViewModel == null)
        return;
      UnRegisterControlEvents();
      m_output_projection_dd.SelectedKey = ViewModel.OutputProjection;
      RegisterControlEvents();
    }

    private void SetAzimuth()
    {
      if (ViewModel == null)
        return;
      UnRegisterControlEvents();
      // With no single azimuth (multiple values) the dial keeps its angle, and SetNumericAzimuth
      // shows "Varies" instead.
      if (ViewModel.Azimuth.HasValue)
      {
        // Radians from the ViewModel become degrees for the dial; for example π becomes 180.
        m_azimuth_dial.Angle = (float)RadiansToDegrees(ViewModel.Azimuth.Value);
      }
      RegisterControlEvents();
    }

    private void SetAltitude()
    {
      if (ViewModel == null)
        return;
      UnRegisterControlEvents();
      if (ViewModel.Altitude.HasValue)
      {
        m_altitude_dial.Angle = (float)RadiansToDegrees(ViewModel.Altitude.Value);
      }
      RegisterControlEvents();
    }
    private void SetNumericAzimuth()
    {
      if (ViewModel == null)
        return;
      UnRegisterControlEvents();
      if (ViewModel.Azimuth.HasValue)
      {
        // The alternate text is hidden whenever a concrete value exists, so a previous "Varies"
        // state does not linger.
        m_azimuth_ud.IsAlternateTextVisible = false;
        m_azimuth_ud.Value = (float)RadiansToDegrees(ViewModel.Azimuth.Value);
      }
      else
      {
        m_azimuth_ud.IsAlternateTextVisible = true;
      }
      RegisterControlEvents();
    }
    private void SetNumericAltitude()
    {
      if (ViewModel == null)
        return;
      UnRegisterControlEvents();
      if (ViewModel.Altitude.HasValue)
      {
        m_altitude_ud.IsAlternateTextVisible = false;
        m_altitude_ud.Value = (float)RadiansToDegrees(ViewModel.Altitude.Value);
      }
      else
      {
        m_altitude_ud.IsAlternateTextVisible = true;
      }
      RegisterControlEvents();
    }

    private void SetMultiplier()
    {
      if (ViewModel == null)
        return;
      UnRegisterControlEvents();
      // A null Multiplier means the value varies, so the slider is put in its varies state and its
      // value is left untouched.
      if (ViewModel.Multiplier.HasValue)
      {
        m_multiplier_ud.SetVaries(false);
        m_multiplier_ud.Value1 = (double)ViewModel.Multiplier;
      }
      else
      {
        m_multiplier_ud.SetVaries(true);
      }

      RegisterControlEvents();
    }
    public override void EnableDisableControls()
    {
      // The found-at row is shown only when a resolved file exists and it differs from the stored
      // name, for example when a file saved in one folder was found in another folder.
      bool show = ViewModel.FoundFileName != null && ViewModel.FoundFileName != ViewModel.OriginalFileName;
      m_found_lb.Visible = show;
      m_found_edit.Visible = show;
    }
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      // Each known property name refreshes only the controls tied to it, while
      // EnableDisableControls runs for every notification.
      base.ViewModelChanged(sender, e);

      if (e.PropertyName.Equals("Preview"))
        SetPreview();
      if (e.PropertyName.Equals("ImageInfo"))
        SetImageInfo();
      if (e.PropertyName.Equals("FileName"))
        SetFileName();
      if (e.PropertyName.Equals("InputProjection"))
        SetInputProjection();
      if (e.PropertyName.Equals("OutputProjection"))
        SetOutputProjection();
      if (e.PropertyName.Equals("Azimuth"))
      {
        SetAzimuth();
        SetNumericAzimuth();
      }
      if (e.PropertyName.Equals("Altitude"))
      {
        SetAltitude();
        SetNumericAltitude();
      }
      if (e.PropertyName.Equals("Multiplier"))
        SetMultiplier();
      // Runs last, so the found-at visibility reflects any FileName change handled above.
      EnableDisableControls();
    }

    public override void CanVaries(bool can)
    {
    }

    /// <summary>
    /// Primary function that displays all settings data already saved in internal array
    /// and presentation data.
    /// </summary>
    public override void DisplayData()
    {
      if (ViewModel == null)
        return;
      // The ViewModel is asked to display its data first, and then each control is refreshed. The
      // file name combo is not set here; SetFileName runs from the FileName notification and from
      // OnImageUpdate.
      ViewModel.DisplayData();
      SetPreview();
      SetImageInfo();
      SetInputProjection();
      SetOutputProjection();
      SetAzimuth();
      SetAltitude();
      SetNumericAzimuth();
      SetNumericAltitude();
      SetMultiplier();
      EnableDisableControls();
    }
  }
}

#pragma warning restore 1591
