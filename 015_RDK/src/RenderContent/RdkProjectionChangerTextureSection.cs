using Eto.Drawing;

using RDK.Controls;
using System;
using System.Runtime.InteropServices;


namespace RDK.RenderContent
{
    /// <summary>
    /// Projection changer texture section.
    /// </summary>
    [Guid("B3645D2E-A90E-4B36-833B-058625115CA9")]
    class RdkProjectionChangerTextureSection : ProjectionChangerTextureSection
    {
        /// <summary>
        /// Creates an instance of the projection changer texture section.
        /// </summary>
        public RdkProjectionChangerTextureSection()
        {
            // Controls must exist before the layout places them and before RegisterControlEvents
            // attaches handlers to them.
            InitializeComponents();
            InitializeLayout();

            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;

            // Handlers are attached last so that building the controls and layout never pushes
            // values into the view model.
            RegisterControlEvents();
        }

        SubNodeCtrl m_input_texture_subnode;
        Rhino.UI.Controls.NumericUpDownWithUnitParsing m_azimuth_ud;
        Rhino.UI.Controls.NumericUpDownWithUnitParsing m_altitude_ud;
        Eto.Forms.Label m_azimuth_lb;
        Eto.Forms.Label m_altitude_lb;
        Eto.Forms.Label m_original_projection_lb;
        Eto.Forms.Label m_output_projection_lb;
        Eto.Forms.DropDown m_original_projection_dd;
        Eto.Forms.DropDown m_output_projection_dd;

        /// <summary>
        /// The main table layout.
        /// </summary>
        Eto.Forms.TableLayout m_table;

        /// <summary>
        /// Got to track if disposed as often Eto still tries to do stuff after a dispose.
        /// </summary>
        bool bDisposed;

        /// <summary>
        /// Caption
        /// </summary>
        public override Rhino.UI.LocalizeStringPair Caption
        {
            get
            {
                return new Rhino.UI.LocalizeStringPair("Projection Changer Texture", Rhino.UI.Localization.LocalizeString("Projection Changer Texture", 1804));
            }
        }

        /// <summary>
        /// The Height of the section.
        /// </summary>
        public override int SectionHeight
        {
            get
            {
                if (Rhino.Runtime.HostUtils.RunningOnWindows)
                {
                    // On Windows the logical table height is scaled by the parent window's pixel
                    // size; with no parent yet, a scale of 1 is used. For example, a table 200
                    // high with padding 8 at a scale of 1.5 reports (200 + 16) * 1.5 = 324.
                    float scale = ParentWindow is null ? 1f : ParentWindow.LogicalPixelSize;
                    return (int)((m_table.Height + 2 * m_table_padding_int_value) * scale);
                }

                // Elsewhere the logical height plus padding on both sides is returned unscaled.
                return m_table.Height + 2 * m_table_padding_int_value;
            }
        }

        /// <summary>
        /// View model ID is just the GUID of the view model type.
        /// </summary>
        public override Guid ViewModelId => typeof(RdkProjectionChangerTextureViewModel).GUID;

        /// <summary>
        /// Dispose of the projection changer texture section.
        /// </summary>
        /// <param name="disposing">True if disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Dispose can be reached more than once, so a second call returns early instead of
            // disposing the subnode or the base again.
            if (bDisposed)
                return;

            if (m_input_texture_subnode is not null)
            {
                m_input_texture_subnode.Dispose();
                m_input_texture_subnode = null;
            }

            // The flag is set before base disposal so that any re-entry during base.Dispose
            // returns at once.
            bDisposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handler for when the section is hidden or displayed.
        /// </summary>
        /// <param name="visible">True if visible, false if not.</param>
        public override void HolderVisible(bool visible)
        {
            base.HolderVisible(visible);

            // While hidden, the section stops listening to both the view model and its controls,
            // so no edit is written through a panel that is not shown.
            if (visible)
            {
                HookViewModel();
                RegisterControlEvents();
            }
            else
            {
                UnHookViewModel();
                UnRegisterControlEvents();
            }
        }

        /// <summary>
        /// Initializes all controls for the form.
        /// </summary>
        void InitializeComponents()
        {
            // The subnode edits the "input-texture" child slot of the texture.
            m_input_texture_subnode = new SubNodeCtrl(string.Empty, Rhino.Render.ContentUuids.PerturbingTextureType, this, "input-texture", false, false, false, true, false);

            m_azimuth_lb = new Eto.Forms.Label { Text = Rhino.UI.Localization.LocalizeString("Azimuth", 1805), TextAlignment = Eto.Forms.TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
            // Azimuth is limited to one full turn either way, from -360 to 360 degrees. "Varies"
            // is shown when the selected textures disagree.
            m_azimuth_ud = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(true) { MinValue = -360.0, MaxValue = 360.0, DecimalPlaces = 1, Increment = 1.0, AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 1806), TextAlignment = Eto.Forms.TextAlignment.Left, EscKeyDeletesValue = false };

            m_altitude_lb = new Eto.Forms.Label { Text = Rhino.UI.Localization.LocalizeString("Altitude", 1807), TextAlignment = Eto.Forms.TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
            // Altitude is limited to -90 to 90 degrees, from straight down to straight up.
            m_altitude_ud = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(true) { MinValue = -90.0, MaxValue = 90.0, DecimalPlaces = 1, Increment = 1.0, AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 1808), TextAlignment = Eto.Forms.TextAlignment.Left, EscKeyDeletesValue = false };

            m_original_projection_lb = new Eto.Forms.Label { Text = Rhino.UI.Localization.LocalizeString("Original projection:", 1809), TextAlignment = Eto.Forms.TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
            m_output_projection_lb = new Eto.Forms.Label { Text = Rhino.UI.Localization.LocalizeString("Output projection:", 1810), TextAlignment = Eto.Forms.TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };

            m_original_projection_dd = new Eto.Forms.DropDown();
            // Each drop-down is filled from its own named list, so original and output keys can
            // differ.
            PopulateDropDown(m_original_projection_dd, "ProjectionChangerTextureOriginalProjection");

            m_output_projection_dd = new Eto.Forms.DropDown();
            PopulateDropDown(m_output_projection_dd, "ProjectionChangerTextureOutputProjection");
        }

        /// <summary>
        /// Initializes the user interface layout.
        /// </summary>
        void InitializeLayout()
        {
            var input_label = Rhino.UI.Controls.RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Input:", 1827), Eto.Forms.WrapMode.None);

            Eto.Forms.TableLayout inner_table = new Eto.Forms.TableLayout
            {
                Spacing = new Size(5, 0),
                Rows =
                {
                    new Eto.Forms.TableRow(new Eto.Forms.TableCell(m_original_projection_lb, true), new Eto.Forms.TableCell(m_azimuth_lb, false)),
                    new Eto.Forms.TableRow(new Eto.Forms.TableCell(m_original_projection_dd, true), new Eto.Forms.TableCell(m_azimuth_ud, false)),
                    new Eto.Forms.TableRow(new Eto.Forms.TableCell(m_output_projection_lb, true), new Eto.Forms.TableCell(m_altitude_lb, false)),
                    new Eto.Forms.TableRow(new Eto.Forms.TableCell(m_output_projection_dd, true), new Eto.Forms.TableCell(m_altitude_ud, false)),
                    null // Pad
                }
            };

            m_table = new Eto.Forms.TableLayout
            {
                Padding = m_table_padding,
                Spacing = new Size(5, 5),
                Rows =
                {
                    new Eto.Forms.TableRow(input_label),
                    new Eto.Forms.TableRow(m_input_texture_subnode),
                    new Eto.Forms.TableRow(inner_table),
                    null // Pad.
                }
            };

            Content = m_table;
        }

        /// <summary>
        /// Handler for when layout is complete and everything has been loaded.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arguments.</param>
        void OnLoadComplete(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handler for when view and section is about to be unloaded.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arguments.</param>
        void OnUnLoad(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// Hooks into all listeners for the view model.
        /// </summary>
        public override void HookViewModel()
        {
            base.HookViewModel();
            m_input_texture_subnode?.HookListeners();
        }

        /// <summary>
        /// Unhooks from all listeners for the view model.
        /// </summary>
        public override void UnHookViewModel()
        {
            base.UnHookViewModel();
            m_input_texture_subnode?.UnHookListeners();
        }

        /// <summary>
        /// Register all control events.
        /// </summary>
        public override void RegisterControlEvents()
        {
            // The m_control_hook flag makes registration idempotent. This matters because it is
            // called from the constructor, from HolderVisible and after every setter, and a
            // duplicate subscription would write each change twice.
            if (!m_control_hook)
            {
                m_azimuth_ud.ValueChanged += AzimuthValueChanged;
                m_altitude_ud.ValueChanged += AltitudeValueChanged;

                m_original_projection_dd.SelectedIndexChanged += OriginalProjectionValueChanged;
                m_output_projection_dd.SelectedIndexChanged += OutputProjectionValueChanged;

                m_control_hook = true;
            }
        }

        /// <summary>
        /// Unregister all control events.
        /// </summary>
        public override void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_azimuth_ud.ValueChanged -= AzimuthValueChanged;
                m_altitude_ud.ValueChanged -= AltitudeValueChanged;

                m_original_projection_dd.SelectedIndexChanged -= OriginalProjectionValueChanged;
                m_output_projection_dd.SelectedIndexChanged -= OutputProjectionValueChanged;

                m_control_hook = false;
            }
        }

        /// <summary>
        /// Sets the can vary on the parameters.
        /// </summary>
        /// <param name="can">True if can vary, false otherwise.</param>
        public override void CanVaries(bool can)
        {
            // The subnode's CanVary is taken from the section's property, not from the can
            // argument.
            m_input_texture_subnode.CanVary = CanVary;
        }

        /// <summary>
        /// Force a refresh on the UI.
        /// </summary>
        public override void DisplayData()
        {
            // The view model is refreshed first so that the setters below read current values.
            ViewModel.DisplayData();
            m_input_texture_subnode.DisplayData();

            SetAzimuth();
            SetAltitude();

            SetOriginalProjection();
            SetOutputProjection();
        }

        /// <summary>
        /// Handle the activation of the view model.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Args.</param>
        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            // The subnode's view model must be initialised before base activation and before
            // DisplayData, which calls m_input_texture_subnode.DisplayData.
            m_input_texture_subnode.InitializeViewModel();
            base.OnViewModelActivated(sender, e);
            DisplayData();
        }

        /// <summary>
        /// Setter and handler for when the original projection value changes.
        /// </summary>
        void SetOriginalProjection()
        {
            // Handlers are detached while the value is set from the view model; otherwise the
            // resulting SelectedIndexChanged would write the same value back as a new undo step.
            UnRegisterControlEvents();

            // A null projection means the selected textures disagree or have no value, so the
            // drop-down shows no selection.
            if (ViewModel.OriginalProjection is null)
                m_original_projection_dd.SelectedIndex = -1;
            else
                m_original_projection_dd.SelectedKey = ViewModel.OriginalProjection;
            
            RegisterControlEvents();
        }
        
        /// <summary>
        /// Setter and handler for when the output projection value changes.
        /// </summary>
        void SetOutputProjection()
        {
            UnRegisterControlEvents();

            if (ViewModel.OutputProjection is null)
                m_output_projection_dd.SelectedIndex = -1;
            else
                m_output_projection_dd.SelectedKey = ViewModel.OutputProjection;

            RegisterControlEvents();
        }

        /// <summary>
        /// Handler for when the azimuth value changes.
        /// </summary>
        void SetAzimuth()
        {
            UnRegisterControlEvents();

            // With no value, the "Varies" text is shown instead of a number and the stored value
            // is left unchanged.
            if (!ViewModel.Azimuth.HasValue)
            {
                m_azimuth_ud.IsAlternateTextVisible = true;
            }
            else
            {
                m_azimuth_ud.IsAlternateTextVisible = false;
                m_azimuth_ud.Value = ViewModel.Azimuth.Value;
            }

            RegisterControlEvents();
        }

        /// <summary>
        /// Setter and handler for when the altitude value changes.
        /// </summary>
        void SetAltitude()
        {
            UnRegisterControlEvents();

            if (!ViewModel.Altitude.HasValue)
            {
                m_altitude_ud.IsAlternateTextVisible = true;
            }
            else
            {
                m_altitude_ud.IsAlternateTextVisible = false;
                m_altitude_ud.Value = ViewModel.Altitude.Value;
            }

            RegisterControlEvents();
        }

        void AzimuthValueChanged(object sender, EventArgs e)
        {
            ViewModel.Azimuth = m_azimuth_ud.Value;
        }

        void AltitudeValueChanged(object sender, EventArgs e)
        {
            ViewModel.Altitude = m_altitude_ud.Value;
        }

        void OriginalProjectionValueChanged(object sender, EventArgs e)
        {
            // An index of -1 only comes from showing a mixed selection, so it is never written
            // back as a projection.
            if (m_original_projection_dd.SelectedIndex != -1)
                ViewModel.OriginalProjection = m_original_projection_dd.SelectedKey;
        }

        void OutputProjectionValueChanged(object sender, EventArgs e)
        {
            if (m_output_projection_dd.SelectedIndex != -1)
                ViewModel.OutputProjection = m_output_projection_dd.SelectedKey;
        }

        /// <summary>
        /// Callback for when any bound property changes in the ViewModel.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Event args for this event.</param>
        public override void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);

            // Only the four bound properties refresh a single control; any other property name is
            // left to the base.
            if (e.PropertyName.CompareTo(nameof(RdkProjectionChangerTextureViewModel.Azimuth)) == 0)
                SetAzimuth();
            else if (e.PropertyName.CompareTo(nameof(RdkProjectionChangerTextureViewModel.Altitude)) == 0)
                SetAltitude();
            else if (e.PropertyName.CompareTo(nameof(RdkProjectionChangerTextureViewModel.OriginalProjection)) == 0)
                SetOriginalProjection();
            else if (e.PropertyName.CompareTo(nameof(RdkProjectionChangerTextureViewModel.OutputProjection)) == 0)
                SetOutputProjection();
        }
    }
}
