/*
 * Builds the fBm texture settings panel, with three sliders for roughness, maximum octaves and
 * gain, tied to an RdkfBmTextureViewModel that holds each setting as a nullable double. The view
 * model's DisplayData reads the "roughness", "gain" and "max-octaves" parameters, and the
 * section's setters copy them onto the sliders, marking a slider as varying when its value is
 * null. Slider changes flow back into the view model at viewport event priority. The view model's
 * UpdateDataSource then writes the changed value to every selected content of the fBm texture
 * type. Slider handlers are attached on load, detached on unload, and suspended around each
 * programmatic slider update.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DocumentChangedEventArgs = Rhino.UI.Controls.DataSource.DocumentChangedEventArgs;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls;
using RDK.Utilities;
using BindableAttribute = Rhino.UI.Controls.DataSource.BindableAttribute;
using Slider = Rhino.UI.Controls.Slider;

namespace RDK.RenderContent
{
    [Guid("F86B3461-F3E9-4CEE-A0AD-4B980277B557")]
    class RdkfBmTextureSection : fBmTextureSection
    {
        private Label m_roughness_text;
        private Label m_maximum_octaves_text;
        private Label m_gain_text;
        private Slider m_roughness_ud;
        private Slider m_maximum_octaves_ud;
        private Slider m_gain_ud;
        /// <summary>
        /// One undo record is shared by all three sliders. It is opened on a slider's OnBeginChange
        /// and disposed on its OnEndChanged, which brackets the value updates made in between.
        /// </summary>
        private InternalRdkViewModel.NewUndoRecord m_fbm_undo;

        public override LocalizeStringPair Caption => new LocalizeStringPair("fBm Texture Settings", Localization.LocalizeString("fBm Texture Settings", 84));
        /// <summary>
        /// Unlike a section sized from its content, this one reports a fixed height of 87.
        /// </summary>
        public override int SectionHeight => 87;
        public override Guid ViewModelId => typeof(RdkfBmTextureViewModel).GUID;

        public RdkfBmTextureSection()
            : base()
        {
            InitializeComponents();
            InitializeLayout();
            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }

        private void InitializeComponents()
        {
            m_roughness_text = new Label
            {
                Text = Localization.LocalizeString("Roughness", 374),
                TextAlignment = Eto.Forms.TextAlignment.Left,
                VerticalAlignment = Eto.Forms.VerticalAlignment.Top
            };

            m_maximum_octaves_text = new Label
            {
                Text = Localization.LocalizeString("Maximum octaves", 375),
                TextAlignment = Eto.Forms.TextAlignment.Left,
                VerticalAlignment = Eto.Forms.VerticalAlignment.Top
            };

            m_gain_text = new Label
            {
                Text = Localization.LocalizeString("Gain", 376),
                TextAlignment = Eto.Forms.TextAlignment.Left,
                VerticalAlignment = Eto.Forms.VerticalAlignment.Top
            };

            // The octave slider uses whole numbers, which matches the integer "max-octaves"
            // parameter that UpdateDataSource writes with an int cast.
            m_roughness_ud = new Slider("fBmTextureRoughnessSlider");
            m_roughness_ud.UsePercentageSign = false;
            m_roughness_ud.MinValue = 0;
            m_roughness_ud.MaxValue = 2;
            m_roughness_ud.Decimals = 2;

            m_maximum_octaves_ud = new Slider("fBmTextureMaximumOctavesSlider");
            m_maximum_octaves_ud.UsePercentageSign = false;
            m_maximum_octaves_ud.MinValue = 1;
            m_maximum_octaves_ud.MaxValue = 20;
            m_maximum_octaves_ud.Decimals = 0;

            // Gain alone sets AllowValuesToCrossRange and a MaxValue2 of 1000, in addition to its
            // 0 to 5 range.
            m_gain_ud = new Slider("fBmTextureGainSlider");
            m_gain_ud.UsePercentageSign = false;
            m_gain_ud.AllowValuesToCrossRange = true;
            m_gain_ud.MinValue = 0;
            m_gain_ud.MaxValue = 5;
            m_gain_ud.MaxValue2 = 1000;
            m_gain_ud.Decimals = 2;
        }

        private void InitializeLayout()
        {
            // Each row holds a label and its slider, and the trailing null row takes spare height
            // so the rows stay at the top.
            TableLayout table = new TableLayout
            {
                Padding = m_table_padding,
                Spacing = new Size(5, 5),
                Rows = {
                    new TableRow(m_roughness_text, m_roughness_ud),
                    new TableRow(m_maximum_octaves_text, m_maximum_octaves_ud),
                    new TableRow(m_gain_text, m_gain_ud),
                    null
                }
            };
            Content = table;
        }

        /// <summary>
        /// Slider handlers live only while the section is loaded, and OnUnLoad detaches them.
        /// </summary>
        private void OnLoadComplete(object sender, EventArgs e)
        {
            // Board event hooks
            RegisterControlEvents();
        }

        private void OnUnLoad(object sender, EventArgs e)
        {
            // Unhook
            UnRegisterControlEvents();
        }

        // Calling with True,False over and over... will allow only 1 hook at a time.
        public override void RegisterControlEvents()
        {
            // The flag flips only after all three handlers change, so the three sliders are always
            // attached or detached together.
            if (!m_control_hook)
            {
                m_roughness_ud.PropertyChanged += RoughnessChanged;
                m_gain_ud.PropertyChanged += GainChanged;
                m_maximum_octaves_ud.PropertyChanged += MaxOctavesChanged;

                m_control_hook = true;
            }
        }
        public override void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_roughness_ud.PropertyChanged -= RoughnessChanged;
                m_gain_ud.PropertyChanged -= GainChanged;
                m_maximum_octaves_ud.PropertyChanged -= MaxOctavesChanged;

                m_control_hook = false;
            }
        }
        /// <summary>
        /// Once the base activation has run, DisplayData copies the view model values onto the
        /// sliders.
        /// </summary>
        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            base.OnViewModelActivated(sender, e); // Displays the data

            DisplayData();
        }

        /// <summary>
        /// A slider's PropertyChanged carries several kinds of notification. Value changes set
        /// ViewModel.Roughness, while OnBeginChange and OnEndChanged open and close the shared undo
        /// record. Every notification goes to ViewPortUpdate first, and nothing happens without a
        /// view model.
        /// </summary>
        private void RoughnessChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel is null)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo(nameof(Slider.Value)) == 0)
            {
                // SetEventPriority returns the priority already in force, which is restored right
                // after the assignment, so the Viewport priority applies only to this one property
                // change.
                InternalRdkViewModel.EventPriority in_progress_event = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Viewport);
                ViewModel.Roughness = m_roughness_ud.Value;
                ViewModel.SetEventPriority(in_progress_event);
            }

            if (e.PropertyName.Equals("OnBeginChange"))
                m_fbm_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("fBm Texture roughness value changed", 1975), ViewModel);
            if (e.PropertyName.Equals("OnEndChanged") && m_fbm_undo is not null)
                m_fbm_undo.Dispose();

        }

        /// <summary>
        /// Same flow as RoughnessChanged, applied to gain with its own undo description.
        /// </summary>
        private void GainChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel is null)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo(nameof(Slider.Value)) == 0)
            {
                InternalRdkViewModel.EventPriority in_progress_event = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Viewport);
                ViewModel.Gain = m_gain_ud.Value;
                ViewModel.SetEventPriority(in_progress_event);
            }


            if (e.PropertyName.Equals("OnBeginChange"))
                m_fbm_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("fBm Texture gain value changed", 1976), ViewModel);
            if (e.PropertyName.Equals("OnEndChanged") && m_fbm_undo is not null)
                m_fbm_undo.Dispose();
        }

        /// <summary>
        /// Same flow again. The slider value is stored in MaximumOctaves as a double and is
        /// truncated to int only when written to the content.
        /// </summary>
        private void MaxOctavesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel is null)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo(nameof(Slider.Value)) == 0)
            {
                InternalRdkViewModel.EventPriority in_progress_event = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Viewport);
                ViewModel.MaximumOctaves = m_maximum_octaves_ud.Value;
                ViewModel.SetEventPriority(in_progress_event);
            }


            if (e.PropertyName.Equals("OnBeginChange"))
                m_fbm_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("fBm Texture max octaves value changed", 1977), ViewModel);
            if (e.PropertyName.Equals("OnEndChanged") && m_fbm_undo is not null)
                m_fbm_undo.Dispose();
        }

        // Private, for display. Watch for, and prevent, threading hazards.
        private void SetRoughness()
        {
            // Handlers are detached while the slider is set, so the programmatic Value change does
            // not come back through RoughnessChanged as a user edit. A null Roughness sets Varies
            // instead of a value, and the stored double is narrowed to float for the slider.
            UnRegisterControlEvents();
            if (!ViewModel.Roughness.HasValue)
                m_roughness_ud.Varies = true;
            else
            {
                m_roughness_ud.Varies = false;
                m_roughness_ud.Value = (float)ViewModel.Roughness;
            }
            RegisterControlEvents();
        }
        private void SetGain()
        {
            // Works like SetRoughness, except that Value is assigned before Varies is cleared.
            UnRegisterControlEvents();
            if (!ViewModel.Gain.HasValue)
                m_gain_ud.Varies = true;
            else
            {
                m_gain_ud.Value = (float)ViewModel.Gain;
                m_gain_ud.Varies = false;
            }
            RegisterControlEvents();
        }
        private void SetMaximumOctaves()
        {
            // Same pattern for the octave slider.
            UnRegisterControlEvents();
            if (!ViewModel.MaximumOctaves.HasValue)
                m_maximum_octaves_ud.Varies = true;
            else
            {
                m_maximum_octaves_ud.Value = (float)ViewModel.MaximumOctaves;
                m_maximum_octaves_ud.Varies = false;
            }
            RegisterControlEvents();
        }

        /// <summary>
        /// Dispatches by property name so only the affected slider is refreshed. Other names reach
        /// only the base handler.
        /// </summary>
        public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);

            if (e.PropertyName.CompareTo(nameof(RdkfBmTextureViewModel.Roughness)) == 0)
            {
                SetRoughness();
            }
            if (e.PropertyName.CompareTo(nameof(RdkfBmTextureViewModel.Gain)) == 0)
            {
                SetGain();
            }
            if (e.PropertyName.CompareTo(nameof(RdkfBmTextureViewModel.MaximumOctaves)) == 0)
            {
                SetMaximumOctaves();
            }
        }

        /// <summary>
        /// Left empty, because the sliders' varying state is set only through SetRoughness, SetGain
        /// and SetMaximumOctaves.
        /// </summary>
        public override void CanVaries(bool can)
        {
        }
        /// <summary>
        /// The view model reloads all three properties first, and the slider setters then display
        /// the results.
        /// </summary>
        public override void DisplayData()
        {
            ViewModel.DisplayData();

            SetRoughness();
            SetGain();
            SetMaximumOctaves();

        }

    }

    /// <summary>
    /// Stores the three fBm settings as nullable doubles, with null displayed as Varies by the
    /// section, and writes edits back to the selected fBm textures.
    /// </summary>
    [Guid("144F42F9-96C4-48F0-96FD-55AF14FF3571")]
    class RdkfBmTextureViewModel : RdkSectionViewModel
    {
        // Setters that call OnPropertyChanged must guard against unneeded callbacks from the subscriber.
        private double? m_roughness;
        private double? m_maximum_octaves;
        private double? m_gain;
        public double? Roughness
        {
            get => m_roughness;

            set
            {
                // When either side is null, plain nullable inequality decides. When both hold
                // numbers, RdkUtilities.Equals4DigitPrecision decides, so a new value that helper
                // judges equal to a stored 0.5 is ignored and no PropertyChanged fires.
                if (value is null || !m_roughness.HasValue)
                {
                    if (m_roughness != value)
                    {
                        m_roughness = value;
                        OnPropertyChanged(nameof(Roughness));
                    }
                }
                else
                {
                    if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_roughness))
                    {
                        m_roughness = value;
                        OnPropertyChanged(nameof(Roughness));
                    }
                }
            }
        }
        public double? MaximumOctaves
        {
            get => m_maximum_octaves;

            set
            {
                // Uses the same change test as Roughness.
                if (value is null || !m_maximum_octaves.HasValue)
                {
                    if (m_maximum_octaves != value)
                    {
                        m_maximum_octaves = value;
                        OnPropertyChanged(nameof(MaximumOctaves));
                    }
                }
                else
                {
                    if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_maximum_octaves))
                    {
                        m_maximum_octaves = value;
                        OnPropertyChanged(nameof(MaximumOctaves));
                    }
                }
            }
        }
        public double? Gain
        {
            get => m_gain;

            set
            {
                // Uses the same change test as Roughness.
                if (value is null || !m_gain.HasValue)
                {
                    if (m_gain != value)
                    {
                        m_gain = value;
                        OnPropertyChanged(nameof(Gain));
                    }
                }
                else
                {
                    if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_gain))
                    {
                        m_gain = value;
                        OnPropertyChanged(nameof(Gain));
                    }
                }
            }
        }
        /// <summary>
        /// m_type_id limits UpdateDataSource's writes to contents of the fBm texture type.
        /// </summary>
        public RdkfBmTextureViewModel() : base() { m_type_id = ContentUuids.FBmTextureType; }

        public override void DisplayData()
        {
            // read the values and assign all the properties
            UnRegisterControlEvents();
            // Any exception from reading is swallowed. Properties assigned before it keep their
            // new values and later ones keep their old values, and the finally block always
            // re-registers events.
            try
            {
                Roughness = GetValue<double>("roughness");
                Gain = GetValue<double>("gain");
                // The parameter is read as an int and widened for the property, so 8 becomes 8.0
                // and a null result stays null.
                int? maxoctaves = GetValue<int>("max-octaves");
                MaximumOctaves = maxoctaves.HasValue ? (double)maxoctaves.GetValueOrDefault() : null;
            }
            catch
            {
                ;
            }

            finally
            {
                RegisterControlEvents();
            }
        }

        protected override void UpdateDataSource(string memberName)
        {
            // Nothing is written back while m_model_to_viewmodel_update is set.
            if (m_model_to_viewmodel_update)
                return;

            // use SetParameter based on what changed
            RenderContentCollection source = ContentSelectionForSetParamsWriter;
            // One iterator serves all three name checks, and only the branch for the changed name
            // runs. Each branch walks from First until Next returns null and writes only to
            // contents whose TypeId matches m_type_id. It skips the write when the property is
            // null and commits the selection afterwards.
            ContentCollectionIterator sourceIt = source.Iterator();
            if (memberName.ToString().CompareTo(nameof(Roughness)) == 0)
            {
                Rhino.Render.RenderContent sa = sourceIt.First();
                while (sa is not null)
                {
                    if (sa.TypeId.Equals(m_type_id))
                    {
                        if (Roughness.HasValue)
                            sa.SetParameter("roughness", (double)Roughness);
                    }
                    sa = sourceIt.Next();
                }
                base.Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                sourceIt?.Dispose();
            }

            if (memberName.ToString().CompareTo(nameof(Gain)) == 0)
            {
                Rhino.Render.RenderContent sa = sourceIt.First();
                while (sa is not null)
                {
                    if (sa.TypeId.Equals(m_type_id))
                    {
                        if (Gain.HasValue)
                            sa.SetParameter("gain", (double)Gain);
                    }
                    sa = sourceIt.Next();
                }
                base.Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                sourceIt?.Dispose();
            }
            if (memberName.ToString().CompareTo(nameof(MaximumOctaves)) == 0)
            {
                Rhino.Render.RenderContent sa = sourceIt.First();
                while (sa is not null)
                {
                    if (sa.TypeId.Equals(m_type_id))
                    {
                        // MaximumOctaves is truncated to int for the integer "max-octaves"
                        // parameter, so 6.0 is written as 6.
                        if (MaximumOctaves.HasValue)
                            sa.SetParameter("max-octaves", (int)MaximumOctaves);
                    }
                    sa = sourceIt.Next();
                }
                base.Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                sourceIt?.Dispose();
            }
        }

    }
}
