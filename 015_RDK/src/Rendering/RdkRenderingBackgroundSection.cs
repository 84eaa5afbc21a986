/*
 * Builds and runs the Background section of the rendering settings panel. It offers solid color,
 * gradient, 360° environment or wallpaper, plus color pickers, a gradient preview swatch,
 * wallpaper stretch, transparent background and a custom reflection environment. User edits go
 * from control events straight into the rendering view model. View model PropertyChanged
 * notifications come back through the Set* methods, which detach the control events while they
 * write so the two directions do not echo. Controls are rebuilt in OnViewModelActivated once a
 * view model exists, and listening starts through HookListeners or when Hidden turns false.
 * EnableDisableControls then shows only what the chosen mode uses.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Linq;
using Rhino.Render;
using Runtime = Rhino.Runtime;

using Rhino.Geometry;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Render.Controls.Definitions;

namespace RDK.Rendering
{
    [System.Runtime.InteropServices.Guid("A0362ACB-C595-4501-A762-82E74A994ABA")]

    class RdkRenderingBackgroundSection: RenderSection
    {
        #region Controls

        private RadioButton m_solid_color_rb;
        private RadioButton m_gradient_rb;
        private RadioButton m_360_env_rb;
        private RadioButton m_wallpaper_rb;
        /// <summary>
        /// Environment picker for the 360° background; InitializeComponents creates it only when
        /// ViewModel is non-null, so it stays null until a view model is present.
        /// </summary>
        private Controls.NewContentControl.NewContentCtrl m_background_env_ncc;
        private CheckBox m_wallpaper_fit_cb;
        /// <summary>
        /// Bottom color picker; its value feeds Color2 of the preview swatch, and
        /// OnViewModelActivated binds it to the render settings bottom color.
        /// </summary>
        private Controls.ColorButton m_gradient_color_picker;
        /// <summary>
        /// Top color picker; its value feeds Color1 of the preview swatch, and OnViewModelActivated
        /// binds it to the render settings top color.
        /// </summary>
        private Controls.ColorButton m_solid_color_picker;
        private CheckBox m_transparent_background_cb;
        private CheckBox m_reflection_env_override_cb;
        /// <summary>
        /// Environment picker for reflections; like the background picker it exists only once a
        /// view model does, and it is visible only while the override box is checked.
        /// </summary>
        private Controls.NewContentControl.NewContentCtrl m_reflection_env_ncc;
        // Hooks
        private bool m_control_hook;
        /// <summary>
        /// True between a HookListeners call that did its work and the next UnHookListeners, so
        /// repeated calls of either are no-ops.
        /// </summary>
        private bool m_viewmodel_hook;
        /// <summary>
        /// Passed to the ground plane dialog on Mac and in floating Windows mode; in every other
        /// case the dialog gets 0.
        /// </summary>
        private readonly uint m_doc_serial_number;
        /// <summary>
        /// One snapshot object, refilled each time the ground plane dialog opens so a cancel can
        /// write the earlier values back.
        /// </summary>
        private readonly GroundPlaneData m_gp_data;
        /// <summary>
        /// Despite its name, this is true while the view model and child-control subscriptions are
        /// live, and false while they are detached.
        /// </summary>
        private bool m_stop_listening_to_viewmodel_hook;
        /// <summary>
        /// Preview swatch: Color1 is the top color and Color2 the bottom; equal colors show a flat
        /// solid swatch.
        /// </summary>
        private Controls.ToggleColorButton m_gradient_color_ctrl;
        /// <summary>
        /// Read in OnGroundPlaneClick, where Floating on Windows decides whether the document
        /// serial number is passed to the dialog.
        /// </summary>
        public Rhino.Render.Controls.Definitions.RhRdkUiModalities Modality;

        // re-layout controls
        private Panel m_panel;

        #endregion

        #region Properties

        public override Rhino.UI.LocalizeStringPair Caption
        {
            // Pairs the English caption with its localized form.
            get { return new Rhino.UI.LocalizeStringPair("Background", Rhino.UI.Localization.LocalizeString("Background", 210)); }
        }

        public override Rhino.UI.LocalizeStringPair CommandOptionName
        {
            get { return new Rhino.UI.LocalizeStringPair("Background", Rhino.UI.Localization.LocalizeString("Background", 1728)); }
        }

        public override int SectionHeight
        {
            // The section reports the height of whatever layout is currently in Content, so it
            // tracks ChangeLayout and InitializeLayout.
            get { return Content.Height; }
        }

        /// <summary>
        /// Last combined hidden state the getter saw; a change in it is what triggers hooking or
        /// unhooking.
        /// </summary>
        private bool m_internal_hidden;

        public override bool Hidden
        {
            // Reading Hidden has side effects: on a transition it starts or stops view model
            // listening and refreshes the controls.
            get
            {
                // given hidden from above, assume for now we're hidden
                var hidden_status = base.Hidden;

                // Example: base says visible and m_hidden is true, so the result is true; if the
                // last result was false, listening stops once and later reads change nothing.
                if (!hidden_status) //we weren't hidden, let's see if we are now
                    hidden_status = m_hidden;

                if (m_internal_hidden != hidden_status)
                {
                    m_internal_hidden = hidden_status;

                    if (hidden_status)
                        StopListeningToViewModel();
                    else
                    {
                        // Listening must resume before DisplayData so later view model changes
                        // keep the freshly displayed values current.
                        StartListeningToViewModel();
                        DisplayData();
                    }
                }

                return hidden_status;
            }
        }

        #endregion

        #region Constructor

        // Relayout
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // A zero width or height happens while the section is collapsed or not yet laid out;
            // relayout is skipped then.
            if (Width > 0 && Height > 0)
            {
                ChangeLayout();
            }
        }

        #region Relayout Controls
        void ChangeLayout()
        {
            // Above 220 pixels the wide layout adds a trailing spacer cell; at 220 or below it
            // drops it.
            if (Width > 220)
            {
                // The flag avoids rebuilding tables on every size change; rebuild happens only
                // when crossing the 220 threshold.
                if (!big_layout)
                {
                    var big_row1_layout = new TableLayout
                    {
                        Spacing = new Size(5, 5),
                        Rows =
                        {
                            new TableRow(m_solid_color_rb, m_solid_color_picker),
                            new TableRow(m_gradient_rb, m_gradient_color_picker),
                            null,
                        }
                    };

                    var big_row2_layout = new TableLayout
                    {
                        Padding = new Padding(0, 0, 0, 4),
                        Spacing = new Size(5, 5),
                        Rows =
                        {
                            new TableRow(m_gradient_color_ctrl),
                        }
                    };

                    // The trailing null cell in the row takes the spare width, keeping the color
                    // rows and swatch packed to the left.
                    var big_layout = new TableLayout
                    {
                        Spacing = new Size(5, 5),
                        Rows =
                        {
                           new TableRow(big_row1_layout,big_row2_layout, null),
                           null,
                        }
                    };

                    m_panel.Content = big_layout;

                    this.big_layout = true;
                }
            }
            else
            {
                // Example: width 300 keeps the wide layout untouched; dropping to 200 builds this
                // narrow one and clears the flag; going back to 250 rebuilds the wide one.
                if (big_layout)
                {
                    var small_row1_layout = new TableLayout
                    {
                        Spacing = new Size(5, 5),
                        Rows =
                        {
                            new TableRow(m_solid_color_rb, m_solid_color_picker),
                            new TableRow(m_gradient_rb, m_gradient_color_picker),
                            null,
                        }
                    };

                    var small_row2_layout = new TableLayout
                    {
                        Padding = new Padding(0, 0, 0, 4),
                        Spacing = new Size(5, 5),
                        Rows =
                        {
                            new TableRow(m_gradient_color_ctrl),
                        }
                    };

                    // Same rows as the wide layout but without the trailing spacer cell.
                    var panel_small = new TableLayout
                    {
                        Spacing = new Size(5, 5),
                        Rows =
                        {
                            new TableRow(small_row1_layout,small_row2_layout),
                            null,
                        }
                    };

                    m_panel.Content = panel_small;
                    big_layout = false;
                }
            }
         
        }

        /// <summary>
        /// Starts true because InitializeLayout always builds the wide arrangement first.
        /// </summary>
        private bool big_layout = true;

        #endregion

        // Default Constructor
        public RdkRenderingBackgroundSection(uint doc_serial = 0)
        {
            // Controls and layout are built here even though ViewModel may still be null;
            // OnViewModelActivated runs both again once one exists.
            InitializeComponents();
            InitializeLayout();

            m_doc_serial_number = doc_serial;

            // Both handlers have empty bodies; subscribing them has no effect on state.
            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;

            m_gp_data = new GroundPlaneData();
        }

        bool  bDisposed = false;

        protected override void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call return at once instead of disposing the child
            // controls again.
            if (bDisposed)
                return;
            bDisposed = true;

            base.Dispose(disposing);

            // Each owned child is disposed and its field nulled, so the null checks also cover
            // children never created.
            if (m_background_env_ncc != null)
            {
                m_background_env_ncc.Dispose();
                m_background_env_ncc = null;
            }

            if (m_reflection_env_ncc != null)
            {
                m_reflection_env_ncc.Dispose();
                m_reflection_env_ncc = null;
            }

            if (m_gradient_color_picker != null)
            {
                m_gradient_color_picker.Dispose();
                m_gradient_color_picker = null;
            }

            if (m_solid_color_picker != null)
            {
                m_solid_color_picker.Dispose();
                m_solid_color_picker = null;
            }

        }

        /// <summary>
        /// Ties the section to the view model whose type GUID this is.
        /// </summary>
        public override Guid ViewModelId => typeof(RdkRenderingViewModel).GUID;

        /// <summary>
        /// Initializes controls for use.
        /// </summary>
        private void InitializeComponents()
        {
            // Preview swatch with a hidden toggle part, drawn top to bottom; the 65 width matches
            // the space beside the pickers.
            m_gradient_color_ctrl = new Controls.ToggleColorButton()
            {
                Luminocity = true,
                ShowToggleButton = false,
                GradientTopToBottom = true,
                Width = 65,
            };

            // Four radio buttons choose the background mode; the view model records one flag per
            // mode.
            m_solid_color_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Solid color", 226) };
            m_gradient_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Gradient", 227) };
            m_360_env_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("360˚ Environment", 228) };
            m_wallpaper_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Wallpaper", 229) };
            // Two-state boxes; the change handlers read Checked.Value, which relies on them
            // holding a value.
            m_wallpaper_fit_cb = new CheckBox { Text = Rhino.UI.Localization.LocalizeString("Stretch to fit", 410), ThreeState = false };

            // Both pickers accept dropped colors and share the 55 pixel width so the two rows line
            // up.
            m_gradient_color_picker = new RDK.Controls.ColorButton()
            {
                AllowDrop = true,
                Width = 55,
            };
            m_solid_color_picker = new RDK.Controls.ColorButton()
            {
                AllowDrop = true,
                Width = 55,
            };

            m_transparent_background_cb = new CheckBox { Text = Rhino.UI.Localization.LocalizeString("Transparent background", 411), ThreeState = false };
            m_reflection_env_override_cb = new CheckBox { Text = Rhino.UI.Localization.LocalizeString("Use custom environment for reflections", 414), ThreeState = false };

            // Without a view model the two content controls are not created, and InitializeLayout
            // then puts null cells where they belong.
            if (ViewModel != null)
            {
                    m_reflection_env_ncc = new RDK.Controls.NewContentControl.NewContentCtrl(this, RenderContentKind.Environment, RDK.Controls.NewContentControl.Usage.kReflection, BackEnd, 30, 90, false) { ShowEditButton = true };
                    m_background_env_ncc = new RDK.Controls.NewContentControl.NewContentCtrl(this, RenderContentKind.Environment, RDK.Controls.NewContentControl.Usage.kBackground, BackEnd, 30, 90, false) { ShowEditButton = true };

                // In document mode both content controls are told not to apply their own styling.
                if(ViewModel.Mode == RhRdkUiModalities.Document) //if document
                {
                    m_reflection_env_ncc.StyleControl = false;
                    m_background_env_ncc.StyleControl = false;
                }
            }
        }

        /// <summary>
        /// Initializes controls for use.
        /// </summary>
        private void InitializeLayout()
        {
            // The same build runs from the constructor and from OnViewModelActivated, each time
            // making a new panel and replacing the section's content.
            m_panel = new Panel();

            var big_row1_layout = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_solid_color_rb, m_solid_color_picker),
                    new TableRow(m_gradient_rb, m_gradient_color_picker),
                    null,
                }
            };

            var big_row2_layout = new TableLayout
            {
                Padding = new Padding(0, 0, 0, 4),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_gradient_color_ctrl),
                }
            };

            // Starts in the wide arrangement, matching the initial big_layout value of true.
            var layout = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                   new TableRow(big_row1_layout,big_row2_layout, null),
                   null,
                }
            };

            m_panel.Content = layout;

            // The 14 pixel left padding indents the stretch option under the wallpaper radio
            // button; the reflection and background pickers use the same indent.
            var tl_wallpaper_fit_cb = new TableLayout
            {
                Padding = new Padding(14, 0, 0, 0),
                Rows =
                {
                    new TableRow(m_wallpaper_fit_cb, null),
                    null,
                }
            };

            var tl_wallpaper_rb = new TableLayout
            {
                Rows =
                {
                    new TableRow(m_wallpaper_rb, null),
                    null,
                }
            };

            var tl_wallpaper = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(tl_wallpaper_rb),
                    new TableRow(tl_wallpaper_fit_cb),
                    null,
                }
            };


            // Sits under the override check box; EnableDisableControls hides it whenever the box
            // is unchecked.
            var tl_reflection_environment = new TableLayout
            {
                Padding = new Padding(14, 0, 0, 0),
                Rows =
                {
                    new TableRow(m_reflection_env_ncc),
                    null,
                }
            };

            var tl_reflection_override = new TableLayout
            {
                Rows =
                {
                    new TableRow(m_reflection_env_override_cb, null),
                    null,
                }
            };

            var tl_transparent_bg = new TableLayout
            {
                Rows =
                {
                    new TableRow(m_transparent_background_cb, null),
                    null,
                }
            };
            var tl_360_rb = new TableLayout
            {
                Rows =
                {
                    new TableRow(m_360_env_rb, null),
                    null,
                }
            };

            // Indented picker shown under the 360° radio button; it is enabled only while that
            // mode is chosen.
            var tl_background_environment = new TableLayout { Padding = new Padding(14, 0, 0, 0), Rows = { new TableRow(m_background_env_ncc), null } };

            // Rows stack top to bottom in the order the modes and options appear; the final null
            // row absorbs extra height.
            var tl_main = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_panel),
                    new TableRow(tl_360_rb), new TableRow(tl_background_environment),
                    new TableRow(tl_wallpaper),
                    new TableRow(tl_transparent_bg),
                    new TableRow(tl_reflection_override),
                    new TableRow(tl_reflection_environment),
                    null
                }
            };
            Content = tl_main;
        }

        private void OnLoadComplete(object sender, EventArgs e)
        {
        }

        private void OnUnLoad(object sender, EventArgs e)
        {
        }

        private void RegisterControlEvents()
        {
            // The flag prevents double subscription, which would make each click write to the view
            // model twice.
            if (!m_control_hook)
            {
                // ViewModel hook that notifies when properties have changed
                m_solid_color_picker.PropertyChanged += SolidColorValueChanged;
                // Color picker changes update only the preview swatch; the pickers reach the view
                // model through the controller set in OnViewModelActivated.
                m_gradient_color_picker.PropertyChanged += GradientColorValueChanged;

                // Control hooks
                m_solid_color_rb.CheckedChanged += OnSolidColorChanged;
                m_gradient_rb.CheckedChanged += OnGradientChanged;
                m_360_env_rb.CheckedChanged += OnEnvironentCheckedChanged;
                m_wallpaper_rb.CheckedChanged += OnWallpaperChanged;
                m_wallpaper_fit_cb.CheckedChanged += OnWallPapaerFitChanged;
                m_transparent_background_cb.CheckedChanged += OnTransparentBackgroundChanged;
                m_reflection_env_override_cb.CheckedChanged += OnCustomEnvForRefChanged;

                // Cleared only by UnRegisterControlEvents, keeping subscribe and unsubscribe
                // strictly paired.
                m_control_hook = true;
            }
        }

        private void UnRegisterControlEvents()
        {
            // Mirrors RegisterControlEvents handler by handler; a handler left out here would
            // survive while the Set* methods push values in.
            if (m_control_hook)
            {
                // Control hooks
                m_solid_color_picker.PropertyChanged -= SolidColorValueChanged;
                m_gradient_color_picker.PropertyChanged -= GradientColorValueChanged;
                m_solid_color_rb.CheckedChanged -= OnSolidColorChanged;
                m_gradient_rb.CheckedChanged -= OnGradientChanged;
                m_360_env_rb.CheckedChanged -= OnEnvironentCheckedChanged;
                m_wallpaper_rb.CheckedChanged -= OnWallpaperChanged;
                m_wallpaper_fit_cb.CheckedChanged -= OnWallPapaerFitChanged;
                m_transparent_background_cb.CheckedChanged -= OnTransparentBackgroundChanged;
                m_reflection_env_override_cb.CheckedChanged -= OnCustomEnvForRefChanged;
                m_control_hook = false;
            }
        }

        private void OnGroundPlaneClick(object sender, EventArgs e)
        {
            var gp = ViewModel.GroundPlaneReader;
            // The snapshot must be taken before the dialog opens, because the dialog works on the
            // current ground plane state.
            CopyGroundPlaneData(gp);

            uint serialNumber = 0;
            // Mac always gets the document serial number, Windows only in floating mode; otherwise
            // 0 is passed.
            if (Runtime.HostUtils.RunningOnOSX ||
                (Runtime.HostUtils.RunningOnWindows && Modality == RhRdkUiModalities.Floating))
            {
                serialNumber = m_doc_serial_number;
            }

            var dlg = new RDK.Panels.GroundPlane.GroundPlaneModalDlg(serialNumber);

            // The dialog gets the section's back end so it works against the same render settings.
            dlg.RenderSettingsBackEnd = BackEnd;

            // Initialization must run before the position is restored and the dialog is shown.
            dlg.InitializeDialog();
            dlg.RestorePosition();
            var rc = dlg.ShowModal(RhinoEtoApp.MainWindow);

            // A false result writes the pre-dialog snapshot back, returning the ground plane to
            // the values it had before the dialog opened.
            if (!rc)
                ViewModel.WriteGroundPlaneData(m_gp_data);
            
        }

        /// <summary>
        /// Field-by-field copy, so later changes to the ground plane do not alter the snapshot.
        /// </summary>
        private void CopyGroundPlaneData(GroundPlane gp)
        {
            m_gp_data.On = gp.Enabled;
            m_gp_data.ShowUnderside = gp.ShowUnderside;
            m_gp_data.Altitude = gp.Altitude;
            m_gp_data.UuidInstance = gp.MaterialInstanceId;
            m_gp_data.VecTextureOffset = gp.TextureOffset;
            m_gp_data.VecTextureSize = gp.TextureSize;
            m_gp_data.TextureRotation = gp.TextureRotation;
            m_gp_data.OffsetLocked = gp.TextureOffsetLocked;
            m_gp_data.RepeatLocked = gp.TextureSizeLocked;
            m_gp_data.AutoAltitude = gp.AutoAltitude;
            m_gp_data.ShadowOnly = gp.ShadowOnly;
        }

        #endregion

        #region UI Event Handlers

        private void SolidColorValueChanged(object sender, EventArgs e)
        {
            // Only the preview changes here; the solid color picker doubles as the top color.
            m_gradient_color_ctrl.Color1 = m_solid_color_picker.Color.Value;
        }

        private void GradientColorValueChanged(object sender, EventArgs e)
        {
            // Only the preview's bottom color changes; the gradient picker doubles as the bottom
            // color.
            m_gradient_color_ctrl.Color2 = m_gradient_color_picker.Color.Value;
        }

        private void OnCustomEnvForRefChanged(object sender, EventArgs e)
        {
            // Each check box handler writes its value directly to the matching view model
            // property, which then raises PropertyChanged back into ViewModelChanged.
            ViewModel.ReflectionEnvOverride = m_reflection_env_override_cb.Checked.Value;
        }

        private void OnTransparentBackgroundChanged(object sender, EventArgs e)
        {
            ViewModel.TransparentBackground = m_transparent_background_cb.Checked.Value;
        }

        private void OnWallPapaerFitChanged(object sender, EventArgs e)
        {
            ViewModel.StretchToFit = m_wallpaper_fit_cb.Checked.Value;
        }

        private void OnSolidColorChanged(object sender, EventArgs e)
        {
            // Radio buttons raise CheckedChanged when checked and when unchecked, so switching
            // modes writes false to the old mode's flag and true to the new one.
            ViewModel.SolidColorOn = m_solid_color_rb.Checked;
        }

        private void OnGradientChanged(object sender, EventArgs e)
        {
            ViewModel.GradientOn = m_gradient_rb.Checked;
        }

        private void OnEnvironentCheckedChanged(object sender, EventArgs e)
        {
            ViewModel.BackgroundEnvOn = m_360_env_rb.Checked;
        }

        private void OnWallpaperChanged(object sender, EventArgs e)
        {
            ViewModel.WallpaperOn = m_wallpaper_rb.Checked;
        }

        #endregion

        // Event hooks for ViewModel
        #region Hooking and Unhooking from UI and ViewModel events

        void StartListeningToViewModel()
        {
            // Guarded so the view model event and child hooks are added only once however often
            // Hidden flips.
            if (!m_stop_listening_to_viewmodel_hook)
            {
                // View model notifications come back through ViewModelChanged, which refreshes the
                // affected controls.
                ViewModel.PropertyChanged += ViewModelChanged;

                m_background_env_ncc.HookViewModel();
                m_reflection_env_ncc.HookViewModel();
                m_solid_color_picker.HookListeners();
                m_gradient_color_picker.HookListeners();
                
                // Set last, after every hook is in place; StopListeningToViewModel undoes the same
                // hooks only while it is true.
                m_stop_listening_to_viewmodel_hook = true;
            }
        }

        void StopListeningToViewModel()
        {
            if (m_stop_listening_to_viewmodel_hook)
            {
                // Removes the same five subscriptions in the same set that
                // StartListeningToViewModel added.
                ViewModel.PropertyChanged -= ViewModelChanged;
                m_background_env_ncc.UnHookViewModel();
                m_reflection_env_ncc.UnHookViewModel();
                m_solid_color_picker.UnHookListeners();
                m_gradient_color_picker.UnHookListeners();

                m_stop_listening_to_viewmodel_hook = false;
            }
        }

        // Hook into Gradient changes and Environments
        public void HookListeners()
        {
            // Nothing is hooked while the section is hidden; the Hidden getter starts listening
            // later when it becomes visible.
            if (!m_internal_hidden && !m_viewmodel_hook)
            {
                StartListeningToViewModel();
                RegisterControlEvents();

                // The view model's own listeners are hooked after the section's, so its first
                // notifications find the section ready.
                ViewModel.HookListeners();

                m_viewmodel_hook = true;
            }
        }

        public void UnHookListeners()
        {
            // Unhooks whether or not the section is hidden, since hooking may have happened while
            // it was visible.
            if (m_viewmodel_hook)
            {
                StopListeningToViewModel();
                UnRegisterControlEvents();

                ViewModel.UnHookListeners();
                m_viewmodel_hook = false;
            }
        }

        #endregion


        #region Functions

        #region Method:  DisplayData

        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            base.OnViewModelActivated(sender, e);
            // Keeps m_hidden in step with the view model's background-hidden flag from now on.
            ViewModel.HiddenChanged += HiddenChanged;

            // Rebuilt now that ViewModel is non-null, so the two environment content controls are
            // created and placed in the layout.
            InitializeComponents();
            InitializeLayout();
            // Binds the solid picker to the top render settings color and the gradient picker to
            // the bottom one.
            m_solid_color_picker.SetController(this, RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorTop);
            m_gradient_color_picker.SetController(this, RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorBottom);

            m_hidden = ViewModel.BackgroundSectionHidden;
        }

        public void DisplayData()
        {
            // The view model refreshes its values first, so each Set* call below reads current
            // data.
            ViewModel.DisplayData();

            // Controls are filled mode first, then options, then environments;
            // EnableDisableControls runs last so visibility follows the final values.
            SetEnvironmentRadioButton();
            SetStretchToFit();
            SetTransparentBackground();
            SetBackgroundEnvironment();
            SetReflectionEnvOverride();
            SetReflectionEnvironment();

            // Refreshing m_hidden here lets the next Hidden read detect a change and hook or
            // unhook.
            m_hidden = ViewModel.BackgroundSectionHidden;

            EnableDisableControls();
        }

        public void SetEnvironmentRadioButton()
        {
            // Control events are detached while values are pushed in; otherwise setting Checked
            // would fire the handlers and write the same value back to the view model.
            UnRegisterControlEvents();

            m_gradient_rb.Checked = ViewModel.GradientOn;
            m_solid_color_rb.Checked = ViewModel.SolidColorOn;
            m_360_env_rb.Checked = ViewModel.BackgroundEnvOn;
            m_wallpaper_rb.Checked = ViewModel.WallpaperOn;

            // Events are registered afterwards whether or not they were registered before this
            // call.
            RegisterControlEvents();
        }

        public void SetStretchToFit()
        {
            UnRegisterControlEvents();
            // Each single-value setter follows the same pattern: detach events, copy from the view
            // model, reattach.
            m_wallpaper_fit_cb.Checked = ViewModel.StretchToFit;
            RegisterControlEvents();
        }

        public void SetTransparentBackground()
        {
            UnRegisterControlEvents();
            m_transparent_background_cb.Checked = ViewModel.TransparentBackground;
            RegisterControlEvents();
        }

        public void SetBackgroundEnvironment()
        {
            UnRegisterControlEvents();

            // The content control redraws its current environment from the view model; events are
            // detached in case the redraw touches hooked controls.
            m_background_env_ncc.DisplayData(false);

            RegisterControlEvents();
        }

        public void SetReflectionEnvOverride()
        {
            UnRegisterControlEvents();

            // The check box gets the view model's value; visibility of the reflection picker is
            // handled later by EnableDisableControls.
            m_reflection_env_override_cb.Checked = ViewModel.ReflectionEnvOverride; ;

            RegisterControlEvents();
        }

        public void SetReflectionEnvironment()
        {
            UnRegisterControlEvents();

            m_reflection_env_ncc.DisplayData(false);

            RegisterControlEvents();
        }

        #endregion

        #region Method:  ViewModelChanged

        void HiddenChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the cached flag is updated; the next Hidden read acts on it.
            m_hidden = ViewModel.BackgroundSectionHidden;
        }

        void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any of the four mode flags refreshes all four radio buttons together, since they
            // change as a group.
            if (e.PropertyName.Equals("GradientOn") ||
                 e.PropertyName.Equals("SolidColorOn") ||
                 e.PropertyName.Equals("BackgroundEnvOn") ||
                 e.PropertyName.Equals("WallpaperOn"))
            {
                SetEnvironmentRadioButton();
            }

            else if (e.PropertyName.Equals("StretchToFit"))
            {
                SetStretchToFit();
            }

            else if (e.PropertyName.Equals("TransparentBackground"))
            {
                SetTransparentBackground();
            }

            else if (e.PropertyName.Equals("BackgroundEnvironment"))
            {
                SetBackgroundEnvironment();
            }

            else if (e.PropertyName.Equals("ReflectionEnvOverride"))
            {
                SetReflectionEnvOverride();
            }

            else if (e.PropertyName.Equals("ReflectionEnvironment"))
            {
                SetReflectionEnvironment();
            }

            // Runs for every notification, including names none of the branches match, so
            // visibility always follows the latest control state.
            EnableDisableControls();
        }

        #endregion

        public override void EnableDisableControls()
        {
            // The blocks run in order and later ones can override earlier ones; only the checked
            // mode's block leaves its controls visible.
            if (m_360_env_rb.Checked)
            {
                m_background_env_ncc.Enabled = true;
                m_gradient_color_picker.Visible = false;
                m_solid_color_picker.Visible = false;
                m_gradient_color_ctrl.Visible = false;
                SetColorGradientLayout(false);
            }
            else
            {
                m_background_env_ncc.Enabled = false;
            }
            // Example: with solid checked, this block sets the swatch to the top and bottom
            // colors, but the gradient block below then calls SetColorGradientLayout(false),
            // leaving a flat top-color swatch.
            if (m_solid_color_rb.Checked)
            {
                m_solid_color_picker.Visible = true;
                m_gradient_color_picker.Visible = false;
                m_gradient_color_ctrl.Visible = true;
                SetColorGradientLayout(true);
            }
            else
            {
                m_solid_color_picker.Visible = false;
                SetColorGradientLayout(false);
            }
            // Example: with gradient checked, the solid block has hidden the solid picker and
            // flattened the swatch; this block shows both pickers again and restores the
            // top-to-bottom gradient.
            if (m_gradient_rb.Checked)
            {
                m_solid_color_picker.Visible = true;
                m_gradient_color_picker.Visible = true;
                m_gradient_color_ctrl.Visible = true;
                SetColorGradientLayout(true);
            }
            else
            {
                m_gradient_color_picker.Visible = false;
                SetColorGradientLayout(false);
            }
            // The wallpaper mode hides the swatch; the color pickers are already hidden by the two
            // else branches above.
            if (m_wallpaper_rb.Checked)
            {
                m_wallpaper_fit_cb.Visible = true;
                m_gradient_color_ctrl.Visible = false;
            }
            else
            {
                m_wallpaper_fit_cb.Visible = false;
            }
            // Reads Checked.Value, relying on the override box being two-state.
            if (m_reflection_env_override_cb.Checked.Value)
            {
                m_reflection_env_ncc.Visible = true;
            }
            else
            {
                m_reflection_env_ncc.Visible = false;
            }
        }

        /// <summary>
        /// Changes the gradient control based on if you have given it a gradient or if you are in
        /// solid color mode.
        /// </summary>
        /// <param name="gradient">True if you have a gradient, False if you are in a solid color state</param>
        private void SetColorGradientLayout(bool gradient)
        {
            if (gradient)
            {
                // Gradient mode shows the view model's top color fading to its bottom color.
                m_gradient_color_ctrl.Color1 = ViewModel.TopColor().ToEto();
                m_gradient_color_ctrl.Color2 = ViewModel.BottomColor().ToEto();
            }
            else
            {
                // Solid mode uses the top color for both ends, giving a flat swatch.
                m_gradient_color_ctrl.Color1 = ViewModel.TopColor().ToEto();
                m_gradient_color_ctrl.Color2 = ViewModel.TopColor().ToEto();
            }
        }
    }

    #endregion
    #region Class:  GroundPlaneData

    /// <summary>
    /// Envelope class that holds data associated with the ground plane.
    /// </summary>
    class GroundPlaneData
    {
        /// <summary>
        /// Filled from GroundPlane.Enabled.
        /// </summary>
        public bool On;

        public bool ShowUnderside;

        public double Altitude;

        /// <summary>
        /// Filled from GroundPlane.MaterialInstanceId.
        /// </summary>
        public Guid UuidInstance;

        /// <summary>
        /// Texture offset and size are two-component vectors copied as they are.
        /// </summary>
        public Vector2d VecTextureOffset;

        public Vector2d VecTextureSize;

        public double TextureRotation;

        /// <summary>
        /// Filled from GroundPlane.TextureOffsetLocked.
        /// </summary>
        public bool OffsetLocked;

        /// <summary>
        /// Filled from GroundPlane.TextureSizeLocked.
        /// </summary>
        public bool RepeatLocked;

        public bool AutoAltitude;

        public bool ShadowOnly;
    }
}
    #endregion
#pragma warning restore 1591
