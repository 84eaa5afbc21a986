/*
 * Shows a modal dialog that edits the settings of a sun animation in one of two layouts: a single
 * day stepped by minutes, or a range of dates at one time of day stepped by days. The constructor
 * builds the controls and then lays them out for the chosen UiType. Once the dialog has loaded,
 * handlers are attached and DisplayData copies the AnimationProperties values and the
 * AnimationToolsPathAnimation lists into the controls. OK writes everything back into those two
 * shared objects and closes with true. Cancel closes with false and leaves them untouched. The
 * Set... button opens SunLocationDlg to pick a latitude and longitude.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.DocObjects;

namespace RDK.AnimationTools
{
  /// <summary>
  /// Dialog&lt;bool&gt; whose result is true only when OK was pressed and the edited values were
  /// written back.
  /// </summary>
  class AnimationToolsSunAnimationDlg : Dialog<bool>
  {
    /// <summary>
    /// Chooses which date and time fields are laid out, shown and saved; the code only compares it
    /// for equality and does not use the numeric values.
    /// </summary>
    public enum UiType
    {
      Day = 100,
      Season = 101
    }
    /// <summary>
    /// Shared with the caller and kept by reference: DisplayData reads it and OnOkClick overwrites
    /// it field by field, so the caller sees the edits without any return value.
    /// </summary>
    AnimationProperties m_animation_properties;
    /// <summary>
    /// Supplies the file type, capture method and viewport choices, and stores the index selected
    /// in each.
    /// </summary>
    AnimationToolsPathAnimation m_settings;
    DropDown m_files, m_captures, m_viewports;
    NumericStepper m_latitude, m_longitude, m_north;
    NumericStepper m_minutes_between_frames;
    NumericStepper m_days_between_frames;
    DateTimePicker m_start_time, m_end_time;
    DateTimePicker m_date;
    DateTimePicker m_start_date, m_end_date;
    DateTimePicker m_time;
    TextBox m_name;

    Button m_set_lat_long;

    private UiType m_type;
    public AnimationToolsSunAnimationDlg(AnimationToolsPathAnimation settings, AnimationProperties ap, UiType type)
    {
      WindowState = WindowState.Normal;
      m_animation_properties = ap;
      m_settings = settings;
      m_type = type;

      if (UiType.Day == m_type)
        Title = Localization.LocalizeString("One Day Sun Animation", 894);
      else
        Title = Localization.LocalizeString("Seasonal Sun Animation", 895);

      Resizable = false;
      this.UseRhinoStyle();
      // Default result, so closing the window any way other than OK reports false.
      Result = false;

      // The controls must exist before InitializeLayout places them into rows.
      InitializeControls();
      InitializeLayout();
      // Handlers are attached and data is filled only after load, and detached on unload, so the
      // click handlers run only while the dialog is shown.
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    private void InitializeControls()
    {
      DefaultButton = new Button { Text = Localization.LocalizeString("OK", 101) };
      AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 173) };
      m_set_lat_long = new Button { Text = Localization.LocalizeString("Set...", 219) };
      m_name = new TextBox{ Text = "", Width = 160 };

      m_files = new DropDown { Width = 160 };
      m_captures = new DropDown { Width = 160 };
      m_viewports = new DropDown { Width = 160 };

      // Ranges are degrees: latitude ±90, longitude ±180, and a north angle from 0 to 360,
      // matching the labels and the bounds SunLocationDlg checks.
      m_latitude = new NumericStepper { MinValue = -90, MaxValue = 90, DecimalPlaces = 2, Increment = 1, Width = 160 };
      m_longitude = new NumericStepper { MinValue = -180, MaxValue = 180, DecimalPlaces = 2, Increment = 1, Width = 160 };
      m_north = new NumericStepper { MinValue = 0, MaxValue = 360, DecimalPlaces = 2, Increment = 1, Width = 160 };

      // Whole numbers only; OnOkClick casts these values to int for the frame step.
      m_minutes_between_frames = new NumericStepper { DecimalPlaces = 0, Increment = 1, Width = 160 };
      m_days_between_frames = new NumericStepper { DecimalPlaces = 0, Increment = 1, Width = 160 };

      m_start_time = new DateTimePicker { Mode = DateTimePickerMode.Time, Width = 160 };
      m_end_time = new DateTimePicker { Mode = DateTimePickerMode.Time, Width = 160 };
      m_date = new DateTimePicker { Mode = DateTimePickerMode.Date, Width = 160 };
      m_start_date = new DateTimePicker { Mode = DateTimePickerMode.Date, Width = 160 };
      m_end_date = new DateTimePicker { Mode = DateTimePickerMode.Date, Width = 160 };
      m_time = new DateTimePicker { Mode = DateTimePickerMode.Time, Width = 160 };
    }

    private void InitializeLayout()
    {
      var spacing = RhinoLayout.Spacing();
      var fields = new TableLayout { Spacing = spacing };

      // Adds one row with the label on the left, a width-scaling empty cell that takes the spare
      // width, and the input last, so all inputs line up in one column.
      void AddField(string text, Control input)
      {
        fields.Rows.Add(new TableRow(new Label { Text = text, VerticalAlignment = VerticalAlignment.Center }, new TableCell(null, true), input));
      }

      AddField(Localization.LocalizeString("Latitude (-90 to 90)", 896), m_latitude);
      AddField(Localization.LocalizeString("Longitude (-180 to 180)", 897), m_longitude);
      AddField(Localization.LocalizeString("Location", 2268), m_set_lat_long);
      AddField(Localization.LocalizeString("North angle (clockwise from Y-axis)", 898), m_north);

      // Only the fields for the chosen mode are added; the other mode's pickers and stepper are
      // created but never placed.
      if (UiType.Season == m_type)
      {
        AddField(Localization.LocalizeString("Start date", 899), m_start_date);
        AddField(Localization.LocalizeString("End date", 900), m_end_date);
        AddField(Localization.LocalizeString("Time", 901), m_time);
        AddField(Localization.LocalizeString("Days between frames", 902), m_days_between_frames);
      }
      else
      {
        AddField(Localization.LocalizeString("Date", 903), m_date);
        AddField(Localization.LocalizeString("Start time", 904), m_start_time);
        AddField(Localization.LocalizeString("End time", 905), m_end_time);
        AddField(Localization.LocalizeString("Minutes between frames", 999), m_minutes_between_frames);
      }

      AddField(Localization.LocalizeString("File types", 1037), m_files);
      AddField(Localization.LocalizeString("Capture method", 1038), m_captures);
      AddField(Localization.LocalizeString("Viewport", 1039), m_viewports);
      AddField(Localization.LocalizeString("Animation name", 1040), m_name);

      // On macOS Cancel comes before OK; elsewhere OK comes first.
      var buttons = HostUtils.RunningOnOSX
        ? new TableRow(null, AbortButton, DefaultButton)
        : new TableRow(null, DefaultButton, AbortButton);

      // The vertical gap is doubled between the field table and the button row.
      Content = new TableLayout
      {
        Padding = RhinoLayout.Padding(),
        Spacing = new Size(spacing.Width, spacing.Height * 2),
        Rows = { fields,
        new TableLayout(buttons) { Spacing = spacing }
        }
      };
    }

    /// <summary>
    /// Fills the controls for the current mode. The stored year, month, day, hour and minute must
    /// form a valid DateTime, or the constructor throws ArgumentOutOfRangeException.
    /// </summary>
    private void DisplayData()
    {
      m_name.Text = m_animation_properties.AnimationName;
      m_latitude.Value = m_animation_properties.Latitude;
      m_longitude.Value = m_animation_properties.Longitude;
      m_north.Value = m_animation_properties.NorthAngle;

      if (UiType.Season == m_type)
      {
        // The one time picker shows the start time of day. Its date part is the start date, but
        // only the time is read back on save.
        m_time.Value = new DateTime(
          m_animation_properties.StartYear,
          m_animation_properties.StartMonth,
          m_animation_properties.StartDay,
          m_animation_properties.StartHour,
          m_animation_properties.StartMinutes,
          m_animation_properties.StartSeconds);

        m_start_date.Value = new DateTime(
          m_animation_properties.StartYear,
          m_animation_properties.StartMonth,
          m_animation_properties.StartDay,
          0, 0, 0);

        m_end_date.Value = new DateTime(
          m_animation_properties.EndYear,
          m_animation_properties.EndMonth,
          m_animation_properties.EndDay,
          0, 0, 0);

        m_days_between_frames.Value = m_animation_properties.DaysBetweenFrames;
      }
      else
      {
        m_date.Value = new DateTime(
          m_animation_properties.StartYear,
          m_animation_properties.StartMonth,
          m_animation_properties.StartDay);

        // The one-day pickers drop seconds: StartHour 9 and StartMinutes 30 show as 09:30:00
        // whatever StartSeconds holds.
        m_start_time.Value = new DateTime(
          m_animation_properties.StartYear,
          m_animation_properties.StartMonth,
          m_animation_properties.StartDay,
          m_animation_properties.StartHour,
          m_animation_properties.StartMinutes, 0);

        m_end_time.Value = new DateTime(
          m_animation_properties.EndYear,
          m_animation_properties.EndMonth,
          m_animation_properties.EndDay,
          m_animation_properties.EndHour,
          m_animation_properties.EndMinutes, 0);

        m_minutes_between_frames.Value = m_animation_properties.MinutesBetweenFrames;
      }

      // Cleared first so that a repeated call does not append duplicates.
      m_files.Items.Clear();
      string[] list = m_settings.FileList();
      foreach (string s in list)
      {
        m_files.Items.Add(s);
      }
      int index = m_settings.FileListSelection;
      // A stored index past the end of the list becomes -1, meaning no selection. With three file
      // types, index 5 gives -1, while 2 selects the third entry.
      m_files.SelectedIndex = (index < list.Length ? index : -1);

      m_captures.Items.Clear();
      list = m_settings.CaptureList();
      foreach (string s in list)
      {
        m_captures.Items.Add(s);
      }
      index = m_settings.CaptureListSelection;
      m_captures.SelectedIndex = (index < list.Length ? index : -1);

      m_viewports.Items.Clear();
      list = m_settings.ViewportList();
      foreach (string s in list)
      {
        m_viewports.Items.Add(s);
      }
      index = m_settings.ViewportListSelection;
      m_viewports.SelectedIndex = (index < list.Length ? index : -1);
    }

    private void EnableDisableControls()
    {
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
      DisplayData();
      EnableDisableControls();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
      this.AbortButton.Click += OnCancelClick;
      this.DefaultButton.Click += OnOkClick;
      m_set_lat_long.Click += OnSetSunLocationClick;
    }

    private void UnRegisterControlEvents()
    {
      this.AbortButton.Click -= OnCancelClick;
      this.DefaultButton.Click -= OnOkClick;
      m_set_lat_long.Click -= OnSetSunLocationClick;
    }

    private void OnSetSunLocationClick(object sender, EventArgs e)
    {
      // The location dialog starts from the current stepper values. They are updated only when it
      // closes with OK, which makes ShowModal return true.
      SunLocationDlg dlg = new SunLocationDlg();
      dlg.Latitude = m_latitude.Value;
      dlg.Longitude = m_longitude.Value;
      if (dlg.ShowModal(this))
      {
        m_latitude.Value = dlg.Latitude;
        m_longitude.Value = dlg.Longitude;
      }
    }

    /// <summary>
    /// Writes every control back into the shared objects before closing. Each picker in use must
    /// hold a value, because .Value.Value on an empty one throws InvalidOperationException.
    /// </summary>
    private void OnOkClick(object sender, EventArgs e)
    {
      // A list with nothing selected stores -1.
      m_settings.FileListSelection = m_files.SelectedIndex;
      m_settings.CaptureListSelection = m_captures.SelectedIndex;
      m_settings.ViewportListSelection = m_viewports.SelectedIndex;

      m_animation_properties.AnimationName = m_name.Text;
      m_animation_properties.Longitude = m_longitude.Value;
      m_animation_properties.Latitude = m_latitude.Value;
      m_animation_properties.NorthAngle = m_north.Value;

      // Season mode keeps one time of day for the whole date range, so the same hour, minute and
      // second go into both start and end.
      if (UiType.Season == m_type)
      {
        var d = m_start_date.Value.Value;
        m_animation_properties.StartYear = d.Year;
        m_animation_properties.StartMonth = d.Month;
        m_animation_properties.StartDay = d.Day;

        d = m_end_date.Value.Value;
        m_animation_properties.EndYear = d.Year;
        m_animation_properties.EndMonth = d.Month;
        m_animation_properties.EndDay = d.Day;

        var t = m_time.Value.Value;
        m_animation_properties.StartHour = t.Hour;
        m_animation_properties.StartMinutes = t.Minute;
        m_animation_properties.StartSeconds = t.Second;

        m_animation_properties.EndHour = t.Hour;
        m_animation_properties.EndMinutes = t.Minute;
        m_animation_properties.EndSeconds = t.Second;

        // The cast drops any fraction; with zero decimal places the stepper value is normally
        // whole already.
        m_animation_properties.DaysBetweenFrames = (int)m_days_between_frames.Value;
      }
      else
      {
        var t = m_start_time.Value.Value;
        m_animation_properties.StartHour = t.Hour;
        m_animation_properties.StartMinutes = t.Minute;
        m_animation_properties.StartSeconds = t.Second;
        t = m_end_time.Value.Value;
        m_animation_properties.EndHour = t.Hour;
        m_animation_properties.EndMinutes = t.Minute;
        m_animation_properties.EndSeconds = t.Second;

        // Day mode has a single date, stored as both the start and end date, so the animation runs
        // from start time to end time on that day.
        var d = m_date.Value.Value;
        m_animation_properties.StartYear = d.Year;
        m_animation_properties.StartMonth = d.Month;
        m_animation_properties.StartDay = d.Day;
        m_animation_properties.EndYear = d.Year;
        m_animation_properties.EndMonth = d.Month;
        m_animation_properties.EndDay = d.Day;

        m_animation_properties.MinutesBetweenFrames = (int)m_minutes_between_frames.Value;
      }
      // Close(true) sets the result that ShowModal returns to the caller.
      Close(true);
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }
  }
}
