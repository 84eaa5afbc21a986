/*
 * Two modal Eto dialogs for snapshot playback. The first copies a SnapShotsAnimationSettings
 * object into its controls when loaded, keeps the two mode radio buttons exclusive by hand, and
 * writes the values back only when OK is pressed. The second runs a slideshow through a
 * SnapShotsSlideshowController. A UITimer advances an index into the controller's snapshot list
 * and restores that snapshot. Any user action that arrives while a restore is running is recorded,
 * the controller is cancelled, and Restore replays the action once the controller returns. Event
 * handlers are detached around changes the code makes itself, so setting control state does not
 * re-enter them.
 */
using System;
using System.Linq;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Panels.Snapshots
{
  /// <summary>
  /// The dialog result is true only after OK has copied the control values into the settings
  /// object; Cancel closes with false and leaves the object untouched.
  /// </summary>
  internal class SnapShotsAnimationSettingsDlg : Dialog<bool>
  {
    // Controls
    CheckBox m_checkAnimate;
    RadioButton m_radioConstantSpeed;
    RadioButton m_radioConstantTime;

    NumericStepper m_editFrames;
    NumericStepper m_editUnitsPerFrame;
    NumericStepper m_editDelay;

    Label m_staticUnitsPerFrame;
    Label m_staticFrames;

    // Data
    Boolean m_bConstantSpeed;
    /// <summary>
    /// This is the caller's object, edited in place by OnOkClick, so the caller sees the new values
    /// through its own reference.
    /// </summary>
    SnapShotsAnimationSettings m_settings;

    // Methods
    public SnapShotsAnimationSettingsDlg(SnapShotsAnimationSettings settings)
    {
      WindowState = Eto.Forms.WindowState.Normal;
      
      Title = Localization.LocalizeString("Animation Settings", 1114);
      m_settings = settings;
      Resizable = false;
      // Starting from false means any close that does not go through OnOkClick reports false.
      Result = false;
      
      InitializeControls();
      InitializeLayout();

      // Loading data and hooking control events wait until LoadComplete, and UnLoad detaches those
      // handlers again.
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    private void InitializeControls()
    {
      base.DefaultButton = new Eto.Forms.Button { Text = Localization.LocalizeString("OK", 1115) };
      base.AbortButton = new Eto.Forms.Button { Text = Localization.LocalizeString("Cancel", 1116) };
      m_checkAnimate = new CheckBox { Text = Localization.LocalizeString("Animate snapshot restoration", 1117) };
      m_radioConstantSpeed = new RadioButton { Text = Localization.LocalizeString("Constant speed", 1130) };
      m_radioConstantTime = new RadioButton { Text = Localization.LocalizeString("Constant time", 1131) };
      m_staticUnitsPerFrame = new Label { Text = Localization.LocalizeString("units per frame", 1132), TextAlignment = TextAlignment.Left };
      m_staticFrames = new Label { Text = Localization.LocalizeString("frames", 1133), TextAlignment = TextAlignment.Left };
      // The frame count is a whole number from 0 to 1000; units per frame has a floor of 0.001, so
      // it can never be zero; the delay runs from 0 to 5000.
      m_editFrames = new NumericStepper { MinValue = (double)0, MaxValue = (double)1000, DecimalPlaces = 0, Increment = 1.0 };
      m_editUnitsPerFrame = new NumericStepper { MinValue = 0.001, MaxValue = 1000, DecimalPlaces = 3, Increment = 1.0 };
      m_editDelay = new NumericStepper { MinValue = (double)0, MaxValue = (double)5000, DecimalPlaces = 0, Increment = 1.0 };

    }

    private void InitializeLayout()
    {
      TableLayout table = new TableLayout();
      table.Padding = new Padding(10);
      table.Spacing = new Size(5, 5);

      table.Rows.Add(m_checkAnimate);
      table.Rows.Add(new TableRow(m_radioConstantTime, m_editFrames, m_staticFrames));
      table.Rows.Add(new TableRow(m_radioConstantSpeed, m_editUnitsPerFrame, m_staticUnitsPerFrame));
      table.Rows.Add(new TableRow(new TableCell(new Label { Text = Localization.LocalizeString("Delay between frames", 1134) }), m_editDelay, new TableCell(new Label { Text = Localization.LocalizeString("milliseconds", 1135), TextAlignment = TextAlignment.Left })));
      // The empty row takes up the spare height, which keeps the button row at the bottom.
      table.Rows.Add(null);
      // The leading null cell pushes the buttons to the right. OK comes before Cancel on Windows,
      // and the order is reversed on other platforms.
      table.Rows.Add(new TableRow(null, HostUtils.RunningOnWindows ? DefaultButton : AbortButton, HostUtils.RunningOnWindows ? AbortButton : DefaultButton));
      
      Content = table;

      EtoExtensions.UseRhinoStyle(this);
    }

    private void DisplayData()
    {
      m_checkAnimate.Checked = m_settings.Animate;
      // The mode is kept in m_bConstantSpeed as well as in the radios, and OnOkClick reads this
      // field rather than the radio state.
      m_bConstantSpeed = m_settings.ConstantSpeed;
      m_radioConstantSpeed.Checked = m_settings.ConstantSpeed;
      m_radioConstantTime.Checked = !m_settings.ConstantSpeed;
      m_editDelay.Value = (double)m_settings.Delay;
      m_editFrames.Value = (double)m_settings.Frames;
      m_editUnitsPerFrame.Value = m_settings.UnitsPerFrame;
    }

    /// <summary>
    /// Each numeric field is enabled only in its own mode: units per frame with constant speed,
    /// frames with constant time. The animate box and the delay stay enabled in both modes.
    /// </summary>
    private void EnableDisableControls()
    {
      bool enable = m_radioConstantSpeed.Checked;
      m_staticUnitsPerFrame.Enabled = enable;
      m_editUnitsPerFrame.Enabled = enable;

      enable = m_radioConstantTime.Checked;
      m_staticFrames.Enabled = enable;
      m_editFrames.Enabled = enable;
    }

    /// <summary>
    /// Handlers are attached before DisplayData, so they may fire while the radios are loaded, but
    /// they only set the same mode being loaded.
    /// </summary>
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

      m_radioConstantSpeed.CheckedChanged += OnConstantSpeedChanged;
      m_radioConstantTime.CheckedChanged += OnConstantTimeChanged;
    }

    private void UnRegisterControlEvents()
    {
      this.AbortButton.Click -= OnCancelClick;
      this.DefaultButton.Click -= OnOkClick;

      m_radioConstantSpeed.CheckedChanged -= OnConstantSpeedChanged;
      m_radioConstantTime.CheckedChanged -= OnConstantTimeChanged;
    }

    private void OnConstantSpeedChanged(object sender, EventArgs e)
    {
      // Handlers are detached first so that clearing the other radio does not fire its handler and
      // flip m_bConstantSpeed back. For example, clicking Constant speed fires this method, clears
      // Constant time silently, and leaves the flag true.
      UnRegisterControlEvents();
      m_radioConstantTime.Checked = false;
      m_bConstantSpeed = true;
      EnableDisableControls();
      RegisterControlEvents();
    }

    /// <summary>
    /// This mirrors OnConstantSpeedChanged: Constant speed is cleared with handlers detached, and
    /// the flag ends up false.
    /// </summary>
    private void OnConstantTimeChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      m_radioConstantSpeed.Checked = false;
      m_bConstantSpeed = false;
      EnableDisableControls();
      RegisterControlEvents();
    }

    private void OnOkClick(object sender, EventArgs e)
    {
      // The casts drop any fractional part, but the steppers for delay and frames allow no decimal
      // places.
      m_settings.Delay = (Int32)m_editDelay.Value;
      m_settings.Animate = m_checkAnimate.Checked.Value;
      m_settings.Frames = (Int32)m_editFrames.Value;
      m_settings.UnitsPerFrame = m_editUnitsPerFrame.Value;
      m_settings.ConstantSpeed = m_bConstantSpeed;
      this.Close(true);
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
      this.Close(false);
    }
  }

  /// <summary>
  /// The dialog closes with true from Stop, Escape, or when a non-repeating show runs past its last
  /// snapshot.
  /// </summary>
  internal class SnapShotsSlideshowControllerDlg : Dialog<bool>
  {
    /// <summary>
    /// The icon size is in pixels; each button is made two pixels larger than its icon.
    /// </summary>
    static readonly int szButtonIcon = 32;

    /// <summary>
    /// This records which action was asked for while a restore was running, so that Restore can
    /// replay it afterwards; uaNone means nothing is pending.
    /// </summary>
    enum UserAction
    {
      uaNone = 100,
      uaStart,
      uaPause,
      uaStop,
      uaLeft,
      uaRight,
      uaComboChange
    }

    // Controls
    Button m_btStartPause;
    Button m_btStop;
    Button m_btLeft;
    Button m_btRight;

    DropDown m_comboSnapshots;

    // Data
    SnapShotsSlideshowController m_controller;

    UserAction m_eUserAction = UserAction.uaNone;
    /// <summary>
    /// These values are copied from the controller once, in the constructor, so later changes on
    /// the controller are not seen here.
    /// </summary>
    Boolean m_bRepeat;
    Boolean m_bStepAutomatic;
    /// <summary>
    /// This flag is true only while m_controller.Restore is running, and RestoreActiveCheck and
    /// Restore use it to detect a restore in progress.
    /// </summary>
    Boolean m_bRestoring;
    /// <summary>
    /// True means playing: the pause icon is shown and the drop-down is disabled.
    /// </summary>
    Boolean m_bStartPauseChecked;
    Int32 m_iDelay;
    /// <summary>
    /// The position in m_controller.Snapshots(); it is -1 when the start snapshot name is not in
    /// the list.
    /// </summary>
    Int32 m_iIndex;
    UITimer m_timer;

    public SnapShotsSlideshowControllerDlg(SnapShotsSlideshowController controller)
    {
      WindowState = Eto.Forms.WindowState.Normal;
      if (HostUtils.RunningOnWindows)
        WindowStyle = Eto.Forms.WindowStyle.Default;
      else
        WindowStyle = Eto.Forms.WindowStyle.None;

      this.Style = "mac-dialog-movable";

      this.Maximizable = false;
      this.Resizable = false;
      this.Result = false;
      m_controller = controller;
      m_bRepeat = controller.RepeatAtEnd;
      m_bStepAutomatic = controller.StepAutomatic;
      m_iDelay = controller.Delay;
      m_iIndex = SnapshotIndex();

      m_timer = new UITimer();
      // The controller's delay sets the time between automatic steps.
      m_timer.Interval = m_iDelay;
      m_timer.Elapsed += OnTimer;

      InitializeControls();
      InitializeLayout();

      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    private void InitializeControls()
    {
      Size szButton = new Size(szButtonIcon + 2, szButtonIcon + 2);

      m_btStartPause = new Button { Size = szButton, Image = Icon.FromResource("RDK.Resources.play.ico").WithSize(szButtonIcon, szButtonIcon), ToolTip = Localization.LocalizeString("Start Slideshow", 1136) };
      m_btStop = new Button { Size = szButton, Image = Icon.FromResource("RDK.Resources.stop.ico").WithSize(szButtonIcon, szButtonIcon), ToolTip = Localization.LocalizeString("Stop Slideshow", 1137) };
      m_btLeft = new Button { Size = szButton, Image = Icon.FromResource("RDK.Resources.backwards.ico").WithSize(szButtonIcon, szButtonIcon), ToolTip = Localization.LocalizeString("Previous Snapshot", 1138) };
      m_btRight = new Button { Size = szButton, Image = Icon.FromResource("RDK.Resources.forwards.ico").WithSize(szButtonIcon, szButtonIcon), ToolTip = Localization.LocalizeString("Next Snapshot", 1139) };

      m_comboSnapshots = new DropDown();

      // The list is filled before layout, and SnapIndexToComboBox already attaches the handlers at
      // this point.
      PopulateSnapshots();
    }

    private void InitializeLayout()
    {
      TableLayout table = new TableLayout();
      table.Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.SmallControl);
      table.Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Tight);
      table.Rows.Add(new TableRow(m_btStartPause, m_btStop, m_btLeft, m_btRight, m_comboSnapshots));

      Content = table;

      EtoExtensions.UseRhinoStyle(this);
    }

    private void PopulateSnapshots()
    {
      m_comboSnapshots.Items.Clear();

      var snaps = m_controller.Snapshots();
      foreach (var snap in snaps)
        m_comboSnapshots.Items.Add(snap);

      SnapIndexToComboBox();
    }

    /// <summary>
    /// An index past the item count is ignored, while -1 passes through and clears the selection.
    /// Handlers are detached so that this programmatic selection does not run OnSelectionChanged
    /// and start a second restore. The method always leaves the handlers attached afterwards.
    /// </summary>
    private void SnapIndexToComboBox()
    {
      if (m_iIndex >= m_comboSnapshots.Items.Count)
        return;

      UnRegisterControlEvents();
      m_comboSnapshots.SelectedIndex = m_iIndex;
      RegisterControlEvents();
    }

    /// <summary>
    /// The search compares names in list order and returns the first match, or -1 when the name is
    /// absent or the list is empty.
    /// </summary>
    private Int32 SnapshotIndex()
    {
      var startName = m_controller.StartSnapshot();
      var snaps = m_controller.Snapshots();
      for (Int32 i = 0; i < snaps.Length; i++)
        if (startName == snaps[i])
          return i;

      return -1;
    }

    /// <summary>
    /// The list is fetched again on each call, so the range check is made against its current
    /// length.
    /// </summary>
    private String SnapshotName()
    {
      var snaps = m_controller.Snapshots();
      var count = snaps.Length;
      if (m_iIndex < 0 || m_iIndex >= count)
        return "";

      return snaps[m_iIndex];
    }

    /// <summary>
    /// While a restore runs, the action is stored, overwriting any earlier pending one, and the
    /// controller is asked to cancel. The return value of true tells the caller to stop, because
    /// Restore replays the action once the controller returns.
    /// </summary>
    private Boolean RestoreActiveCheck(UserAction action)
    {
      if (m_bRestoring)
      {
        m_eUserAction = action;
        m_controller.Cancel();
        return true;
      }

      return false;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
      // Opening the dialog goes straight into playing: the flag turns from false to true, the
      // pause icon appears, and the timer starts if automatic stepping is on.
      OnPlayPauseClicked(sender, e);
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// This guard makes registering and unregistering idempotent. SnapIndexToComboBox registers
    /// during construction and OnLoadComplete registers again, and without the guard every handler
    /// would be attached twice.
    /// </summary>
    private bool m_bEventsAreRegistered;
    
    private void RegisterControlEvents()
    {
      if (!m_bEventsAreRegistered)
      {
        m_bEventsAreRegistered = true;
        m_btStop.Click += OnStopClicked;
        m_btStartPause.Click += OnPlayPauseClicked;
        m_btRight.Click += OnForwardClicked;
        m_btLeft.Click += OnBackwardClicked;
        m_comboSnapshots.SelectedIndexChanged += OnSelectionChanged;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_bEventsAreRegistered)
      {
        m_bEventsAreRegistered = false;
        m_btStop.Click -= OnStopClicked;
        m_btStartPause.Click -= OnPlayPauseClicked;
        m_btRight.Click -= OnForwardClicked;
        m_btLeft.Click -= OnBackwardClicked;
        m_comboSnapshots.SelectedIndexChanged -= OnSelectionChanged;
      }
    }

    private void UpdateControls()
    {
      bool play = !m_bStartPauseChecked;
      if (play)
      {
        m_btStartPause.ToolTip = Localization.LocalizeString("Start Slideshow", 1140);
        m_btStartPause.Image = Icon.FromResource("RDK.Resources.play.ico").WithSize(szButtonIcon, szButtonIcon);
        m_comboSnapshots.Enabled = true;
      }
      else
      {
        m_btStartPause.ToolTip = Localization.LocalizeString("Pause Slideshow", 1141);
        m_btStartPause.Image = Icon.FromResource("RDK.Resources.pause.ico").WithSize(szButtonIcon, szButtonIcon);
        // The drop-down is disabled while playing, so the user cannot change the selection during
        // automatic stepping.
        m_comboSnapshots.Enabled = false;
      }
    }

    private void OnSelectionChanged(object sender, EventArgs e)
    {
      if (RestoreActiveCheck(UserAction.uaComboChange))
        return;

      var index = m_comboSnapshots.SelectedIndex;
      if (index < 0 || index >= m_controller.Snapshots().Length)
        return;

      m_iIndex = index;
      // Passing true for bNoAnimation makes a manual jump restore without animation; only timer
      // steps pass false.
      Restore(SnapshotName(), true);
    }

    private void OnStopClicked(object sender, EventArgs e)
    {
      if (RestoreActiveCheck(UserAction.uaStop))
        return;

      m_timer.Stop();
      this.Close(true);
    }

    private void OnPlayPauseClicked(object sender, EventArgs e)
    {
      // The timer is always stopped first and is started again only when switching into play with
      // automatic stepping enabled.
      m_timer.Stop();
      m_bStartPauseChecked = !m_bStartPauseChecked;
      UpdateControls();

      bool play = !m_bStartPauseChecked;
      if (play)
      {
        RestoreActiveCheck(UserAction.uaPause);
        return;
      }

      // A replayed uaStart calls this method again, which toggles the state once more.
      if (RestoreActiveCheck(UserAction.uaStart))
        return;

      if (m_bStepAutomatic)
        m_timer.Start();
    }

    /// <summary>
    /// A manual step pauses playback. The index wraps forward: with three snapshots, index 2
    /// becomes 3 and then 0.
    /// </summary>
    private void OnForwardClicked(object sender, EventArgs e)
    {
      if (RestoreActiveCheck(UserAction.uaRight))
        return;

      m_timer.Stop();
      m_bStartPauseChecked = false;
      UpdateControls();

      m_iIndex++;
      if (m_iIndex >= m_controller.Snapshots().Length)
        m_iIndex = 0;

      SnapIndexToComboBox();
      Restore(SnapshotName(), true);
    }

    private void OnBackwardClicked(object sender, EventArgs e)
    {
      if (RestoreActiveCheck(UserAction.uaLeft))
        return;

      m_timer.Stop();
      m_bStartPauseChecked = false;
      UpdateControls();

      var count = m_controller.Snapshots().Length;
      // The index wraps backward: 0 becomes -1 and then count - 1, which is 2 for three snapshots;
      // the initial -1 also ends up at count - 1.
      m_iIndex--;
      if (m_iIndex < 0)
        m_iIndex = count - 1;

      SnapIndexToComboBox();
      Restore(SnapshotName(), true);
    }

    /// <summary>
    /// Restore refuses to nest and returns false if a restore is already running. The flag is
    /// cleared before any replay so that the replayed handler's RestoreActiveCheck passes through
    /// instead of recording itself again. The pending action is reset before it is dispatched.
    /// After a replay the method returns false, so OnTimer does not restart the timer.
    /// </summary>
    private Boolean Restore(String name, Boolean bNoAnimation)
    {
      if (m_bRestoring)
        return false;

      m_bRestoring = true;
      bool success = m_controller.Restore(name, bNoAnimation);
      m_bRestoring = false;

      if (m_controller.IsCancelled() && UserAction.uaNone != m_eUserAction)
      {
        UserAction eAction = m_eUserAction;
        m_eUserAction = UserAction.uaNone;

        if (UserAction.uaStart == eAction)
          OnPlayPauseClicked(this, EventArgs.Empty);
        else if (UserAction.uaPause == eAction)
        {
        }
        else if (UserAction.uaStop == eAction)
          OnStopClicked(this, EventArgs.Empty);
        else if (UserAction.uaLeft == eAction)
          OnBackwardClicked(this, EventArgs.Empty);
        else if (UserAction.uaRight == eAction)
          OnForwardClicked(this, EventArgs.Empty);
        else if (UserAction.uaComboChange == eAction)
          OnSelectionChanged(this, EventArgs.Empty);

        return false;
      }
      return success;
    }

    private void OnTimer(object sender, EventArgs e)
    {
      // The timer is stopped while a step is restored, so it cannot fire again mid-restore; it
      // restarts only if Restore reports success.
      m_timer.Stop();

      var count = m_controller.Snapshots().Count();

      m_iIndex++;
      if (m_iIndex >= count)
      {
        // Past the last snapshot, the show closes unless it repeats, in which case it wraps to
        // index 0.
        if (!m_bRepeat)
        {
          this.Close(true);
          return;
        }

        m_iIndex = 0;
      }
      SnapIndexToComboBox();

      if (Restore(SnapshotName(), false))               // When ready
        m_timer.Start();                                // restart timer
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      // On Windows the dialog closes at once after stopping the timer. On other platforms a
      // running restore instead records uaStop, cancels the controller and vetoes this close, and
      // the replayed OnStopClicked closes the dialog after the restore returns.
      if (HostUtils.RunningOnWindows)
      {
        m_timer.Stop();
        base.OnClosing(e);
        return;
      }

      if (RestoreActiveCheck(UserAction.uaStop))
      {
        e.Cancel = true;
        return;
      }

      m_timer.Stop();
      base.OnClosing(e);
      return;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Escape, Left, Right and Space run the same handlers as the Stop, Previous, Next and
      // Start/Pause buttons and mark the key handled; any other key goes to the base class.
      if (e.Key == Keys.Escape)
        OnStopClicked(this, e);

      else if (e.Key == Keys.Left)
        OnBackwardClicked(this, e);

      else if (e.Key == Keys.Right)
        OnForwardClicked(this, e);

      else if (e.Key == Keys.Space)
        OnPlayPauseClicked(this, e);

      else
      {
        base.OnKeyDown(e);
        return;
      }

      e.Handled = true;
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
    }
  }
}
