/*
 * Edits a SnapShotsSlideshowSettings object in a fixed-size dialog. The controls are built in the
 * constructor and filled from the settings once loading completes. The button handlers are
 * attached on load and detached on unload. OK copies every control value back into the settings
 * object and closes with true; Cancel closes with false and writes nothing.
 */
using System;
using Rhino.UI;
using Rhino.Runtime;
using Rhino.Render.DataSources;
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Panels.Snapshots
{
  class SnapShotsSlideshowSettingsDlg : Dialog<bool>
  {
    CheckBox m_checkFullscreen;
    CheckBox m_checkFloatingView;
    CheckBox m_checkMaximizeActiveView;
    CheckBox m_checkRepeat;
    CheckBox m_checkSepAutomatic;
    NumericStepper m_editDelay;

    SnapShotsSlideshowSettings m_settings;
    public SnapShotsSlideshowSettingsDlg(SnapShotsSlideshowSettings settings) : base()
    {
      WindowState = WindowState.Normal;
      Title = Rhino.UI.Localization.LocalizeString("Slideshow Settings", 1105);
      m_settings = settings;

      Resizable = false;
      // Closing by the window frame leaves this false.
      Result = false;
      InitializeControls();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    void InitializeControls()
    {
      var ok_button = new Button();
      ok_button.Text = Rhino.UI.Localization.LocalizeString("OK", 1106);
      DefaultButton = ok_button;

      var cancel_button = new Button();
      cancel_button.Text = Rhino.UI.Localization.LocalizeString("Cancel", 1107);
      AbortButton = cancel_button;

      m_checkFullscreen = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Fullscreen", 1108) };
      m_checkFloatingView = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Floating view", 1109) };
      m_checkMaximizeActiveView = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Maximize active view", 1110) };
      m_checkRepeat = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Repeat", 1111) };
      m_checkSepAutomatic = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Show each snapshot for", 1112) };
      // The minimum is 1 and two decimals are shown, but OnOkClick truncates to int, so 2.75 is
      // stored as 2.
      m_editDelay = new NumericStepper() { MinValue = 1, DecimalPlaces = 2, Increment = 1 };
    }

    void InitializeLayout()
    {
      var layout = new TableLayout() { Padding = new Padding(10), Spacing = new Size(5, 5) };
      layout.Rows.Add(m_checkFullscreen);
      if (HostUtils.RunningOnWindows)
        layout.Rows.Add(m_checkFloatingView);
      layout.Rows.Add(m_checkMaximizeActiveView);
      layout.Rows.Add(m_checkRepeat);
      layout.Rows.Add(new TableRow(m_checkSepAutomatic, m_editDelay, new Label() { Text = Rhino.UI.Localization.LocalizeString("seconds", 1113), TextAlignment = TextAlignment.Left }));
      // The empty row takes the spare height, which keeps the buttons at the bottom.
      layout.Rows.Add(null);
      // OK comes before Cancel on Windows and after it elsewhere; the leading null cell pushes
      // both to the right.
      layout.Rows.Add(new TableRow(null, HostUtils.RunningOnWindows ? DefaultButton : AbortButton, HostUtils.RunningOnWindows ? AbortButton : DefaultButton));
      Content = layout;

      this.UseRhinoStyle();
    }

    void DisplayData()
    {
      m_checkFloatingView.Checked = m_settings.FloatingView;
      m_checkFullscreen.Checked = m_settings.Fullscreen;
      m_checkMaximizeActiveView.Checked = m_settings.MaximizedView;
      m_checkRepeat.Checked = m_settings.RepeatAtEnd;
      m_checkSepAutomatic.Checked = m_settings.StepAutomatic;
      m_editDelay.Value = m_settings.Delay;
    }

    /// <summary>
    /// Handlers are attached here rather than in the constructor so that OnUnLoad can detach them
    /// as a pair.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
      DisplayData();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    void RegisterControlEvents()
    {
      AbortButton.Click += OnCancelClick;
      DefaultButton.Click += OnOkClick;
    }

    void UnRegisterControlEvents()
    {
      AbortButton.Click -= OnCancelClick;
      DefaultButton.Click -= OnOkClick;
    }

    private void OnOkClick(object sender, EventArgs e)
    {
      m_settings.Delay = (int)m_editDelay.Value;
      // These boxes are two-state and were filled from bools in DisplayData, so Value reads that
      // bool.
      m_settings.FloatingView = m_checkFloatingView.Checked.Value;
      m_settings.Fullscreen = m_checkFullscreen.Checked.Value;
      m_settings.MaximizedView = m_checkMaximizeActiveView.Checked.Value;
      m_settings.RepeatAtEnd = m_checkRepeat.Checked.Value;
      m_settings.StepAutomatic = m_checkSepAutomatic.Checked.Value;
      Close(true);
    }
    private void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }
  }
}
