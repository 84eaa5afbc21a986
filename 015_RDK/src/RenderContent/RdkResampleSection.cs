/*
 * Builds the panel that edits a resample texture: a texture subnode, U and V division counts, min
 * and max sample counts with interpolation, and blur settings (on/off, type, radius, U/V wrap).
 * Data moves both ways: control events, hooked by RegisterControlEvents, write into ViewModel
 * properties, and ViewModelChanged routes each property-name notification to a Set* method that
 * writes the value back into its control. Each Set* method unhooks the control events before
 * writing a control and rehooks them afterwards, so a refresh from the view model is not sent back
 * as an edit. DisplayData refreshes all these controls in one pass and then applies the blur
 * on/off enabling. The three sliders also open a shared undo record when a change begins and
 * dispose it when the change ends.
 */
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls;
using Slider = Rhino.UI.Controls.Slider;

namespace RDK.RenderContent
{
    /// <summary>
    /// The Guid attribute gives this class a fixed GUID readable through typeof(...).GUID, the same
    /// mechanism ViewModelId uses to identify its view-model type.
    /// </summary>
    [System.Runtime.InteropServices.Guid("C98FAE07-BDEC-4277-B311-598DBA51001D")]
    class RdkResampleSection : ResampleTextureSection
    {
        #region private Members

        // Main Panels
        GroupBox m_texture_group;
        /// <summary>
        /// Holds the min/max sample table and the interpolate checkbox.
        /// </summary>
        GroupBox m_resampling_group;
        /// <summary>
        /// Holds the blur on checkbox, the type and radius controls, and the wrap checkboxes.
        /// </summary>
        GroupBox m_blur_group;

        // Labels
        Label m_u_divisions_lb;
        Label m_v_divisions_lb;
        Label m_min_samples_lb;
        Label m_max_samples_lb;
        Label m_type_lb;
        Label m_radius_lb;

        // Controls
        NumericUpDownWithUnitParsing m_u_divisions_stepper;
        NumericUpDownWithUnitParsing m_v_divisions_stepper;
        Slider m_min_samples_stepper;
        Slider m_max_samples_stepper;
        Slider m_blur_radius_stepper;
        CheckBox m_interpolate_cb;
        CheckBox m_blur_on_cb;
        CheckBox m_wrap_u_on;
        CheckBox m_wrap_v_on;
        DropDown m_type_dd;

        // Subnode Controls
        SubNodeCtrl m_texture_subnode;

        /// <summary>
        /// The dispoable members of this class have been disposed
        /// </summary>
        private bool bDisposed = false;

        // Track editing operations for undo
        InternalRdkViewModel.NewUndoRecord m_resample_undo;
        #endregion

        /// <summary>
        /// Pairs the English caption with its localized form from string id 154.
        /// </summary>
        public override LocalizeStringPair Caption
        {
            get { return new LocalizeStringPair("Resample Texture", Localization.LocalizeString("Resample Texture", 154)); }
        }

        /// <summary>
        /// Adds the table padding once for the top and once for the bottom; for example, content
        /// 300 high with padding 8 gives 316.
        /// </summary>
        public override int SectionHeight
        {
            get { return Content.Height + 2 * (Section.m_table_padding_int_value); }
        }

        /// <summary>
        /// Reports the GUID of the RdkResampleTextureViewModel type.
        /// </summary>
        public override Guid ViewModelId
        {
            get { return typeof(RdkResampleTextureViewModel).GUID; }
        }

        /// <summary>
        /// InitializeComponents must run before InitializeLayout, because the layout places the
        /// controls it creates and would otherwise place nulls.
        /// </summary>
        public RdkResampleSection()
        {
            InitializeComponents();
            InitializeLayout();
            
            // Both load handlers are empty.
            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }

        /// <summary>
        /// The bDisposed guard makes a second Dispose call a no-op, so the subnode and the base are
        /// disposed once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (bDisposed)
                return;

            if (m_texture_subnode != null)
            {
                m_texture_subnode.Dispose();
                // Nulling the subnode makes the ?. calls in HookViewModel and UnHookViewModel skip
                // it after disposal.
                m_texture_subnode = null;
            }

            bDisposed = true;

            base.Dispose(disposing);
        }

        private void InitializeComponents()
        {
            m_u_divisions_lb = new Label { Text = Localization.LocalizeString("U divisions:", 618), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            m_v_divisions_lb = new Label { Text = Localization.LocalizeString("V divisions:", 619), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            m_min_samples_lb = new Label { Text = Localization.LocalizeString("Min samples:", 620), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            m_max_samples_lb = new Label { Text = Localization.LocalizeString("Max samples:", 621), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            m_type_lb = new Label { Text = Localization.LocalizeString("Type:", 622), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            m_radius_lb = new Label { Text = Localization.LocalizeString("Radius:", 623), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };

            // Whole numbers from 4 to 4096 in steps of 1; the alternate text "Varies" is shown in
            // place of a value when the view model has no single count.
            m_u_divisions_stepper = new NumericUpDownWithUnitParsing(true)
            {
                HideAlternateTextWhenValueChanges = true, DecimalPlaces = 0,
                Increment = 1.0,
                MinValue = 4,
                MaxValue = 4096,
                AlternateText = Localization.LocalizeString("Varies", 354),
                Size = new Size(60, 20),
                ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged_TextChanged_Focus_Enter, 
                TextAlignment = TextAlignment.Left,
                EscKeyDeletesValue = false
            };

            // Same range and behaviour as the U stepper.
            m_v_divisions_stepper = new NumericUpDownWithUnitParsing(true)
            {
                HideAlternateTextWhenValueChanges = true,
                DecimalPlaces = 0,
                Increment = 1.0, MinValue = 4, MaxValue = 4096,
                AlternateText = Localization.LocalizeString("Varies", 354),
                Size = new Size(60, 20),
                ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged_TextChanged_Focus_Enter,
                TextAlignment = TextAlignment.Left,
                EscKeyDeletesValue = false
            };

            // Sample counts show 0 to 256 with no decimals; the float value is cast to int when
            // written to the view model.
            m_min_samples_stepper = new Slider("ResampleTextureMinSamplesSlider")
            {
                UsePercentageSign = false,
                MinValue = 0.0f, MaxValue = 256.0f, MaxValue2 = 99999999.0,
                AllowValuesToCrossRange = true,
                Decimals = 0
            };

            // Same settings as the min samples slider.
            m_max_samples_stepper = new Slider("ResampleTextureMaxSamplesSlider")
            {
                UsePercentageSign = false,
                MinValue = 0.0f, MaxValue = 256.0f, MaxValue2 = 99999999.0,
                AllowValuesToCrossRange = true,
                Decimals = 0
            };

            // Blur radius shows 0 to 1 with two decimals and is written to the view model without
            // rounding.
            m_blur_radius_stepper = new Slider("ResampleTextureBlurRadiusSlider")
            {
                UsePercentageSign = false,
                MinValue = 0.0f, MaxValue = 1.0f, MaxValue2 = 99999999.0,
                AllowValuesToCrossRange = true,
                Decimals = 2
            };

            // ThreeState follows CanVary, letting these boxes hold a null Checked value; their
            // handlers pass Checked to the view model unchanged.
            m_interpolate_cb = new CheckBox {Text = Localization.LocalizeString("Interpolate", 140), ThreeState = CanVary};
            m_blur_on_cb = new CheckBox { Text = Localization.LocalizeString("On", 140), ThreeState = CanVary };

            m_wrap_u_on = new CheckBox { Text = Localization.LocalizeString("Wrap U", 140), ThreeState = CanVary };
            m_wrap_v_on = new CheckBox { Text = Localization.LocalizeString("Wrap V", 140),  ThreeState = CanVary };

            m_type_dd = new DropDown();
            // Items come from PopulateDropDown under the given name; their keys are the strings
            // BlurTypeChanged and SetBlurType exchange with BlurType.
            PopulateDropDown(m_type_dd, "ResampleTextureType");

            m_texture_group = new GroupBox{ Text = Localization.LocalizeString("Texture", 628) };
            m_resampling_group = new GroupBox{ Text = Localization.LocalizeString("Resampling", 629) };
			m_blur_group = new GroupBox{ Text = Localization.LocalizeString("Blur", 630) };

			// The subnode control edits the child slot named "texture" of the resample texture
			// type and is placed in the texture group.
			m_texture_subnode = new SubNodeCtrl(string.Empty, Rhino.Render.ContentUuids.ResampleTextureType, this, "texture", false, false, false, true, false);
        }

        private void InitializeLayout()
        {
            // The texture group holds only the subnode control.
            m_texture_group.Content = m_texture_subnode;

            // U and V labels with their steppers; the trailing null row takes any spare height so
            // the rows stay at the top.
            var update = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows = 
                {
                    new TableRow(m_u_divisions_lb, m_u_divisions_stepper), 
                    new TableRow(m_v_divisions_lb, m_v_divisions_stepper), 
                    null
                }
            };

            // Min and max labels with their sliders, laid out like the divisions table.
            var maxmin = new TableLayout
            {
                Spacing = new Size(5,5),
                Rows =
                {
                    new TableRow(m_min_samples_lb, m_min_samples_stepper),
                    new TableRow(m_max_samples_lb, m_max_samples_stepper),
                    null
                }
            };

            // The divisions table and the samples table sit side by side, with the interpolate
            // checkbox on the row below.
            var update_maxMin = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows = 
                {
                    new TableRow(update, maxmin), 
                    new TableRow(m_interpolate_cb, null), 
                    null
                }
            };

            m_resampling_group.Content = update_maxMin;

            // TableCell with scale true stretches the type drop-down and the radius slider in the
            // middle column, leaving the wrap checkboxes at their natural width on the right.
            var wrap_u = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_type_lb, new TableCell(m_type_dd, true), new TableCell(m_wrap_u_on)), 
                    new TableRow(m_radius_lb, new TableCell(m_blur_radius_stepper, true), new TableCell(m_wrap_v_on)), 
                    null
                }
            };

            // A row holding only the blur on checkbox.
            var blur_type_radius = new TableLayout
            {Spacing = new Size(5, 5), 
                Rows = 
                { 
                    new TableRow(m_blur_on_cb, null), 
                    null
                }
            };

            // Puts the on checkbox above the type, radius and wrap rows inside the blur group.
            var wrapuv_blurcheck_input = new TableLayout
            {Spacing = new Size(5, 5), 
                Rows = 
                {
                    new TableRow(blur_type_radius),
                    new TableRow(wrap_u), 
                    null
                }
            };
            m_blur_group.Content = wrapuv_blurcheck_input;

            // The three groups are stacked top to bottom with m_table_padding around them; the
            // null row absorbs leftover height.
            Content = new TableLayout {Padding = m_table_padding, Spacing = new Size(5, 5),
                Rows = { new TableRow(m_texture_group), 
                    new TableRow(m_resampling_group),
                    new TableRow(m_blur_group),
                    null
                }
            };
        }

        void OnLoadComplete(object sender, EventArgs e) {}

        void OnUnLoad(object sender, EventArgs e) {}

        /// <summary>
        /// The base hooks first, then the subnode listeners; ?. skips the subnode once Dispose has
        /// cleared it.
        /// </summary>
        public override void HookViewModel()
        {
            base.HookViewModel();
            m_texture_subnode?.HookListeners();
        }

        /// <summary>
        /// Mirrors HookViewModel: the base unhooks first, then the subnode listeners.
        /// </summary>
        public override void UnHookViewModel()
        {
            base.UnHookViewModel();
            m_texture_subnode?.UnHookListeners();
        }

        /// <summary>
        /// The m_control_hook flag makes repeated calls harmless; without it each call would
        /// subscribe the handlers again and every control change would be written to the view model
        /// more than once.
        /// </summary>
        public override void RegisterControlEvents()
        {
            if (!m_control_hook)
            {
                m_u_divisions_stepper.ValueChanged += UDivisionChanged;
                m_v_divisions_stepper.ValueChanged += VDivisionChanged;

                // The sliders report through PropertyChanged rather than ValueChanged, so their
                // handlers filter on PropertyName.
                m_min_samples_stepper.PropertyChanged += MinSampleChanged;
                m_max_samples_stepper.PropertyChanged += MaxSampleChanged;

                m_blur_radius_stepper.PropertyChanged += BlurRadiusChanged;

                m_interpolate_cb.CheckedChanged += InterpolateChanged;

                m_blur_on_cb.CheckedChanged += BlurOnChanged;
                m_wrap_u_on.CheckedChanged += WrapUChanged;
                m_wrap_v_on.CheckedChanged += WrapVChanged;
                m_type_dd.SelectedIndexChanged += BlurTypeChanged;

                m_control_hook = true;
            }
        }

        /// <summary>
        /// Removes exactly the handlers RegisterControlEvents added, and only when they are
        /// currently hooked.
        /// </summary>
        public override void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_u_divisions_stepper.ValueChanged -= UDivisionChanged;
                m_v_divisions_stepper.ValueChanged -= VDivisionChanged;

                m_min_samples_stepper.PropertyChanged -= MinSampleChanged;
                m_max_samples_stepper.PropertyChanged -= MaxSampleChanged;

                m_blur_radius_stepper.PropertyChanged -= BlurRadiusChanged;

                m_interpolate_cb.CheckedChanged -= InterpolateChanged;

                m_blur_on_cb.CheckedChanged -= BlurOnChanged;
                m_wrap_u_on.CheckedChanged -= WrapUChanged;
                m_wrap_v_on.CheckedChanged -= WrapVChanged;
                m_type_dd.SelectedIndexChanged -= BlurTypeChanged;

                m_control_hook = false;
            }
        }

        /// <summary>
        /// Stores the key of the selected item, not its display text, as BlurType.
        /// </summary>
        void BlurTypeChanged(object sender, EventArgs e)
        {
            ViewModel.BlurType = m_type_dd.SelectedKey.ToString();
        }

        void WrapVChanged(object sender, EventArgs e)
        {
            ViewModel.BlurVTiled = m_wrap_v_on.Checked;
        }

        void WrapUChanged(object sender, EventArgs e)
        {
            ViewModel.BlurUTiled = m_wrap_u_on.Checked;
        }

        /// <summary>
        /// Besides storing the value, refreshes which blur controls are enabled, since they depend
        /// on this checkbox.
        /// </summary>
        void BlurOnChanged(object sender, EventArgs e)
        {
            ViewModel.BlurOn = m_blur_on_cb.Checked;
            EnableDisableControls();
        }

        void InterpolateChanged(object sender, EventArgs e)
        {
            ViewModel.Interpolate = m_interpolate_cb.Checked;
        }

        /// <summary>
        /// The double is truncated to int; with zero decimal places the stepper already holds a
        /// whole number.
        /// </summary>
        void UDivisionChanged(object sender, EventArgs e)
        {
            ViewModel.U_DivisionCount = (int)m_u_divisions_stepper.Value;
        }

        void VDivisionChanged(object sender, EventArgs e)
        {
            ViewModel.V_DivisionCount = (int)m_v_divisions_stepper.Value;
        }

        /// <summary>
        /// Receives every slider property notification: the view port update runs for all of them,
        /// only "Value" writes the count, and the begin and end notifications bracket one drag with
        /// an undo record.
        /// </summary>
        void MinSampleChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("Value") == 0)
            {
                // The count is written at Low event priority, and the priority returned by
                // SetEventPriority is restored afterwards, so the raised priority lasts only for
                // this write.
                var ep = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Low);
                ViewModel.MinSampleSetCount = (int)m_min_samples_stepper.Value;
                ViewModel.SetEventPriority(ep);
            }

            if (e.PropertyName.Equals("OnBeginChange"))
                m_resample_undo = new Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Min sample set count change", 1987), ViewModel);

            if (e.PropertyName.Equals("OnEndChanged") && m_resample_undo != null)
                m_resample_undo.Dispose();
        }

        /// <summary>
        /// Same flow as MinSampleChanged, writing MaxSampleSetCount under its own undo caption.
        /// </summary>
        void MaxSampleChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("Value") == 0)
            {
                var ep = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Low);
                ViewModel.MaxSampleSetCount = (int)m_max_samples_stepper.Value;
                ViewModel.SetEventPriority(ep);
            }

            if (e.PropertyName.Equals("OnBeginChange"))
                m_resample_undo = new  Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Max sample set count change", 1988), ViewModel);

            if (e.PropertyName.Equals("OnEndChanged") && m_resample_undo != null)
                m_resample_undo.Dispose();
        }

        /// <summary>
        /// Same flow as MinSampleChanged, writing BlurRadius as a float with no cast to int.
        /// </summary>
        void BlurRadiusChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("Value") == 0)
            {
                var ep = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Low);
                ViewModel.BlurRadius = m_blur_radius_stepper.Value;
                ViewModel.SetEventPriority(ep);
            }

            if (e.PropertyName.Equals("OnBeginChange"))
                m_resample_undo = new  Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Blur radius change", 1989), ViewModel);

            if (e.PropertyName.Equals("OnEndChanged")&& m_resample_undo != null)
                m_resample_undo.Dispose();
        }

        #region ViewModel functions

        /// <summary>
        /// The subnode's view model is set up before the base activation, and DisplayData then
        /// fills every control from the active view model.
        /// </summary>
        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            m_texture_subnode.InitializeViewModel();

            base.OnViewModelActivated(sender, e);

            DisplayData();
        }

        /// <summary>
        /// Runs the base handling first, then maps each known property name to the one Set* method
        /// that refreshes its control; other names cause no refresh here.
        /// </summary>
        public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);

            if (e.PropertyName.Equals("U_DivisionCount"))
                SetUDivision();

            if (e.PropertyName.Equals("V_DivisionCount"))
                SetVDivision();

            if (e.PropertyName.Equals("MinSampleSetCount"))
                SetMinSample();

            if (e.PropertyName.Equals("MaxSampleSetCount"))
                SetMaxSample();

            if (e.PropertyName.Equals("BlurRadius"))
                SetBlurRadius();

            if (e.PropertyName.Equals("BlurType"))
                SetBlurType();

            if (e.PropertyName.Equals("Interpolate"))
                SetInterpolate();

            if (e.PropertyName.Equals("BlurUTiled"))
                SetWrapU();

            if (e.PropertyName.Equals("BlurVTiled"))
                SetWrapV();

            if (e.PropertyName.Equals("BlurOn"))
                SetBlurOn();
        }

        /// <summary>
        /// A null BlurType clears the selection with index -1 instead of looking up a key.
        /// </summary>
        private void SetBlurType()
        {
            UnRegisterControlEvents();

            if (ViewModel.BlurType == null)
                m_type_dd.SelectedIndex = -1;
            else
                m_type_dd.SelectedKey = ViewModel.BlurType;

            RegisterControlEvents();
        }

        private void SetUDivision()
        {
            // Events are unhooked so setting Value does not fire UDivisionChanged and write the
            // same count back; the Register call at the end leaves events hooked even if they were
            // not hooked before.
            UnRegisterControlEvents();

            // A null count means no single value exists, so the stepper keeps its old number and
            // shows the "Varies" text instead.
            if (ViewModel.U_DivisionCount.HasValue)
            {
                m_u_divisions_stepper.Value = (double) ViewModel.U_DivisionCount.Value;
                m_u_divisions_stepper.IsAlternateTextVisible = false; 
            }
            else
                m_u_divisions_stepper.IsAlternateTextVisible = true;

            RegisterControlEvents();
        }

        /// <summary>
        /// Same pattern as SetUDivision for the V count.
        /// </summary>
        private void SetVDivision()
        {
            UnRegisterControlEvents();

            if (ViewModel.V_DivisionCount.HasValue)
            {
                m_v_divisions_stepper.Value = (double) ViewModel.V_DivisionCount.Value;
                m_v_divisions_stepper.IsAlternateTextVisible = false; 
            }
            else
                m_v_divisions_stepper.IsAlternateTextVisible = true;

            RegisterControlEvents();
        }

        /// <summary>
        /// A null count sets the slider's Varies flag and leaves its value as it was; otherwise the
        /// int is converted to float for the slider.
        /// </summary>
        private void SetMinSample()
        {
            UnRegisterControlEvents();

            if (ViewModel.MinSampleSetCount.HasValue)
            {
                m_min_samples_stepper.Value = (float)ViewModel.MinSampleSetCount.Value;
                m_min_samples_stepper.Varies = false;
            }
            else
                m_min_samples_stepper.Varies = true;

            RegisterControlEvents();
        }

        /// <summary>
        /// Same pattern as SetMinSample for the maximum.
        /// </summary>
        private void SetMaxSample()
        {
            UnRegisterControlEvents();

            if (ViewModel.MaxSampleSetCount.HasValue)
            {
                m_max_samples_stepper.Value = (float)ViewModel.MaxSampleSetCount.Value;
                m_max_samples_stepper.Varies = false;
            }
            else
                m_max_samples_stepper.Varies = true;

            RegisterControlEvents();
        }

        /// <summary>
        /// Same pattern as SetMinSample; the radius is narrowed to float for the slider.
        /// </summary>
        private void SetBlurRadius()
        {
            UnRegisterControlEvents();

            if (ViewModel.BlurRadius.HasValue)
            {
                m_blur_radius_stepper.Value = (float) ViewModel.BlurRadius.Value;
                m_blur_radius_stepper.Varies = false;
            }
            else
                m_blur_radius_stepper.Varies = true;

            RegisterControlEvents();
        }

        /// <summary>
        /// Checked takes the view model value as is, so a null value leaves a three-state box
        /// indeterminate.
        /// </summary>
        private void SetInterpolate()
        {
            UnRegisterControlEvents();

            m_interpolate_cb.Checked = ViewModel.Interpolate;

            RegisterControlEvents();
        }

        private void SetBlurOn()
        {
            UnRegisterControlEvents();

            m_blur_on_cb.Checked = ViewModel.BlurOn;

            RegisterControlEvents();
        }

        private void SetWrapU()
        {
            UnRegisterControlEvents();

            m_wrap_u_on.Checked = ViewModel.BlurUTiled;

            RegisterControlEvents();
        }

        private void SetWrapV()
        {
            UnRegisterControlEvents();

            m_wrap_v_on.Checked = ViewModel.BlurVTiled;

            RegisterControlEvents();
        }

        /// <summary>
        /// Every ThreeState is taken from the CanVary property, matching the setup in
        /// InitializeComponents.
        /// </summary>
        public override void CanVaries(bool can)
        {
            m_interpolate_cb.ThreeState = CanVary;
            m_blur_on_cb.ThreeState = CanVary;
            m_wrap_u_on.ThreeState = CanVary;
            m_wrap_v_on.ThreeState = CanVary;
        }

        /// <summary>
        /// ViewModel.DisplayData runs first so the Set* calls read current values;
        /// EnableDisableControls must come after SetBlurOn because it reads the checkbox that call
        /// just set.
        /// </summary>
        public override void DisplayData()
        {
            ViewModel.DisplayData();

            SetUDivision();
            SetVDivision();
            SetMinSample();
            SetMaxSample();
            SetBlurRadius();
            SetInterpolate();
            SetBlurOn();
            SetWrapU();
            SetWrapV();
            SetBlurType();

            m_texture_subnode.DisplayData();

            EnableDisableControls();
        }

        /// <summary>
        /// Checked is a nullable bool: true enables the four blur controls, false disables them,
        /// and null, the indeterminate state, matches neither test and leaves their enabled state
        /// unchanged.
        /// </summary>
        public override void EnableDisableControls()
        {
            if (m_blur_on_cb.Checked == true)
            {
                m_type_dd.Enabled = true;
                m_blur_radius_stepper.Enabled = true;
                m_wrap_u_on.Enabled = true;
                m_wrap_v_on.Enabled = true;
            }
            if (m_blur_on_cb.Checked == false)
            {
                m_type_dd.Enabled = false;
                m_blur_radius_stepper.Enabled = false;
                m_wrap_u_on.Enabled = false;
                m_wrap_v_on.Enabled = false;
            }
        } 
        #endregion
    }
}
