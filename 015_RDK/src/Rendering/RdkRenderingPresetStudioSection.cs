/*
 * Builds the Studio render-preset section: a solid or gradient background with two color pickers
 * and a gradient swatch, a transparent-background checkbox, and a brightness slider beside a
 * rotation dial for the azimuth. Edits to the controls go into ViewModel through the control event
 * handlers. View-model PropertyChanged notifications come back through ViewModelChanged into
 * SetEnvironmentRadioButton, SetIntensity, SetTransparentBackground and SetAngle, each of which
 * detaches the control handlers while it writes a control so the write is not sent back to the
 * view model. Control handlers attach on LoadComplete and detach on UnLoad. View-model listening
 * is switched by the Hidden getter and by HookListeners and UnHookListeners, and each switch is
 * guarded by a flag so that repeated calls add no duplicate handlers.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Render;
using Rhino.Display;
using Rhino.Render.Controls.Definitions;

using Eto.Forms;
using Eto.Drawing;
using RDK.Controls;

namespace RDK.Rendering
{
    /// <summary>
    /// The fixed Guid attribute gives this section class a stable Type.GUID that stays the same
    /// from build to build.
    /// </summary>
    [System.Runtime.InteropServices.Guid("DE4CBFD4-DAAE-45C4-8164-253F53F0C1F4")]
    class RdkRenderingPresetStudioSection : RenderSection         
    {
        // Local instance variables.
        private bool m_control_hook;
        /// <summary>
        /// True after HookListeners has attached this section and the view model's own listeners;
        /// UnHookListeners clears it. The control-event state is tracked separately in
        /// m_control_hook.
        /// </summary>
        private bool m_viewmodel_hook;

        // Eto objects.
        private RadioButton m_solid_color_rb;
        private RadioButton m_gradient_rb;

        // Color pickers.
        private RDK.Controls.ColorButton m_gradient_color_picker;
        /// <summary>
        /// Bound in OnViewModelActivated: m_solid_color_picker edits the top render-settings color
        /// and m_gradient_color_picker edits the bottom one.
        /// </summary>
        private RDK.Controls.ColorButton m_solid_color_picker;

        // UpDown controls.
        private Rhino.UI.Controls.Slider m_intensity_updown;
        
        /// <summary>
        /// Swatch that previews the background from Color1 (top) to Color2 (bottom); it has no
        /// toggle and only mirrors the picker and view-model colors.
        /// </summary>
        private RDK.Controls.ToggleColorButton m_gradient_color_ctrl;
        /// <summary>
        /// Holds the color rows; ChangeLayout swaps its Content between a wide and a narrow table.
        /// </summary>
        private Panel m_panel;
        
        // Transparent background checkbox.
        private CheckBox m_transparent_background_cb;
        
        /// <summary>
        /// Shows the azimuth in degrees; SetAngle and OnAngleChanged convert to and from the
        /// radians used by the view model.
        /// </summary>
        private RotationDial m_dial;
        
        /// <summary>
        /// True while ViewModelChanged is attached to ViewModel.PropertyChanged and the pickers'
        /// listeners are hooked; StartListeningToViewModel and StopListeningToViewModel test it so
        /// neither acts twice in a row.
        /// </summary>
        private bool m_stop_listening_to_viewmodel_hook;
        
        /// <summary>
        /// Only RdkModal_Modeless makes OnIntensityChanged open and close undo records.
        /// </summary>
        public RhRdkUiModalities Modality;

        /// <summary>
        /// Undo record opened on the slider's begin-change notification and disposed on its
        /// end-change notification.
        /// </summary>
        private InternalRdkViewModel.NewUndoRecord m_intensity_undo;
        
        /// <summary>
        /// The caption and the command option name each pair the untranslated text with its
        /// localized form.
        /// </summary>
        public override Rhino.UI.LocalizeStringPair Caption
        {
            get
            {
                return new Rhino.UI.LocalizeStringPair("Studio", Localization.LocalizeString("Studio", 1274));
            }
        }
        public override Rhino.UI.LocalizeStringPair CommandOptionName
        {
            get
            {
                return new Rhino.UI.LocalizeStringPair("Studio", Localization.LocalizeString("Studio", 1275));
            }
        }
        
        // Is the background section hidden?
        private bool m_internal_hidden = false;
        /// <summary>
        /// Reading Hidden also switches view-model listening: the result is cached in
        /// m_internal_hidden, and only a change in that value hooks or unhooks the handlers.
        /// </summary>
        public override bool Hidden
        {
            get
            {
                // The global render-presets flag overrides everything; while it is off the section
                // is hidden whatever m_hidden holds.
                bool hide = !RDK_EtoUI.RDK_EtoUIPlugIn.g_render_presets;
                
                if (!hide)
                    hide = m_hidden;

                // Acting only on a transition keeps repeated reads from hooking twice or
                // redisplaying each time.
                if (m_internal_hidden != hide)
                {
                    m_internal_hidden = hide;

                    if (hide)
                    {
                        StopListeningToViewModel();
                    }
                    else
                    {
                        // Listening resumes before DisplayData reloads every control, because
                        // view-model changes made while the section was hidden were not observed.
                        StartListeningToViewModel();
                        DisplayData();
                    }
                }

                return hide;
            }
        }

        // The desired height of the contained.
        public override int SectionHeight
        {
            // The section asks for exactly the height of its current layout.
            get { return this.Content.Height; }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            
            // Zero width or height is ignored; otherwise a width of 0 would be treated as narrow
            // and switch the layout needlessly.
            if (this.Width > 0 && this.Height > 0)
                ChangeLayout();
        }
        
        /// <summary>
        /// True while m_panel shows the wide table, which InitializeLayout builds first;
        /// ChangeLayout compares it with the width so the tables are rebuilt only when the width
        /// crosses the 220-pixel threshold.
        /// </summary>
        private bool big_layout = true;
        /// <summary>
        /// Example: a resize from 300 to 200 wide switches to the narrow table and clears
        /// big_layout; further resizes that stay at or below 220 do nothing until the width exceeds
        /// 220 again.
        /// </summary>
        private void ChangeLayout()
        {
            // This layout changes based on the width of this (panel).
            // Having changing rows works fine in Eto, but causes some problems on non-winforms.
            
            if (this.Width > 220)
            {
                // This occurs when we don't currently have the correct layout set.
                if (!this.big_layout)
                {
                    
                    // New TableLayout objects are built around the same control instances each
                    // time, so the controls keep their state and attached handlers in the new
                    // layout. This wide form matches the table from InitializeLayout.
                    TableLayout another_layout = 
                        new TableLayout
                        {
                            Spacing = new Size(5,5),
                            Rows=
                            {
                                new TableRow(m_solid_color_rb, m_solid_color_picker),
                                new TableRow(m_gradient_rb, m_gradient_color_picker),
                                null // End of the column stack
                            }
                        };

                    TableLayout another_panel = 
                        new TableLayout
                        {
                            Padding=new Padding(0,0,0,4),
                            Spacing=new Size(5,5),
                            Rows=
                            {
                                new TableRow(m_gradient_color_ctrl)
                            }
                        };

                    TableLayout other_else_panel =
                        new TableLayout
                        {
                            Spacing=new Size(5,5),
                            Rows=
                            {
                                new TableRow(another_layout,another_panel,null), // An empty last column to give room for the color pickers.
                                null
                            }
                        };

                    // Change panel to this layout.
                    m_panel.Content = other_else_panel;
                    
                    this.big_layout = true;
                }
            }
            else
            {
                // This occurs when we don't currently have the correct layout set.
                if (this.big_layout)
                {
                    TableLayout another_layout = 
                        new TableLayout
                        {
                            Spacing = new Size(5,5),
                            Rows=
                            {
                                new TableRow(m_solid_color_rb, m_solid_color_picker),
                                new TableRow(m_gradient_rb, m_gradient_color_picker),
                                null // End of the column stack
                            }
                        };

                    TableLayout another_panel = 
                        new TableLayout
                        {
                            Padding=new Padding(0,0,0,4),
                            Spacing=new Size(5,5),
                            Rows=
                            {
                                new TableRow(m_gradient_color_ctrl)
                            }
                        };

                    // The narrow form differs only by leaving out the trailing null cell, so the
                    // row gets no extra empty column.
                    TableLayout other_else_panel =
                        new TableLayout
                        {
                            Spacing=new Size(5,5),
                            Rows=
                            {
                                new TableRow(another_layout,another_panel),
                                null
                            }
                        };

                    // Change panel to this layout.
                    m_panel.Content = other_else_panel;
                    
                    this.big_layout = false;
                }
            }
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        public RdkRenderingPresetStudioSection()
        {
            // Generate RDK object sections.
            InitializeComponents();
            // InitializeComponents must run first because InitializeLayout places the controls it
            // creates; in reverse order the tables would receive null cells.
            InitializeLayout();

            // Populate drop down list.
            PopulateDropDown();

            // Set drop down presets.
            SetDropDownPresets();
            
            // Control handlers are attached only once loading completes, so nothing written to the
            // controls before then reaches the view model.
            this.LoadComplete += OnLoadComplete;
            this.UnLoad += OnUnLoad;
        }

        private void InitializeComponents()
        {
            // Create radio and label objects.
            this.m_solid_color_rb = new RadioButton {Text = Localization.LocalizeString("Solid color", 1276)};
            this.m_gradient_rb = new RadioButton {Text = Localization.LocalizeString("Gradient", 1284)};

            // Create color picker objects.
            this.m_gradient_color_picker = new RDK.Controls.ColorButton {AllowDrop=true, Width=55};
            this.m_solid_color_picker = new RDK.Controls.ColorButton {AllowDrop=true, Width=55};
            
            // Create color control objects.
            this.m_gradient_color_ctrl =
                new RDK.Controls.ToggleColorButton
                {
                    Luminocity = true,
                    ShowToggleButton=false,
                    GradientTopToBottom=true,
                    Width = 65
                };

            // Create transparent background checkbox.
            this.m_transparent_background_cb = 
                new CheckBox {Text = Localization.LocalizeString("Transparent background", 1285), ThreeState = false};

            // Brightness slider limited to 0.0 to 5.0 with two decimals; only Value1 is used
            // because MultipleValues is off.
            this.m_intensity_updown = new Rhino.UI.Controls.Slider(null, false);
            this.m_intensity_updown.SetMinMax(0.0, 5.0);
            this.m_intensity_updown.Decimals = 2;
            this.m_intensity_updown.Title = Localization.LocalizeString("Brightness", 1327);
            this.m_intensity_updown.MultipleValues = false;
            this.m_intensity_updown.AllowValuesToCross = false;
            this.m_intensity_updown.AllowValuesToCrossRange = true;
            this.m_intensity_updown.AllowValuesToCrossMinRange = false;
            // The dial draws its current value, which is the azimuth in degrees.
            this.m_dial = new RotationDial{Size = new Size(90,65), DrawValue = true};
        }

        private void InitializeLayout()
        {      
            // "MainPanel" Colors.
            this.m_panel = 
                new Panel();

            // Wide form of the color rows; ChangeLayout rebuilds the same structure with or
            // without the trailing empty column.
            TableLayout layout1 = 
                new TableLayout
                {
                    Spacing = new Size(5,5),
                    Rows=
                    {
                        new TableRow(m_solid_color_rb, m_solid_color_picker),
                        new TableRow(m_gradient_rb, m_gradient_color_picker),
                        null // End of the column stack
                    }
                };

            TableLayout panel2 = 
                new TableLayout
                {
                    Padding=new Padding(0,0,0,4),
                    Spacing=new Size(5,5),
                    Rows=
                    {
                        new TableRow(m_gradient_color_ctrl)
                    }
                };

            TableLayout panel3 = 
                new TableLayout
                {
                    Spacing=new Size(5,5),
                    Rows=
                    {
                        new TableRow(layout1,panel2,null), // An empty last column to give room for the color pickers.
                        null
                    }
                };

            this.m_panel.Content = panel3;   

            // "Transparent background" table layout.
            TableLayout transparent_bg_layout = 
                new TableLayout
                { 
                    Padding = new Padding(1, 6, 0, 4),
                    Rows = 
                    {
                        new TableRow(m_transparent_background_cb),
                        null
                    }
                };
    
            // First internal table layout.
            TableLayout panel4 = 
                new TableLayout
                { 
                    Padding = new Padding(0, 0, 0, 0),
                    Rows = 
                    {
                        new TableRow(Localization.LocalizeString("Lighting and reflection", 1849), null),
                        null
                    }
                };

            // Here we create a table layout for updown controls.
            TableLayout intensity_internal_layout = 
                new TableLayout 
                { 
                    Rows =  
                    {
                        null,
                        new TableRow(m_intensity_updown),
                        null
                    }
                };
            
            // Dial on the left and brightness slider on the right; the null rows around the slider
            // in intensity_internal_layout take the spare height above and below it.
            TableLayout rotationCtrlAndIntensity =
                new TableLayout
                {
                    Rows = 
                    {
                        new TableRow{Cells={m_dial, intensity_internal_layout}},
                        null
                    }
                };

            TableLayout intensityAndRotationStuff = 
                new TableLayout
                {
                    Rows =
                    {
                        new TableRow{Cells={rotationCtrlAndIntensity}},
                        null
                    }
                };

            TableLayout over_all_panel_4 =
                new TableLayout
                {
                    Padding=new Padding(0,0,0,0),
                    Rows={
                        new TableRow{Cells={panel4}},
                        new TableRow{Cells={intensityAndRotationStuff}},
                        null // End of column stack
                    }
                };


            // Background Label.
            Label m_background_label = new Label {Text = Localization.LocalizeString("Background", 1329) + ":"};

            // Here we create a table layout for color section controls.
            TableLayout background_layout = 
                new TableLayout 
                {
                    Padding = new Padding(15, 0, 0, 0),
                    Rows={
                        new TableRow{Cells={m_panel}},
                        new TableRow{Cells={transparent_bg_layout}},
                        null // End of column stack
                    }
                };

            TableLayout over_all_panel_1 =
                new TableLayout
                {
                    Padding=new Padding(0,0,0,0),
                    Rows={
                        new TableRow{Cells={m_background_label,null}},
                        null // End of column stack
                    }
                };

            // Background
            TableLayout over_all_panel_2 = 
                new TableLayout
                {
                    Padding=new Padding(0,0,0,0),
                    Rows={
                        new TableRow{Cells={over_all_panel_1}},
                        new TableRow{Cells={background_layout}},
                        null // End of column stack
                    }
                };

            // intensity_internal_layout is placed inside over_all_panel_4 through
            // rotationCtrlAndIntensity.
            TableLayout primary =
                new TableLayout
                {
                    Padding=new Padding(0,0,0,10),
                    Spacing=new Size(5,5),
                    Rows={
                        new TableRow{Cells={over_all_panel_2}},
                        new TableRow{Cells={over_all_panel_4}},
                        null // End of column stack
                    }
                };
            
            // SectionHeight reads this.Content.Height, so Content must be set before the section
            // is measured.
            this.Content = primary;
        }

        private void PopulateDropDown()
        {
        }

        private void SetDropDownPresets()
        {
        }

        #region Event Registration.

        /// <summary>
        /// Called after load of all eto stuff is complete.
        /// </summary>
        private void OnLoadComplete(object sender, EventArgs e)
        {
            // RegisterControlEvents is guarded by m_control_hook, so a repeated LoadComplete adds
            // no duplicate handlers.
            RegisterControlEvents();
        }
        
        /// <summary>
        /// On close, unregister events.
        /// </summary>
        private void OnUnLoad(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
        }

        private void RegisterControlEvents()
        {
            // Because of the guard, two calls add each handler once. The Unregister and Register
            // pairs in the Set methods leave the handlers attached afterwards, even if they were
            // detached before the call.
            if (!m_control_hook)
            {
                this.m_solid_color_rb.CheckedChanged += OnSolidColorChanged;
                this.m_gradient_rb.CheckedChanged += OnGradientChanged;
                this.m_intensity_updown.PropertyChanged += OnIntensityChanged;
                this.m_solid_color_picker.PropertyChanged += OnTopColorChanged;
                this.m_gradient_color_picker.PropertyChanged += OnBottomColorChanged;
                this.m_transparent_background_cb.CheckedChanged += OnTransparentBackgroundChanged;
                this.m_dial.AngleChanged += OnAngleChanged;

                m_control_hook = true;
            }
        }

        private void UnRegisterControlEvents()
        {
            // Every handler added in RegisterControlEvents is removed here, so the two lists must
            // be changed together.
            if (m_control_hook)
            {
                 this.m_solid_color_rb.CheckedChanged -= OnSolidColorChanged;
                 this.m_gradient_rb.CheckedChanged -= OnGradientChanged;
                 this.m_intensity_updown.PropertyChanged -= OnIntensityChanged;
                 this.m_solid_color_picker.PropertyChanged -= OnTopColorChanged;
                 this.m_gradient_color_picker.PropertyChanged -= OnBottomColorChanged;
                 this.m_transparent_background_cb.CheckedChanged -= OnTransparentBackgroundChanged;
                 this.m_dial.AngleChanged -= OnAngleChanged;

                m_control_hook = false;
            }
        }

        #endregion

        #region Events.

        private void OnAngleChanged(object sender, EventArgs e)
        {
            // Control events stay detached while the azimuth is written, so view-model
            // notifications that update the controls are not fed back as new edits.
            this.UnRegisterControlEvents();
            ViewModel.SetAzimuth(DegreesToRadians(this.m_dial.Angle));
            this.RegisterControlEvents();
        }
        
        /// <summary>
        /// Example: 90 degrees gives 90 × π/180 ≈ 1.5708 radians.
        /// </summary>
        private static double DegreesToRadians(double deg)
        {
            return ((deg)*(Math.PI / 180.0));
        }

        private static double RadiansToDegrees(double rad)
        {
            // Example: π radians gives π / π × 180 = 180 degrees.
            return ((rad) / Math.PI * 180.0);
        }
        
        /// <summary>
        /// Raised when transparent background check box is clicked.
        /// </summary>
        private void OnTransparentBackgroundChanged(object sender, EventArgs e)
        {
            // The checkbox is built with ThreeState off, so Checked holds true or false for this
            // cast from bool?.
            ViewModel.TransparentBackground = (bool)m_transparent_background_cb.Checked;
        }

        /// <summary>
        /// Raised when top color is changed in solid or gradient environment.
        /// </summary>
        private void OnTopColorChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the picker copies its color into the swatch's top end again;
            // the name of the changed property is not checked.
            m_gradient_color_ctrl.Color1 = (Color)m_solid_color_picker.Color;
        }

        /// <summary>
        /// Raised when bottom color is changed in gradient environment.
        /// </summary>
        private void OnBottomColorChanged(object sender, PropertyChangedEventArgs e)
        {
            // Same as the top color: any picker property change copies the color into the swatch's
            // bottom end.
            m_gradient_color_ctrl.Color2 = (Color)m_gradient_color_picker.Color;        
        }


        /// <summary>
        /// Raised when intensity changes.
        /// </summary>
        private void OnIntensityChanged(object sender, PropertyChangedEventArgs e)
        {
            // Add the viewport update boilerplate.
            this.ViewPortUpdate(e);
            
            if (e.PropertyName.CompareTo("Value1") == 0)
            {
                // For this one assignment the priority is switched to EventPriority_Update, and
                // the previous priority returned by SetEventPriority is restored right after.
                InternalRdkViewModel.EventPriority prior = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.EventPriority_Update);
                ViewModel.Intensity = (double)m_intensity_updown.Value1;
                ViewModel.SetEventPriority(prior);
            }
            else if (e.PropertyName.Equals("OnBeginChange"))
            {
                // Undo records are made only in modeless use; the record opened here stays open
                // until OnEndChanged disposes it.
                if (this.Modality == RhRdkUiModalities.RdkModal_Modeless)
                    m_intensity_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Environment intensity changed", 1944), ViewModel);
            }
            else if (e.PropertyName.Equals("OnEndChanged"))
            {
                // Dispose closes the record opened in OnBeginChange; the null check covers an end
                // notification that had no matching begin in modeless mode.
                if (this.Modality == RhRdkUiModalities.RdkModal_Modeless)
                    if (m_intensity_undo != null)
                        m_intensity_undo.Dispose();
            }
        }

        /// <summary>
        /// Raised when solid color is selected.
        /// </summary>
        private void OnSolidColorChanged(object sender, EventArgs e)
        {
            // A GradientOn or SolidColorOn notification from the view model is handled in
            // ViewModelChanged, which resets both buttons and the control visibility.
            ViewModel.SolidColorOn = m_solid_color_rb.Checked;
        }

        /// <summary>
        /// Raised when gradient is selected.
        /// </summary>
        private void OnGradientChanged(object sender, EventArgs e)
        {
            ViewModel.GradientOn = m_gradient_rb.Checked;
        }
        
        private void SetAngle()
        {
            this.UnRegisterControlEvents();
            // The view model's azimuth in radians is shown in degrees; for example, π/2 sets the
            // dial to 90.
            this.m_dial.Angle = (float)RadiansToDegrees(ViewModel.Azimuth);
            this.RegisterControlEvents();
        }
        #endregion

        #region Hooks.
        
        private void StartListeningToViewModel()
        {
            if (!m_stop_listening_to_viewmodel_hook)
            {
                // Along with the view-model handler, both color pickers' own listeners are hooked,
                // and StopListeningToViewModel unhooks all three together.
                this.ViewModel.PropertyChanged += ViewModelChanged;
                this.m_solid_color_picker.HookListeners();
                this.m_gradient_color_picker.HookListeners();
                m_stop_listening_to_viewmodel_hook = true;
            }
        }
        
        private void StopListeningToViewModel()
        {
            if (m_stop_listening_to_viewmodel_hook)
            {
                this.ViewModel.PropertyChanged -= ViewModelChanged;
                this.m_solid_color_picker.UnHookListeners();
                this.m_gradient_color_picker.UnHookListeners();
                m_stop_listening_to_viewmodel_hook = false;
            }
        }        
        /// <summary>
        /// Does nothing while m_internal_hidden, as last set by the Hidden getter, is true. Control
        /// events are registered again on every call, but the view-model listeners are added only
        /// once until UnHookListeners clears m_viewmodel_hook.
        /// </summary>
        public void HookListeners()
        {
            if (!m_internal_hidden)
            {
                this.RegisterControlEvents();
                
                if (!m_viewmodel_hook)
                {
                    this.StartListeningToViewModel();
                    this.ViewModel.HookListeners();
                    m_viewmodel_hook = true;
                }
            }
        }

        public void UnHookListeners()
        {
            // Unlike HookListeners, this runs whether or not the section is hidden, and it always
            // detaches the control events.
            this.UnRegisterControlEvents();

            if (m_viewmodel_hook)
            {
                this.StopListeningToViewModel();
                this.ViewModel.UnHookListeners();
                m_viewmodel_hook = false;
            }
        }

        #endregion

        #region Overrides.

        /// <summary>
        /// Control response to viewmodel change activation.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        public override void OnViewModelActivated(object sender, EventArgs e)
        {
                // After the base activation the pickers are bound to the view model: the solid
                // picker to the top color and the gradient picker to the bottom color, matching
                // the swatch ends that OnTopColorChanged and OnBottomColorChanged fill.
                base.OnViewModelActivated(sender, e);
                
                // Hook hidden changed event.
                ViewModel.HiddenChanged += HiddenChanged;
                
                
                // Manage common for solid color
                m_solid_color_picker.SetController(this, RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorTop);

                // Manage common for top gradient color 
                m_gradient_color_picker.SetController(this, RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorBottom);
                
                // Set hidden state variable.
                m_hidden = ViewModel.StudioSectionHidden;
        }
        
        /// <summary>
        /// Display control specific data.
        /// </summary>
        public void DisplayData()
        {
            // ViewModel.DisplayData runs before the controls below read their values from the view
            // model.
            ViewModel.DisplayData();
            this.SetEnvironmentRadioButton();
            this.SetIntensity();
            this.SetTransparentBackground();
            this.SetAngle();
            // m_hidden is refreshed here, but the Hidden getter only acts on it the next time it
            // is read.
            m_hidden = ViewModel.StudioSectionHidden;
            // Comes last because it reads the radio buttons that SetEnvironmentRadioButton has
            // just set.
            EnableDisableControls();
        }

        /// <summary>
        /// Display transparent background state.
        /// </summary>
        public void SetTransparentBackground()
        {
            this.UnRegisterControlEvents();
            
            // Select transparent background option.
            m_transparent_background_cb.Checked = ViewModel.TransparentBackground;

            this.RegisterControlEvents();
        }

        /// <summary>
        /// Display selected environment type.
        /// </summary>
        public void SetEnvironmentRadioButton()
        {
            // Gradient is set before solid; with control events detached, neither assignment
            // writes back to the view model.
            this.UnRegisterControlEvents();

            // Solid color environment option active.  Otherwise, gradient.
            m_gradient_rb.Checked = ViewModel.GradientOn;
            m_solid_color_rb.Checked = ViewModel.SolidColorOn;

            this.RegisterControlEvents();
        }
        
        /// <summary>
        /// Display intensity in ui.
        /// </summary>
        public void SetIntensity()
        {
            // Detached so that showing the value does not raise OnIntensityChanged and write
            // Intensity back.
            this.UnRegisterControlEvents();
            
            // Select intensity.
            m_intensity_updown.Value1 = ViewModel.Intensity;        
            
            this.RegisterControlEvents();
        }
         
        /// <summary>
        /// Make control visible or invisible based on environment selection.
        /// </summary>
        private void HiddenChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only records the flag; hooking, unhooking and redisplay happen the next time the
            // Hidden getter is read.
            m_hidden = ViewModel.StudioSectionHidden;
        }

        /// <summary>
        /// Monitor view model for render environment changes.
        /// </summary>
        private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // Environment and transparency changes also refresh control visibility; intensity and
            // azimuth changes update only their own control.
            if (e.PropertyName.Equals("GradientOn") || e.PropertyName.Equals("SolidColorOn"))
            {
                SetEnvironmentRadioButton();
                EnableDisableControls();
            }
            else if (e.PropertyName.Equals("Intensity"))
                SetIntensity();
            else if (e.PropertyName.Equals("TransparentBackground"))
            {
                SetTransparentBackground();
                EnableDisableControls();
            }
            else if (e.PropertyName.Equals("Azimuth"))
                SetAngle();
        }
        
        /// <summary>
        /// The two radio checks run in order, and the second one decides the final state. Solid
        /// only: the solid picker is shown, the gradient picker is hidden, and the second branch
        /// leaves the swatch top-to-top. Gradient only: the first branch hides the solid picker,
        /// and the second shows both pickers and a top-to-bottom swatch. Neither: both pickers are
        /// hidden and the swatch is top-to-top.
        /// </summary>
        public override void EnableDisableControls()
        {
            // Check if solid gradient is enabled -----------------------------------

            if (m_solid_color_rb.Checked)
            {
                this.m_solid_color_picker.Visible = true;
                this.m_gradient_color_picker.Visible = false;

                // Update gradient color controller.
                this.SetColorGradientLayout(true);
            }
            else
                this.m_solid_color_picker.Visible = false;
                
            // Check if gradient is enabled -----------------------------------
            
            if (m_gradient_rb.Checked)
            {
                this.m_solid_color_picker.Visible = true;
                this.m_gradient_color_picker.Visible = true;

                // Update gradient color controller.
                this.SetColorGradientLayout(true);
            }
            else
            {
                this.m_gradient_color_picker.Visible = false;
                
                // Update gradient color controller.
                this.SetColorGradientLayout(false);
            }

            // Check if intensity is enabled -----------------------------------
            
            this.m_intensity_updown.Enabled = ViewModel.IntensityEnabled;
        }

        /// <summary>
        /// With gradient false both ends take the top color, so the swatch shows one flat color.
        /// For example, a red top and a blue bottom give red-to-blue when true and red-to-red when
        /// false.
        /// </summary>
        private void SetColorGradientLayout(bool gradient)
        {
            if (gradient)
            {
                m_gradient_color_ctrl.Color1 = ViewModel.TopColor().ToEto();
                m_gradient_color_ctrl.Color2 = ViewModel.BottomColor().ToEto();
            }
            else
            {
                m_gradient_color_ctrl.Color1 = ViewModel.TopColor().ToEto();
                m_gradient_color_ctrl.Color2 = ViewModel.TopColor().ToEto();
            }
        }
        #endregion
    }
}
