using System;
using System.Runtime.InteropServices;
using System.ComponentModel;



using RDK.Controls;
using RDK.RenderContent;

using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.UI;
using Rhino.Runtime;

namespace RDK.Panels.CustomCurveDlg
{
    [Guid("A8BFD622-184E-4DE4-BCF8-27119D79370D")]
    class CustomCurveDlg : RDK.RdkDialog 
    {
        public static Guid PanelId
        {
            //You must give your dialog a unique ID. You use this ID to open and close the
            //dialog or check whether it is currently visible. This is the right way to do this
            //instead of keeping a pointer to the dialog because it may get created and deleted
            //at various times.
            get { return typeof(CustomCurveDlg).GUID; }
        }

        //This string is really the XML for a CustomCurve file.
        private string m_xml;

        //hooked up switch. Pattern is instead of registering for control events in the OnShown event, registering
        //for events when the window "Loads", and then unregistering the events when it "UnLoads"
        private bool m_hook = false;

        //Need a different event item to raise the XMLChanged event
        public event CustomCurveChangedHandler OnCustomCurveChanged;

        public delegate void CustomCurveChangedHandler(object sender, CustomCurveEventArgs e);

        /// <summary>Read-only accessor that can always be called safely</summary>
        /// <returns>This dialog's RenderContent-style XML (which may be empty)</returns>
        public string XML => m_xml;

        /// <summary>
        /// Constructor passes in the dialog's initial XML
        /// </summary>
        /// <param name="xml"></param>
        public CustomCurveDlg(string xml)
        {
            m_xml = xml;
            InitializeComponents();
            InitializeLayout();
            EnableDisableControls();

            // Hook up load and unload events so we can connect event handlers for custom controls
            LoadComplete += OnLoadComplete;
            // Handlers go on at LoadComplete and come off at UnLoad, so a dialog that loads again
            // neither loses them nor hooks them twice.
            UnLoad += OnUnLoad;




        }


        // This function is used to create the view 
        private void InitializeComponents()
        {
            WindowState = WindowState.Normal;

            Title = Localization.LocalizeString("Custom Curve", 775);
            MinimumSize = new Size(250, 200);
            Resizable = true;
            Result = false;

            DefaultButton = new Button() { Text = HostUtils.RunningOnWindows ? Localization.LocalizeString("OK", 222) : Localization.LocalizeString("Apply", 223) };
            AbortButton = new Button() { Text = Localization.LocalizeString("Cancel", 224) };

            m_add_button = new Button() { Text = Localization.LocalizeString("Add", 1193) };
            m_select_all_button = new Button() { Text = Localization.LocalizeString("Select All", 1194) };
            m_delete_button = new Button() { Text = Localization.LocalizeString("Delete", 1195) };
            m_reset_graph_button = new Button() { Text = Localization.LocalizeString("Reset Graph...", 1196) };
            m_reset_display_button = new Button() { Text = Localization.LocalizeString("Reset Display...", 1197) };
            m_a_button = new Button() { Text = Localization.LocalizeString("A", 1198), Width = 18 };
            m_r_button = new Button() { Text = Localization.LocalizeString("R", 1199), Width = 18 };
            m_g_button = new Button() { Text = Localization.LocalizeString("G", 1200), Width = 18 };
            m_b_button = new Button() { Text = Localization.LocalizeString("B", 1201), Width = 18 };
            m_ok_button = new Button() { Text = Localization.LocalizeString("OK", 1202) };
            m_cancel_button = new Button() { Text = Localization.LocalizeString("Cancel", 1203) };
            m_help_button = new Button() { Text = Localization.LocalizeString("Help", 1204), Enabled = false };

            m_zoom_lb = new Label() { Text = Localization.LocalizeString("Zoom", 1205) };
            m_zoom_in_btn = new Button() { Text = "+", Width = 40 };
            m_zoom_out_btn = new Button() { Text = "-", Width = 40 };

            m_curve_colors = new ColorsControl();


            m_custom_curve = new CustomCurveControl();
            m_custom_curve.InitializeViewModel();
            m_custom_curve.SetGraphXML(m_xml);

            m_swatch = new SwatchCtrl(m_xml);

        }

        // This function is used to handle the layout 
        void InitializeLayout()
        {

            TableLayout button_layout = new TableLayout
            {
                Spacing = new Size(10, 10),
                Rows =
                {
                    DefaultButton,
                    AbortButton,
                    m_help_button,
                    null
                }

            };

            TableLayout rgba_layout = new TableLayout
            {
                Spacing = new Size(2, 2),
                Rows =
                {
                    new TableRow(new TableCell(null, true), m_r_button, m_g_button, m_b_button, m_a_button, null),
                    null
                }

            };

            TableLayout zoom_layout = new TableLayout
            {
                Spacing = new Size(2, 2),
                Rows =
                {
                    new TableRow(new TableCell(m_zoom_lb,true), new TableCell( m_zoom_in_btn,false),new TableCell( m_zoom_out_btn,false))
                    
                }

            };

            Control rhs_button_layout = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    m_add_button,
                    m_delete_button,
                    m_select_all_button,
                    rgba_layout,
                    m_swatch,
                    m_reset_display_button,
                    m_reset_graph_button,
                    zoom_layout,
                    button_layout,
                    null
                }

            };

            TableLayout graph_layout = new TableLayout
            {
                Padding = new Padding(10),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(new TableCell(m_custom_curve, true)) { ScaleHeight = true },
                    m_curve_colors,
                }

            };


            TableLayout complete_layout = new TableLayout
            {
                Padding = new Padding(10),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(new TableCell(graph_layout, true), new TableCell( rhs_button_layout) ),

                    
                }

            };


            Content = complete_layout;
        }

        // Need these bits of code to properly regsiter and unload event handlers
        void OnLoadComplete(object sender, EventArgs e)
        {
            RegisterControlEvents();
        }

        void OnUnLoad(object sender, EventArgs e)
        {
            UnRegisterControlEvents();

        }


        // event handler of load - setup event handlers
        void RegisterControlEvents()
        {
            // m_hook keeps this idempotent: a second call before UnRegisterControlEvents adds no
            // duplicate handlers, which would make each click act twice.
            if(m_hook==false)
            {
                AbortButton.Click += OnCancelClick;
                DefaultButton.Click += OnOkClick;

                // The curve control's own listeners start and stop together with this dialog's
                // handlers.
                m_custom_curve.HookListeners();

                
                m_custom_curve.PropertyChanged += CustomCurveChanged;
                m_custom_curve.MouseUp += OnMouseUp;

                m_reset_display_button.Click += OnResetDisplay;
                m_reset_graph_button.Click += OnResetClick;

                m_add_button.Click += OnAddClick;
                m_delete_button.Click += OnDeleteClick;
                m_select_all_button.Click += OnSelectAllClick;

                m_r_button.Click += OnRClick;
                m_g_button.Click += OnGClick;
                m_b_button.Click += OnBClick;
                m_a_button.Click += OnAClick;

                m_zoom_in_btn.Click += OnZoomIn;
                m_zoom_out_btn.Click += OnZoomOut;

                // Set only after every handler is attached; UnRegisterControlEvents uses it to
                // decide whether there is anything to detach.
                m_hook = true;
            }

        }

        // event handler of unload - tear down event handlers
        void UnRegisterControlEvents()
        {
            if (m_hook == true)
            {
                AbortButton.Click -= OnCancelClick;
                DefaultButton.Click -= OnOkClick;

                m_custom_curve.UnHookListeners();
                m_custom_curve.PropertyChanged -= CustomCurveChanged;
                m_custom_curve.MouseUp -= OnMouseUp;

                m_reset_display_button.Click -= OnResetDisplay;
                m_reset_graph_button.Click -= OnResetClick;

                m_add_button.Click -= OnAddClick;
                m_delete_button.Click -= OnDeleteClick;
                m_select_all_button.Click -= OnSelectAllClick;

                m_r_button.Click -= OnRClick;
                m_g_button.Click -= OnGClick;
                m_b_button.Click -= OnBClick;
                m_a_button.Click -= OnAClick;

                m_zoom_in_btn.Click -= OnZoomIn;
                m_zoom_out_btn.Click -= OnZoomOut;

                // Cleared so the next load can register again.
                m_hook = false;
            }

        }


        // This event handler handles keydown events on the dialog.
        // Pressing H turns off add mode in the graph control.
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // H turns off add mode in the graph only; m_add_click and the crosshair cursor are not
            // reset here.
            if (e.Key.Equals(Keys.H))
                m_custom_curve.OnAddButton(false);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
           
            // A mouse-up on the dialog outside the graph ends add mode without adding a point.
            if (m_add_click == true)
            {
                m_add_click = false;
                this.Cursor = new Cursor(CursorType.Arrow);
            }

        }
        // This event handles the mouse up in the custom curve control
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (m_add_click == true)
            {
                m_add_click = false;
                this.Cursor = new Cursor(CursorType.Arrow);
                m_custom_curve.AddPointToActiveCurves(new Point(e.Location));
                // Add mode is turned off right after the point is placed, and the buttons are
                // refreshed since the point set has changed.
                m_custom_curve.OnAddButton(false);
                EnableDisableControls();
            }
            base.OnMouseUp(e);
            
        }

        // This functions handles the click event from the OK button. This closes the dialog, signals result is 'true' and copies remaining data
        // This function handles the ok click on the dialog. All it does is close and apply the results
        private void OnOkClick(object sender, EventArgs e)
        {
            Close(true);
        }

        // This functions handles the click event from the Cancel button. This closes and discards results.
        private void OnCancelClick(object sender, EventArgs e)
        {
            Close(false);
        }


        //Callback for property changed in Curves
        public void CustomCurveChanged(object sender, PropertyChangedEventArgs e)
        {
            //Get xml from view model
            string xml = "";
            // The graph's current XML is read after each property change, so the swatch and
            // listeners always get the full curve text, not a difference.
            m_custom_curve.GetGraphXML(ref xml);

            //Update swatch
            m_swatch.XML = xml;

            //Tell listeners it has been changed
            CustomCurveChanged(xml);
        }

        //Handle events from custom curve control
        public void OnZoomIn(object sender, EventArgs e)
        {
            m_custom_curve.ZoomIn();
        }

        //Handle events from custom curve control
        public void OnZoomOut(object sender, EventArgs e)
        {
            m_custom_curve.ZoomOut();
        }


        // Handle events from custom curve control
        public void OnAddClick(object sender, EventArgs e)
        {
            m_add_click = true;
            this.Cursor = new Cursor(CursorType.Crosshair);
            m_custom_curve.OnAddButton(true);
        }

        // Handle events from custom curve control
        public void OnDeleteClick(object sender, EventArgs e)
        {
            m_custom_curve.DeleteSelectedPoints();
            EnableDisableControls();
        }

        // Handle events from custom curve control
        public void OnSelectAllClick(object sender, EventArgs e)
        {
            m_custom_curve.SelectAllPoints(true);
            EnableDisableControls();
        }

        // Handle events from custom curve control
        private void OnRClick(object sender, EventArgs e)
        {
            // Flips the channel using the state cached by the last EnableDisableControls; that
            // method must run after each toggle to keep the cache current. Channels 0 to 3 are R,
            // G, B and A here.
            m_custom_curve.SetCurveEnabled(0, !m_r_enable);
            EnableDisableControls();
        }

        // Handle events from custom curve control
        private void OnGClick(object sender, EventArgs e)
        {
            m_custom_curve.SetCurveEnabled(1, !m_g_enable);
            EnableDisableControls();
        }

        // Handle events from custom curve control
        private void OnBClick(object sender, EventArgs e)
        {
            m_custom_curve.SetCurveEnabled(2, !m_b_enable);
            EnableDisableControls();
        }

        // Handle events from custom curve control
        private void OnAClick(object sender, EventArgs e)
        {
            m_custom_curve.SetCurveEnabled(3, !m_a_enable);
            EnableDisableControls();
        }

        // Handle events from custom curve control
        private void OnResetDisplay(object sender, EventArgs e)
        {
            m_custom_curve.ResetDisplay();
        }

        // Handle events from custom curve control
        private void OnResetClick(object sender, EventArgs e)
        {
            m_custom_curve.ResetGraph();
        }

        // Use this function after any button click or callback from the Custom Curve control to ensure controls are properly enabled/disabled per the documented access rules.
        public void EnableDisableControls()
        {
            // Channel indices match the toggle handlers: 0 is R, 1 is G, 2 is B and 3 is A.
            m_r_enable = m_custom_curve.IsCurveEnabled(0);
            m_g_enable = m_custom_curve.IsCurveEnabled(1);
            m_b_enable = m_custom_curve.IsCurveEnabled(2);
            m_a_enable = m_custom_curve.IsCurveEnabled(3);

            // A highlighted background marks an enabled channel, since the buttons show no other
            // on/off state.
            if (m_r_enable == true)
                m_r_button.BackgroundColor = SystemColors.Highlight;
            else
                m_r_button.BackgroundColor = SystemColors.Control;

            if (m_g_enable == true)
                m_g_button.BackgroundColor = SystemColors.Highlight;
            else
                m_g_button.BackgroundColor = SystemColors.Control;

            if (m_b_enable == true)
                m_b_button.BackgroundColor = SystemColors.Highlight;
            else
                m_b_button.BackgroundColor = SystemColors.Control;

            if (m_a_enable == true)
                m_a_button.BackgroundColor = SystemColors.Highlight;
            else
                m_a_button.BackgroundColor = SystemColors.Control;

            // Add, Delete and Select All follow the graph's own checks, so the dialog never offers
            // an action the control would refuse.
            m_add_button.Enabled = m_custom_curve.CanAddPointToActiveCurves();
            m_delete_button.Enabled = m_custom_curve.CanDeleteSelectedPoints();
            m_select_all_button.Enabled = m_custom_curve.CanSelectAllPoints();

            m_curve_colors.REnabled = m_r_enable;
            m_curve_colors.GEnabled = m_g_enable;
            m_curve_colors.BEnabled = m_b_enable;
            m_curve_colors.AEnabled = m_a_enable;
            m_curve_colors.RDrawBoldName = m_custom_curve.DrawBoldName(0);
            m_curve_colors.GDrawBoldName = m_custom_curve.DrawBoldName(1);
            m_curve_colors.BDrawBoldName = m_custom_curve.DrawBoldName(2);
            m_curve_colors.ADrawBoldName = m_custom_curve.DrawBoldName(3);
            m_curve_colors.RColor = m_custom_curve.SegmentColor(0);
            m_curve_colors.GColor = m_custom_curve.SegmentColor(1);
            m_curve_colors.BColor = m_custom_curve.SegmentColor(2);
            m_curve_colors.AColor = m_custom_curve.SegmentColor(3);
            // The legend takes many property changes in a row, so it is invalidated once at the
            // end to repaint with all of them.
            m_curve_colors.Invalidate();
        }


        /// <summary>
        /// Load, Shown, UnLoad and Closing handlers defer to the base dialog.
        ///
        ///<seealso cref="OnShown"/>
        ///<seealso cref="OnUnLoad(EventArgs)"/>
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        //Nothing needed here, the framework handles it correctly
        protected override void OnUnLoad(EventArgs e)
        {
            base.OnUnLoad(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }


        // Forward an event from within this control for the outside world
        private void CustomCurveChanged(string xml)
        {
            // Nothing is built or raised when no one has subscribed.
            if (OnCustomCurveChanged != null)
            {
                CustomCurveEventArgs args = new CustomCurveEventArgs();
                args.XML = xml;
                OnCustomCurveChanged(this, args);
            }
        }

        //UI Elements
        private RDK.Controls.CustomCurveControl m_custom_curve;
        private Button m_add_button;
        private Button m_delete_button;
        private Button m_reset_graph_button;
        private Button m_reset_display_button;
        private Button m_select_all_button;

        private Button m_a_button;
        private Button m_r_button;
        private Button m_g_button;
        private Button m_b_button;
        private bool m_a_enable;
        private bool m_r_enable;
        private bool m_g_enable;
        private bool m_b_enable;

        private Button m_ok_button;
        private Button m_cancel_button;
        private Button m_help_button;

        /// <summary>
        /// True from an Add click until the next mouse-up, on the graph or the dialog.
        /// </summary>
        private bool m_add_click;

        private Label m_zoom_lb;
        private Button m_zoom_in_btn;
        private Button m_zoom_out_btn;

        private RenderContent.ColorsControl m_curve_colors;

        private RDK.Controls.SwatchCtrl m_swatch;
      
        

    }
}
