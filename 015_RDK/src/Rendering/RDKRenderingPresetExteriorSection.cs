/*
 * Builds a render-settings section for exterior scenes. It lets the user pick a solid color, a
 * planar image or a 360 environment as background, set brightness and rotation, toggle the sun,
 * and make the background transparent. Control changes are written to the section's ViewModel, and
 * ViewModel property notifications are written back into the controls. To avoid feedback loops,
 * each write into a control is wrapped in UnRegisterControlEvents and RegisterControlEvents. The
 * Hidden getter starts or stops ViewModel listening as visibility changes. EnableDisableControls
 * rebuilds the background panel layout whenever the selected background type or the width class
 * changes.
 */
using System;
using System.IO;
using System.Linq;
using Eto.Drawing;
using Rhino;
using Rhino.Render;
using Rhino.Render.Controls.Definitions;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Panels;
using System.Threading;
using System.Threading.Tasks;
using Eto.Forms;
using RDK.Controls;

namespace RDK.Rendering;
using Sun = Rhino.Render.Sun;
using Slider = Rhino.UI.Controls.Slider;
using OpenFileDialog = Eto.Forms.OpenFileDialog;

/// <summary>
/// Section panel that maps exterior background, lighting and sun settings onto the ViewModel and
/// the document's render environments.
/// </summary>
[System.Runtime.InteropServices.Guid("C1B9D1A1-2F34-4F89-BFB7-7B0E434A8AAD")]
class RDKRenderingPresetExteriorSection : RenderSection
{
  public static CancellationTokenSource m_source = new CancellationTokenSource();
  public static CancellationToken m_token;
  public static Task _latestTask = Task.CompletedTask;
  public override LocalizeStringPair Caption => new LocalizeStringPair("Exterior", Localization.LocalizeString("Exterior", 1815));
  public override LocalizeStringPair CommandOptionName => new LocalizeStringPair("Exterior", Localization.LocalizeString("Exterior", 1817));
  /// <summary>
  /// Compared against RhRdkUiModalities.Any to decide whether intensity edits create undo records
  /// and which document serial the sun dialog receives.
  /// </summary>
  public RhRdkUiModalities Modality;
  /// <summary>
  /// Last computed Hidden value; only a change in it triggers listener hookup or teardown, so
  /// repeated reads of Hidden do no work.
  /// </summary>
  private bool m_internal_hidden;

  public override bool Hidden
  {
    get
    {
      // The section is hidden whenever the plug-in's render-preset flag is off; only when it is on
      // does the ViewModel's own hidden state (m_hidden) decide.
      var hidden = !RDK_EtoUI.RDK_EtoUIPlugIn.g_render_presets;
      if (!hidden)
        hidden = m_hidden;
      // Reading Hidden has side effects: a change of state stops or starts ViewModel listening,
      // and becoming visible also refreshes every control from the ViewModel.
      if (m_internal_hidden != hidden)
      {
        m_internal_hidden = hidden;

        if (hidden)
          StopListeningToViewModel();
        else
        {
          StartListeningToViewModel();
          DisplayData();
        }
      }
      return hidden;
    }
  }

  /// <summary>
  /// True while the section is wider than 310 pixels; SetColorPreviewLayout reads it to widen the
  /// image preview column.
  /// </summary>
  private bool big_layout = true;
  protected override void OnSizeChanged(EventArgs e)
  {
    base.OnSizeChanged(e);
    // Zero-size notifications during layout are ignored so the layout class is not flipped before
    // the control is measured.
    if (Width > 0 && Height > 0)
      ChangeLayout();
  }
  private void ChangeLayout()
  {
    // Only a crossing of the 310-pixel threshold rebuilds the panel; for example, shrinking from
    // 400 to 300 sets big_layout false once, and further shrinking to 250 does nothing.
    if (Width > 310)
    {
      if (!big_layout)
      {
        big_layout = true;
        EnableDisableControls();
      }
    }
    else
    {
      if (big_layout)
      {
        big_layout = false;
        EnableDisableControls();
      }
    }
  }
  /// <summary>
  /// Height reported to the host is that of the whole built layout, so it follows any rebuild done
  /// by SetColorPreviewLayout.
  /// </summary>
  public override int SectionHeight => Content.Height;

  public RDKRenderingPresetExteriorSection(uint doc_serial = 0)
  {
    // Controls must exist before InitializeLayout places them into tables; control events are
    // attached later, on LoadComplete, not here.
    InitializeComponents();
    InitializeLayout();
    m_doc_serial_number = doc_serial;
    m_sun_data = new SunData();
    LoadComplete += OnLoadComplete;
    UnLoad += OnUnLoad;
  }

  private void InitializeComponents()
  {
    m_panel = new Panel();
    m_new_image_btn = new Button
    {
      Text = Localization.LocalizeString("New image", 1935),
    };

    m_preview = new SimplePreview
    {
      Size = new Size(140, 140)
    };

    m_solid_color_rb = new RadioButton
    {
      Text = Localization.LocalizeString("Solid color", 1276),
    };
    m_solid_color_picker = new RDK.Controls.ColorButton { AllowDrop = true };

    m_image_rb = new RadioButton
    {
      Text = Localization.LocalizeString("Image", 1925),
    };

    m_360_env_rb = new RadioButton()
    {
      Text = Localization.LocalizeString("360 Env.", 1926),
    };

    m_transparent_background_cb = new CheckBox
    {
      Text = Localization.LocalizeString("Transparent background", 1285),
      ThreeState = false
    };

    // Brightness slider limited to 0 to 5 with two decimals, using a single value (Value1) rather
    // than a range.
    m_intensity_updown = new Slider(null, false);
    m_intensity_updown.SetMinMax(0, 5);
    m_intensity_updown.Decimals = 2;
    m_intensity_updown.Title = Localization.LocalizeString("Brightness", 1327);
    m_intensity_updown.MultipleValues = false;
    m_intensity_updown.AllowValuesToCross = false;
    m_intensity_updown.AllowValuesToCrossRange = true;
    m_intensity_updown.AllowValuesToCrossMinRange = false;

    m_dial = new RotationDial
    {
      Size = new Size(90, 65),
      DrawValue = true
    };

    m_sun_check = new CheckBox { Text = Localization.LocalizeString("Sun", 694), ThreeState = false };

    m_sun_button = new Button { Text = Localization.LocalizeString("Sun Settings", 693) + "..." };
  }

  /// <summary>
  /// m_panel is left empty here; its content is filled in by SetColorPreviewLayout once
  /// EnableDisableControls knows which background type is selected.
  /// </summary>
  private void InitializeLayout()
  {
    // Column padding is to separate exterior layout column from column 1 rendering layout.
    var col_padding = new Padding(15, 0, 0, 0);

    // This table is not added to any row below; the solid-color row shown to the user is the one
    // built in SetColorPreviewLayout.
    var solid_color_layout =
      new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
            new TableRow( m_solid_color_rb,  m_solid_color_picker),
            null
        }
      };

    // Create second group layout containing background
    var transparent_background_layout =
      new TableLayout
      {
        Padding = new Padding(1, 6, 0, 4),
        Rows =
        {
            new TableRow(m_transparent_background_cb),
            null
        }
      };

    // Create lighting and reflection group layout.
    var lighting_and_reflection_group_layout =
      new TableLayout
      {
        Padding = new Padding(0, 0, 0, 0),
        Rows =
        {
          new TableRow(Localization.LocalizeString("Lighting and reflection", 1849), null),
          null
        }
      };

    // The brightness slider sits between null rows so it is vertically centred next to the
    // rotation dial.
    var intensity_layout =
      new TableLayout
      {
        Rows =
          {
          null,
          new TableRow(m_intensity_updown),
          null
          }
      };

    var dial_layout =
      new TableLayout
      {
        Rows =
          {
            new TableRow(m_dial, intensity_layout),
            null
          }
      };

    var dial_layout_group =
      new TableLayout
      {
        Rows =
          {
            new TableRow(dial_layout),
            null
          }
      };

    var sun_layout =
      new TableLayout
      {
        Padding = col_padding,
        Spacing = new Size(5, 0),
        Rows =
        {
          new TableRow( m_sun_check, new TableCell(null, true), new TableCell( m_sun_button, false) ),
          null
        }
      };

    var lighting_and_background_layout =
      new TableLayout
      {
        Padding = new Padding(0, 0, 0, 0),
        Rows =
        {
          new TableRow(lighting_and_reflection_group_layout),
          new TableRow(dial_layout_group),
          new TableRow(sun_layout),
          null
        }
      };

    var background_label = new Label()
    {
      Text = Localization.LocalizeString("Background", 1329) + ":"
    };

    // Create first group layout containing solid, image and 360 env.
    var color_radio_buttons_layout =
      new TableLayout
      {
        Padding = col_padding,
        Rows =
        {
          new TableRow( m_panel ),
          new TableRow( transparent_background_layout ),
          null
        }
      };

    var background_group_layout =
      new TableLayout
      {
        Padding = new Padding(0, 0, 0, 0),
        Rows =
        {
          new TableRow(background_label, null),
          null
        }
      };

    var background_group =
      new TableLayout
      {
        Padding = new Padding(0, 0, 0, 0),
        Rows =
        {
          new TableRow(background_group_layout),
          new TableRow(color_radio_buttons_layout),
          null
        }
      };

    // intensity_layout appears both in dial_layout and as its own row here, so the same table
    // instance is placed twice.
    var main =
      new TableLayout
      {
        Padding = new Padding(0, 0, 0, 10),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(background_group),
          new TableRow(intensity_layout),
          new TableRow(lighting_and_background_layout),
          null
        }
      };

    Content = main;
  }

  /// <summary>
  /// value 0 selects the solid-color arrangement, with the color picker beside its radio button; 1
  /// and 2 put the radio buttons in a column beside the preview image. Any other value leaves
  /// m_panel unchanged. Every call builds new tables and moves the existing controls into them.
  /// </summary>
  private void SetColorPreviewLayout(int value)
  {
    if (value == 0)
    {
      // If value is zero, there is no image left of panel.
      var layout2 =
        new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows =
            {
              new TableRow(m_solid_color_rb, m_solid_color_picker),
              new TableRow(m_360_env_rb, null),
              new TableRow(m_image_rb, null),
              new TableRow(m_new_image_btn, null),
              null
          }
        };

      m_panel.Content = layout2;
    }
    else if (value == 1 || value == 2) // image or 360 env is selected
    {
      var color_buttons_layout =
        new TableLayout
        {
          Padding = new Padding(0, 4, 0, 0),
          Spacing = new Size(5, 14),
          Rows = {
            new TableRow(m_solid_color_rb),
            new TableRow(m_360_env_rb),
            new TableRow(m_image_rb),
            new TableRow(m_new_image_btn),
            null
            }
        };

      var image_panel = new Panel
      {
        Padding = new Padding(0, 0, 0, 5)
      };
      image_panel.Content = m_preview;
      TableLayout layout = null;

      // In the wide layout the preview column is fixed at 250 pixels and a trailing null cell
      // takes the spare width; in the narrow layout the preview shares the row directly.
      if (big_layout)
      {
        image_panel.Width = 250;
        layout = new TableLayout()
        {
          Spacing = new Size(5, 5),
          Rows = {
            new TableRow(color_buttons_layout,image_panel,  null),
            null
            }
        };
      }
      else
      {
        layout = new TableLayout()
        {
          Spacing = new Size(5, 5),
          Rows = {
            new TableRow(color_buttons_layout,image_panel),
            null
            }
        };
      }

      m_panel.Content = layout;
    }
  }

  private void PopulateDropDown()
  {
  }

  private void SetDropDownPresets()
  {
  }

  /// <summary>
  /// Control events are attached only once the control is loaded and detached again on unload.
  /// </summary>
  private void OnLoadComplete(object sender, EventArgs e)
  {
    RegisterControlEvents();
  }

  private void OnUnLoad(object sender, EventArgs e)
  {
    UnRegisterControlEvents();
  }

  /// <summary>
  /// True while the control event handlers below are subscribed; it keeps RegisterControlEvents and
  /// UnRegisterControlEvents from adding or removing them twice.
  /// </summary>
  private bool m_control_hook;
  /// <summary>
  /// True while HookListeners has also hooked the ViewModel's own listeners, tracked separately
  /// from the section's PropertyChanged subscription.
  /// </summary>
  private bool m_viewmodel_hook;
  private RadioButton m_solid_color_rb;
  private RadioButton m_image_rb;
  private RadioButton m_360_env_rb;
  private RDK.Controls.ColorButton m_solid_color_picker;
  private Slider m_intensity_updown;
  private CheckBox m_transparent_background_cb;
  private RotationDial m_dial;
  private CheckBox m_sun_check;
  private Button m_sun_button;
  private SunData m_sun_data;
  private uint m_doc_serial_number;
  private Panel m_panel;
  private SimplePreview m_preview;
  private Button m_new_image_btn;
  /// <summary>
  /// True while ViewModelChanged is subscribed to ViewModel.PropertyChanged and the color picker is
  /// hooked, despite what its name suggests.
  /// </summary>
  private bool m_stop_listening_to_viewmodel_hook;

  private void RegisterControlEvents()
  {
    if (!m_control_hook)
    {
      m_solid_color_rb.CheckedChanged += OnSolidColorChanged;
      m_image_rb.CheckedChanged += OnImageChanged;
      m_360_env_rb.CheckedChanged += On360EnvChanged;
      m_intensity_updown.PropertyChanged += OnIntensityChanged;
      m_transparent_background_cb.CheckedChanged += OnTransparentBackgroundChanged;
      m_dial.AngleChanged += OnAngleChanged;
      m_sun_button.Click += OnSunClick;
      m_sun_check.CheckedChanged += OnSunCheckedChanged;
      m_new_image_btn.Click += OnNewImageClick;
      m_control_hook = true;
    }
  }

  private void UnRegisterControlEvents()
  {
    if (m_control_hook)
    {

      m_solid_color_rb.CheckedChanged -= OnSolidColorChanged;
      m_image_rb.CheckedChanged -= OnImageChanged;
      m_360_env_rb.CheckedChanged -= On360EnvChanged;
      m_intensity_updown.PropertyChanged -= OnIntensityChanged;
      m_transparent_background_cb.CheckedChanged -= OnTransparentBackgroundChanged;
      m_dial.AngleChanged -= OnAngleChanged;
      m_sun_button.Click -= OnSunClick;
      m_sun_check.CheckedChanged -= OnSunCheckedChanged;
      m_new_image_btn.Click -= OnNewImageClick;
      m_control_hook = false;
    }
  }

  /// <summary>
  /// Events stay detached while the modal file dialog runs, so the radio-button changes made by
  /// FileOpenShow's follow-up work do not re-enter the handlers.
  /// </summary>
  private void OnNewImageClick(object sender, EventArgs e)
  {
    UnRegisterControlEvents();
    FileOpenShow();
    RegisterControlEvents();
  }

  /// <summary>
  /// Shows the document's background environment for rendering in the preview, but only when 360 is
  /// selected and both the document and the environment exist.
  /// </summary>
  private void GetEnvImage()
  {
    if (m_360_env_rb.Checked)
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);
      if (doc != null)
      {
        RenderSettings.EnvironmentUsage back = RenderSettings.EnvironmentUsage.Background;
        RenderSettings.EnvironmentPurpose pu = RenderSettings.EnvironmentPurpose.ForRendering;
        RenderEnvironment en = doc.RenderSettings.RenderEnvironment(back, pu);
        if (en != null)
        {
          m_preview.SetContent(en);
        }
      }
    }
  }

  private void OnSunClick(object sender, EventArgs e)
  {
    // The current sun is copied into m_sun_data before the dialog opens, so the snapshot is taken
    // from the state the user started with.
    var sun = ViewModel.SunReader;
    CopySunData(sun);

    // Serial 0 is passed unless running on macOS, or on Windows with Modality Any; in those cases
    // the dialog gets this section's document serial.
    var serial = 0u;
    if (HostUtils.RunningOnOSX)
      serial = m_doc_serial_number;

    if (HostUtils.RunningOnWindows)
      if (Modality == RhRdkUiModalities.Any)
        serial = m_doc_serial_number;

    var dialog = new SunModalDlg(serial);

    dialog.RestorePosition();
    // Only when ShowModal returns false is the snapshot taken before opening written back through
    // ViewModel.WriteSunData.
    if (!dialog.ShowModal(ParentWindow))
      ViewModel.WriteSunData(m_sun_data);
  }

  private void CopySunData(Sun sun)
  {
    m_sun_data.North = sun.North;
    m_sun_data.SunOn = sun.Enabled;
    m_sun_data.ManualControlOn = sun.ManualControlOn;
    m_sun_data.Azimuth = sun.Azimuth;
    m_sun_data.Altitude = sun.Altitude;
    // Both local and UTC date-times are captured, so SunData holds the same moment in both forms.
    m_sun_data.DateTime = sun.GetDateTime(DateTimeKind.Local);
    m_sun_data.DateTimeUTC = sun.GetDateTime(DateTimeKind.Utc);
    m_sun_data.DaylightSavingOn = sun.DaylightSavingOn;
    m_sun_data.DaylightSavingMins = sun.DaylightSavingMinutes;
    m_sun_data.Longitude = sun.Longitude;
    m_sun_data.Latitude = sun.Latitude;
    m_sun_data.Timezone = sun.TimeZone;
    m_sun_data.Intensity = sun.Intensity;
  }

  private void OnSunCheckedChanged(object sender, EventArgs e)
  {
    // Checked is a nullable bool; with ThreeState turned off in InitializeComponents, it is
    // expected to carry a value here.
    ViewModel.SunOn = m_sun_check.Checked.Value;
  }

  private void OnAngleChanged(object sender, EventArgs e)
  {
    UnRegisterControlEvents();
    // The dial works in degrees and the ViewModel in radians; for example 90 degrees becomes π/2,
    // about 1.5708.
    ViewModel.SetAzimuth(DegreesToRadians(m_dial.Angle));
    RegisterControlEvents();
  }

  static double DegreesToRadians(double deg) { return deg * Math.PI / 180.0; }
  static double RadiansToDegrees(double rad) { return (rad / Math.PI) * 180.0; }

  private void OnTransparentBackgroundChanged(object sender, EventArgs e)
  {
    ViewModel.TransparentBackground = m_transparent_background_cb.Checked.Value;
  }

  /// <summary>
  /// Undo record opened when a slider drag begins and disposed when it ends, so one drag forms one
  /// undo step.
  /// </summary>
  private InternalRdkViewModel.NewUndoRecord m_intensity_undo;
  private void OnIntensityChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
  {
    ViewPortUpdate(e);
    // Value1 changes are written under Model event priority, and the previous priority is restored
    // afterwards so other ViewModel writes are unaffected.
    if (e.PropertyName.CompareTo(nameof(Slider.Value1)) == 0)
    {
      var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Model);
      ViewModel.Intensity = (double)m_intensity_updown.Value1;
      ViewModel.SetEventPriority(priority);
    }
    else if (e.PropertyName.Equals(nameof(Slider.OnBeginChange)))
    {
      // Undo records are made only when Modality is Any; the begin and end of a change are told
      // apart by the PropertyName strings the slider raises.
      if (Modality == RhRdkUiModalities.Any)
        m_intensity_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Environment intensity changed", 1943), ViewModel);
    }
    else if (e.PropertyName.Equals("OnEndChanged"))
      if (Modality == RhRdkUiModalities.Any)
        if (m_intensity_undo != null)
          m_intensity_undo.Dispose();
  }

  private void OnSolidColorChanged(object sender, EventArgs e)
  {
    // The other two radio buttons are cleared with events detached, so clearing them does not run
    // OnImageChanged or On360EnvChanged.
    UnRegisterControlEvents();
    m_image_rb.Checked = false;
    m_360_env_rb.Checked = false;
    ViewModel.SolidColorOn = m_solid_color_rb.Checked;
    RegisterControlEvents();
    // Called after events are re-attached because it rebuilds m_panel around the now-selected
    // radio button.
    EnableDisableControls();
    var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);
    if (doc != null)
      doc.Views.Redraw();
  }

  private void OnImageChanged(object sender, EventArgs e)
  {
    UnRegisterControlEvents();
    // The previous selection is remembered so it can be restored if the user cancels the file
    // dialog.
    var temp_solid = m_solid_color_rb.Checked;
    var temp_360 = m_360_env_rb.Checked;
    m_solid_color_rb.Checked = false;
    m_360_env_rb.Checked = false;
    // With no current image file, the user must choose one first; if they cancel, the earlier
    // solid or 360 selection is checked again and the image radio is cleared.
    if (ViewModel.CurrentFileName == string.Empty)
    {
      var open = FileOpenShow();
      if (!open)
      {
        if (temp_solid)
        {
          m_solid_color_rb.Checked = true;
          m_360_env_rb.Checked = false;
          m_image_rb.Checked = false;
        }
        else if (temp_360)
        {
          m_solid_color_rb.Checked = false;
          m_360_env_rb.Checked = true;
          m_image_rb.Checked = false;
        }
      }
    }
    else
    {
      // When a file name is already known, it is reused as the planar background without asking,
      // and the preview shows it.
      ViewModel.SetPlanarBackgroundEnvironment(ViewModel.CurrentFileName);
      m_preview.SetImage(ViewModel.CurrentFileName);
    }
    RegisterControlEvents();
    EnableDisableControls();
    var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);
    if (doc != null)
      doc.Views.Redraw();
  }

  /// <summary>
  /// Refreshes the preview only. For 360 it prefers the reflection environment, copying it into the
  /// background slot when no background exists; unlike On360EnvChanged, it never overwrites an
  /// existing background. If neither environment exists, the preview is left as it was.
  /// </summary>
  private void UpdateImages()
  {
    if (m_360_env_rb.Checked)
    {
      RenderSettings.EnvironmentUsage back = RenderSettings.EnvironmentUsage.Background;
      RenderSettings.EnvironmentUsage reflec = RenderSettings.EnvironmentUsage.Reflection;
      RenderSettings.EnvironmentPurpose pu = RenderSettings.EnvironmentPurpose.ForRendering;
      RenderEnvironment env_to_preview = null;
      var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);
      if (doc != null)
      {
        RenderEnvironment environment_back = doc.RenderSettings.RenderEnvironment(back, pu);
        RenderEnvironment environment_refection = doc.RenderSettings.RenderEnvironment(reflec, pu);

        // Switch between using background and reflection environments.
        if (environment_back == null && environment_refection != null)
        {
          doc.RenderSettings.SetRenderEnvironment(back, environment_refection);
          env_to_preview = environment_refection;
        }
        else if (environment_back != null && environment_refection == null)
        {
          env_to_preview = environment_back;
        }
        else if (environment_back != null && environment_refection != null)
        {
          env_to_preview = environment_refection;
        }
      }
      if (env_to_preview != null)
        m_preview.SetContent(env_to_preview);
    }
    else if (m_image_rb.Checked)
    {
      // For the image case the preview is loaded from the ViewModel's current file name.
      m_preview.SetImage(ViewModel.CurrentFileName);
    }
  }

  /// <summary>
  /// Choosing 360 takes the reflection environment as the background. When both exist with
  /// different Ids, the background is overwritten with the reflection. The preview shows the
  /// reflection environment, or the background one when there is no reflection environment.
  /// </summary>
  private void On360EnvChanged(object sender, EventArgs e)
  {
    UnRegisterControlEvents();
    m_solid_color_rb.Checked = false;
    m_image_rb.Checked = false;
    RenderSettings.EnvironmentUsage back = RenderSettings.EnvironmentUsage.Background;
    RenderSettings.EnvironmentUsage reflec = RenderSettings.EnvironmentUsage.Reflection;
    RenderSettings.EnvironmentPurpose pu = RenderSettings.EnvironmentPurpose.ForRendering;
    RenderEnvironment env_to_preview = null;
    var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);
    if (doc != null)
    {
      RenderEnvironment environment_back = doc.RenderSettings.RenderEnvironment(back, pu);
      RenderEnvironment environment_refection = doc.RenderSettings.RenderEnvironment(reflec, pu);

      // Switch between using background and reflection environments.
      if (environment_back == null && environment_refection != null)
      {
        doc.RenderSettings.SetRenderEnvironment(back, environment_refection);
        env_to_preview = environment_refection;
      }
      else if (environment_back != null && environment_refection == null)
      {
        env_to_preview = environment_back;
      }
      else if (environment_back != null && environment_refection != null)
      {
        // The background is replaced only when it is a different environment from the reflection,
        // which avoids setting the same one again.
        if (environment_back.Id != environment_refection.Id)
        {
          var environment_to_set = doc.RenderSettings.RenderEnvironment(reflec, pu);
          doc.RenderSettings.SetRenderEnvironment(back, environment_to_set);
        }
        env_to_preview = environment_refection;
      }
    }
    // The ViewModel is told about the 360 selection after the document's environments have been
    // adjusted.
    ViewModel.BackgroundEnvOn = m_360_env_rb.Checked;
    RegisterControlEvents();
    EnableDisableControls();
    // The preview is updated after EnableDisableControls has placed m_preview into the 360 layout.
    if (env_to_preview != null)
      m_preview.SetContent(env_to_preview);
    if (doc != null)
      doc.Views.Redraw();
  }

  private void SetAngle()
  {
    UnRegisterControlEvents();
    // Radians from the ViewModel are converted to degrees for the dial; for example π becomes 180.
    m_dial.Angle = (float)RadiansToDegrees(ViewModel.Azimuth);
    RegisterControlEvents();
  }

  private void StartListeningToViewModel()
  {
    // The guard keeps a second call from subscribing ViewModelChanged twice.
    if (!m_stop_listening_to_viewmodel_hook)
    {
      ViewModel.PropertyChanged += ViewModelChanged;
      m_solid_color_picker.HookListeners();
      m_stop_listening_to_viewmodel_hook = true;
    }
  }

  private void StopListeningToViewModel()
  {
    if (m_stop_listening_to_viewmodel_hook)
    {
      ViewModel.PropertyChanged -= ViewModelChanged;
      m_solid_color_picker.UnHookListeners();
      m_stop_listening_to_viewmodel_hook = false;
    }
  }

  public void HookListeners()
  {
    // Nothing is hooked while the section is hidden; the Hidden getter hooks ViewModel listening
    // when the section becomes visible.
    if (!m_internal_hidden)
    {
      RegisterControlEvents();
      if (!m_viewmodel_hook)
      {
        StartListeningToViewModel();
        ViewModel.HookListeners();
        m_viewmodel_hook = true;
      }
    }
  }

  public void UnHookListeners()
  {
    // Control events are always detached here, whatever the ViewModel hook state.
    UnRegisterControlEvents();
    if (m_viewmodel_hook)
    {
      StopListeningToViewModel();
      ViewModel.UnHookListeners();
      m_viewmodel_hook = false;
    }
  }

  public override void OnViewModelActivated(object sender, EventArgs e)
  {
    base.OnViewModelActivated(sender, e);
    // Hidden-state changes from the ViewModel are tracked from activation on, and m_hidden is
    // seeded from the ViewModel's current value.
    ViewModel.HiddenChanged += HiddenChanged;
    m_preview.m_view_model = ViewModel;
    // The color button reads and writes the top render-settings color through this section.
    m_solid_color_picker.SetController(this, RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorTop);
    m_hidden = ViewModel.ExteriorSectionHidden;
  }

  public void DisplayData()
  {
    // Radio buttons are set before UpdateImages and EnableDisableControls, because both branch on
    // which radio button is checked.
    ViewModel.DisplayData();
    SetEnvironmentRadioButton();
    SetIntensity();
    SetTransparentBackground();
    SetSunOn();
    UpdateImages();
    m_hidden = ViewModel.ExteriorSectionHidden;
    EnableDisableControls();
  }

  public void SetSunOn()
  {
    UnRegisterControlEvents();
    m_sun_check.Checked = ViewModel.SunOn;
    RegisterControlEvents();
  }

  public void SetTransparentBackground()
  {
    UnRegisterControlEvents();
    m_transparent_background_cb.Checked = ViewModel.TransparentBackground;
    RegisterControlEvents();
  }

  /// <summary>
  /// Maps the ViewModel's SolidColorOn and BackgroundEnvOn flags onto the three radio buttons, with
  /// events detached. When the background environment is on, the environment's projection decides
  /// between image and 360. If the document cannot be found, the image and 360 buttons keep their
  /// previous state.
  /// </summary>
  public void SetEnvironmentRadioButton()
  {
    UnRegisterControlEvents();

    m_solid_color_rb.Checked = ViewModel.SolidColorOn;
    if (m_solid_color_rb.Checked)
    {
      m_360_env_rb.Checked = false;
      m_image_rb.Checked = false;
    }
    else
    {
      if (ViewModel.BackgroundEnvOn)
      {
        var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);
        if (doc != null)
        {
          RenderSettings.EnvironmentUsage back = RenderSettings.EnvironmentUsage.Background;
          RenderSettings.EnvironmentPurpose pu = RenderSettings.EnvironmentPurpose.ForRendering;
          RenderEnvironment en = doc.RenderSettings.RenderEnvironment(back, pu);
          if (en != null)
          {
            // Check if the background environment is 360 or planar.
            var val = en.GetParameter("background-projection");
            // Any value other than "planar", including a missing parameter, selects the 360 radio
            // button.
            var projection = Convert.ToString(val);
            if (projection.Equals("planar"))
            {
              m_360_env_rb.Checked = false;
              m_image_rb.Checked = true;
            }
            else
            {
              m_360_env_rb.Checked = true;
              m_image_rb.Checked = false;
            }
          }
          else
          {
            m_360_env_rb.Checked = false;
            m_image_rb.Checked = false;
          }
        }
      }
      else
      {
        m_360_env_rb.Checked = false;
        m_image_rb.Checked = false;
      }
      // The solid radio button is cleared explicitly in every non-solid case.
      m_solid_color_rb.Checked = false;
    }
    RegisterControlEvents();
  }

  public void SetIntensity()
  {
    UnRegisterControlEvents();
    m_intensity_updown.Value1 = ViewModel.Intensity;
    RegisterControlEvents();
  }

  private void HiddenChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
  {
    m_hidden = ViewModel.ExteriorSectionHidden;
  }

  /// <summary>
  /// Routes each ViewModel property notification to the matching refresh; notifications whose name
  /// is not listed are ignored.
  /// </summary>
  private void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
  {
    if (e.PropertyName.Equals("SolidColorOn"))
    {
      SetEnvironmentRadioButton();
      EnableDisableControls();
    }
    else if (e.PropertyName.Equals("Intensity"))
    {
      SetIntensity();
    }
    else if (e.PropertyName.Equals("TransparentBackground"))
    {
      SetTransparentBackground();
      EnableDisableControls();
    }
    else if (e.PropertyName.Equals("SunOn"))
    {
      SetSunOn();
    }
    else if (e.PropertyName.Equals("ExteriorType"))
    {
      UpdateImages();
    }
    else if (e.PropertyName.Equals("BackgroundEnvOn"))
    {
      SetEnvironmentRadioButton();
      EnableDisableControls();
    }
    // Azimuth is tested separately from the chain above; since the names differ, at most one
    // branch runs per notification.
    if (e.PropertyName.Equals("Azimuth"))
    {
      SetAngle();
    }
  }

  public override void EnableDisableControls()
  {
    // The checks run in order, so if several radio buttons were checked, the last one wins the
    // layout; if none is checked, m_panel keeps its old content.
    if (m_solid_color_rb.Checked)
    {
      SetColorPreviewLayout(0);
      m_new_image_btn.Enabled = false;
    }
    if (m_image_rb.Checked)
    {
      SetColorPreviewLayout(1);
      // Choosing a new image file is possible only while the image background is selected.
      m_new_image_btn.Enabled = true;
    }
    if (m_360_env_rb.Checked)
    {
      SetColorPreviewLayout(2);
      m_new_image_btn.Enabled = false;
    }

    m_intensity_updown.Enabled = ViewModel.IntensityEnabled;
  }

  private new bool FileOpenShow()
  {
    // The dialog is seeded with the current file name; whether that file exists decides the
    // starting directory below.
    var current_filename = ViewModel.CurrentFileName;
    // Test if file name exists. If not, target directory to render content folder
    var test_if_filename_for_current_background_exists = System.IO.File.Exists(current_filename);

    var fileDialog = new OpenFileDialog
    {
      FileName = current_filename
    };
    var filter1 = new FileFilter
    {
      Name = Localization.LocalizeString("All supported formats", 1221),
      Extensions = new string[] { "*.bmp", "*.jpg", "*.jpeg", "*.jpe", "*.png", "*.tif", "*.tiff", "*.tga", "*.dds", "*.hdr", "*.hdri", "*.exr" }
    };
    var filter2 = new FileFilter()
    {
      Name = Localization.LocalizeString("Windows Bitmap (*.bmp)", 1222),
      Extensions = new string[] { "*.bmp" }
    };
    var filter3 = new FileFilter()
    {
      Name = Localization.LocalizeString("JPEG - JFIF Compliant (*.jpg, *.jpeg, *.jpe)", 1223),
      Extensions = new string[] { "*.jpg", "*.jpeg", "*.jpe" }
    };
    var filter4 = new FileFilter()
    {
      Name = Localization.LocalizeString("Portable Network Graphics (*.png)", 1224),
      Extensions = new string[] { "*.png" }
    };
    var filter5 = new FileFilter()
    {
      Name = Localization.LocalizeString("Tagged Image File Format (*.tif, *.tiff)", 1225),
      Extensions = new string[] { "*.tif", "*.tiff" }
    };
    var filter6 = new FileFilter()
    {
      Name = Localization.LocalizeString("Truevision Targa (*.tga)", 1226),
      Extensions = new string[] { "*.tga" }
    };
    var filter7 = new FileFilter()
    {
      Name = Localization.LocalizeString("DDS files (*.dds)", 1227),
      Extensions = new string[] { "*.dds" }
    };
    var filter8 = new FileFilter()
    {
      Name = Localization.LocalizeString("All files (*.*)", 1228),
      Extensions = new string[] { "*.*" },
    };
    var filter9 = new FileFilter()
    {
      Name = Localization.LocalizeString("HDRi files (*.hdri, *.hdri)", 1279),
      Extensions = new string[] { "*.hdr", "*.hdri" }
    };
    var filter10 = new FileFilter()
    {
      Name = Localization.LocalizeString("OpenEXR files (*.exr)", 1280),
      Extensions = new string[] { "*.exr" }
    };

    // HDR and EXR filters are listed first, but "All supported formats" is preselected as the
    // current filter.
    fileDialog.Filters.Add(filter9);
    fileDialog.Filters.Add(filter10);
    fileDialog.Filters.Add(filter1);
    fileDialog.Filters.Add(filter2);
    fileDialog.Filters.Add(filter3);
    fileDialog.Filters.Add(filter4);
    fileDialog.Filters.Add(filter5);
    fileDialog.Filters.Add(filter6);
    fileDialog.Filters.Add(filter7);
    fileDialog.Filters.Add(filter8);
    fileDialog.CurrentFilter = filter1;

    if (test_if_filename_for_current_background_exists)
    {
      // When the current background file exists, the dialog starts from its path.
      fileDialog.Directory = new Uri(current_filename); // Base filename on the existing environment if it exists.
    }
    else
    {
      var custom_path = SupportOptions.Libraries_CustomPath();
      // Otherwise it starts in the custom libraries path, or in the render libraries root when no
      // custom path is set; an empty result leaves the directory unset.
      var libs = (custom_path == null) ? Rhino.Render.Utilities.LibrariesRootFolder : custom_path;
      if (libs != string.Empty)
        fileDialog.Directory = new Uri(libs);
    }

    var result = fileDialog.ShowDialog(ParentWindow);
    // Both Ok and Yes count as acceptance. The chosen file becomes the current file name and the
    // planar background, and is shown in the preview. Any other result changes nothing and returns
    // false.
    if (result == DialogResult.Ok || result == DialogResult.Yes)
    {
      ViewModel.CurrentFileName = fileDialog.FileName;
      ViewModel.SetPlanarBackgroundEnvironment(fileDialog.FileName);
      m_preview.SetImage(ViewModel.CurrentFileName);
      return true;
    }
    return false;
  }
}
