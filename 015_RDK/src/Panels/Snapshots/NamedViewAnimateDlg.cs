/*
 * Shows a modal settings dialog for animating named-view restoration: a checkbox, a choice between
 * constant time (frame count) and constant speed (units per frame), and a delay between frames.
 * The constructor stores the caller's values in fields, and OnLoadComplete copies them into the
 * controls. OK copies the controls back into those fields and closes with true; GetData then
 * returns them. The two radio buttons are kept mutually exclusive by their own handlers, which
 * also track the mode in m_bConstantSpeed.
 */
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.Runtime;

namespace RDK.Panels.Snapshots
{
    class NamedViewAnimateDlg : Dialog<bool>
    {
        CheckBox m_checkAnimate;
        RadioButton m_radioConstantSpeed;
        RadioButton m_radioConstantTime;
        NumericStepper m_editFrames;
        NumericStepper m_editUnitsPerFrame;
        NumericStepper m_editDelay;
        Label m_staticUnitsPerFrame;
        Label m_staticFrames;
        /// <summary>
        /// Working copy of the selected mode, written only by the radio handlers; OnOkClick commits
        /// it to m_constantSpeed.
        /// </summary>
        Boolean m_bConstantSpeed;

        /// <summary>
        /// Values passed to the constructor; OnOkClick overwrites them, so after Cancel GetData
        /// returns the original values.
        /// </summary>
        Boolean m_animate;
        Boolean m_constantSpeed;
        int  m_frames;
        double  m_unitsPerFrame;
        int  m_delay;
                      
        /// <summary>
        /// Public constructor
        /// </summary>
        public NamedViewAnimateDlg(Boolean animate, Boolean constantSpeed, int frames, double unitsPerFrame, int delay)
        {
            WindowState = WindowState.Normal;
            Title = Localization.LocalizeString("Named View Animation Settings", 1153);
            m_animate = animate;
            m_constantSpeed = constantSpeed;
            m_frames = frames;
            m_unitsPerFrame = unitsPerFrame;
            m_delay = delay;

            Resizable = false;

            // Closing without a button (for example from the title bar) yields false.
            Result = false;

            InitializeControls();
            InitializeLayout();

            // Events
            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;

        }

        void InitializeControls()
        {
            // OK Button
            DefaultButton = new Button { Text = Localization.LocalizeString("OK", 1154) };

            // Cancel Button
            AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 1155) };

            m_checkAnimate = new CheckBox { Text = Localization.LocalizeString("Animate named view restoration", 1156) };

            m_radioConstantSpeed = new RadioButton { Text = Localization.LocalizeString("Constant speed", 1157) };
            m_radioConstantTime = new RadioButton { Text = Localization.LocalizeString("Constant time", 1158) };
            m_staticUnitsPerFrame = new Label {Text = Localization.LocalizeString("units per frame", 1159), TextAlignment = TextAlignment.Left };
            m_staticFrames = new Label { Text = Localization.LocalizeString("frames", 1160), TextAlignment = TextAlignment.Left };

            // Frames and delay steppers have no decimals, so the int casts in OnOkClick lose
            // nothing; units per frame keeps 3 decimals and cannot go below 0.001.
            m_editFrames = new NumericStepper { MinValue = 0, MaxValue = 1000, DecimalPlaces = 0, Increment = 1 };
            m_editUnitsPerFrame = new NumericStepper { MinValue = 0.001, MaxValue = 1000, DecimalPlaces = 3, Increment = 1 };
            m_editDelay = new NumericStepper { MinValue = 0, MaxValue = 5000, DecimalPlaces = 0, Increment = 1 }; 

        }

        void InitializeLayout()
        {
            var layout = new TableLayout();
            layout.Padding = new Padding(10);
            layout.Spacing = new Size(5, 5);

            layout.Rows.Add(new TableRow(m_checkAnimate ));
            layout.Rows.Add(new TableRow(new TableCell(m_radioConstantTime), new TableCell(m_editFrames), new TableCell(m_staticFrames))); 
            layout.Rows.Add(new TableRow(new TableCell(m_radioConstantSpeed), new TableCell(m_editUnitsPerFrame), new TableCell(m_staticUnitsPerFrame)));
            layout.Rows.Add(new TableRow(new TableCell(new Label { Text = Localization.LocalizeString("Delay between frames", 1161) }), new TableCell(m_editDelay), new TableCell(new Label { Text = Localization.LocalizeString("milliseconds", 1162), TextAlignment = TextAlignment.Left })));

            // A null row takes up spare height so the rows above keep their natural size.
            layout.Rows.Add(null);
            // Leading null cell pushes the buttons right; OK comes first on Windows and Cancel
            // first elsewhere.
            layout.Rows.Add(new TableRow(null,
                  HostUtils.RunningOnWindows ? DefaultButton : AbortButton,
                  HostUtils.RunningOnWindows ? AbortButton : DefaultButton
              ));

            Content = layout;
            this.UseRhinoStyle();

        }

        void DisplayData()
        {
            m_checkAnimate.Checked = m_animate;
            m_radioConstantSpeed.Checked = m_constantSpeed;
            m_radioConstantTime.Checked = !m_constantSpeed;
            m_editDelay.Value = (double)m_delay;
            m_editFrames.Value = (double)m_frames;
            m_editUnitsPerFrame.Value = m_unitsPerFrame;
        }
        /// <summary>
        /// Only the stepper and label of the selected mode are enabled; with neither radio checked,
        /// both pairs are disabled.
        /// </summary>
        void EnableDisableControls()
        {
            var en = m_radioConstantSpeed.Checked;
            m_staticUnitsPerFrame.Enabled = en; 
            m_editUnitsPerFrame.Enabled = en;

            en = m_radioConstantTime.Checked;
            m_staticFrames.Enabled = en;
            m_editFrames.Enabled = en; 
        }

        #region EventHandlers
        /// <summary>
        /// Handlers are registered before DisplayData, so any CheckedChanged raised while the
        /// radios are set reaches OnConstantSpeedChanged or OnConstantTimeChanged, which brings
        /// m_bConstantSpeed in line with m_constantSpeed.
        /// </summary>
        void OnLoadComplete(object sender, EventArgs e)
        {
            // Load data into the controls.
            RegisterControlEvents();
            DisplayData();
            EnableDisableControls();
        }
        
        void OnUnLoad(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
        }

        void RegisterControlEvents()
        {
            AbortButton.Click += OnCancelClick;
            DefaultButton.Click += OnOkClick;

            m_radioConstantSpeed.CheckedChanged += OnConstantSpeedChanged;
            m_radioConstantTime.CheckedChanged += OnConstantTimeChanged;
        }

        void UnRegisterControlEvents()
        {
            AbortButton.Click -= OnCancelClick;
            DefaultButton.Click -= OnOkClick;

            m_radioConstantSpeed.CheckedChanged -= OnConstantSpeedChanged;
            m_radioConstantTime.CheckedChanged -= OnConstantTimeChanged;
        }

        /// <summary>
        /// Handlers are detached before unchecking the other radio so that its CheckedChanged does
        /// not run the opposite handler, which would flip m_bConstantSpeed back and re-enter this
        /// one.
        /// </summary>
        void OnConstantSpeedChanged(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
            m_radioConstantTime.Checked = false;
            m_bConstantSpeed = true;
            EnableDisableControls();
            RegisterControlEvents();
        }

        void OnConstantTimeChanged(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
            m_radioConstantSpeed.Checked = false;
            m_bConstantSpeed = false;
            EnableDisableControls();
            RegisterControlEvents();
        }
       
        /// <summary>
        /// Call after ShowModal; every ref argument is overwritten with the stored values, whether
        /// the dialog ended with OK or Cancel.
        /// </summary>
        public void GetData( ref Boolean animate, ref Boolean constantSpeed, ref int frames, ref double unitsPerFrame, ref  int delay)
        {
            animate = m_animate;
            constantSpeed = m_constantSpeed;
            frames = m_frames;
            unitsPerFrame = m_unitsPerFrame;
            delay = m_delay;
        }
        /// <summary>
        /// Example: frames stepper at 24 and constant time selected gives m_frames = 24 and
        /// m_constantSpeed = false.
        /// </summary>
        void OnOkClick(object sender, EventArgs e)
        {  
            m_delay = (int)m_editDelay.Value;
            m_animate = m_checkAnimate.Checked.Value;
            m_frames = (int)m_editFrames.Value;
            m_unitsPerFrame = m_editUnitsPerFrame.Value;
            m_constantSpeed = m_bConstantSpeed;

            Close(true);
        }
        void OnCancelClick(object sender, EventArgs e)
        {
            Close(false);
        }
        #endregion /* EventHandlers */

        #region Overriden_Methods

        protected override void OnClosing(CancelEventArgs e)
        {
            // SavePosition runs on every close path, including OK, Cancel and the title-bar close.
            base.OnClosing(e);
            this.SavePosition();
        }

        #endregion
    }
}
