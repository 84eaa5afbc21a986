/*
 * Builds a panel section that edits a dot texture's appearance through the view model named by
 * ViewModelId: composition type, amplitude, and the variance of amplitude, hue and saturation. The
 * constructor creates the controls, lays them out in four rows and subscribes to their events.
 * Edits in the controls are written into view model properties under Model event priority.
 * Property-change notifications from the view model come back through ViewModelChanged into the
 * Set* methods, which refresh the matching control and show a null value as "varies". Slider begin
 * and end notifications open and dispose undo records, and DisplayData refreshes every control at
 * once.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Eto.Drawing;
using Eto.Forms;

using RDK;
using RDK.Controls;

using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;

using Padding = Eto.Drawing.Padding;
using Slider = RDK.Controls.Slider;

namespace RDK.RenderContent
{
    /// <summary>
    /// The Guid attribute gives this section a fixed type GUID, the same value that
    /// typeof(...).GUID returns, which is how ViewModelId names its view model.
    /// </summary>
    [Guid("7E37BBDC-851F-4C0D-88F4-A091EDEF5409")]
    internal class RdkDotAppearanceSection : DotTextureSection
    {
        Label m_composition_type_text;
        Label m_amplitude_text;
        Label m_apmlitude_variance_text;
        /// <summary>
        /// Edits the amplitude variance as a whole-number percentage from 0 to 100, unlike the
        /// amplitude slider, which runs from 0 to 1.
        /// </summary>
        Slider m_apmplitude_variance_updown;

        Divider m_line1;
        Divider m_line2;
        Divider m_line3;

        DropDown m_composition_type_dd;
        Slider m_amplitude_updown;

        Label m_hue_text;
        Label m_hue_variance_text;
        Slider m_hue_variance_updown;

        Label m_saturation_text;
        Label m_saturation_variance_text;
        Slider m_saturation_variance_updown;

        /// <summary>
        /// Each undo field is created when its slider reports OnBeginChange and disposed when it
        /// reports OnEndChanged, so each slider keeps its own pending record.
        /// </summary>
        InternalRdkViewModel.NewUndoRecord m_amplitude_undo;
        InternalRdkViewModel.NewUndoRecord m_amplitude_variance_undo;

        /// <summary>
        /// These serve the hue and saturation variance sliders, because the hue and saturation rows
        /// have no value slider of their own.
        /// </summary>
        InternalRdkViewModel.NewUndoRecord m_hue_undo;
        InternalRdkViewModel.NewUndoRecord m_saturation_undo;

        public override LocalizeStringPair Caption => new LocalizeStringPair("Dot Appearance", Localization.LocalizeString("Dot Appearance", 81));

        /// <summary>
        /// The host lays the section out at this fixed height of 140, enough for the four rows plus
        /// the table padding and the 10-pixel row spacing.
        /// </summary>
        public override int SectionHeight => 140;

        /// <summary>
        /// Controls must exist before InitializeLayout places them and before RegisterControlEvents
        /// subscribes to them, so this order cannot be swapped.
        /// </summary>
        public RdkDotAppearanceSection()
        {
            InitializeComponents();
            InitializeLayout();

            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;

            RegisterControlEvents();
        }

        public override Guid ViewModelId => typeof(RdkDotTextureViewModel).GUID;

        private void InitializeComponents()
        {
            m_composition_type_text = new Label
            {
                Text = $"{Localization.LocalizeString("Composition type", 599)}: ",
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 100
            };

            m_amplitude_text = new Label
            {
                Text = Localization.LocalizeString("Amplitude", 600),
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };

            m_apmlitude_variance_text = new Label
            {
                Text = $"{Localization.LocalizeString("Variance", 601)}:",
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 60
            };

            m_hue_text = new Label
            {
                Text = Localization.LocalizeString("Hue", 602),
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };

            m_hue_variance_text = new Label
            {
                Text = $"{Localization.LocalizeString("Variance", 603)}:",
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 60
            };
            m_saturation_text = new Label
            {
                Text = Localization.LocalizeString("Saturation", 604),
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };

            m_saturation_variance_text = new Label
            {
                Text = $"{Localization.LocalizeString("Variance", 605)}:",
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 60
            };

            // The item order defines the integer stored in ViewModel.Composition: index 0 is
            // Maximum, 1 Addition, 2 Subtraction, 3 Multiplication, 4 Average and 5 Standard.
            // Inserting or reordering items changes the meaning of saved values.
            m_composition_type_dd = new DropDown();
            m_composition_type_dd.Items.Add(Localization.LocalizeString("Maximum", 606));
            m_composition_type_dd.Items.Add(Localization.LocalizeString("Addition", 607));
            m_composition_type_dd.Items.Add(Localization.LocalizeString("Subtraction", 608));
            m_composition_type_dd.Items.Add(Localization.LocalizeString("Multiplication", 609));
            m_composition_type_dd.Items.Add(Localization.LocalizeString("Average", 610));
            m_composition_type_dd.Items.Add(Localization.LocalizeString("Standard", 611));

            // Amplitude is a plain fraction with two decimals, so 0.5 shows as 0.50. The three
            // variance sliders show whole percentages, so a variance of 25 shows as 25%.
            m_amplitude_updown = new Slider("DotAppearanceAmplitudeSlider") { UsePercentageSign = false, MinValue = 0.0, MaxValue = 1.0, Decimals = 2, Width = 70 };
            m_apmplitude_variance_updown = new Slider("DotAppearanceAmplitudeVarianceSlider") { UsePercentageSign = true, MinValue = 0.0, MaxValue = 100.0, Decimals = 0, Width = 70 };
            m_hue_variance_updown = new Slider("DotAppearanceHueVarianceSlider") { UsePercentageSign = true, MinValue = 0.0, MaxValue = 100.0, Decimals = 0, Width = 70 };
            m_saturation_variance_updown = new Slider("DotAppearanceSaturationVarianceSlider") { UsePercentageSign = true, MinValue = 0.0, MaxValue = 100.0, Decimals = 0, Width = 70 };

            // The dividers sit in scaled cells between a row's label and its sliders, drawing a
            // line across the free space.
            m_line1 = new Divider { ForceHorizontalLine = true, Size = new Size(20, 20) };
            m_line2 = new Divider { ForceHorizontalLine = true, Size = new Size(20, 20) };
            m_line3 = new Divider { ForceHorizontalLine = true, Size = new Size(20, 20) };

        }

        private void InitializeLayout()
        {
            // row 1
            var row1_table = new TableLayout { Spacing = new Size(5, 0) };
            // Scaling the dropdown's cell lets it take the width left after the 100-pixel label.
            // The null row added below soaks up spare height, so the real row stays compact.
            row1_table.Rows.Add(new TableRow(m_composition_type_text, new TableCell(m_composition_type_dd, true)));
            row1_table.Rows.Add(null);

            // row 2
            var row2_table = new TableLayout { Spacing = new Size(5, 0) };
            // Each row is a separate table, so columns line up across rows only through the fixed
            // widths (60 for variance labels, 70 for sliders). The scaled divider cell pushes the
            // right-hand controls against the edge. This row has one more slider than the hue and
            // saturation rows.
            row2_table.Rows.Add(new TableRow(m_amplitude_text, new TableCell(m_line1, true), m_amplitude_updown, m_apmlitude_variance_text, m_apmplitude_variance_updown ));
            row2_table.Rows.Add(null);

            // row 3
            var row3_table = new TableLayout { Spacing = new Size(5, 0) };
            row3_table.Rows.Add(new TableRow(m_hue_text, new TableCell(m_line2, true), m_hue_variance_text, m_hue_variance_updown));
            row3_table.Rows.Add(null);

            // row 4
            var row4_table = new TableLayout { Spacing = new Size(5, 0) };
            row4_table.Rows.Add(new TableRow(m_saturation_text, new TableCell(m_line3, true), m_saturation_variance_text, m_saturation_variance_updown));
            row4_table.Rows.Add(null);


            // main table
            var main_table = new TableLayout
            {
                Padding = m_table_padding,
                Spacing = new Size(5, 10),
                Rows = { row1_table, row2_table, row3_table, row4_table, null }
            };

            Content = main_table;
        }

        void OnLoadComplete(object sender, EventArgs e)
        {
        }

        void OnUnLoad(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// m_control_hook makes registration idempotent: a second call while hooked attaches
        /// nothing, so handlers never run twice for one event.
        /// </summary>
        public override void RegisterControlEvents()
        {
            if (!m_control_hook)
            {
                m_composition_type_dd.SelectedIndexChanged += OnCompositionSelectedIndexChanged;
                m_amplitude_updown.PropertyChanged += AmplitudeChanged;
                m_apmplitude_variance_updown.PropertyChanged += AmplitudeVarianceChanged;
                m_hue_variance_updown.PropertyChanged += HueChanged;
                m_saturation_variance_updown.PropertyChanged += SaturationChanged;
                m_control_hook = true;
            }
        }

        /// <summary>
        /// Handlers are detached only when they are hooked, which keeps register and unregister
        /// calls balanced however often either is called.
        /// </summary>
        public override void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_composition_type_dd.SelectedIndexChanged -= OnCompositionSelectedIndexChanged;
                m_amplitude_updown.PropertyChanged -= AmplitudeChanged;
                m_apmplitude_variance_updown.PropertyChanged -= AmplitudeVarianceChanged;
                m_hue_variance_updown.PropertyChanged -= HueChanged;
                m_saturation_variance_updown.PropertyChanged -= SaturationChanged;
                m_control_hook = false;
            }
        }

        /// <summary>
        /// The base class handles activation first; DisplayData then loads the newly active view
        /// model's values into the controls.
        /// </summary>
        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            base.OnViewModelActivated(sender, e);
            DisplayData();
        }

        #region Control events
        /// <summary>
        /// The slider raises PropertyChanged with several property names, and this handler acts on
        /// three of them: Value, OnBeginChange and OnEndChanged. ViewPortUpdate receives every
        /// event, whatever its name. The three variance handlers below follow the same pattern for
        /// their own properties.
        /// </summary>
        void AmplitudeChanged(object sender, PropertyChangedEventArgs e)
        {
            if(ViewModel is null)
                return;

            ViewPortUpdate(e);
            if (e.PropertyName.CompareTo("Value") == 0)
            {
                // SetEventPriority returns the previous priority, which is restored immediately
                // after the assignment. Without restoring it, later view model events would keep
                // running at Model priority.
                var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Model);
                ViewModel.Amplitude = m_amplitude_updown.Value;
                ViewModel.SetEventPriority(priority);
            }

            // handle changing by clicking up/down buttons
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                // An undo record is opened when a drag or button press begins. The Value events
                // that arrive before OnEndChanged happen while it is open, and disposing it ends
                // the record.
                m_amplitude_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Dot Texture amplitude changed", 800), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged") && m_amplitude_undo is not null)
                m_amplitude_undo.Dispose();

        }

        void AmplitudeVarianceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel is null)
                return;

            ViewPortUpdate(e);
            if (e.PropertyName.CompareTo("Value") == 0)
            {
                var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Model);
                ViewModel.AmplitudeVary = m_apmplitude_variance_updown.Value;
                ViewModel.SetEventPriority(priority);
            }

            // handle changing by clicking up/down buttons
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_amplitude_variance_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Dot Texture amplitude variation changed", 801), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged") && m_amplitude_variance_undo is not null)
                m_amplitude_variance_undo.Dispose();

        }

        void HueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel is null)
                return;

            ViewPortUpdate(e);
            if (e.PropertyName.CompareTo("Value") == 0)
            {
                var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Model);
                ViewModel.HueVary = m_hue_variance_updown.Value;
                ViewModel.SetEventPriority(priority);
            }

            // handle changing by clicking up/down buttons
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_hue_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Dot Texture hue variation changed", 802), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged") && m_hue_undo is not null)
                m_hue_undo.Dispose();

        }

        void SaturationChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel is null)
                return;

            ViewPortUpdate(e);
            if (e.PropertyName.CompareTo("Value") == 0)
            {
                var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Model);
                ViewModel.SaturationVary = m_saturation_variance_updown.Value;
                ViewModel.SetEventPriority(priority);
            }

            // handle changing by clicking up/down buttons
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_saturation_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Dot Texture saturation variation changed", 803), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged") && m_saturation_undo is not null)
                m_saturation_undo.Dispose();
        }

        /// <summary>
        /// SelectedIndex is written straight into Composition, using the index mapping set up when
        /// the items were added.
        /// </summary>
        void OnCompositionSelectedIndexChanged(object sender, EventArgs e)
        {
            ViewModel.Composition = m_composition_type_dd.SelectedIndex;
        }

        #endregion Control events
        /// <summary>
        /// A null Amplitude means there is no single value to show, so the slider is marked as
        /// varies and its Value is left as it was. Otherwise the nullable value is cast to float
        /// for the slider.
        /// </summary>
        private void SetAmplitude()
        {
            if (!ViewModel.Amplitude.HasValue)
            {
                m_amplitude_updown.Varies = true;
            }
            else
            {
                m_amplitude_updown.Varies = false;
                m_amplitude_updown.Value = (float)ViewModel.Amplitude;
            }
        }

        /// <summary>
        /// When Composition is null, the handler is detached while the selection is cleared to -1,
        /// so -1 is not written back into Composition. With a value, the handler stays attached, so
        /// a changed index may raise SelectedIndexChanged and write the same value back.
        /// </summary>
        private void SetComposition()
        {
            if (!ViewModel.Composition.HasValue)
            {
                m_composition_type_dd.SelectedIndexChanged -= OnCompositionSelectedIndexChanged;
                m_composition_type_dd.SelectedIndex = -1;
                m_composition_type_dd.SelectedIndexChanged += OnCompositionSelectedIndexChanged;
            }
            else
            {
                m_composition_type_dd.SelectedIndex = (int)ViewModel.Composition;
            }
        }

        /// <summary>
        /// Mirrors SetAmplitude for the amplitude variance: null shows as varies, and any other
        /// value is cast to float for the percentage slider.
        /// </summary>
        void SetAmplitudeVary()
        {
            if (!ViewModel.AmplitudeVary.HasValue)
            {
                m_apmplitude_variance_updown.Varies = true;
            }
            else
            {
                m_apmplitude_variance_updown.Varies = false;
                m_apmplitude_variance_updown.Value = (float)ViewModel.AmplitudeVary;
            }
        }
        /// <summary>
        /// A null HueVary marks the hue variance slider as varies; any other value is shown as a
        /// percentage.
        /// </summary>
        void SetHueVary()
        {
            if (!ViewModel.HueVary.HasValue)
            {
                m_hue_variance_updown.Varies = true;
            }
            else
            {
                m_hue_variance_updown.Varies = false;
                m_hue_variance_updown.Value = (float)ViewModel.HueVary;
            }
        }

        /// <summary>
        /// A null SaturationVary marks the saturation variance slider as varies; any other value is
        /// shown as a percentage.
        /// </summary>
        void SetSaturationVary()
        {
            if (!ViewModel.SaturationVary.HasValue)
            {
                m_saturation_variance_updown.Varies = true;
            }
            else
            {
                m_saturation_variance_updown.Varies = false;
                m_saturation_variance_updown.Value = (float)ViewModel.SaturationVary;
            }
        }

        /// <summary>
        /// Each notification refreshes only the control whose property name matches exactly. For
        /// example, "HueVary" calls SetHueVary alone, and names not listed here go only to the base
        /// class.
        /// </summary>
        public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);

            if (e.PropertyName.CompareTo("Composition") == 0)
                SetComposition();
            if (e.PropertyName.CompareTo("Amplitude") == 0)
                SetAmplitude();
            if (e.PropertyName.CompareTo("AmplitudeVary") == 0)
                SetAmplitudeVary();
            if (e.PropertyName.CompareTo("HueVary") == 0)
                SetHueVary();
            if (e.PropertyName.CompareTo("SaturationVary") == 0)
                SetSaturationVary();
        }

        public override void CanVaries(bool can)
        {
        }

        /// <summary>
        /// ViewModel.DisplayData runs before the five setters read its properties. The setters then
        /// refresh all controls regardless of which change notifications were raised.
        /// </summary>
        public override void DisplayData()
        {
            ViewModel.DisplayData();
            SetComposition();
            SetAmplitude();
            SetAmplitudeVary();
            SetHueVary();
            SetSaturationVary(); 
        }
    }
}
