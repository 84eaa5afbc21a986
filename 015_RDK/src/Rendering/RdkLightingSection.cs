/*
 * Builds the Lighting section of the render settings, bound to a rendering view model. It offers a
 * sun toggle and sun dialog, a skylight toggle with an intensity slider, an optional custom
 * skylighting environment, a lights dialog, an ambient colour button and a hidden-lights checkbox.
 * Control events write straight into ViewModel properties, and ViewModel PropertyChanged events go
 * through ViewModelChanged to the Set* methods, which push values back into the controls. Boolean
 * guards make every hook and unhook pair safe to call repeatedly. SunData keeps a snapshot of the
 * sun so that cancelling the sun dialog can restore it.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Render;
using RDK.Controls.NewContentControl;
using RDK.Panels;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RDK.Controls;
using Rhino.Render.Controls.Definitions;
using static Rhino.Resources.Assets.Rhino.Eto;
using Rhino.Resources;

namespace RDK.Rendering
{
  using Sun = Rhino.Render.Sun;
  /// <summary>
  /// Controls are built twice: once in the constructor, where ViewModel may still be null and the
  /// environment control is skipped, and again in OnViewModelActivated, where they are rebuilt with
  /// the view model present.
  /// </summary>
  [Guid("B72F1B11-B24B-419D-BAB5-F8678CA0B99A")]
  class RdkRenderingLightingSection : RenderSection
  {

    //Controls
    private ToggleSwitch m_sun_check;
    private Label m_sun_check_lb;
    private Button m_sun_button;
    private ToggleSwitch m_skylight_on_cb;
    private Label m_skylight_on_lb;
    private Rhino.UI.Controls.Slider m_intensity_updown;
    private Button m_lights_button;
    private Label m_ambient_text;
    private CheckBox m_lights_layers_check;
    private Eto.Forms.Clipboard m_clipboard;
    private ColorButton m_color_picker;
    private CheckBox m_skylighting_env_override_cb;
    private NewContentCtrl m_skylighting_env_ncc;
    /// <summary>
    /// True between HookListeners and UnHookListeners; it stops a second HookListeners call from
    /// subscribing everything twice.
    /// </summary>
    private bool m_viewmodel_hook;
    /// <summary>
    /// True while the handlers on the section's own controls are attached; it makes
    /// RegisterControlEvents and UnRegisterControlEvents idempotent.
    /// </summary>
    private bool m_control_hook;
    /// <summary>
    /// Zero means no document was supplied, and OnLightsClick then does nothing.
    /// </summary>
    private readonly uint m_doc_serial_number;
    /// <summary>
    /// Filled by CopySunData before the sun dialog opens and written back to the view model only
    /// when that dialog is cancelled.
    /// </summary>
    private readonly SunData m_sun_data;
    /// <summary>
    /// Set true by StartListeningToViewModel and false by StopListeningToViewModel; it records
    /// whether ViewModelChanged is currently subscribed.
    /// </summary>
    private bool m_stop_listening_to_viewmodel_hook;
    /// <summary>
    /// Modal enables the grouped undo record for intensity drags, and on Windows it also decides
    /// whether the sun dialog receives the document serial.
    /// </summary>
    public RhRdkUiModalities Modality;
    /// <summary>
    /// The last value returned by Hidden, kept so the getter can detect a change in visibility.
    /// </summary>
    private bool m_internal_hidden;
    private bool bDisposed;
    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Lighting", global::Rhino.UI.Localization.LocalizeString("Lighting", 212)); }
    }
    public override LocalizeStringPair CommandOptionName
    {
      get { return new LocalizeStringPair("Lighting", global::Rhino.UI.Localization.LocalizeString("Lighting", 1732)); }
    }
    public override bool Hidden
    {
      // The getter has side effects. The result is base.Hidden, or m_hidden when the base reports
      // visible. Only when the result differs from the cached value does it stop listening
      // (becoming hidden) or start listening and refresh every control (becoming visible). If the
      // first read returns false and the cache is already false, nothing gets hooked here.
      get
      {
        var result = base.Hidden;
        if (!result) result = m_hidden;
        if (m_internal_hidden == result) return result;
        m_internal_hidden = result;
        if (result)
          StopListeningToViewModel();
        else
        {
          StartListeningToViewModel();
          DisplayData();
        }
        return result;
      }
    }

    public override int SectionHeight
    {
      get { return 165; }
    }

    /// <summary>
    /// With the default doc_serial of 0 the Lights button is inert; the sun dialog then receives 0
    /// in every case.
    /// </summary>
    public RdkRenderingLightingSection(uint doc_serial = 0)
    {
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
      m_doc_serial_number = doc_serial;
      m_sun_data = new SunData();
    }

    protected override void Dispose(bool disposing)
    {
      // The flag makes a second Dispose call a no-op, so the child controls are never disposed
      // twice.
      if (bDisposed)
        return;
      bDisposed = true;
      base.Dispose(disposing);
      if (null != m_skylighting_env_ncc)
      {
        m_skylighting_env_ncc.Dispose();
        m_skylighting_env_ncc = null;
      }
      if (null != m_color_picker)
      {
        m_color_picker.Dispose();
        m_color_picker = null;
      }
    }
    public override Guid ViewModelId
    {
      // Links this section to its view model through the GUID of the RdkRenderingViewModel type.
      get { return typeof(RdkRenderingViewModel).GUID; }
    }

    private void InitializeComponents()
    {
      m_sun_check = new ToggleSwitch();
      m_sun_check_lb = new Label { Text = global::Rhino.UI.Localization.LocalizeString("Sun", 694), VerticalAlignment = VerticalAlignment.Center };
      m_sun_button = new Button { Text = global::Rhino.UI.Localization.LocalizeString("Sun Settings", 693) + "..." };
      m_sun_button.Image = Icons.TryGet(ResourceIds.RenderToolsSunSvg, new Size(16, 16));

      m_skylight_on_cb = new ToggleSwitch();
      m_skylight_on_lb = new Label { Text = global::Rhino.UI.Localization.LocalizeString("Skylight", 695), VerticalAlignment = VerticalAlignment.Center };
      m_intensity_updown = new Rhino.UI.Controls.Slider("RenderingLightingIntensitySlider");

      // The slider runs from 0 to 5, shows two decimal places and carries a single value, Value1,
      // which OnIntensityChanged reads.
      m_intensity_updown.SetMinMax(0, 5);
      m_intensity_updown.Decimals = 2;
      m_intensity_updown.Title = global::Rhino.UI.Localization.LocalizeString("Intensity", 427);
      m_intensity_updown.MultipleValues = false;
      m_intensity_updown.AllowValuesToCross = false;
      m_intensity_updown.AllowValuesToCrossRange = true;
      m_intensity_updown.AllowValuesToCrossMinRange = false;
      m_intensity_updown.DrawArrows = true;

      m_lights_button = new Button { Text = global::Rhino.UI.Localization.LocalizeString("Lights", 725) + "..." };
      m_lights_button.Image = Icons.TryGet(ResourceIds.RenderToolsLightsPanelSvg, new Size(16, 16));
      m_ambient_text = new Label {Text = global::Rhino.UI.Localization.LocalizeString("Ambient light", 726) + ":", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center};
      m_skylighting_env_override_cb = new CheckBox { Text = global::Rhino.UI.Localization.LocalizeString("Use custom environment for skylighting", 724), ThreeState = false };
      m_lights_layers_check = new CheckBox { Text = global::Rhino.UI.Localization.LocalizeString("Use lights on layers that are off", 731), ThreeState = false };
      m_clipboard = new Eto.Forms.Clipboard();
      m_color_picker = new ColorButton {AllowDrop = true, Width = 50};

      // The environment picker needs the view model's back end, so it is created only once a view
      // model exists; in Panel mode its own styling is turned off.
      if (ViewModel != null)
      {
        m_skylighting_env_ncc = new NewContentCtrl(this, RenderContentKind.Environment, Usage.kSkylighting, BackEnd, 30, 90)
        {
          ShowEditButton = true
        };
        if (ViewModel.Mode == RhRdkUiModalities.Panel)
          m_skylighting_env_ncc.StyleControl = false;
      }
    }

    private void InitializeLayout()
    {
      // The sun toggle and its label stay at the left; the stretching empty cell pushes the Sun
      // Settings button to the right edge.
      var the_layout =
        new TableLayout
        {
          Spacing = new Size(5, 0),
          Rows =
          {
            new TableRow(new TableCell(m_sun_check, false), new TableCell(m_sun_check_lb, false), new TableCell(null, true),
              new TableCell(m_sun_button, false)),
            null
          }
        };

      // The 12-pixel top padding lines the skylight toggle up with the slider it sits beside in
      // the_layout3.
      var the_layout2 =
        new TableLayout
        {
          Padding = new Padding(0, 12, 0, 0),
          Spacing = new Size(5, 0),
          Rows =
          {
            new TableRow( new TableCell(m_skylight_on_cb, false), new TableCell(m_skylight_on_lb, false), null),
          }
        };

      var the_layout3 =
        new TableLayout
        {
          Spacing = new Size(5, 0),
          Rows =
          {
            new TableRow( the_layout2, m_intensity_updown),
            null
          }
        };

      var the_layout4 =
        new TableLayout
        {
          Spacing = new Size(5, 5),
          Padding = new Padding(15, 0),
          Rows =
          {
            new TableRow( m_skylighting_env_override_cb, null),
            null
          }
        };

      // The environment picker gets a left indent so it sits beneath the override checkbox it
      // depends on.
      var the_layout5 =
        new TableLayout
        {
          Padding = new Padding(14, 0, 0, 0),
          Spacing = new Size(5, 5),
          Rows =
          {
            new TableRow( m_skylighting_env_ncc),
            null
          }
        };

      var the_layout6 =
        new TableLayout()
        {
          Rows =
          {
            null,
            new TableRow( m_lights_button),
            null
          }
        };

      var the_layout7 =
        new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows =
          {
            new TableRow( the_layout6, null,m_ambient_text,new TableCell(m_color_picker,false)),
            null
          }
        };

      var the_layout8 =
        new TableLayout()
        {
          Spacing = new Size(5, 5), Padding = new Padding(15, 0),
          Rows =
          {
            new TableRow(m_lights_layers_check, null),
            null
          }
        };

      // Stacks the sub-layouts top to bottom; the trailing null row takes up leftover height so
      // the rows stay packed at the top.
      var the_layout9 =
        new TableLayout()
        {
          Spacing = new Size(5, 5),
          Rows =
          {
            the_layout,
            the_layout3,
            the_layout4,
            the_layout5,
            the_layout7,
            the_layout8,
            null
          }
        };

      Content = the_layout9;
    }
    

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    private void RegisterControlEvents()
    {
      if (m_control_hook) return;
      m_color_picker.PropertyChanged += AmbientColorValueChanged;
      m_lights_button.Click += OnLightsClick;
      m_sun_button.Click += OnSunClick;
      m_skylight_on_cb.PropertyChanged += SkylightCheckedChanged;
      m_skylighting_env_override_cb.CheckedChanged += SkylightingEnvOverrideCheckChanged;
      m_sun_check.PropertyChanged += OnSunCheckedChanged;
      m_lights_layers_check.CheckedChanged += OnLightsOnLayersCheckedChanged;
      m_intensity_updown.PropertyChanged += OnIntensityChanged;

      m_control_hook = true;
    }

    private void UnRegisterControlEvents()
    {
      if (!m_control_hook) return;
      m_color_picker.PropertyChanged -= AmbientColorValueChanged;
      m_lights_button.Click -= OnLightsClick;
      m_sun_button.Click -= OnSunClick;
      m_skylight_on_cb.PropertyChanged -= SkylightCheckedChanged;
      m_skylighting_env_override_cb.CheckedChanged -= SkylightingEnvOverrideCheckChanged;
      m_sun_check.PropertyChanged -= OnSunCheckedChanged;
      m_lights_layers_check.CheckedChanged -= OnLightsOnLayersCheckedChanged;
      m_intensity_updown.PropertyChanged -= OnIntensityChanged;

      m_control_hook = false;
    }

    private void AmbientColorValueChanged(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Opened when a slider drag begins in modal mode and disposed when it ends, so every live
    /// intensity change during one drag becomes a single undo step.
    /// </summary>
    InternalRdkViewModel.NewUndoRecord m_intensity_undo;
    /// <summary>
    /// The slider reports several pseudo-properties through PropertyChanged. Value1 writes the
    /// intensity, OnBeginChange opens the undo record and OnEndChanged closes it. Value1 is skipped
    /// when null.
    /// </summary>
    private void OnIntensityChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        if (m_intensity_updown.Value1 != null) 
          ViewModel.Intensity = (double) m_intensity_updown.Value1;
      }
      //Take the custom Undo for live edit.
      if (e.PropertyName.Equals("OnBeginChange"))
      {
        if (Modality == RhRdkUiModalities.Modal)
        {
          m_intensity_undo = new InternalRdkViewModel.NewUndoRecord(global::Rhino.UI.Localization.LocalizeString("Intensity changed", 723), ViewModel);
        }
      }
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        //if live edit.
        if (Modality == RhRdkUiModalities.Modal && m_intensity_undo != null)
        {
          //close the Undo fake action.
          m_intensity_undo.Dispose();
        }
      }
    }

    private void OnLightsOnLayersCheckedChanged(object sender, EventArgs e)
    {
      // The checkbox is created with ThreeState false, which is why the nullable Checked value is
      // cast straight to bool.
      ViewModel.UseHiddenLights = (bool)m_lights_layers_check.Checked;
    }

    private void OnSunCheckedChanged(object sender, PropertyChangedEventArgs e)
    {
      // ToggleSwitch raises PropertyChanged for other properties as well; only IsOn should reach
      // the view model.
      if (e.PropertyName != "IsOn") return;
      ViewModel.SunOn = m_sun_check.IsOn;
    }

    private void SkylightingEnvOverrideCheckChanged(object sender, EventArgs e)
    {
      ViewModel.SkylightingEnvOverride = (bool)m_skylighting_env_override_cb.Checked;
      // The override choice decides whether the environment picker is shown, so visibility is
      // recomputed immediately.
      EnableDisableControls();
    }

    private void SkylightCheckedChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName != "IsOn") return;
      ViewModel.SkylightOn = m_skylight_on_cb.IsOn;
      // Turning the skylight off hides both the override checkbox and the picker, so visibility is
      // recomputed after the write.
      EnableDisableControls();
    }

    private void OnLightsClick(object sender, EventArgs e)
    {
      if (m_doc_serial_number == 0) return;
      // The dialog's light collection is copied before it is shown and restored when ShowModal
      // returns false, so cancelling undoes any edits made in the dialog.
      var the_panel = new RdkLightsModalDlg(m_doc_serial_number);
      the_panel.RestorePosition();
      // Copy for cancel.
      the_panel.CopyCollection();
      var the_result = the_panel.ShowModal(RhinoEtoApp.MainWindow);
      // Restore for cancel.
      if (!the_result)
        the_panel.RestoreCollection();
    }

    private void OnSunClick(object sender, EventArgs e)
    {
      // The snapshot is taken before the dialog opens. The dialog gets the document serial on
      // macOS, or on Windows in modal mode, and 0 otherwise. On cancel, m_sun_data is written back
      // through the view model, reverting whatever the dialog changed.
      var the_sun = ViewModel.SunReader;
      //Copy for cancel.
      CopySunData(the_sun);
      var the_doc_id = 0u;
      if (HostUtils.RunningOnOSX ||
          (HostUtils.RunningOnWindows && Modality == RhRdkUiModalities.Modal))
        the_doc_id = m_doc_serial_number;
      var the_dlg = new SunModalDlg(the_doc_id);
      the_dlg.RestorePosition();
      var the_result = the_dlg.ShowModal(RhinoEtoApp.MainWindow);
      //Restore copy data if press cancel.
      if (the_result) return;
      ViewModel.WriteSunData(m_sun_data);
    }

    private void CopySunData(Sun sun)
    {
      m_sun_data.North = sun.North;
      m_sun_data.Intensity = sun.Intensity;
      m_sun_data.SunOn = sun.Enabled;
      m_sun_data.ManualControlOn = sun.ManualControlOn;
      m_sun_data.Azimuth = sun.Azimuth;
      m_sun_data.Altitude = sun.Altitude;
      m_sun_data.DaylightSavingOn = sun.DaylightSavingOn;
      // The date is captured in local time; DateTimeUTC in SunData is not filled here.
      m_sun_data.DateTime = sun.GetDateTime(DateTimeKind.Local);
      m_sun_data.DaylightSavingMins = sun.DaylightSavingMinutes;
      m_sun_data.Longitude = sun.Longitude;
      m_sun_data.Latitude = sun.Latitude;
      m_sun_data.TimeZone = sun.TimeZone;
    }
    private void StartListeningToViewModel()
    {
      // Also hooks the environment picker and colour button to the view model, so all three stop
      // and start together.
      if (m_stop_listening_to_viewmodel_hook) return;
      ViewModel.PropertyChanged += ViewModelChanged;
      m_skylighting_env_ncc.HookViewModel();
      m_color_picker.HookListeners();
      m_stop_listening_to_viewmodel_hook = true;
    }

    private void StopListeningToViewModel()
    {
      if (!m_stop_listening_to_viewmodel_hook) return;
      ViewModel.PropertyChanged -= ViewModelChanged;
      m_skylighting_env_ncc.UnHookViewModel();
      m_color_picker.UnHookListeners();
      m_stop_listening_to_viewmodel_hook = false;
    }

    public void HookListeners()
    {
      // Does nothing while the section is hidden; the Hidden getter hooks the view model later,
      // when the section becomes visible.
      if (m_internal_hidden || m_viewmodel_hook) return;
      StartListeningToViewModel();
      RegisterControlEvents();
      ViewModel.HookListeners();
      m_viewmodel_hook = true;
    }

    public void UnHookListeners()
    {
      if (!m_viewmodel_hook) return;
      StopListeningToViewModel();
      UnRegisterControlEvents();
      ViewModel.UnHookListeners();
      m_viewmodel_hook = false;
    }

    public void DisplayData()
    {
      // The view model refreshes first so that the Set* calls read current values. Visibility is
      // computed after the skylight and override values are in place, and m_hidden is updated last
      // from the view model.
      ViewModel.DisplayData();  
      SetSunOn();
      SetSkylight();
      SetSkylightingEnvOverride();
      SetUseHiddenLights();
      SetIntensity();
      m_skylighting_env_ncc.DisplayData(false);
      EnableDisableControls();
      m_hidden = ViewModel.LightingSectionHidden;
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // The components are rebuilt here because the constructor ran before ViewModel existed,
      // which left the environment picker and colour binding unset.
      base.OnViewModelActivated(sender, e);
      ViewModel.HiddenChanged += HiddenChanged;
      InitializeComponents();
      InitializeLayout();
      //Sets the value for color button. This needs run after InitializeLayout.
      m_color_picker.SetController(this, ColorButtonRenderSettingsColor.RenderSettingsAmbient);
      m_color_picker.Invalidate();

      m_hidden = ViewModel.LightingSectionHidden;
    }

    /// <summary>
    /// The result depends on two controls. With the skylight off, the override checkbox and picker
    /// are hidden. With it on but no override, only the checkbox shows and the label becomes
    /// "Skylight (360˚ env.)". With both on, both show. Slider enabling follows
    /// ViewModel.IntensityEnabled.
    /// </summary>
    public override void EnableDisableControls()
    {
      m_skylight_on_lb.Text = global::Rhino.UI.Localization.LocalizeString("Skylight", 231);
      if (!m_skylight_on_cb.IsOn)
      {
        m_skylighting_env_override_cb.Visible = false;
        m_skylighting_env_ncc.Visible = false;
      }
      else
      {
        if (m_skylighting_env_override_cb.Checked == false)
        {
          m_skylighting_env_override_cb.Visible = true;
          m_skylighting_env_ncc.Visible = false;
          m_skylight_on_lb.Text = global::Rhino.UI.Localization.LocalizeString("Skylight (360˚ env.)", 232);
        }
        else
        {
          m_skylighting_env_override_cb.Visible = true;
          m_skylighting_env_ncc.Visible = true;
        }
      }
      m_intensity_updown.Enabled = ViewModel.IntensityEnabled;
    }
    /// <summary>
    /// Each Set* method detaches the control handlers while writing, so a value pushed from the
    /// view model does not fire a handler that writes the same value back.
    /// </summary>
    public void SetSunOn()
    {
      UnRegisterControlEvents();
      m_sun_check.IsOn = ViewModel.SunOn;
      RegisterControlEvents();
    }

    public void SetSkylight()
    {
      UnRegisterControlEvents();
      m_skylight_on_cb.IsOn = ViewModel.SkylightOn;
      // Visibility depends on the skylight toggle, so it is recomputed before the handlers return.
      EnableDisableControls();
      RegisterControlEvents();
    }

    public void SetSkylightingEnvOverride()
    {
      UnRegisterControlEvents();
      m_skylighting_env_override_cb.Checked = ViewModel.SkylightingEnvOverride;
      RegisterControlEvents();
    }

    public void SetUseHiddenLights()
    {
      UnRegisterControlEvents();
      m_lights_layers_check.Checked = ViewModel.UseHiddenLights;
      RegisterControlEvents();
    }

    public void SetIntensity()
    {
      UnRegisterControlEvents();
      m_intensity_updown.Value1 = ViewModel.Intensity;
      RegisterControlEvents();
    }
    private void HiddenChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only caches the flag; the Hidden getter acts on it the next time it is read.
      m_hidden = ViewModel.LightingSectionHidden;
    }
    private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      // Routes each view model property name to the one setter that refreshes the matching
      // control; other property names are ignored.
      if (e.PropertyName.Equals("SunOn"))
        SetSunOn();
      else if (e.PropertyName.Equals("SkylightOn"))
        SetSkylight();
      else if (e.PropertyName.Equals("SkylightingEnvOverride"))
        SetSkylightingEnvOverride();
      else if (e.PropertyName.Equals("UseHiddenLights"))
        SetUseHiddenLights();
      else if (e.PropertyName.Equals("Intensity"))
        SetIntensity();
      else if (e.PropertyName.Equals("IntensityEnabled"))
          EnableDisableControls();
    }

  }

  /// <summary>
  /// A plain field bag holding one sun snapshot, filled by CopySunData and passed whole to
  /// ViewModel.WriteSunData.
  /// </summary>
  public class SunData
  {
    public double North;
    public double Intensity;
    public bool SunOn;
    public bool ManualControlOn;
    public double Azimuth;
    public double Altitude;
    public double Longitude;
    public double Latitude;
    public double TimeZone;
    /// <summary>
    /// An alias that reads and writes the same TimeZone field, so both spellings always agree.
    /// </summary>
    public double Timezone { get => TimeZone; set => TimeZone = value; }
    public DateTime DateTime;
    public DateTime DateTimeUTC;
    public bool DaylightSavingOn;
    public int DaylightSavingMins;
  }
}
