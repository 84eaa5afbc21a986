using System;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.PlugIns;
using System.ComponentModel;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Runtime;
using RDK.Utilities;
using RDK.RenderContent;

namespace RDK.Controls
{
  /// <summary>
  /// Base class for slider controls used in sun and sky -tab in Environment -tab.
  /// </summary>
  internal class SliderBase : DragDropDrawableControl, INotifyPropertyChanged
  {
    /// <summary>
    /// For storing minimum slider value.
    /// </summary>
    double m_min_value = 0;

    /// <summary>
    /// For storing maximum slider value.
    /// </summary>
    double m_max_value = 100;

    /// <summary>
    /// Outer limits a value may reach when AllowValuesToCrossRange is set. The normal range
    /// stretches toward them.
    /// </summary>
    double m_max_value2 = 100;
    double m_min_value2 = 0;

    /// <summary>
    /// For storing initial maximum slider value.
    /// </summary>
    double m_initial_max_value = 100;

    /// <summary>
    /// For storing initial minimum slider value.
    /// </summary>
    double m_initial_min_value = 0;

    /// <summary>
    /// True once the initial maximum range has been fixed.
    /// </summary>
    bool m_bInitialMaxRangeSet = false;

    /// <summary>
    /// True once the initial minimum range has been fixed.
    /// </summary>
    bool m_bInitialMinRangeSet = false;

    /// <summary>
    /// For making sure when OnBeginChange or OnEndChange is called.
    /// </summary>
    bool on_begin_changed_called = false;
    
    /// <summary>
    /// bool to check if precision number is not set already and shouldn't be set anymore.
    /// </summary>
    bool _set;

    /// <summary>
    /// Offset between the mouse down point and the marker center when dragging starts.
    /// </summary>
    float m_drag_start_offset = 0;

    /// <summary>
    /// Timer used to tell a single click from a double click.
    /// </summary>
    UITimer m_timer;

    /// <summary>
    /// Gets and sets whether the slider shows varying values.
    /// </summary>
    public bool Varies { get; set; }

    /// <summary>
    /// Gets and sets the number of decimals shown in the Slider.
    /// </summary>
    public int Decimals
    {
      get
      {
        return m_point.Decimals;
      }
      set
      {
        int new_decimals = value;
        if (m_setting_name != string.Empty)
        {
          // A stored decimal count takes priority over the value passed in. A -1 means nothing is
          // stored, so the given count is used and persisted.
          new_decimals = GetDecimalSettings(m_setting_name);
          if (new_decimals == -1)
          {
            new_decimals = value;
            SetDecimalSettings(m_setting_name, value);
          }
        }
        // Only the first assignment after _set is cleared becomes m_initial_decimals.
        // GetTextBoxText never lets the shown decimals drop below that count.
        if (!_set)
        {
          m_initial_decimals = new_decimals;
          _set = true;
        }
        m_point.Decimals = new_decimals;
      }
    }

    /// <summary>
    /// Sets the precision number used in the Slider.
    /// </summary>
    /// 
    public int Increment
    {
      get
      {
        return m_increment;
      }
      set
      {
        int new_increment = value;
        if (m_setting_name != string.Empty)
        {
          // A stored precision takes priority over the value passed in. A -1 means nothing is
          // stored; -1 also stands for "no snapping" in the drag and snap code.
          new_increment = GetPrecisionSettings(m_setting_name);
          if (new_increment == -1)
          {
            new_increment = value;
            SetPrecisionSettings(m_setting_name, value);              
          }

        }
        m_increment = new_increment;
      }
    }

    /// <summary>
    /// Gets and sets the SettingsName of the Slider, which is used to store the slider values.
    /// </summary>
    /// 
    public string SettingsName
    {
      get
      {
        return m_setting_name;
      }
      set
      {
        m_setting_name = value;
      }
    }

    /// <summary>
    /// Gets and sets the image that is displayed in Slider.
    /// </summary>
    /// 

    public System.Drawing.Bitmap Image { get; set; }

    /// <summary>
    /// Gets and sets the suffix that is added to the end of the Slider value.
    /// </summary>
    /// 

    public string Suffix { get; set; } = "";

    /// <summary>
    /// Gets and sets the slider's maximum value.
    /// </summary>
    /// 

    public double MaxValue
    {
      get { return m_max_value; }
      set
      {
        double max_value = value;
        if (m_setting_name != string.Empty)
        {
          // A stored maximum takes priority over the value passed in. GetMaxSettings returns -1
          // when nothing is stored; in that case the given value is used and written back, so the
          // first assignment seeds the setting.
          max_value = GetMaxSettings(m_setting_name);
          if (max_value == -1)
          {
            max_value = value;
            SetMaxSettings(m_setting_name, value);
          }

        }
        m_max_value = max_value;
        m_point.max = max_value;
        if (!m_bInitialMaxRangeSet)
        {
          m_initial_max_value = max_value;
        }
      }
    }

    public double MaxValue2
    {
      get { return m_max_value2; }
      set
      {
        m_max_value2 = value;
      }
    }

    /// <summary>
    /// Gets and sets the slider's minimum value.
    /// </summary>
    /// 
    public double MinValue
    {
      get { return m_min_value; }
      set
      {
        double min_value = value;
        if (m_setting_name != string.Empty)
        {
          // A stored minimum takes priority over the value passed in. A -1 from GetMinSettings
          // means nothing is stored, so the given value is used and persisted.
          min_value = GetMinSettings(m_setting_name);
          if (min_value == -1)
          {
            min_value = value;
            SetMinSettings(m_setting_name, value);            
          }

        }
        m_min_value = min_value;
        m_point.min = min_value;
        if (!m_bInitialMinRangeSet)
        {
          m_initial_min_value = min_value;
        }
      }
    }

    public double MinValue2
    {
      get { return m_min_value2; }
      set
      {
        m_min_value2 = value;
      }
    }

    /// <summary>
    /// Gets and sets the value of the slider.
    /// </summary>
    /// 
    public double Value
    {
      get
      {
        // m_point.X is a percentage of the current range. For example, with min 0, max 200 and X
        // 25, the value is 50.
        return ((MaxValue - MinValue) * (m_point.X / 100)) + MinValue;
      }
      set
      {
        double new_v = 0;
        // When min equals max the percentage would divide by zero, so the position is left
        // unchanged and only the tooltip is refreshed.
        if (MinValue != MaxValue)
        {
          new_v = ((value - MinValue) / (MaxValue - MinValue)) * 100;
          if (!m_point.X.Equals(new_v))
          {
            m_point.X = new_v;
            // A value beyond the range stretches it so the marker stays on the track. For example,
            // with range 0..100 and value 150, max becomes 150 and X becomes 100. A value back
            // inside the initial range restores the initial range.
            if (value > MaxValue || value > m_initial_max_value)
            {
              m_point.max = value;
              m_max_value = m_point.max;
              new_v = ((value - MinValue) / (m_max_value - MinValue)) * 100;              
              m_point.X = new_v;
            }
            if (value < MinValue)
            {
              m_point.min = value;
              m_min_value = m_point.min;
              new_v = ((value - m_min_value) / (MaxValue - m_min_value)) * 100;
              m_point.X = new_v;
            }
            else if (value >= m_initial_min_value && value <= m_initial_max_value)
            {              
              m_point.min = m_initial_min_value;
              m_point.max = m_initial_max_value;
              m_min_value = m_initial_min_value;
              m_max_value = m_initial_max_value;
            }
            OnPropertyChanged("Value"); // NOTE: Should really only get called once and happen after this property is set.
            Invalidate();
          }
        }
        ToolTip = Rhino.UI.Localization.LocalizeString("Value", 2062) + ": " + m_point.ToString();
      }
    }

    /// <summary>
    /// Gets and sets the color of the slider.
    /// </summary>
    protected Color m_slider_color;

    /// <summary>
    /// Gets and sets the number color of the slider to correspons the theme color.
    /// </summary>
    protected Color m_number_color;

    /// <summary>
    /// Gets and sets the size of number in number fonts.
    /// </summary>
    /// 
    protected Font number_font;

    /// <summary>
    /// Gets the default number font for the slider with informed size.
    /// </summary>
    /// <returns></returns>
    protected static Font NumberFont()
    {
      Font font = SystemFonts.Default();
      // macOS always gets size 12. Elsewhere the system default is used, with a minimum of 9.
      float size = HostUtils.RunningOnOSX ? 12 : Math.Max(9, font.Size);
      return new Font(font.Family, size, font.FontStyle, font.FontDecoration);
    }

    /// <summary>
    /// Determine if slider is currently being dragged.
    /// </summary>
    bool m_mouse_down = false;

    /// <summary>
    /// Used to check if slider marker size needs to be recalculated.
    /// </summary>
    protected bool m_check_marker_size = false;

    /// <summary>
    /// Gets and sets the border color of the slider.
    /// </summary>
    public Color BorderColor { get; set; } = RdkUtilities.BorderColor_MacWin();

    // Used to check what offset slider marker should be positioned.
    PointF m_mouse_down_point = PointF.Empty;

    /// <summary>
    /// For setting marker type.
    /// </summary>
    protected bool display_movable_marker = false;

    /// <summary>
    /// For setting initial settings and used after application restart.
    /// </summary>
    protected int m_initial_decimals = 0;
    /// <summary>
    /// Pixel distance the pointer must move from the press before a drag begins.
    /// </summary>
    private float _threshold = 3.0f;

    /// <summary>
    /// Defines top to border.
    /// </summary>
    /// 
    public static int top_to_border = 2;

    /// <summary>
    /// Gets and sets left to border.
    /// </summary>
    public static int left_to_border = 3;

    /// <summary>
    /// Gets and sets bottom to border
    /// </summary>
    /// 
    protected int bottom_to_border = 1;

    /// <summary>
    /// For getting slider width and height.
    /// </summary>
    protected RectangleF m_rect;

    /// <summary>
    /// Determine if the slider is able to change its value.
    /// </summary>
    bool m_allow_slider_to_change = true;
    /// <summary>
    /// Determine if Slider is able to change its value.
    /// </summary>
    /// 
    public bool AllowSliderToChange
    {
      get { return m_allow_slider_to_change; }
      set { m_allow_slider_to_change = value; }
    }

    /// <summary>
    /// For setting new settingsName.
    /// </summary>
    string m_setting_name = string.Empty;

    /// <summary>
    /// For setting marker bounds.
    /// </summary>
    protected RectangleF m_marker_bounds;

    /// <summary>
    /// For storing curve point. 
    /// </summary>
    protected SliderCurvePoint m_point;

    /// <summary>
    /// For storing precision.
    /// </summary>
    int m_increment = -1;

    /// <summary>
    /// For application settings hook.
    /// </summary>
    bool m_app_settings_hook = false; // True if we have hooked updating from AppSettingsChanged event.

    /// <summary>
    /// Constructor for Slider.
    /// </summary>
    /// <param name="SettingsName"></param>
    public SliderBase(string SettingsName)
    {
      CanFocus = true;
      Width = 60;
      Height = 30;
      m_setting_name = SettingsName;
      m_point = new SliderCurvePoint();
      m_slider_color = Colors.Gray;
      number_font = NumberFont();
      m_number_color = RdkUtilities.TextColor_MacWin();
      DragDropSource = false;
      m_timer = new UITimer();
      m_timer.Elapsed += OnTimer;
      // The interval is the window in which a second click turns the first into a double-click.
      m_timer.Interval = 0.5;
    }

    /// <summary>
    /// Destructor for Slider.
    /// </summary>
    ~SliderBase()
    {
      // The timer is released even when Dispose is never called.
      DisposeTimer();
      Dispose(false);
    }

    /// <summary>
    /// For disposing the timer used in the control.
    /// </summary>
    void DisposeTimer()
    {
      if (m_timer != null)
      {
        m_timer.Stop();
        m_timer.Elapsed -= OnTimer;
        m_timer.Dispose();
        m_timer = null;
      }
    }

    /// <summary>
    /// This variable is used after paint refresh or close.
    /// </summary>
    bool bDisposed = false;

    /// <summary>
    /// Disposes Slider when necessary.
    /// </summary>
    /// <param name="disposing">Single argument.</param>
    protected override void Dispose(bool disposing)
    {
      // Repeated calls return here, so the timer and the base are released only once.
      if (bDisposed)
        return;

      bDisposed = true;
      DisposeTimer();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Allows setting initial and maximum range of the slider, plus changing the precision number.
    /// </summary>
    private void ShowRangeChangeDialog()
    {

      RangeDialog rangeDialog = new RangeDialog(MinValue, MaxValue, Decimals, Increment, MinValue2 < MinValue, MaxValue2 > MaxValue);
      rangeDialog.Location = (Point)PointToScreen(new PointF(0.0f, (float)this.Height));
      double? old_value = Value;
      rangeDialog.Topmost = true;

      bool ok = rangeDialog.ShowModal(RhinoEtoApp.MainWindow);

      if (ok)
      {
        if (rangeDialog.Min > rangeDialog.Max)
        {
          MessageBox.Show(Rhino.UI.Localization.LocalizeString("Min range cannot be greater than max range!", 2725), MessageBoxType.Information);
          return;
        }

        if ((old_value < rangeDialog.Min) || (old_value > rangeDialog.Max))
        {
          if (old_value < rangeDialog.Min)
          {
            old_value = rangeDialog.Min;
          }
          else if (old_value > rangeDialog.Max)
          {
            old_value = rangeDialog.Max;
          }
        }
        if (m_setting_name != string.Empty)
          this.SetPrecisionSettings(m_setting_name, rangeDialog.Increment);

        Increment = rangeDialog.Increment;

        if (MaxValue2 > MaxValue)
        {
          // The value is saved and reassigned after the range changes, so the marker keeps its
          // value rather than its percentage position. MaxValue2, the outer limit for crossing the
          // range, becomes twice the new maximum.
          double saved_value = Value;
          m_bInitialMaxRangeSet = false;
          MaxValue2 = 2.0 * rangeDialog.Max;
          // The setting is written before MaxValue is assigned because the MaxValue setter prefers
          // a stored value over the one it is given. In the other order it would read back the old
          // maximum and ignore the dialog.
          if (m_setting_name != string.Empty)
            SetMaxSettings(m_setting_name, rangeDialog.Max);
          MaxValue = rangeDialog.Max;
          Value = saved_value;
        }

        if (MinValue2 < MinValue)
        {
          double saved_value = Value;
          m_bInitialMaxRangeSet = false;
          MinValue2 = 2.0 * rangeDialog.Min;
          if (m_setting_name != string.Empty)
            SetMinSettings(m_setting_name, rangeDialog.Min);
          MinValue = rangeDialog.Min;
          Value = saved_value;
        }

        // Changes the decimals number.
        if (rangeDialog.Decimals != Decimals)
        {
          // The decimals are stored and _set is cleared before Decimals is assigned. The setter
          // then reads the new stored count and also makes it the new m_initial_decimals, which is
          // the lower bound the text box respects.
          if (m_setting_name != string.Empty)
            this.SetDecimalSettings(m_setting_name, rangeDialog.Decimals);
          _set = false;
          Decimals = rangeDialog.Decimals;
        }
      }
    }

    /// <summary>
    /// Sets all the settings for the Slider.
    /// </summary>
    /// <param name="key">Name of the settings.</param>
    /// <param name="item"></param>
    /// <returns></returns>
    public PersistentSettings Settings(string key, string item)
    {
      PersistentSettings settings = RdkUtilities.EnsureSettings();
      if (settings == null)
        return null;

      // The setting sits under Slider/key/item, and each level is hidden from the settings UI. The
      // method returns null if any level cannot be made.
      PersistentSettings sliderSettings = settings.AddChild("Slider");
      if (sliderSettings == null)
        return null;
      sliderSettings.HiddenFromUserInterface = true;

      PersistentSettings curveEditorSettings = sliderSettings.AddChild(key);
      if (curveEditorSettings == null)
        return null;
      curveEditorSettings.HiddenFromUserInterface = true;

      PersistentSettings file = curveEditorSettings.AddChild(item);
      if (file == null)
        return null;
      file.HiddenFromUserInterface = true;

      return file;
    }

    /// <summary>
    /// For storing the set precision for the Slider.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="precision"></param>
    void SetPrecisionSettings(string key, int precision)
    {
      Settings(key, "Precision").SetInteger(key, precision);
    }

    /// <summary>
    /// For getting the precision number from Settings.
    /// </summary>
    /// <param name="key">Setting name.</param>
    /// <returns>Returns the set precision number.</returns>
    public int GetPrecisionSettings(string key)
    {
      return Settings(key, "Precision").GetInteger(key, -1);
    }    

    /// <summary>
    /// For storing the set decimal number.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="decimals"></param>
    public void SetDecimalSettings(string key, int decimals)
    {
      Settings(key, "Decimals").SetInteger(key, decimals);
    }

    /// <summary>
    /// For getting the stored decimal number from Settings.
    /// </summary>
    /// <param name="key">Setting name.</param>
    /// <returns>Returns the set decimal number.</returns>
    public int GetDecimalSettings(string key)
    {
      return Settings(key, "Decimals").GetInteger(key, -1);
    }

    /// <summary>
    /// For storing set minimum value.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="min"></param>
    void SetMinSettings(string key, double min)
    {
      Settings(key, "Min").SetDouble(key, min);
    }

    /// <summary>
    /// For getting the stored  minimum value from Settings.
    /// </summary>
    /// <param name="key">Setting name.</param>
    /// <returns>Returns the set  minimum value.</returns>
    double GetMinSettings(string key)
    {
      return Settings(key, "Min").GetDouble(key, -1);
    }

    /// <summary>
    /// For storing the set range maximum.
    /// </summary>
    /// <param name="key">Setting name.</param>
    /// <param name="max"></param>
    void SetMaxSettings(string key, double max)
    {
      Settings(key, "Max").SetDouble(key, max);
    }

    /// <summary>
    /// For getting the stored range maximum from Settings.
    /// </summary>
    /// <param name="key">Setting name.</param>
    /// <returns>Returns the set maximum range.</returns>
    double GetMaxSettings(string key)
    {
      return Settings(key, "Max").GetDouble(key, -1);
    }

    /// <summary>
    /// Called when the control has been fully loaded.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);

      // The hook is only made on Windows. The flag stops a repeated load from subscribing twice;
      // OnUnLoad removes it so the application event does not keep the control referenced.
      if (HostUtils.RunningOnWindows && !m_app_settings_hook)
      {
        RhinoApp.AppSettingsChanged += AppSettingsChanged;
        m_app_settings_hook = true;
      }
    }

    /// <summary>
    /// Gets and sets the boolean that checks if value is allowed to pass the modifiable ranges or not.
    /// </summary>
    bool m_bAllowValuesToCrossRange = false;
    public bool AllowValuesToCrossRange
    {
      get { return m_bAllowValuesToCrossRange; }
      set { m_bAllowValuesToCrossRange = value; }
    }
   
    /// <summary>
    /// Resizes the control.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      m_check_marker_size = true;
    }

    /// <summary>
    /// Called when the control has been unloaded.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);

      if (HostUtils.RunningOnWindows && m_app_settings_hook)
      {
        RhinoApp.AppSettingsChanged -= AppSettingsChanged;
        m_app_settings_hook = false;
      }
    }

    /// <summary>
    /// Called when theme gets changed.
    /// </summary>
    /// <param name="sender">Single argument.</param>
    /// <param name="e">Event arguments.</param>
    private void AppSettingsChanged(object sender, EventArgs e)
    {
      Color number_color = RdkUtilities.TextColor_MacWin();
      if (m_number_color != number_color)
      {
        m_number_color = number_color;
        Invalidate();
      }
    }

    /// <summary>
    /// Draws Slider when focused on.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      Invalidate();
    }

    /// <summary>
    /// Draws Slider when Focus is lost.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      Invalidate();
    }

    /// <summary>
    /// Draws Slider when Enabled state changes.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      Invalidate();
    }

    /// <summary>
    /// Allows for different key events.
    /// </summary>
    /// <param name="e">Event argument for key press.</param>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      // A pending click is settled before the key is handled, so it is not left waiting on the
      // timer.
      if (m_timer.Started)
      {
        m_timer.Stop();
        OnTimerStopFunction();
      }
      bool set_focus = true;

      // Select all.
      if (e.Key == Keys.A)
      {
        if (e.Modifiers == Keys.None || e.Modifiers == Keys.Application)
          set_focus = false;
      }

      // Don't steal the focus for the control key.
      if (e.Modifiers == Keys.Application)
        set_focus = false;

      if (set_focus)
      {
        RhinoApp.SetFocusToMainWindow();
      }
      base.OnKeyDown(e);
    }

    /// <summary>
    /// Draws slider when mouse leaves.
    /// </summary>
    /// <param name="e">Event argument for mouse leaving Slider area.</param>
    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);

      // The pending click is settled on leave only if no button is held. During a drag the release
      // handles it.
      if (m_timer.Started && e.Buttons == MouseButtons.None)
      {
        m_timer.Stop();
        OnTimerStopFunction();
      }

      if (Enabled)
      {
        BorderColor = RdkUtilities.BorderColor_MacWin();
        Invalidate();
      }
      Cursor = new Cursor(CursorType.Arrow);
    }

    /// <summary>
    /// Draws slider when mouse enters.
    /// </summary>
    /// <param name="e">Event argument for mouse entering Slider area.</param>
    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);

      if (Enabled)
      {
        if (HostUtils.RunningOnOSX)
        {
          BorderColor = RdkUtilities.HotBorderColor_MacWin();
        }
        else if (HostUtils.RunningOnWindows)
        {
          BorderColor = RdkUtilities.SelectedBackgroundColor();
        }

        Invalidate();
      }
    }

    /// <summary>
    /// Handles what happens when the mouse button is pressed down.
    /// </summary>
    /// <param name="e"> Event argument that tells the mouse position and button that was pressed.</param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      m_timer.Stop();

      m_mouse_down_point = e.Location;      
      // Captured before any early return, so ShowTextEdit can put the marker back where it was at
      // this press.
      m_mouse_down_value = (float)m_point.X;
      mDragging = false;

      if (!AllowSliderToChange)
        return;

      // Check if there's already shown text edit box.
      if (m_text_box != null)
        return;

      // Check if right button was pressed.
      if (e.Buttons == MouseButtons.Alternate)
      {
        // Shows Range dialog.
        ShowRangeChangeDialog();
        return;
      }

      m_mouse_down_on_marker = false;
      // Check if mouse down was inside the marker bounds.
      if (m_marker_bounds.Contains(e.Location))
        m_mouse_down_on_marker = true;

      base.OnMouseDown(e);

      if (!Enabled)
        return;

      m_mouse_down = true;

      bCalculateNewXForRange = false;

      // Make marker drag start from a displayed position.
      m_drag_start_offset = e.Location.X - m_marker_bounds.MiddleX;
      if (m_drag_start_offset > 0)
      {
        // If the marker continued too far away from the mouse point.
        if (m_drag_start_offset > (m_marker_bounds.Width / 2.0f))
          m_drag_start_offset = 0;
      }
      else
      {
        // If the marker continued too far away from the mouse point.
        if (m_drag_start_offset < -(m_marker_bounds.Width / 2.0f))
          m_drag_start_offset = 0;
      }

      // An unfinished begin is closed first so that listeners always receive begin and end in
      // pairs.
      if (on_begin_changed_called)
      {
        OnPropertyChanged("OnEndChanged");
        on_begin_changed_called = false;
      }
      on_begin_changed_called = true;
      OnPropertyChanged("OnBeginChange");

      // Allows property to receive a callback.       
      OnPropertyChanged(m_point.Id);
    }

    /// <summary>
    /// Gets and sets the position of the mouse down press.
    /// </summary>
    float m_mouse_down_value = 0;

    /// <summary>
    /// Gets and sets whether mouse is pressed down on the marker or not.
    /// </summary>
    bool m_mouse_down_on_marker = false;
    /// <summary>
    /// Set when a drag starts with the value outside the initial range; cleared after release.
    /// </summary>
    bool bCalculateNewXForRange = false;
    bool mDragging = false;

    /// <summary>
    /// Handles what happens when the mouse is moved.
    /// </summary>
    /// <param name="e">Event argument for detecting the new mouse location.</param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      if (!AllowSliderToChange)
        return;

      if (!Enabled)
        return;

      // Dragging starts only once the pointer leaves a box of ±_threshold pixels around the press
      // point. After that, every move counts.
      if (!mDragging)
      {        
        if ((e.Location.X > m_mouse_down_point.X - _threshold && e.Location.X < m_mouse_down_point.X + _threshold) &&
           (e.Location.Y > m_mouse_down_point.Y - _threshold && e.Location.Y < m_mouse_down_point.Y + _threshold))
          return;
      }

      float x = 0;
      if (m_mouse_down)
      {
        mDragging = true;
        // Snapping applies while the Application modifier is held or when a precision is set.
        // During a drag the position is clamped to 0..100, and any range change is left to the
        // release.
        x = PixelToPointX(e.Location.X, ((Keyboard.Modifiers == Keys.Application) || (m_increment != -1)));
        // This records that the drag began with the value outside the initial range, so the
        // release recomputes the position against the initial range.
        if (m_point.Value > m_initial_max_value)
        {
          bCalculateNewXForRange = true;
        }
        else if (m_point.Value < m_initial_min_value)
        {
          bCalculateNewXForRange = true;
        }
        if (x > 100)
        {
          m_point.X = 100;
        }
        else if (x < 0)
        {
          m_point.X = 0;
        }
        else
        {          
          m_point.X = x;
        }
        ToolTip = Rhino.UI.Localization.LocalizeString("Value", 2063) + ": " + m_point.ToString();
        Varies = false;

        OnPropertyChanged(m_point.Id);
        OnPropertyChanged("OnChanging"); // This will invoke Client Slider Logic.
        Invalidate();
      }
      else
      {
        bool on_marker = m_marker_bounds.Contains(e.Location);

        if (on_marker)
        {
          Cursor = new Cursor(CursorType.Pointer);
        }
        else
        {
          Cursor = new Cursor(CursorType.Arrow);
        }
      }
    }

    /// <summary>
    /// Handles what happens when the mouse button is released.
    /// </summary>
    /// <param name="e">Event argument for detecting the mouse position where the mouse button was lifted.</param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);

      if (!AllowSliderToChange)
        return;

      if (!Enabled)
        return;

      if (m_mouse_down)
      {
        m_mouse_down = false;
        _location = e.Location.X;

        if (mDragging)
        {
          OnTimerStopFunction();
        }
        else
        {
          // A plain click is not applied at once. The 0.5 s timer waits for a possible second
          // click; OnMouseDoubleClick marks it, and the timer handler then discards the
          // single-click action.
          if (!_bDoubleClick)
            m_timer.Start();
        }
      }
    }

    /// <summary>
    /// Pixel x of the last mouse-up, read when the click timer fires.
    /// </summary>
    float _location;

    bool _bDoubleClick = false;
    private void OnTimer(object sender, EventArgs e)
    {
      OnTimerStopFunction();
    }

    private void OnTimerStopFunction()
    {
      m_timer.Stop();

      // A double-click was seen. The text edit now owns the change and raises the end event
      // itself, so nothing is applied here.
      if (_bDoubleClick)
      {
        _bDoubleClick = false;
        return;
      }

      // Check if not dragging.
      if (m_mouse_down_on_marker && !mDragging && on_begin_changed_called)
      {
        OnPropertyChanged("OnEndChanged");
        on_begin_changed_called = false;

        m_mouse_down_on_marker = false;
        return;
      }

      mDragging = false;

      // Recalculate drop point in pixels to values.
      float x = PixelToPointX(_location, ((Keyboard.Modifiers == Keys.Application) || (m_increment != -1)));

      if (m_bAllowValuesToCrossRange == false)
      {
        if (x > 100)
        {
          m_point.X = 100;
        }
        else if (x < 0)
        {
          m_point.X = 0;
        }
        else
        {
          m_point.X = x;
        }
      }
      else
      {
        // With crossing allowed, a value between the initial maximum and MaxValue2 extends the
        // range to that value and pins the marker at 100. The minimum side works the same way and
        // pins at 0.
        if ((m_point.Value > m_initial_max_value) && (m_point.Value < MaxValue2))
        {
          m_point.max = m_point.Value;
          m_max_value = (float)m_point.max;
          m_point.X = 100;
        }
        else if ((m_point.Value > MinValue2) && (m_point.Value < m_initial_min_value))
        {
          m_point.min = m_point.Value;
          m_min_value = (float)m_point.min;
          m_point.X = 0;
        }
        else if (x > 100)
        {
          m_point.X = 100;
        }
        else if (x < 0)
        {
          m_point.X = 0;
        }
        else
        {
          if (bCalculateNewXForRange)
          {
            // The position is recomputed against the initial range width before the range is
            // reset. For example, with initial range 0..100, m_point.Value 40 and m_min_value 0, X
            // becomes 40.
            double range = m_initial_max_value - m_initial_min_value;
            double mouse_down_from_left = m_point.Value - m_min_value;
            m_point.X = (float)(mouse_down_from_left / range * 100);
          }
          else
          {
            m_point.X = x;
          }

          m_point.max = m_initial_max_value;
          m_max_value = m_initial_max_value;
          m_point.min = m_initial_min_value;
          m_min_value = m_initial_min_value;
        }
      }
      ToolTip = Rhino.UI.Localization.LocalizeString("Value", 2064) + ": " + m_point.ToString();

      // Allows property to receive a callback.
      OnPropertyChanged(m_point.Id);

      // Triggers OnChangeEnd -event.
      if (on_begin_changed_called)
      {
        on_begin_changed_called = false;
        OnPropertyChanged("OnEndChanged");// This will invoke Client Slider Logic.
      }

      bCalculateNewXForRange = false;
      Invalidate();
    }

    /// <summary>
    /// Propert changed event.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Called when property changes.
    /// </summary>
    /// <param name="memberName">Member name.</param>
    void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(memberName));
    }

    /// <summary>
    /// Called when paint action is required.
    /// </summary>
    /// <param name="e">Event argument.</param>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      try
      {
        // Exceptions thrown from Draw are caught here, so they never leave OnPaint.
        Draw(e.Graphics);
      }
      catch
      {
        
      }
    }

    /// <summary>
    /// Test for slider click hit.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    bool HitTest(float x, float y)
    {
      float threshold = 6f;

      if (display_movable_marker)
        threshold = m_marker_bounds.Width / 2f;

      // True when y is within threshold of x. The threshold is half the marker width for a movable
      // marker and 6 pixels otherwise.
      return x - threshold < y && x + threshold > y;
    }

    /// <summary>
    /// For setting the arrow and text position according to  dragging.
    /// </summary>
    /// <param name="g">The Graphics for the drawing work.</param>
    public virtual void Draw(Graphics g)
    {

    }

    /// <summary>
    /// Calculates the center pixel position.
    /// </summary>
    /// <returns></returns>
    protected double PointToPixelXVaries()
    {
      double value = 50;
      return m_rect.Left + (m_rect.Width * (value / 100.0));
    }

    /// <summary>
    /// Calculates the pixel position according to the slider point.
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    protected double PointToPixelX(SliderCurvePoint point)
    {
      double value = point.X;
      if (value < 0)
        value = 0;
      if (value > 100)
        value = 100;
      return m_rect.Left + (m_rect.Width * (value / 100.0));
    }

    /// <summary>
    /// Calculates the slider point from the dropped pixel position.
    /// </summary>
    /// <param name="x">Pixel position.</param>
    /// <param name="snap">Snap to value setting.</param>
    /// <returns></returns>
    private float PixelToPointX(float x, bool snap = false)
    {
      float val = 0f;
      x -= left_to_border;

      if (display_movable_marker)
      {
        if (x > m_rect.Width)
        {
          // With a movable marker the usable track is the rect width minus the marker width. The
          // result can fall outside 0..100 when the pointer is beyond the track, and callers clamp
          // it.
          float temp = (float)(x - (m_rect.Width - m_marker_bounds.Width / 2.0)) / (float)(m_rect.Width - (m_marker_bounds.Width / 2.0));
          var value = (float)(100 + temp * 100); //Value 100 equals right side.
          if (snap)
            value = CalculateSnapValue(value);
          return value;
        }

        if (x < 0)
        {
          float temp = x / m_rect.Width - m_marker_bounds.Width / 2;
          var value = (float)(-Math.Abs(temp) * 100); //Value 0 equals left side.
          if (snap)
            value = CalculateSnapValue(value);
          return value;
        }

        x -= (m_marker_bounds.Width / 2.0f) + m_drag_start_offset;
        // For example, with rect width 100, marker width 10, x 55 after the border and offset 0:
        // (55 - 5) / 90 * 100 ≈ 55.6.
        val = x / (m_rect.Width - m_marker_bounds.Width) * 100;

        if (snap)
          val = CalculateSnapValue(val);
      }
      else
      {
        if (x > m_rect.Width)
        {
          float temp = (x - m_rect.Width) / m_rect.Width;
          var value = (float)(100 + temp * 100); //Value 100 equals right side.
          if (snap)
            value = CalculateSnapValue(value);
          return value;
        }

        if (x < 0)
        {
          float temp = x / m_rect.Width;
          var value = (float)(-Math.Abs(temp) * 100); //Value 0 equals left side.
          if (snap)
            value = CalculateSnapValue(value);
          return value;
        }

        // For example, with rect width 200 and x 50 after the border, the result is 25.
        val = (x / m_rect.Width) * 100;

        if (snap)
          val = CalculateSnapValue(val);
      }

      return val;
    }

    /// <summary>
    /// Snap to value.
    /// </summary>
    /// <param name="x"></param>
    /// <returns></returns>
    private float CalculateSnapValue(float x)
    {
      float val = 0;
      double range = 0;
      if (m_min_value <= 0 && m_max_value <= 0)
      {
        range = Math.Abs(m_min_value) - Math.Abs(m_max_value);
      }
      else if (m_min_value <= 0 && m_max_value >= 0)
      {
        range = Math.Abs(m_min_value) + Math.Abs(m_max_value);
      }
      else if (m_min_value >= 0 && m_max_value >= 0)
      {
        range = Math.Abs(m_max_value) - Math.Abs(m_min_value);
      }

      // The percentage is turned into a distance from the minimum, rounded to m_increment decimal
      // places (0 when unset), and turned back. For example, with range 0..10 and x 33.3: 3.33
      // rounds to 3, which gives 30.
      double value = (x / 100f) * range;
      int digits = 0;
      if (m_increment != -1)
        digits = m_increment;
      double round = Math.Round(value, digits);
      var snap_value = round / range;
      val = (float)(snap_value * 100);
      return val;
    }

    /// <summary>
    /// Handles what happens when double click happens.
    /// </summary>
    /// <param name="e">Event argument for mouse coordinates and number of presses.</param>
    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      e.Handled = true;
      // A running timer means the first click is still pending. The flag makes the timer handler
      // drop it.
      if (m_timer.Started)
        _bDoubleClick = true;

      if (!Enabled)
        return;

      // The begin event is raised only if one is not already open. The matching end comes from
      // GetTextBoxText.
      if (!on_begin_changed_called)
      {
        on_begin_changed_called = true;
        OnPropertyChanged("OnBeginChange");
      }
      
      ShowTextEdit();
    }

    /// <summary>
    /// For storing the when a double click is made on the slider.
    /// </summary>
    TextEditBox m_text_box = null;

    /// <summary>
    /// Handles all the cases of text editing.
    /// </summary>
    void ShowTextEdit()
    {
      var keep = m_point;
      // Puts the marker back to its percentage at the last mouse-down before the edit box opens.
      m_point.X = m_mouse_down_value;

      m_text_box = new TextEditBox(keep.Value, Decimals, Suffix)
      {
        Owner = ParentWindow,
        ShowInTaskbar = false,
        Size = new Size(Width - 2 * left_to_border, Height - top_to_border)
      };
      // The box is placed inside the border, and StayWithAnchor keeps it on the slider if the
      // window moves.
      m_text_box.Location = (Point)PointToScreen(new PointF(left_to_border, top_to_border));
      m_text_box.KeyDown += OnTextChanged;
      m_text_box.LostFocus += OnLostFocus;
      m_text_box.Closed += OnTextBoxClosed;
      m_text_box.Closing += OnTextBoxClosing;
      m_text_box.Font = SliderBase.NumberFont();
      m_text_box.Topmost = true;
      m_text_box.Show();
      AnchoredPopup.StayWithAnchor(m_text_box, this);
    }

    /// <summary>
    /// Handles what happens when mouse scroll is used.
    /// </summary>
    /// <param name="e">Event argument for mouse scrolling information.</param>
    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);

      if (!AllowSliderToChange)
        return;

      // The wheel is ignored during a drag.
      if (m_mouse_down)
        return;

      if (HasFocus && Enabled)
      {
        if (m_timer.Started)
        {
          m_timer.Stop();
          OnTimerStopFunction();
        }

        // Each wheel step is a complete begin/end edit. Any open edit is closed first, and the
        // wheel delta is added directly to the percentage, clamped to 0..100.
        if (on_begin_changed_called)
        {
          OnPropertyChanged("OnEndChanged");
          on_begin_changed_called = false;
        }

        var mouse_wheel = e.Delta.Height;
        var point = m_point;
        double new_mouse_x = point.X + mouse_wheel;
        on_begin_changed_called = true;
        OnPropertyChanged("OnBeginChange");

        if (new_mouse_x < 0)
        {
          point.X = 0;
        }
        else if (new_mouse_x > 100)
        {
          point.X = 100;
        }
        else
          point.X = new_mouse_x;

        // Allows property to receive a callback.
        OnPropertyChanged(point.Id);

        if (on_begin_changed_called)
        {
          on_begin_changed_called = false;
          OnPropertyChanged("OnEndChanged");// This will invoke Client Slider Logic.
        }

        e.Handled = true;
        Invalidate();
      }
    }

    /// <summary>
    /// Handles the situation when textbox loses focus.
    /// </summary>
    /// <param name="sender">Single argument.</param>
    /// <param name="e">Event args.</param>
    private void OnLostFocus(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Handles the situation when textbox is closing.
    /// </summary>
    /// <param name="sender">Single argument.</param>
    /// <param name="e">Event args.</param>
    private void OnTextBoxClosing(object sender, EventArgs e)
    {
      try
      {
        GetTextBoxText();
      }
      catch
      {
        
      }
    }

    /// <summary>
    /// Implements the code what to do when the textbiox is closed.
    /// </summary>
    /// <param name="sender">Single argument.</param>
    /// <param name="e">Event args.</param>
    private void OnTextBoxClosed(object sender, EventArgs e)
    {      
      m_text_box = null;
    }

    /// <summary>
    /// Handles the situation when the text was changed.
    /// </summary>
    /// <param name="sender">Single argument.</param>
    /// <param name="e">Event args.</param>
    private void OnTextChanged(object sender, KeyEventArgs e)
    {
      // Both Enter and Escape apply the typed value. Closing the box applies it as well.
      if (e.Key == Keys.Escape || e.Key == Keys.Enter)
      {
        try
        {
          GetTextBoxText();
        }
        catch
        {
          // Do nothing.
        }
        finally
        {
          m_text_box.Value = Value;
        }
      }
    }

    /// <summary>
    /// Gets text from the textbox.
    /// </summary>
    private void GetTextBoxText()
    {
      // While the box shows its alternate text, nothing is applied.
      if (m_text_box.ShowAlternateText)
        return;

      var tw = m_text_box.Value;

      bool bDecimalsNumberChanged = false;

      // More typed decimals raise the shown count. A count below m_initial_decimals is reset to
      // that initial count.
      if (m_text_box.Decimals >= m_initial_decimals)
      {
        if (m_text_box.Decimals != m_point.Decimals)
        {
          m_point.Decimals = m_text_box.Decimals;
          bDecimalsNumberChanged = true;
        }
      }
      else
      {
        m_point.Decimals = m_initial_decimals;
      }

      if (bDecimalsNumberChanged)
        tw = (float)m_text_box.NewDecimalsValue;

      m_check_marker_size = true;
      // Without crossing, the typed value is clamped to MinValue..MaxValue. With crossing, it is
      // clamped to MinValue2..MaxValue2, and the range then stretches to include it, or returns to
      // the initial range when the value lies inside it.
      if (!m_bAllowValuesToCrossRange)
      {
        if (tw < MinValue)
        {
          tw = MinValue;
          m_point.X = 0;
        }

        if (tw > MaxValue)
        {
          tw = MaxValue;
          m_point.X = 100;
        }
      }
      else
      {
        if (tw < MinValue2)
        {
          tw = MinValue2;
          m_min_value = tw;
          m_point.min = tw;
          m_point.X = 0;
        }
        if (tw > MaxValue2)
        {
          tw = MaxValue2;
          m_max_value = tw;
          m_point.max = tw;
          m_point.X = 100;
        }
      }
      if (!m_bAllowValuesToCrossRange)
        m_point.X = (float)((tw - MinValue) / (MaxValue - MinValue) * 100);
      else
      {
        if (tw > MaxValue || tw > m_initial_max_value)
        {
          m_point.max = tw;
          m_max_value = m_point.max;
        }

        if (tw < MinValue)
        {
          m_point.min = tw;
          m_min_value = m_point.min;
        }
        else if (tw >= m_initial_min_value && tw <= m_initial_max_value)
        {
          m_point.min = m_initial_min_value;
          m_point.max = m_initial_max_value;
          m_min_value = m_initial_min_value;
          m_max_value = m_initial_max_value;
        }
        // For example, with range 0..150 and typed 75, X becomes 50.
        m_point.X = (float)((tw - m_min_value) / (m_max_value - m_min_value) * 100);
      }

      OnPropertyChanged(m_point.Id);

      Varies = false;

      if (on_begin_changed_called)
      {
        on_begin_changed_called = false;
        OnPropertyChanged("OnEndChanged");
      }

      ToolTip = Rhino.UI.Localization.LocalizeString("Value", 2065) + ": " + m_point.ToString();
      Invalidate();
    }
  }
}
