/*
 * Builds the sun Position panel, where azimuth and altitude can each be set with a numeric field
 * or a dial. The section is hidden unless both SunOn and ManualControlOn are true, using flags
 * cached from ViewModelChanged rather than read from the model. Edits from fields and dials write
 * to SunViewModel, wrapped in undo records when UseUndo is set. Model notifications write back to
 * both controls with the handlers briefly detached. Otherwise the handlers stay attached from
 * construction on.
 */
using System;
using Rhino;
using RDK.Controls;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Drawing;


namespace RDK.Sun
{

  [System.Runtime.InteropServices.Guid("32BB6935-0762-4022-AE7B-0AA75B8C4B80")]
  public class SunPositionSection : Section
  {
    #region controls
    private Rhino.UI.Controls.NumericUpDownWithUnitParsing m_edit_azimuth;
    private Rhino.UI.Controls.NumericUpDownWithUnitParsing m_edit_altitude;
    private Eto.Forms.Label m_static_azimuth;
    private Eto.Forms.Label m_static_altitude;
    private AzimuthDial m_dial_azimuth;
    private AltitudeDial m_dial_altitude;
    #endregion

    /// <summary>
    /// Both start false, so the section reports Hidden and its controls start disabled until the
    /// model reports otherwise.
    /// </summary>
    bool m_sun_on;
    bool m_manual_control_on;


    #region layout
    /// <summary>
    /// InitializeComponents sets m_table_padding to 0, so this equals the content height alone.
    /// </summary>
    public override int SectionHeight
    {
      get
      {
        return base.Content.Height + 2 * m_table_padding;
      }
    }

    /// <summary>
    /// Hidden if either flag is false. For example, sun on with manual control off gives !true ||
    /// !false, which is true, so the section is hidden.
    /// </summary>
    public override bool Hidden
    {
      get
      {
        return (!this.m_sun_on || !m_manual_control_on);
      }
    }

    public override Guid ViewModelId
    {
      get
      {
        return typeof(SunViewModel).GUID;
      }
    }

    public override LocalizeStringPair Caption => new LocalizeStringPair("Position", Localization.LocalizeString("Position", 218));

    private void InitializeComponents()
    {
      m_table_padding = 0;

      // Azimuth takes 0–360° and altitude -90–90°, both at one decimal with no stepper, matching
      // the readouts in SunOptionsSection.
      m_edit_azimuth = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(display_units: true)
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
        EscKeyDeletesValue = false,
        Width = 80,
        TextAlignment = Eto.Forms.TextAlignment.Left
      };

      m_edit_altitude = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(display_units: true)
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
        EscKeyDeletesValue = false,
        Width = 80,
        TextAlignment = Eto.Forms.TextAlignment.Left
      };

      m_static_azimuth = new Eto.Forms.Label
      {
        Text = Localization.LocalizeString("Azimuth", 794),
        VerticalAlignment = Eto.Forms.VerticalAlignment.Center
      };
      m_static_altitude = new Eto.Forms.Label
      {
        Text = Localization.LocalizeString("Altitude", 795),
        VerticalAlignment = Eto.Forms.VerticalAlignment.Center
      };

      m_dial_azimuth = new AzimuthDial
      {
        Size = new Size(85, 85)
      };

      m_dial_altitude = new AltitudeDial
      {
        Size = new Size(85, 85)
      };

      // Runs while m_manual_control_on is still false, so every field and dial starts disabled.
      DisableEnableControls();
    }

    private void InitializeLayout()
    {
      var spacing = Spacing();

      Eto.Forms.TableLayout TL_Fields = new Eto.Forms.TableLayout
      {
        Spacing = spacing
      };

      #region Layout Funcs.
      // Each row is label, input, dial and a trailing null cell for spare width. The input sits
      // between two null spring rows, centring it beside the 85-pixel dial.
      void AddField(Eto.Forms.Label label, Eto.Forms.Control input, Eto.Forms.Control dial)
      {
        var layout = new Eto.Forms.TableLayout
        {
          Rows =
          {
            null,
            input,
            null
          }
        };

        TL_Fields.Rows.Add(
          new Eto.Forms.TableRow(
            label,
            layout,
            dial,
            null));
      }
      #endregion

      AddField(m_static_azimuth, m_edit_azimuth, m_dial_azimuth);
      AddField(m_static_altitude, m_edit_altitude, m_dial_altitude);

      // The null row springs to take extra height, pinning the fields to the top with 2 pixels
      // above and 10 below.
      Content = new Eto.Forms.TableLayout
      {
        Padding = new Eto.Drawing.Padding(0, 2, 0, 10),
        Rows =
        {
          TL_Fields,
          null /* spring */
        }
      };
    }
    #endregion



    /// <summary>
    /// Handlers are attached here rather than on load. OnLoadComplete and OnUnLoad do nothing, so
    /// only ViewModelChanged ever detaches them, and only briefly.
    /// </summary>
    public SunPositionSection()
    {
      InitializeComponents();
      InitializeLayout();

      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;

      RegisterControlEvents();
    }


    /// <summary>
    /// Subscribing before DisplayData lets any notifications it raises fill the cached flags and
    /// the controls through ViewModelChanged.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);

      ViewModel.PropertyChanged += ViewModelChanged;
      ViewModel.DisplayData();
    }

    private bool m_hook;

    /// <summary>
    /// m_hook makes this a no-op when already attached, so ViewModelChanged's detach and reattach
    /// pairs cannot double-subscribe.
    /// </summary>
    private void RegisterControlEvents()
    {
      if (!m_hook)
      {
        m_dial_altitude.AngleChanged += Dial_AltitudeChanged;
        m_dial_azimuth.AngleChanged += Dial_AzimuthChanged;
        m_edit_azimuth.ValueChanged += Edit_AzimuthChanged;
        m_edit_altitude.ValueChanged += Edit_AltitudeChanged;

        m_hook = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_hook)
      {
        m_dial_altitude.AngleChanged -= Dial_AltitudeChanged;
        m_dial_azimuth.AngleChanged -= Dial_AzimuthChanged;
        m_edit_azimuth.ValueChanged -= Edit_AzimuthChanged;
        m_edit_altitude.ValueChanged -= Edit_AltitudeChanged;

        m_hook = false;
      }
    }

    /// <summary>
    /// Each committed field value gets its own undo record when UseUndo is set; with UseUndo off,
    /// using a null resource does nothing.
    /// </summary>
    private void Edit_AzimuthChanged(object sender, EventArgs e)
    {
      using (ViewModel.UseUndo ? new InternalRdkViewModel.NewUndoRecord("Set sun azimuth", ViewModel) : null)
      {
        ViewModel.Azimuth = m_edit_azimuth.Value;
      }
    }

    private void Edit_AltitudeChanged(object sender, EventArgs e)
    {
      using (ViewModel.UseUndo ? new InternalRdkViewModel.NewUndoRecord("Set sun altitude", ViewModel) : null)
      {
        ViewModel.Altitude = m_edit_altitude.Value;
      }
    }

    private InternalRdkViewModel.NewUndoRecord m_azimuth_undo;
    private InternalRdkViewModel.NewUndoRecord m_altitude_undo;

    /// <summary>
    /// Only DialControl events write Azimuth. OnBeginChange opens m_azimuth_undo and OnEndChange
    /// disposes it, so a whole drag falls inside one record. Returns at once while no view model is
    /// attached.
    /// </summary>
    private void Dial_AzimuthChanged(object sender, AngleChangedEvent e)
    {
      if (ViewModel == null)
        return;

      if (e.Type == AngleChangedType.DialControl)
      {
        ViewModel.Azimuth = m_dial_azimuth.Angle;
      }

      if (e.Type == AngleChangedType.OnBeginChange)
      {
        if (ViewModel.UseUndo)
          m_azimuth_undo = new InternalRdkViewModel.NewUndoRecord("Set sun azimuth", ViewModel);
      }

      if (e.Type == AngleChangedType.OnEndChange)
      {
        if (m_azimuth_undo != null)
          m_azimuth_undo.Dispose();
      }
    }

    /// <summary>
    /// Same begin, change and end pattern as the azimuth dial, writing Altitude and using
    /// m_altitude_undo.
    /// </summary>
    private void Dial_AltitudeChanged(object sender, AngleChangedEvent e)
    {
      if (ViewModel == null)
        return;

      if (e.Type == AngleChangedType.DialControl)
      {
        ViewModel.Altitude = m_dial_altitude.Angle;
      }

      if (e.Type == AngleChangedType.OnBeginChange)
      {
        if (ViewModel.UseUndo)
          m_altitude_undo = new InternalRdkViewModel.NewUndoRecord("Set sun altitude", ViewModel);
      }

      if (e.Type == AngleChangedType.OnEndChange)
      {
        if (m_altitude_undo != null)
          m_altitude_undo.Dispose();
      }
    }

    /// <summary>
    /// SunOn only updates the cached flag, which Hidden reads when queried. Enable state is
    /// refreshed only when ManualControlOn changes.
    /// </summary>
    private void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName.CompareTo("SunOn") == 0)
      {
        m_sun_on = ViewModel.SunOn;
      }

      if (e.PropertyName.CompareTo("ManualControlOn") == 0)
      {
        m_manual_control_on = ViewModel.ManualControlOn;
        DisableEnableControls();
      }

      if (e.PropertyName.CompareTo("Azimuth") == 0)
      {
        // Detaching first keeps the dial and field assignments from running their handlers, which
        // would write Azimuth back and could open extra undo records.
        UnRegisterControlEvents();
        m_dial_azimuth.Angle = (float)ViewModel.Azimuth;
        m_edit_azimuth.Value = ViewModel.Azimuth;
        RegisterControlEvents();
      }

      if (e.PropertyName.CompareTo("Altitude") == 0)
      {
        UnRegisterControlEvents();
        m_dial_altitude.Angle = (float)ViewModel.Altitude;
        // The azimuth dial is also handed the new altitude through AltitudeAngle, so it tracks
        // both angles.
        m_dial_azimuth.AltitudeAngle = m_dial_altitude.Angle;
        m_edit_altitude.Value = ViewModel.Altitude;
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Manual control on enables the labels, fields and both dials and sets ManualControl on the
    /// dials; off clears all of these. SunOn is not consulted here.
    /// </summary>
    private void DisableEnableControls()
    {
      if (m_manual_control_on)
      {
        m_static_azimuth.Enabled = true;
        m_static_altitude.Enabled = true;
        m_edit_azimuth.Enabled = true;
        m_edit_altitude.Enabled = true;
        m_dial_azimuth.Enabled = true;
        m_dial_altitude.Enabled = true;
        m_dial_azimuth.ManualControl = true;
        m_dial_altitude.ManualControl = true;
      }
      else
      {
        m_static_azimuth.Enabled = false;
        m_static_altitude.Enabled = false;
        m_edit_azimuth.Enabled = false;
        m_edit_altitude.Enabled = false;
        m_dial_azimuth.Enabled = false;
        m_dial_altitude.Enabled = false;
        m_dial_azimuth.ManualControl = false;
        m_dial_altitude.ManualControl = false;
      }
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }
  }
}
