/*
 * Shows and edits the sun's date and time in a panel section. It offers date and time sliders, a
 * date-time picker, a daylight-saving checkbox with a minutes box, a Now button, and two buttons
 * that show local and UTC time. Values flow from the SunViewModel into the controls through
 * DisplayData and ViewModelDataChanged. They flow back from control event handlers into the view
 * model, mostly wrapped in undo records. Handlers are detached while the section writes values and
 * reattached afterwards, with m_control_hook keeping attach and detach idempotent. Visibility
 * depends on the sun-on and manual-control flags, which are updated only from view-model
 * notifications.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Rhino.UI;
using RDK.Controls;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.InternalRdkViewModel;
using Rhino.Resources;

namespace RDK.Sun
{
  [Guid("169DFECC-54E8-434C-B151-D78D7013E0A2")]
  public class SunDateAndTimeSection : Section
  { 
    #region Caption

    /// <summary>
    /// Returns an English and localized caption pair, built fresh on each read.
    /// </summary>
    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Date and Time", Localization.LocalizeString("Date and Time", 215)); }
    }

    #endregion

    public SunDateAndTimeSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    #region Size and type
    /// <summary>
    /// On Windows the base height of 217 is scaled by the parent window's logical pixel size, for
    /// example 217 * 1.5 = 325.5, truncated to 325. With no parent window the scale is 1. Other
    /// platforms always get 217 unscaled.
    /// </summary>
    public override int SectionHeight
    {
      get
      {
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          var scale = ParentWindow != null ? ParentWindow.LogicalPixelSize : 1.0F;
          return (int)(217 * scale);
        }

        return 217;
      }
    }

    /// <summary>
    /// Ties the section to SunViewModel through the Guid attribute on that type.
    /// </summary>
    public override Guid ViewModelId => typeof(SunViewModel).GUID;

    /// <summary>
    /// m_sun_on starts false, so the section reports hidden until a SunOn notification sets it.
    /// Manual control hides it regardless of the sun state.
    /// </summary>
    public override bool Hidden => !m_sun_on || m_manual_control;

    #endregion

    #region Layout components
    private void InitializeComponents()
    {
      // MinDate stops the picker from producing a value before 1971.
      m_datetime_picker = new DateTimePicker
      {
        Mode = DateTimePickerMode.DateTime,
        MinDate = new DateTime(1971, 1, 1, 0, 0, 0)
      };

      m_slider_date = new DateSlider { Size = new Size(100, 40), BackgroundColor = Colors.White };
      m_slider_time = new TimeSlider { Size = new Size(100, 40), BackgroundColor = Colors.White };

      m_button_now = new Button { Text = Localization.LocalizeString("Now", 776) };
      m_check_daylight_saving = new CheckBox { Text = Localization.LocalizeString("Daylight saving", 777) };

      // The minutes box accepts whole values from 0 to 120. The step is 60, so the arrows move 0,
      // 60, 120. The alternate text is shown in place of a value and is hidden once the value
      // changes.
      m_edit_daylight_saving = new NumericUpDownWithUnitParsing(true)
      {
        AlternateText = Localization.LocalizeString("Varies", 354),
        HideAlternateTextWhenValueChanges = true,
        MinValue = 0,
        MaxValue = 120,
        Increment = 60,
        DecimalPlaces = 0,
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      // Both buttons start with no text and get their captions from DisplayDataTimeLabels.
      m_bt_time_label_1 = new Button();
      m_bt_time_label_2 = new Button();
      // The colon in this text is required: DisplayDataTimeLabels cuts the text back to just after
      // the colon before appending the year.
      m_year_label = new StaticAlignedLabel { Text = Localization.LocalizeString("Year", 778) + ":" };
      m_time_label = new StaticAlignedLabel { Text = Localization.LocalizeString("Time", 779) + ":" };
    }

    //
    // Customized the layout to look like the RVT one.
    // Have a number of tables nested within each other in
    // a hierarchy and then applied margins and spacing between
    // controls to space out the components as we want them.
    //
    // Controls:
    // Labels Year & Time, Datepicker, DateTime slider & TimeSlider
    // Bottom part is the daylight saving checkbox, mins edit box and
    // DateTime, utc & now buttons
    private void InitializeLayout()
    {
      // The upper block stacks the year label, date slider, time label and time slider in one
      // column.
      TableLayout timedatetablelayout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          m_year_label,
          m_slider_date,
          m_time_label,
          m_slider_time
        }
      };

      var bottomleftlayout = new TableLayout
      {
        Spacing = new Size(4, 10),
        Rows = { new TableRow(
          new TableCell(m_check_daylight_saving,true ),
           new TableCell(m_edit_daylight_saving, true)) }
      };

      // Local-time button, UTC button and Now button share one row, each cell scaling equally.
      var bottomrightrowlayout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(
            new TableCell(m_bt_time_label_1, true),
            new TableCell(m_bt_time_label_2, true),
            new TableCell(m_button_now, true)),
        }
      };

      // The minutes label is created here rather than in InitializeComponents, so it exists only
      // after InitializeLayout runs. EnableDisableControls and Redraw depend on it.
      m_lb_mins = new Label { Wrap = WrapMode.None, TextAlignment = TextAlignment.Left, Text = Localization.LocalizeString("mins", 1330) };

      // Outer layout rows, top to bottom: the slider block, the picker, the daylight-saving row
      // with the minutes label beside it, and the button row.
      var bottomlayout = new TableLayout
      {
        Padding = new Padding(0, m_table_padding),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableLayout
          {
            Rows = { new TableRow(new TableCell(timedatetablelayout, true)) }
          },
        
          m_datetime_picker,
       
          new TableLayout
          {
            Spacing = new Size(3, 0),
            Rows = { new TableRow(new TableCell(bottomleftlayout, true), m_lb_mins) }
          },
          
          bottomrightrowlayout
        }
      };

      Content = bottomlayout;
    }
    #endregion

    #region Events
    /// <summary>
    /// Control handlers are attached only once the section has loaded, and detached again on
    /// unload.
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }
    #endregion

    #region Hook/unhook events

    /// <summary>
    /// The flag makes repeated calls harmless, so no handler is added twice. The global settings
    /// event is included so label formats refresh when settings change.
    /// </summary>
    public void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_slider_date.ValueChanged += OnDateSliderValueChanged;
        m_slider_time.ValueChanged += OnTimeSliderValueChanged;
        m_button_now.Click += OnNowButtonClicked;
        m_bt_time_label_1.Click += OnLabel1ButtonClicked;
        m_bt_time_label_2.Click += OnLabel2ButtonClicked;
        m_datetime_picker.ValueChanged += OnDateTimePickerChanged;
        m_check_daylight_saving.CheckedChanged += OnDaylightSavingChanged;
        Rhino.RhinoApp.RdkGlobalSettingsChanged += RhinoApp_RdkGlobalSettingsChanged;

        m_control_hook = true;
      }
    }

    /// <summary>
    /// Mirror of RegisterControlEvents; it does nothing if the handlers are not attached.
    /// </summary>
    public void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_slider_date.ValueChanged -= OnDateSliderValueChanged;
        m_slider_time.ValueChanged -= OnTimeSliderValueChanged;
        m_button_now.Click -= OnNowButtonClicked;
        m_bt_time_label_1.Click -= OnLabel1ButtonClicked;
        m_bt_time_label_2.Click -= OnLabel2ButtonClicked;
        m_datetime_picker.ValueChanged -= OnDateTimePickerChanged;
        m_check_daylight_saving.CheckedChanged -= OnDaylightSavingChanged;
        Rhino.RhinoApp.RdkGlobalSettingsChanged -= RhinoApp_RdkGlobalSettingsChanged;
        m_control_hook = false;
      }
    }
    #endregion

    #region ViewModel and display

    /// <summary>
    /// Binds slider time zone, daylight minutes and location to the view model, and binds the
    /// minutes box through its data context. It then subscribes to view-model changes, pushes the
    /// current values into the controls and attaches control handlers. The sliders receive
    /// DaylightSavingMinsOrZeroIfOff, so they see 0 while daylight saving is off.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);

      m_slider_time.Bind(c => c.TimeZone, ViewModel, m => m.TimeZone);
      m_slider_time.Bind(c => c.DayLight, ViewModel, m => m.DaylightSavingMinsOrZeroIfOff);
      m_slider_time.Bind(c => c.Longitude, ViewModel, m => m.Longitude);
      m_slider_time.Bind(c => c.Latitude, ViewModel, m => m.Latitude);

      m_slider_date.Bind(c => c.TimeZone, ViewModel, m => m.TimeZone);
      m_slider_date.Bind(c => c.DayLight, ViewModel, m => m.DaylightSavingMinsOrZeroIfOff); 
      m_slider_date.Bind(c => c.Longitude, ViewModel, m => m.Longitude);
      m_slider_date.Bind(c => c.Latitude, ViewModel, m => m.Latitude);

       m_edit_daylight_saving.ValueBinding.BindDataContext((SunViewModel m) => m.DaylightSavingMins);

      HookViewModel();
      DisplayData();
      RegisterControlEvents();
      DisplayDataTimeLabels();
    }

    /// <summary>
    /// Guarded by m_viewmodel_hook so PropertyChanged is subscribed once. This method assumes
    /// ViewModel is non-null.
    /// </summary>
    public void HookViewModel()
    {
      if (!m_viewmodel_hook)
      {
        ViewModel.PropertyChanged += ViewModelDataChanged;
        m_viewmodel_hook = true;
      }
    }

    /// <summary>
    /// The flag is cleared even when ViewModel is already gone, so a later HookViewModel subscribes
    /// again.
    /// </summary>
    public void UnHookViewModel()
    {
      if (m_viewmodel_hook)
      {
        if (ViewModel != null)
        {
          ViewModel.PropertyChanged -= ViewModelDataChanged;
        }

        m_viewmodel_hook = false;
      }
    }

    /// <summary>
    /// UseDaylightSaving decides whether the daylight-saving controls are shown at all.
    /// DaylightSavingOn only enables or disables the minutes box and label; the checkbox itself
    /// stays enabled.
    /// </summary>
    public override void EnableDisableControls()
    {
      m_lb_mins.Enabled = ViewModel.DaylightSavingOn; 
      m_lb_mins.Visible = ViewModel.UseDaylightSaving;
      m_edit_daylight_saving.Enabled = ViewModel.DaylightSavingOn;
      m_edit_daylight_saving.Visible = ViewModel.UseDaylightSaving;
      m_check_daylight_saving.Visible = ViewModel.UseDaylightSaving;
    }

    /// <summary>
    /// Handlers are detached first so the assignments below do not raise control events that would
    /// write straight back into the view model or open undo records. They are attached again at the
    /// end, even if they were not attached before the call.
    /// </summary>
    public void DisplayData()
    {
      ViewModel.DisplayData();
      UnRegisterControlEvents();

      m_check_daylight_saving.Checked = ViewModel.DaylightSavingOn;

      m_datetime_picker.Value = ViewModel.DateTimeValue;
      m_slider_time.DateTime = ViewModel.DateTimeValue;
      m_slider_time.TimeZone = ViewModel.TimeZone;
      m_slider_time.DayLight = ViewModel.DaylightSavingMinsOrZeroIfOff;
      m_slider_time.Longitude = ViewModel.Longitude;
      m_slider_time.Latitude = ViewModel.Latitude;

      m_slider_date.DateTime = ViewModel.DateTimeValue;
      m_slider_date.TimeZone = ViewModel.TimeZone;
      m_slider_date.DayLight = ViewModel.DaylightSavingMinsOrZeroIfOff; 
      m_slider_date.Longitude = ViewModel.Longitude;
      m_slider_date.Latitude = ViewModel.Latitude;

      DisplayDataTimeLabels();
      EnableDisableControls();
      RegisterControlEvents();
    }
    
    /// <summary>
    /// Invalidates each child control so it repaints with current values.
    /// </summary>
    public void Redraw()
    {
      m_datetime_picker.Invalidate();
      m_slider_time.Invalidate();
      m_slider_date.Invalidate();
      m_lb_mins.Invalidate();
      m_edit_daylight_saving.Invalidate();
      m_check_daylight_saving.Invalidate();
      m_bt_time_label_1.Invalidate();
      m_bt_time_label_2.Invalidate();
      m_year_label.Invalidate();
      m_time_label.Invalidate();
    }

    #endregion

    #region Event handlers
    /// <summary>
    /// Routes each view-model notification by property name to the controls it affects. Every name,
    /// handled or not, is then re-raised through the section's own PropertyChanged.
    /// </summary>
    private void ViewModelDataChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // A change to either the local or the UTC value rebuilds both time labels and moves the
      // picker and both sliders.
      if (e.PropertyName.CompareTo("DateTimeValue") == 0 || e.PropertyName.CompareTo("DateTimeUTCValue") == 0)
      {
        DisplayDataTimeLabels();
        m_datetime_picker.Value = ViewModel.DateTimeValue;

        m_slider_time.DateTime = ViewModel.DateTimeValue;
       
        m_slider_date.DateTime = ViewModel.DateTimeValue;
      }
      else if (e.PropertyName.CompareTo("SunOn") == 0)
      {
        // These two cached flags are what Hidden reads.
        m_sun_on = ViewModel.SunOn;
      }
      else if (e.PropertyName.CompareTo("ManualControlOn") == 0)
      {
        m_manual_control = ViewModel.ManualControlOn;
      }
      else if (e.PropertyName.CompareTo("DaylightSavingOn") == 0 || e.PropertyName.CompareTo("DaylightSavingMins") == 0)
      {
        m_check_daylight_saving.Checked = ViewModel.DaylightSavingOn;
        // SetDaylight receives 0 when daylight saving is off, matching the bound DayLight value.
        m_slider_time.SetDaylight(ViewModel.DaylightSavingMinsOrZeroIfOff);
        m_slider_date.SetDaylight(ViewModel.DaylightSavingMinsOrZeroIfOff);
      }
      else if (e.PropertyName.CompareTo("TimeZone") == 0)
      {
        m_slider_time.TimeZone = ViewModel.TimeZone;
        m_slider_date.TimeZone = ViewModel.TimeZone;
        }
      else if (e.PropertyName.CompareTo("Latitude") == 0 || e.PropertyName.CompareTo("Longitude") == 0)
      {
        // Location changes rebuild the labels as well as updating the slider location values.
        DisplayDataTimeLabels();
        m_slider_time.Latitude = ViewModel.Latitude;
        m_slider_date.Latitude = ViewModel.Latitude;
        m_slider_time.Longitude = ViewModel.Longitude;
        m_slider_date.Longitude = ViewModel.Longitude;
      }
      OnPropertyChanged(e.PropertyName);
    }

    /// <summary>
    /// A null picker value is ignored. The undo record covers the single assignment, so one edit
    /// yields one undo step. When undo is off, the using statement receives null and disposes
    /// nothing.
    /// </summary>
    private void OnDateTimePickerChanged(object sender, EventArgs e)
    {
      if (m_datetime_picker.Value.HasValue)
      {
        UnRegisterControlEvents();
        using (ViewModel.UseUndo ? new NewUndoRecord("Set sun datetime", ViewModel) : null)
        {
          ViewModel.DateTimeValue = m_datetime_picker.Value.Value;
        }
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// A null (indeterminate) check state is ignored. Controls are re-enabled right away because
    /// the minutes box depends on DaylightSavingOn.
    /// </summary>
    private void OnDaylightSavingChanged(object sender, EventArgs e)
    {
      if (m_check_daylight_saving.Checked.HasValue)
      {
        UnRegisterControlEvents();
        ViewModel.DaylightSavingOn = m_check_daylight_saving.Checked.Value;
        EnableDisableControls();
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// A slider drag arrives as BeginEdit, a series of Editing events, then EndEdit. The undo
    /// record is opened at BeginEdit and disposed at EndEdit, so the whole drag forms one undo step
    /// while each Editing event updates the value.
    /// </summary>
    private void OnDateSliderValueChanged(object sender, DateTimeChangedEvent e)
    {
        if (ViewModel == null)
          return;

        if (e.Type == DateTimeChangedType.Editing)
      {
        // No undo here. If we have one then it will report every change,
        // whereas it is needed only once for the begin/end change
        ViewModel.DateTimeValue = m_slider_date.DateTime;
      }

      if (e.Type == DateTimeChangedType.BeginEdit)
      {
        if (ViewModel.UseUndo)
          m_date_undo = new NewUndoRecord("Set sun date", ViewModel);
      }

      if (e.Type == DateTimeChangedType.EndEdit)
      {
        if (m_date_undo != null)
          m_date_undo.Dispose();
      }
       
    }

    /// <summary>
    /// Handlers are detached for the duration so the view-model update does not feed back into this
    /// slider.
    /// </summary>
    private void OnTimeSliderValueChanged(object sender, DateTimeChangedEvent e)
    {
      UnRegisterControlEvents();

      // the ViewModel can disappear mid-edit if the user brings up the EditMaterial dialog box and then closes it using the OK button.
      // Need to guard against teh ViewModel going away from underneath the TimeSlider control
      if (ViewModel == null)
        return;

      if (e.Type == DateTimeChangedType.Editing)
      {
        // No undo here. If we have one then it will report every change,
        // whereas it is needed only once for the begin/end change
        ViewModel.DateTimeValue = m_slider_time.DateTime;
      }

      if (e.Type == DateTimeChangedType.BeginEdit)
      {
        if (ViewModel.UseUndo)
          m_time_undo = new NewUndoRecord("Set sun date", ViewModel);
      }

      if (e.Type == DateTimeChangedType.EndEdit)
      {
        if (m_time_undo != null)
          m_time_undo.Dispose();
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Sets the current local time inside a single undo record when undo is enabled.
    /// </summary>
    private void OnNowButtonClicked(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      using (ViewModel.UseUndo ? new NewUndoRecord("Set sun datetime", ViewModel) : null)
      {
        ViewModel.DateTimeValue = DateTime.Now.ToLocalTime();
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// The index wraps through 0 to 3, for example 3 becomes (3 + 1) % 4 = 0. It is stored through
    /// SupportOptions rather than in this section.
    /// </summary>
    private void OnLabel1ButtonClicked(object sender, EventArgs e)
    {
      // Cycle through the four different date/time formats
      int cur = Rhino.Render.SupportOptions.LabelFormatLoc();

      cur = (cur + 1) % 4;

      Rhino.Render.SupportOptions.SetLabelFormatLoc(cur);

      DisplayDataTimeLabels();
    }

    /// <summary>
    /// Same cycle as the local button, stored separately, so local and UTC labels can use different
    /// formats.
    /// </summary>
    private void OnLabel2ButtonClicked(object sender, EventArgs e)
    {
      // Cycle through the four different date/time formats
      int cur = Rhino.Render.SupportOptions.LabelFormatUtc();

      cur = (cur + 1) % 4;

      Rhino.Render.SupportOptions.SetLabelFormatUtc(cur);

      DisplayDataTimeLabels();
    }

    /// <summary>
    /// Maps each stored index, 0 to 3, to one of the four format constants. An index outside that
    /// range leaves the local format as an empty string, which formats like ToString(). The UTC
    /// switch then reuses whatever format the local switch chose.
    /// </summary>
    private void DisplayDataTimeLabels()
    {
      string format = "";

      var inUse = Rhino.Render.SupportOptions.LabelFormatLoc();

      switch (inUse)
      {
        case 0: 
          format = tszFormat12;
          break;
        case 1: 
          format = tszFormat12s;
          break;
        case 2:
          format = tszFormat24;
          break;
        case 3:
          format = tszFormat24s;
          break;
      }

      // Local time
      var localtime = ViewModel.DateTimeValue;
      // With index 0, a value of 14:05:09 renders as "2:05 PM" under a culture whose PM designator
      // is "PM".
      var stringLocal = localtime.ToString(format);
      var buttonText = string.Format(Localization.LocalizeString("Local: {0}", 1432), stringLocal);
      m_bt_time_label_1.Text = buttonText;

      inUse = Rhino.Render.SupportOptions.LabelFormatUtc();

      switch (inUse)
      {
        case 0:
          format = tszFormat12;
          break;
        case 1:
          format = tszFormat12s;
          break;
        case 2:
          format = tszFormat24;
          break;
        case 3:
          format = tszFormat24s;
          break;
      }

      // UTC time
      var utctime = ViewModel.DateTimeUTCValue;
      var stringUtc = utctime.ToString(format);
      buttonText = string.Format(Localization.LocalizeString("UTC: {0}", 1433), stringUtc);
      m_bt_time_label_2.Text = buttonText;

      // Date label "Date: " + year
      m_year_label.Text = m_year_label.Text.Substring(0, m_year_label.Text.IndexOf(":", StringComparison.CurrentCulture) + 1);
      // The line above trims the text to end at the colon, so repeated calls replace the year
      // instead of appending another. The year comes from the local value, not the UTC one.
      m_year_label.Text += " " + localtime.Year.ToString();

    }

    /// <summary>
    /// Global settings can change the stored label formats, so the labels are rebuilt.
    /// </summary>
    private void RhinoApp_RdkGlobalSettingsChanged(object sender, EventArgs e)
    {
      DisplayDataTimeLabels();
    }

    /// <summary>
    /// Without an argument the caller's member name would be used. Here it is always called with
    /// the view-model property name being relayed.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(memberName));
    }
    #endregion

    /// <summary>
    /// Relays view-model property notifications to listeners of this section.
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged; 

    #region Fields
    private DateTimePicker m_datetime_picker;
    private TimeSlider m_slider_time;
    private DateSlider m_slider_date;
    private Button m_button_now;
    private CheckBox m_check_daylight_saving;
    private NumericUpDownWithUnitParsing m_edit_daylight_saving;
    private Label m_lb_mins;

    // Labels moved from the left of the date and time slider
    // in Rhino C++ to two buttons that display date and time
    // and are clickable to change between modes
    private Button m_bt_time_label_1, m_bt_time_label_2;
    private Label m_year_label;
    private Label m_time_label;

    /// <summary>
    /// Both flags are written only by ViewModelDataChanged and read by Hidden.
    /// </summary>
    private bool m_sun_on;
    private bool m_manual_control;
    /// <summary>
    /// These flags make the hook and unhook methods idempotent.
    /// </summary>
    private bool m_control_hook;
    private bool m_viewmodel_hook;
    /// <summary>
    /// These records are held across a slider drag, from BeginEdit to EndEdit.
    /// </summary>
    private NewUndoRecord m_date_undo, m_time_undo;
    #endregion

    #region Constants
    /// <summary>
    /// Indices 0 and 1 are 12-hour formats ("tt" is the AM/PM designator). Indices 2 and 3 are
    /// 24-hour formats ("HH"). Each pair is without and with seconds.
    /// </summary>
    private const string tszFormat12 = "h:mm tt";
    private const string tszFormat12s = "h:mm:ss tt";
    private const string tszFormat24 = "HH:mm";
    private const string tszFormat24s = "HH:mm:ss";
    #endregion
  }
}
