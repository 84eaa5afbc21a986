/*
 * Builds the tone-mapping section of the render panel: a method chooser, a histogram of the
 * current rendering, and per-method edits whose values are written through the view model's
 * tone-mapping writer and then committed. The controls shown are rebuilt by InitializeLayout
 * whenever the method changes. Control and view-model events are wired on LoadComplete and unwired
 * on UnLoad. DisplayData and the edit handlers unwire events around every programmatic assignment
 * to controls, so pushing model values into the UI does not fire the handlers that would write
 * those values back and commit again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.UI.Controls;
using RDK.Controls;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.UI;

namespace RDK.Panels.Render
{
    /// <summary>
    /// Collapsible section whose Content is swapped between three table layouts, one for each
    /// tone-mapping method, and reused across method changes because the controls are created only
    /// once.
    /// </summary>
    class ToneMappingSection : Rhino.UI.Controls.EtoCollapsibleSection
    {
        #region Histogram Control

        /// <summary>
        /// Implementation of the minimal abstract class for drawing the histogram.
        /// </summary>
        private class HistogramX : Controls.Histogram
        {
            /// <summary>
            /// Source of the rendering whose histogram is drawn; the rendering is fetched again on
            /// every request.
            /// </summary>
            private RenderViewModel m_view_model;
            public HistogramX(RenderViewModel m)
            {
                m_view_model = m;
            }

            /// <summary>
            /// Only the size and the fMin/fMax range are forwarded to the rendering, so the graph,
            /// photometric, alpha and logarithmic arguments have no effect here; with no rendering
            /// an empty array is returned.
            /// </summary>
            public override int[] GetHistogram(int width, int height, float fMin, float fMax, uint graph, bool bPhotometric, bool bUseAlpha, bool bLogarithmic)
            {
                var rendering = m_view_model.RenderingReader;
                if(rendering==null)
                    return new int[0];
                return rendering.GetHistogram(width, height, fMin, fMax);
            }
        }
        #endregion Histogram Control

        #region Members

        /// <summary>
        /// Shared source of tone-mapping, gamma and rendering readers and writers, and the target
        /// of every Commit made by this section.
        /// </summary>
        RenderViewModel m_view_model;
        /// <summary>
        /// Used only to get the render session whose state gates histogram refreshes.
        /// </summary>
        RenderPanel m_panel;
        ComboBox m_combo_method;
        Button m_bt_set_defaults;
        Button m_bt_use_defaults;
        NumericUpDownWithUnitParsing m_black_point;
        NumericUpDownWithUnitParsing m_white_point;
        /// <summary>
        /// Two-marker slider: Value holds the black point and Value2 the white point, kept in step
        /// with m_black_point and m_white_point.
        /// </summary>
        GenericSlider m_black_white_slider;
        Label m_label_black;
        Label m_label_white;
        Button m_bt_auto_levels;
        Button m_bt_set_range;
        HistogramX m_histogram;
        CheckBox m_checkApplyToneMapping;
        Label m_label_bias;
        Label m_label_contrast;
        Label m_label_exposure;
        NumericUpDownWithUnitParsing m_edit_bias;
        NumericUpDownWithUnitParsing m_edit_contrast;
        NumericUpDownWithUnitParsing m_edit_exposure;

        #endregion Members
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="panel"></param>
        public ToneMappingSection(RenderPanel panel)
        {
            m_panel = panel;
            m_view_model = panel.ViewModel;
            // Layout is built before load, but events are registered only in OnLoadComplete, so
            // setting up controls here cannot trigger any commit.
            InitializeComponents();
            InitializeLayout();

            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }

        /// <summary>
        /// Section caption text.
        /// </summary>
        public override Rhino.UI.LocalizeStringPair Caption
        {
            // Pairs the English caption with its localized form.
            get { return new LocalizeStringPair("Tone Mapping", Localization.LocalizeString("Tone Mapping", 1340)); }
        }

        /// <summary>
        /// Gets this section's required height.
        /// </summary>
        public override int SectionHeight
        {
            get
            {
                // Height follows the layout chosen for the current method, plus 2 pixels of bottom
                // margin.
                return Content.Height + 2; // +2 because we want a bit space at the bottom
            }
        }

        private void InitializeComponents()
        {
            // Item order must follow the numeric values of RenderingToneMapping.Methods, because
            // OnMethodChanged casts SelectedIndex straight to the enum and DisplayData casts the
            // method back to an index; for example, index 2 selects Logarithmic.
            m_combo_method = new ComboBox();
            m_combo_method.Items.Add(Rhino.UI.Localization.LocalizeString("None", 1356));
            m_combo_method.Items.Add(Rhino.UI.Localization.LocalizeString("Black / White point", 1357));
            m_combo_method.Items.Add(Rhino.UI.Localization.LocalizeString("Logarithmic", 1358));

            m_bt_set_defaults = new Button { Text = Rhino.UI.Localization.LocalizeString("Set as Doc. Defaults", 1359) };
            m_bt_use_defaults = new Button { Text = Rhino.UI.Localization.LocalizeString("Use Doc. Defaults", 1360) };

            m_label_black = new Label {Text = Rhino.UI.Localization.LocalizeString("Black point:", 1361)};
            m_label_white = new Label {Text = Rhino.UI.Localization.LocalizeString("White point:", 1362)};

            // No bounds are set here; SetEdits caps this edit at the current white point and gives
            // the white edit the black point as its minimum.
            m_black_point = new NumericUpDownWithUnitParsing(true)
                {
                    AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 354),
                    HideAlternateTextWhenValueChanges = true,
                    DecimalPlaces = 2,
                    MaximumDecimalPlaces = 2,
                    Increment = 0.01
                };

            m_white_point = new NumericUpDownWithUnitParsing(true)
                {
                    AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 354),
                    HideAlternateTextWhenValueChanges = true,
                    DecimalPlaces = 2,
                    MaximumDecimalPlaces = 2,
                    Increment = 0.01
                };

            m_black_white_slider = new GenericSlider(this, false);
            {
                m_black_white_slider.MarkerPointColor1 = Colors.Black;
                m_black_white_slider.MarkerPointColor2 = Colors.White;

                // The slider works on 0..1 with two values that may not pass each other, which
                // keeps black at or below white on the slider.
                m_black_white_slider.SetMinMax(0, 1);
                m_black_white_slider.MultipleValues = true;
                m_black_white_slider.AllowValuesToCross = false;
                m_black_white_slider.AllowValuesToCrossRange = true;
            }

            m_bt_auto_levels = new Button {Text = Rhino.UI.Localization.LocalizeString("Auto Levels", 1363)};
            m_bt_set_range = new Button {Text = Rhino.UI.Localization.LocalizeString("Set Range", 1364)};

            // Histogram is a fixed 150 by 100 client area drawn on a logarithmic scale; its range
            // and gamma come from SetHistogram and OnGammaChanged.
            m_histogram = new HistogramX(m_view_model) { ClientSize = new Size(150, 100) };
            m_histogram.SetLogarithmic(true);

            m_checkApplyToneMapping = new CheckBox {Text = Rhino.UI.Localization.LocalizeString("Apply tone mapping while rendering", 1365)};

            m_label_bias = new Label {Text = Rhino.UI.Localization.LocalizeString("Bias:", 1366)};
            m_label_contrast = new Label {Text = Rhino.UI.Localization.LocalizeString("Contrast:", 1367)};
            m_label_exposure = new Label {Text = Rhino.UI.Localization.LocalizeString("Exposure:", 1368)};

            m_edit_bias = new NumericUpDownWithUnitParsing(true) 
                {
                    AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 354),
                    HideAlternateTextWhenValueChanges = true,
                    MinValue = 0.01,
                    MaxValue = 1.0,
                    DecimalPlaces = 2,
                    MaximumDecimalPlaces = 2,
                    Increment = 0.1
                };

            m_edit_contrast = new NumericUpDownWithUnitParsing(true) 
                {
                    AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 354), 
                    HideAlternateTextWhenValueChanges = true,
                    MinValue = 0.1,
                    MaxValue = 100.0,
                    DecimalPlaces = 2,
                    MaximumDecimalPlaces = 2,
                    Increment = 0.01
                };

            m_edit_exposure = new NumericUpDownWithUnitParsing(true) 
                {
                    AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 354),
                    HideAlternateTextWhenValueChanges = true,
                    MinValue = 0.0,
                    MaxValue = 10.0,
                    DecimalPlaces = 2,
                    MaximumDecimalPlaces = 2,
                    Increment = 0.1
                };
        }

        private void InitializeLayout()
        {
            // With no tone-mapping reader the method is the enum value 0. A method that matches
            // none of the branches below leaves Content as it was.
            RenderingToneMapping tm = m_view_model.ToneMappingReader;
            RenderingToneMapping.Methods meth = tm == null? 0 : tm.Method;

            if(RenderingToneMapping.Methods.None == meth)
            {
                // The None layout shows only the chooser, the histogram and the button that stores
                // document defaults.
                TableLayout table0 = new TableLayout() { Padding = new Eto.Drawing.Padding(2, 2), Spacing = new Size(5, 5) };
                table0.Rows.Add(new TableRow(m_combo_method));
                table0.Rows.Add(new TableRow(m_histogram));
                table0.Rows.Add(new TableRow(m_bt_set_defaults));
                Content = table0;
            }
            else if(RenderingToneMapping.Methods.BlackWhitePoint == meth)
            {
                // The black/white layout is the only one that shows the point edits and the
                // two-marker slider.
                TableLayout table1 = new TableLayout() { Padding = new Eto.Drawing.Padding(2, 2), Spacing = new Size(5, 5) };
                table1.Rows.Add(new TableRow(m_combo_method));
                table1.Rows.Add(new TableLayout(new TableRow(m_label_black, m_black_point)));
                table1.Rows.Add(new TableLayout(new TableRow(m_label_white, m_white_point)));
                table1.Rows.Add(new TableRow(m_histogram));
                table1.Rows.Add(new TableRow(m_black_white_slider));
                table1.Rows.Add(new TableLayout(new TableRow(m_bt_auto_levels, null)));
                table1.Rows.Add(new TableLayout(new TableRow(m_bt_set_range, null)));
                table1.Rows.Add(new TableRow(m_bt_use_defaults));
                table1.Rows.Add(new TableRow(m_bt_set_defaults));
                table1.Rows.Add(new TableRow(m_checkApplyToneMapping));
                // The null row absorbs extra height so the rows above keep their natural size.
                table1.Rows.Add(null);
                Content = table1;
            }
            else if(RenderingToneMapping.Methods.Logarithmic == meth)
            {
                // The logarithmic layout shows exposure, bias and contrast edits but no histogram
                // or slider.
                TableLayout table2 = new TableLayout() { Padding = new Eto.Drawing.Padding(2, 2), Spacing = new Size(5, 5) };
                table2.Rows.Add(new TableRow(m_combo_method));
                table2.Rows.Add(new TableLayout(new TableRow(m_label_exposure, m_edit_exposure)));
                table2.Rows.Add(new TableLayout(new TableRow(m_label_bias, m_edit_bias)));
                table2.Rows.Add(new TableLayout(new TableRow(m_label_contrast, m_edit_contrast)));
                table2.Rows.Add(new TableLayout(new TableRow(m_bt_auto_levels, null)));
                table2.Rows.Add(new TableLayout(new TableRow(m_bt_set_range, null)));
                table2.Rows.Add(new TableRow(m_bt_use_defaults));
                table2.Rows.Add(new TableRow(m_bt_set_defaults));
                table2.Rows.Add(new TableRow(m_checkApplyToneMapping));
                table2.Rows.Add(null);

                Content = table2;
            }
        }

        #region event handling

        /// <summary>
        /// DisplayData itself unregisters and re-registers around its updates, so the pairing stays
        /// balanced after this call.
        /// </summary>
        private void OnLoadComplete(object sender, EventArgs e)
        {
            RegisterControlEvents();
            DisplayData();
        }

        private void OnUnLoad(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
        }

        /// <summary>
        /// Each subscription here needs a matching removal in UnRegisterControlEvents. The two are
        /// called in pairs many times, and a handler added without being removed would be
        /// subscribed again on the next pair and run twice per event.
        /// </summary>
        private void RegisterControlEvents()
        {
            m_view_model.GammaChanged += OnGammaChanged;
            m_view_model.ToneMappingChanged += OnToneMappingChanged;
            m_view_model.PropertyChanged += OnRenderingChanged;

            m_combo_method.SelectedIndexChanged += OnMethodChanged;
            m_bt_set_defaults.Click += OnSetDocDefaultsClicked;
            m_bt_use_defaults.Click += OnUseDocDefaultsClicked;
            m_bt_set_range.Click += OnSetRangeClicked;
            m_bt_auto_levels.Click += OnAutoLevelsClicked;
            m_checkApplyToneMapping.CheckedChanged += OnApplyToneMappingChecked;

            m_edit_bias.ValueChanged += OnBiasChanged;
            m_edit_contrast.ValueChanged += OnContrastChanged;
            m_edit_exposure.ValueChanged += OnExposureChanged;

            m_black_point.ValueChanged += OnBlackChanged;
            m_white_point.ValueChanged += OnWhiteChanged;

            m_black_white_slider.PropertyChanged += OnBlackWhiteChanged;

        }

        private void UnRegisterControlEvents()
        {
            m_checkApplyToneMapping.CheckedChanged -= OnApplyToneMappingChecked;
            m_bt_auto_levels.Click -= OnAutoLevelsClicked;
            m_bt_set_range.Click -= OnSetRangeClicked;
            m_bt_use_defaults.Click -= OnUseDocDefaultsClicked;
            m_bt_set_defaults.Click -= OnSetDocDefaultsClicked;
            m_combo_method.SelectedIndexChanged -= OnMethodChanged;
            m_view_model.GammaChanged -= OnGammaChanged;
            m_view_model.ToneMappingChanged -= OnToneMappingChanged;
            m_view_model.PropertyChanged -= OnRenderingChanged;

            m_edit_bias.ValueChanged -= OnBiasChanged;
            m_edit_contrast.ValueChanged -= OnContrastChanged;
            m_edit_exposure.ValueChanged -= OnExposureChanged;

            m_black_point.ValueChanged -= OnBlackChanged;
            m_white_point.ValueChanged -= OnWhiteChanged;

            m_black_white_slider.PropertyChanged -= OnBlackWhiteChanged;
        }

        /// <summary>
        /// With events off, the value is first mirrored into the slider so its PropertyChanged does
        /// not write back into m_black_point. The value is then stored as the black point and
        /// committed. Nothing happens without a writer.
        /// </summary>
        private void OnBlackChanged(object sender, EventArgs e)
        {
            var trm = m_view_model.ToneMappingWriter;
            if(trm!= null)
            {
                UnRegisterControlEvents();
                m_black_white_slider.Value = m_black_point.Value;
                RegisterControlEvents();

                trm.BlackPoint = (float)m_black_point.Value;
                m_view_model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingToneMapping);
            }

        }

        /// <summary>
        /// Same sequence as OnBlackChanged, applied to the white point and the slider's Value2.
        /// </summary>
        private void OnWhiteChanged(object sender, EventArgs e)
        {
            var trm = m_view_model.ToneMappingWriter;
            if(trm!= null)
            {
                UnRegisterControlEvents();
                m_black_white_slider.Value2 = m_white_point.Value;
                RegisterControlEvents();

                trm.WhitePoint = (float)m_white_point.Value;
                m_view_model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingToneMapping);
            }

        }

        /// <summary>
        /// Slider moves reach the model indirectly: setting the numeric edit raises its
        /// ValueChanged, and OnBlackChanged or OnWhiteChanged then writes and commits.
        /// </summary>
        private void OnBlackWhiteChanged(object sender, PropertyChangedEventArgs e)
        {
            if (0 == e.PropertyName.CompareTo("Value"))
            {
                m_black_point.Value = (double)m_black_white_slider.Value.Value;
            }
            if (0 == e.PropertyName.CompareTo("Value2"))
            {
                m_white_point.Value = (double)m_black_white_slider.Value2.Value;
            }

        }

        private void OnBiasChanged(object sender, EventArgs e) { LogarithmicEditChanged(); }

        /// <summary>
        /// All three logarithmic values are written from their edits together, whichever one
        /// changed, so a single commit always carries a consistent set.
        /// </summary>
        private void LogarithmicEditChanged()
        {
            var trm = m_view_model.ToneMappingWriter;
            if (trm != null)
            {
                trm.LogBias = (float)m_edit_bias.Value;
                trm.LogContrast = (float)m_edit_contrast.Value;
                trm.LogExposure = (float)m_edit_exposure.Value;
                m_view_model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingToneMapping);
            }
        }
        private void OnContrastChanged(object sender, EventArgs e) { LogarithmicEditChanged(); }
        private void OnExposureChanged(object sender, EventArgs e) { LogarithmicEditChanged(); }

        private void OnApplyToneMappingChecked(object sender, EventArgs e)
        {
            // An indeterminate (null) check state is stored as false.
            RenderingToneMapping trm = m_view_model.ToneMappingWriter;

            if(trm!=null)
            {
                trm.ApplyWhileRendering = (m_checkApplyToneMapping.Checked ?? false);
                m_view_model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingToneMapping);
            }
        }

        private void OnMethodChanged(object sender, EventArgs e)
        {
            var index = m_combo_method.SelectedIndex;
            var meth = (RenderingToneMapping.Methods)index;

            var trm = m_view_model.ToneMappingWriter;

            if(trm!=null)
            {
                // The method is committed first and the layout then rebuilt, so InitializeLayout
                // reads the new method from the reader and shows the matching controls.
                trm.Method = meth;
                m_view_model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingToneMapping);
                InitializeLayout();
            }
        }

        /// <summary>
        /// Stores the writer's current settings as document defaults without committing them to the
        /// rendering.
        /// </summary>
        private void OnSetDocDefaultsClicked(object sender, EventArgs e)
        {
            var trm = m_view_model.ToneMappingWriter;
            if (trm != null)
            {
                trm.SaveToDefaults();
            }
        }


        private void OnAutoLevelsClicked(object sender, EventArgs e)
        {
            float flo = 0f;
            float fhi = 0f;

 
            // The rendering reader is disposed once min and max luminance are read. Without a
            // rendering the handler returns and the tone mapping is not changed.
            using (Rhino.Render.Rendering rendering = m_view_model.RenderingReader)
            {
                if (rendering == null)
                    return;
                rendering.GetMinMaxLuminance(ref flo, ref fhi);
            }

            var trm = m_view_model.ToneMappingWriter;
            if (trm != null)
            {
                // The measured range becomes the black/white points; for example, luminance from
                // 0.02 to 3.5 gives black 0.02 and white 3.5.
                trm.BlackPoint = flo;
                trm.WhitePoint = fhi;
                m_view_model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingToneMapping);
            }
        }

        private void OnSetRangeClicked(object sender, EventArgs e)
        {
            // Re-reads the committed black/white points and gamma into the histogram, without
            // changing the tone mapping.
            SetHistogram();
        }

        private void OnUseDocDefaultsClicked(object sender, EventArgs e)
        {
            // Replaces the writer's settings with the document defaults and commits them, so
            // listeners see the change as a normal tone-mapping edit.
            var trm = m_view_model.ToneMappingWriter;
            if (trm != null)
            {
                trm.LoadFromDefaults(false);
                m_view_model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingToneMapping);
            }
        }

        /// <summary>
        /// Things that affect the tonemaping values, or when changed from elsewhere require a refresh of the display.
        /// </summary>
        public void DisplayData()
        {
            // Before load there are no subscriptions to pair with, so the method does nothing;
            // OnLoadComplete calls it once loading finishes.
            if (!Loaded)
                return;
            UnRegisterControlEvents();

            RenderingToneMapping trm = m_view_model.ToneMappingReader;

            if (trm != null)
            {
                int method_index = (int)trm.Method;
                // The layout is rebuilt only when the stored method differs from the chooser.
                // Before anything is selected the index is -1, so the first display always builds
                // the right layout.
                if (m_combo_method.SelectedIndex != method_index)
                    InitializeLayout();
                // Set while events are off, so selecting the index here does not run
                // OnMethodChanged and commit.
                m_combo_method.SelectedIndex = method_index;
            }

            SetHistogram();
            SetEdits();

            RegisterControlEvents();
        }

        private void EnableDisableControls()
        {

        }

        private void OnRenderingChanged(object sender, PropertyChangedEventArgs e)
        {
            // The histogram is repainted only while the render session reports a valid state.
            if (UnsafeNativeMethods.RdkRenderSession_Status.Valid ==
                UnsafeNativeMethods.RdkRenderSession_GetState(m_panel.Session()))
            {
                m_histogram.Refresh();
            }
        }
        /// <summary>
        /// Any tone-mapping change, including one made outside this section, refreshes every
        /// control through DisplayData.
        /// </summary>
        private void OnToneMappingChanged(object sender, PropertyChangedEventArgs e) { DisplayData(); }
        private void OnGammaChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only gamma is pushed to the histogram here; range updates come from SetHistogram.
            var p = m_view_model.GammaReader;
            if (p == null)
                return;
            m_histogram.SetGamma(p.Gamma);
        }



        #endregion event handling

        #region utility methods

        private void SetHistogram()
        {
            // Each reader is disposed after use, and a missing tone-mapping reader does not stop
            // gamma from being applied.
            using (RenderingToneMapping rTM = m_view_model.ToneMappingReader)
            if (rTM != null)
                m_histogram.SetRange(rTM.BlackPoint, rTM.WhitePoint);

            using (RenderingGamma rGamma = m_view_model.GammaReader)
            if (rGamma != null)
                m_histogram.SetGamma(rGamma.Gamma);
        }

        /// <summary>
        /// Called only from DisplayData, so these assignments run with control events unregistered
        /// and do not commit.
        /// </summary>
        private void SetEdits()
        {
            using (RenderingToneMapping rTM = m_view_model.ToneMappingReader)
            {
                if (rTM == null)
                    return;

                m_edit_bias.Value = (double)rTM.LogBias;
                m_edit_contrast.Value = (double)rTM.LogContrast;
                m_edit_exposure.Value = (double)rTM.LogExposure;
                m_checkApplyToneMapping.Checked = rTM.ApplyWhileRendering;

                // Bounds are set before values so that the edits keep black at or below white; for
                // example, black 0.1 and white 0.9 give the black edit a maximum of 0.9 and the
                // white edit a minimum of 0.1.
                m_black_point.MaxValue = (double)rTM.WhitePoint;
                m_black_point.Value = (double)rTM.BlackPoint;
                m_white_point.MinValue = (double)rTM.BlackPoint;
                m_white_point.Value = (double)rTM.WhitePoint;

                // The slider receives the same points last so that both views of the black/white
                // range agree.
                m_black_white_slider.Value = (double)rTM.BlackPoint;
                m_black_white_slider.Value2 = (double)rTM.WhitePoint;
            }
        }
        #endregion utility methods
    }
}
