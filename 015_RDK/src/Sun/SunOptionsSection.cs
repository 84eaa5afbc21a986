/*
 * Builds the sun Options panel: a manual-control check box, a north dial paired with a numeric
 * north field, disabled azimuth and altitude readouts bound one way, and an intensity slider from
 * 0 to 5. Values flow from SunViewModel into the controls through bindings and ViewModelChanged.
 * User edits flow back through handlers that RegisterControlEvents attaches on load and
 * UnRegisterControlEvents detaches on unload, and m_hook keeps them attached at most once.
 * EnableDisableControls greys out the controls when the sun is off or the renderer lacks sun
 * support. It also rebuilds the layout, dropping the readouts while manual control is on.
 */
using System;
using System.Linq.Expressions;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.RhinoLayout;


namespace RDK.Sun
{

  [System.Runtime.InteropServices.Guid("45C51524-99C5-433F-9DC9-25D471A3D8C6")]
  public class SunOptionsSection : Section
  {
    #region controls
    private CheckBox m_check_manual_control;
    private Label m_static_north;
    private NumericUpDownWithUnitParsing m_edit_north;
    private NorthDial m_north;
    private Rhino.UI.Controls.Slider m_edit_intensity;
    private Label m_static_azimuth;
    private Label m_static_altitude;
    private Label m_static_intensity;
    private NumericUpDownWithUnitParsing m_edit_azimuth;
    private NumericUpDownWithUnitParsing m_edit_altitude;
    private Panel m_panel;
    #endregion

    #region layout
    public override LocalizeStringPair Caption => new LocalizeStringPair("Options", Localization.LocalizeString("Options", 217));

    /// <summary>
    /// BuildFields swaps the content, so this height follows whichever layout is showing, plus
    /// m_table_padding above and below.
    /// </summary>
    public override int SectionHeight => base.Content.Height + 2 * m_table_padding;

    /// <summary>
    /// Null until the first BuildFields call, so that first call always builds. After that it
    /// records which layout is showing, and a repeated call with the same flag returns early
    /// without rebuilding.
    /// </summary>
    private bool? m_showing_readouts;

    /// <summary>
    /// Rebuilds m_panel's content from the control instances made in InitializeComponents, so they
    /// must exist before the first call. With show_readouts false, the azimuth and altitude rows
    /// are left out. Called with true from InitializeLayout, then from EnableDisableControls with
    /// the inverse of ManualControlOn.
    /// </summary>
    private void BuildFields(bool show_readouts)
    {
      if (m_showing_readouts == show_readouts)
        return;

      m_showing_readouts = show_readouts;

      var spacing = Spacing();

      TableLayout TL_Fields = new TableLayout
      {
        Spacing = spacing
      };

      #region Layout Funcs.
      // The true argument makes the input's cell scale horizontally, so inputs take the spare
      // width and labels keep their natural size.
      void AddField(Control label, Control input)
      {
        TL_Fields.Rows.Add(
          new TableRow(
            label,
            new TableCell(input, true)));
      }

      #endregion

      // The null rows above and below m_edit_north act as springs, centring the field vertically
      // beside the 85-pixel dial. The trailing null column absorbs leftover width.
      AddField(m_static_north,
        new TableLayout
        {
          Spacing = spacing,
          Rows =
          {
            new TableRow(
              new TableLayout
              {
                Rows =
                {
                  null,
                  m_edit_north,
                  null
                }
              },
              m_north,
              null)
          }
        }
      );

      if (show_readouts)
      {
        AddField(m_static_azimuth, new TableLayout { Rows = { new TableRow(m_edit_azimuth, null) } });
        AddField(m_static_altitude, new TableLayout { Rows = { new TableRow(m_edit_altitude, null) } });
      }

      // The 8-pixel top padding shifts the intensity label down relative to the slider in the same
      // row.
      var TL_Slider = new TableLayout
      {
        Padding = new Padding(0, 8, 0, 0),
        Rows =
        {
          m_static_intensity
        }
      };
      AddField(TL_Slider, m_edit_intensity);

      // Replacing Content discards the previous table but reuses the same controls, so a rebuild
      // keeps their values and subscriptions.
      m_panel.Content =
        new TableLayout
        {
          Spacing = spacing,
          Rows =
          {
            m_check_manual_control,
            TL_Fields,
          }
        };
    }

    #endregion

    /// <summary>
    /// True while the control handlers are attached; it makes Register and UnRegister safe to call
    /// repeatedly.
    /// </summary>
    private bool m_hook;
    /// <summary>
    /// Each record is opened by a begin-change notification and disposed by the matching
    /// end-change. Every value set during one slider or dial drag therefore falls inside a single
    /// undo record.
    /// </summary>
    private InternalRdkViewModel.NewUndoRecord m_intensity_undo;
    private InternalRdkViewModel.NewUndoRecord m_north_undo;

    /// <summary>
    /// InitializeLayout places controls, so InitializeComponents must run first. Control handlers
    /// are attached only on LoadComplete, not here.
    /// </summary>
    public SunOptionsSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// This is the Guid attribute of SunViewModel, the same id SunViewModelFactory matches when
    /// creating the model.
    /// </summary>
    public override Guid ViewModelId
    {
      get
      {
        return typeof(SunViewModel).GUID;
      }
    }

    private void InitializeComponents()
    {
      m_check_manual_control = new CheckBox
      {
        ID = nameof(m_check_manual_control),
        Text = Localization.LocalizeString("Manual control", 947)
      };

      m_static_north = new Label
      {
        Text = Localization.LocalizeString("North", 2185),
        VerticalAlignment = VerticalAlignment.Center
      };
      m_north = new NorthDial()
      {
        Font = Eto.Drawing.SystemFonts.Default(),
        ReserveLabelSpaceOnBothSides = true,
        Size = new Size(85, 85)
      };

      // North takes 0–360° at one decimal place. The stepper is hidden, so values come from
      // typing.
      m_edit_north = new NumericUpDownWithUnitParsing(display_units: true)
      {
        AlternateText = Localization.LocalizeString("Varies", 354),
        HideAlternateTextWhenValueChanges = true,
        MinValue = 0.0,
        MaxValue = 360.0,
        DecimalPlaces = 1,
        MaximumDecimalPlaces = 1,
        Increment = 1.0,
        ShowStepper = false,
        Suffix = "°",
        EscKeyDeletesValue = false,
        Width = 80,
        TextAlignment = TextAlignment.Left
      };

      // A single-thumb slider (MultipleValues false) from 0 to 5 with two decimals. Its Value1 and
      // begin/end-change notifications all arrive through PropertyChanged and are sorted by name
      // in OnIntensityChanged.
      m_edit_intensity = new Rhino.UI.Controls.Slider("SunOptionsIntensitySlider", null, false);
      {
        m_edit_intensity.SetMinMax(0, 5);
        m_edit_intensity.Decimals = 2;
        m_static_intensity = new Label
        {
          Text = Localization.LocalizeString("Intensity", 427),
          VerticalAlignment = VerticalAlignment.Center
        };
        m_edit_intensity.MultipleValues = false;
        m_edit_intensity.AllowValuesToCross = false;
        m_edit_intensity.AllowValuesToCrossRange = true;
        m_edit_intensity.AllowValuesToCrossMinRange = false;
        m_edit_intensity.DrawArrows = true;
      }

      // Created disabled, and EnableDisableControls never enables these two fields, only their
      // labels. On this panel they only show values bound one way from the view model.
      m_edit_azimuth = new NumericUpDownWithUnitParsing(display_units: true)
      {
        AlternateText = Localization.LocalizeString("Varies", 354),
        HideAlternateTextWhenValueChanges = true,
        MinValue = 0.0,
        MaxValue = 360.0,
        DecimalPlaces = 1,
        MaximumDecimalPlaces = 1,
        Increment = 1.0,
        Suffix = "°",
        ShowStepper = false,
        Enabled = false,
        EscKeyDeletesValue = false,
        Width = 80,
        TextAlignment = TextAlignment.Left
      };

      // Altitude spans -90 to 90°, so negative values below the horizon are accepted.
      m_edit_altitude = new NumericUpDownWithUnitParsing(display_units: true)
      {
        AlternateText = Localization.LocalizeString("Varies", 354),
        HideAlternateTextWhenValueChanges = true,
        MinValue = -90.0,
        MaxValue = 90.0,
        DecimalPlaces = 1,
        MaximumDecimalPlaces = 1,
        Increment = 1.0,
        Suffix = "°",
        ShowStepper = false,
        Enabled = false,
        EscKeyDeletesValue = false,
        Width = 80,
        TextAlignment = TextAlignment.Left
      };

      m_static_azimuth = new Label
      {
        Text = Localization.LocalizeString("Azimuth", 794),
        VerticalAlignment = VerticalAlignment.Center
      };
      m_static_altitude = new Label
      {
        Text = Localization.LocalizeString("Altitude", 795),
        VerticalAlignment = VerticalAlignment.Center
      };
    }

    /// <summary>
    /// The PropertyChanged subscription is made before DisplayData, so any notifications
    /// DisplayData raises already reach ViewModelChanged. EnableDisableControls then applies the
    /// current sun and manual-control state.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);

      // OneWay means ticking the box does not write ManualControlOn back; only the model's value
      // sets the check state.
      m_check_manual_control.Bind(m => m.Checked, ViewModel, m => m.ManualControlOn, DualBindingMode.OneWay);

      m_edit_azimuth.ValueBinding.BindDataContext<SunViewModel>(m => m.Azimuth, DualBindingMode.OneWay);
      m_edit_altitude.ValueBinding.BindDataContext<SunViewModel>(m => m.Altitude, DualBindingMode.OneWay);

      ViewModel.PropertyChanged += ViewModelChanged;
      ViewModel.DisplayData();
      EnableDisableControls();
    }

    /// <summary>
    /// SunOn and ManualControlOn both refresh enable state and layout, and SunIntensity moves the
    /// slider thumb.
    /// </summary>
    private void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName.CompareTo("SunOn") == 0)
      {
        EnableDisableControls();
        return;
      }

      if (e.PropertyName.CompareTo("SunIntensity") == 0)
      {
        m_edit_intensity.Value1 = ViewModel.SunIntensity;
        return;
      }

      if (e.PropertyName.CompareTo("ManualControlOn") == 0)
      {
        EnableDisableControls();
        return;
      }

      // Handlers are detached while the dial and field are set. Otherwise those assignments would
      // run OnNorthAngleChanged or OnEditNorthValueChanged and write North back, possibly opening
      // an undo record.
      if (e.PropertyName.CompareTo("North") == 0)
      {
        UnRegisterControlEvents();
        m_north.Angle = ViewModel.North;
        m_edit_north.Value = ViewModel.North;
        RegisterControlEvents();
      }
    }

    private void InitializeLayout()
    {
      m_panel = new Panel();
      // Starts with the readouts shown; a later EnableDisableControls drops them if manual control
      // turns out to be on.
      BuildFields(show_readouts: true);

      // The null row springs to take any extra height, keeping m_panel at the top with 2 pixels
      // above and 10 below.
      TableLayout layout = new TableLayout
      {
        Padding = new Padding(0, 2, 0, 10),
        Rows =
        {
          { m_panel },
          null /* spring */
        }
      };

      this.Content = layout;
    }

    /// <summary>
    /// Handlers live only while the section is loaded; OnUnLoad detaches them again.
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
      if (!m_hook)
      {

        // Add our event handlers.
        m_edit_intensity.PropertyChanged += OnIntensityChanged;
        m_north.AngleChanged += OnNorthAngleChanged;
        m_edit_north.ValueChanged += OnEditNorthValueChanged;

        m_hook = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_hook)
      {
        // Remove our event handlers.
        m_edit_intensity.PropertyChanged -= OnIntensityChanged;
        m_north.AngleChanged -= OnNorthAngleChanged;
        m_edit_north.ValueChanged -= OnEditNorthValueChanged;

        m_hook = false;
      }
    }

    private void OnEditNorthValueChanged(object sender, EventArgs e)
    {
      // When UseUndo is set, each committed north value gets its own record, disposed as the using
      // block ends right after North is set. When UseUndo is off, using a null resource does
      // nothing.
      using (ViewModel.UseUndo ? new InternalRdkViewModel.NewUndoRecord("Set sun north", ViewModel) : null)
      {
        ViewModel.North = m_edit_north.Value;
      }
    }

    /// <summary>
    /// Value1 carries the new intensity and is skipped when null. OnBeginChange opens
    /// m_intensity_undo only when UseUndo is set, and OnEndChanged disposes it if one exists.
    /// </summary>
    private void OnIntensityChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        if (m_edit_intensity.Value1.HasValue)
        {
          ViewModel.SunIntensity = m_edit_intensity.Value1.Value;
        }
      }

      if (e.PropertyName.Equals("OnBeginChange"))
      {
        if (ViewModel.UseUndo)
          m_intensity_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Set sun intensity", 1945), ViewModel);
      }

      if (e.PropertyName.Equals("OnEndChanged"))
      {
        m_intensity_undo?.Dispose();
      }
    }

    /// <summary>
    /// Only DialControl events write North. OnBeginChange and OnEndChange bracket those writes with
    /// m_north_undo, following the same pattern as the slider. Returns at once while no view model
    /// is attached.
    /// </summary>
    private void OnNorthAngleChanged(object sender, AngleChangedEvent e)
    {
      if (ViewModel == null)
        return;

      if (e.Type == AngleChangedType.DialControl)
      {
        ViewModel.North = m_north.Angle;
      }

      if (e.Type == AngleChangedType.OnBeginChange)
      {
        if (ViewModel.UseUndo)
          m_north_undo = new InternalRdkViewModel.NewUndoRecord("Set sun north", ViewModel);
      }

      if (e.Type == AngleChangedType.OnEndChange)
      {
        if (m_north_undo != null)
          m_north_undo.Dispose();
      }
    }

    /// <summary>
    /// Runs the same scripted command as the save header button in SunButtonHandler.
    /// </summary>
    private void OnSaveClick(object sender, EventArgs e)
    {
      // Sun _Options Save _Browse _Enter
      RhinoApp.RunScript("-_Sun _Options _Save _Browse _Enter", true);
    }

    /// <summary>
    /// Runs the same scripted command as the import header button in SunButtonHandler.
    /// </summary>
    private void OnLoadClick(object sender, EventArgs e)
    {
      // Sun _Options Import _Browse _Enter
      RhinoApp.RunScript("-_Sun _Options _Import _Browse _Enter", true);
    }

    /// <summary>
    /// Controls are enabled only when SunOn is true and the renderer supports the sun feature; for
    /// example, sun on but no renderer support disables them all. The final rebuild hides the
    /// readouts while manual control is on, which is when SunPositionSection shows editable azimuth
    /// and altitude.
    /// </summary>
    public override void EnableDisableControls()
    {
      bool enable_all = ViewModel.SunOn && MasterEnabled();

      m_check_manual_control.Enabled = enable_all;
      m_static_north.Enabled = enable_all;
      m_edit_north.Enabled = enable_all;
      m_static_intensity.Enabled = enable_all;
      m_edit_intensity.Enabled = enable_all;
      m_north.Enabled = enable_all;

      m_static_azimuth.Enabled = enable_all;
      m_static_altitude.Enabled = enable_all;

      BuildFields(!ViewModel.ManualControlOn);
    }

    /// <summary>
    /// Asks Rhino whether the current render plug-in reports support for the sun feature.
    /// </summary>
    private bool MasterEnabled()
    {
      return Rhino.PlugIns.RenderPlugIn.CurrentRendererSupportsFeature(Rhino.PlugIns.RenderPlugIn.RenderFeature.Sun);
    }
  }
}
