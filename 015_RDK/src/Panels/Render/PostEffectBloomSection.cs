/*
 * Provides the settings section for the bloom post effect, with three labelled sliders for
 * brightness threshold, radius and intensity. DisplayData copies the stored parameters from the
 * controller's PostEffectsReader into the sliders. When a slider finishes changing,
 * ApplyDataChange writes all three values through the PostEffectsWriter and commits them. Control
 * handlers are attached on LoadComplete and detached on UnLoad. The m_events_enabled flag makes
 * both steps safe to repeat, and DisplayData also detaches the handlers while it fills the
 * sliders, so loading values never writes them back.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Display;
using Rhino.Render;
using Rhino.Render.PostEffects;
using Rhino.UI;
using Rhino.UI.Controls;
using Slider = Rhino.UI.Controls.Slider;

using static Rhino.UI.EtoExtensions;

namespace RDK.Panels.Render
{
    internal class PostEffectBloomSection:PostEffectSection
    {
        /// <summary>
        /// These sliders are the only state holding the edited values; ApplyDataChange reads all
        /// three of them on every write.
        /// </summary>
        private Slider m_brightness_threshold_slider, m_radius_slider, m_intensity_slider;
        
        /// <summary>
        /// The value returned by BuiltInName identifies this section's post effect.
        /// </summary>
        private static readonly string SS_PEP_BLOOM = "bloom";
        /// <summary>
        /// The parameter names are passed together with PepId() to both the reader and the writer,
        /// so the stored data and the UI stay in step only while these strings match what the
        /// effect stores.
        /// </summary>
        private static readonly string SS_PEP_BLOOM_BRIGHTNESS_THRESHOLD = "brightness-threshold";
        private static readonly string SS_PEP_BLOOM_RADIUS = "radius";
        private static readonly string SS_PEP_BLOOM_INTENSITY = "intensity";

        /// <summary>
        /// Records whether the slider and key handlers are attached. Without this check, a second
        /// registration would subscribe twice and each change would be written and committed twice.
        /// </summary>
        private bool m_events_enabled = false;

        /// <summary>
        /// Controls are created before the layout because the layout places the slider instances.
        /// Handlers are attached only once loading completes.
        /// </summary>
        public PostEffectBloomSection()
        {
            InitializeComponents();
            InitializeLayout();
            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }

        public override LocalizeStringPair Caption => new LocalizeStringPair("Bloom Properties", Localization.LocalizeString("Bloom Properties", 1663));

        /// <summary>
        /// The section height is the laid-out content height plus a two-unit margin.
        /// </summary>
        public override int SectionHeight => Content.Height + 2;

        public override string BuiltInName() => SS_PEP_BLOOM;

        public override PostEffectType Type() => PostEffectType.Early;
        private void InitializeComponents()
        {
            // The range is 0 to 1 with a default of 1. The cross flags let typed values go past
            // the maximum but not below the minimum; the radius and intensity sliders below use
            // the same pattern.
            m_brightness_threshold_slider = new Slider(this, false);
            m_brightness_threshold_slider.SetMinMax(0, 1);
            m_brightness_threshold_slider.AllowValuesToCrossRange = true;
            m_brightness_threshold_slider.AllowValuesToCrossMinRange = false;
            m_brightness_threshold_slider.AllowValuesToCrossMaxRange = true;
            m_brightness_threshold_slider.Decimals = 2;
            m_brightness_threshold_slider.Value1 = 1;
            m_brightness_threshold_slider.DrawTextOnTop = true;

            m_radius_slider = new Slider(this, false);
            // The radius range is 0 to 0.1, with a default of 0.025 shown until DisplayData loads
            // the stored value.
            m_radius_slider.SetMinMax(0, 0.1);
            m_radius_slider.AllowValuesToCrossRange = true;
            m_radius_slider.AllowValuesToCrossMinRange = false;
            m_radius_slider.AllowValuesToCrossMaxRange = true;
            m_radius_slider.Decimals = 2;
            m_radius_slider.Value1 = 0.025;
            m_radius_slider.DrawTextOnTop = true;

            m_intensity_slider = new Slider(this, false);
            // The intensity range is 0 to 2, with a default of 1.
            m_intensity_slider.SetMinMax(0, 2);
            m_intensity_slider.AllowValuesToCrossRange = true;
            m_intensity_slider.AllowValuesToCrossMinRange = false;
            m_intensity_slider.AllowValuesToCrossMaxRange = true;
            m_intensity_slider.Decimals = 2;
            m_intensity_slider.Value1 = 1;
            m_intensity_slider.DrawTextOnTop = true;
        }

        private void InitializeLayout()
        {
            var spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Separated);
            // A single column places each label above its slider. The trailing null row becomes an
            // empty scaling row that takes up any extra height.
            var layout1 = new TableLayout
            {
                Spacing = spacing,
                Rows =
                {
                   new TableRow ( new TableCell (new Label { Text = Localization.LocalizeString("Brightness threshold:", 1666), VerticalAlignment = VerticalAlignment.Center,
                        TextAlignment = TextAlignment.Left})),
                   new TableRow ( new TableCell(m_brightness_threshold_slider,true)),
                   new TableRow ( new TableCell(new Label { Text = Localization.LocalizeString("Radius:", 1669), VerticalAlignment = VerticalAlignment.Center,
                       TextAlignment = TextAlignment.Left })),
                   new TableRow ( new TableCell(m_radius_slider,true)),
                   new TableRow ( new TableCell(new Label { Text = Localization.LocalizeString("Intensity:", 1671), VerticalAlignment = VerticalAlignment.Center,
                       TextAlignment = TextAlignment.Left })),
                   new TableRow ( new TableCell(m_intensity_slider,true)),
                   null
                }
            };
             
            Content = layout1;
        }
        /// <summary>
        /// The handlers are attached only after the controls are loaded, so building the section
        /// does not trigger writes.
        /// </summary>
        private void OnLoadComplete(object sender, EventArgs e)
        {
            EnableDisableControls();
            RegisterControlEvents();
        }
        /// <summary>
        /// Detaching on unload stops an unloaded section from reacting to slider changes; the guard
        /// in UnRegisterControlEvents makes a repeated unload harmless.
        /// </summary>
        private void OnUnLoad(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
        }
        private void RegisterControlEvents()
        {
            if (!m_events_enabled)
            {
                m_brightness_threshold_slider.PropertyChanged += OnChangeAnything;
                m_radius_slider.PropertyChanged += OnChangeAnything;
                m_intensity_slider.PropertyChanged += OnChangeAnything;
                KeyDown += OnKeyDown;
                m_events_enabled = true;
            }
        }
        private void UnRegisterControlEvents()
        {
            if (m_events_enabled)
            {
                m_brightness_threshold_slider.PropertyChanged -= OnChangeAnything;
                m_radius_slider.PropertyChanged -= OnChangeAnything;
                m_intensity_slider.PropertyChanged -= OnChangeAnything;
                KeyDown -= OnKeyDown;
                m_events_enabled = false;
            }
        }
        /// <summary>
        /// Sliders raise PropertyChanged for many properties. Only the notification named
        /// "OnEndChanged" writes data, so other property notifications do not cause a commit.
        /// </summary>
        private void OnChangeAnything(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName.Equals("OnEndChanged"))
                ApplyDataChange();
        }
        /// <summary>
        /// F1 pressed anywhere in the section opens the help for this effect.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Keys.F1 == e.Key)
                OnHelpClick(sender, e);
        }
        /// <summary>
        /// Help is shown only when both a controller and its reader exist; otherwise the key press
        /// does nothing.
        /// </summary>
        private void OnHelpClick(object sender, EventArgs e)
        {
            var controller = Controller();
            if (controller == null) return;
            var reader = controller.PostEffectsReader;
            if (reader == null) return;
            reader.DisplayHelp(PepId());
        }
        /// <summary>
        /// The base display runs first. The handlers are then detached so that setting Value1
        /// cannot fire ApplyDataChange, and they are re-attached at the end. Each parameter is read
        /// on its own; a failed read leaves that slider at its current value. If there is no
        /// controller or reader, the method returns before touching the handlers.
        /// </summary>
        public override void DisplayData()
        {
            base.DisplayData();
            var controller = Controller();
            if (controller == null) return;
            var reader = controller.PostEffectsReader;
            if (reader == null) return;
            UnRegisterControlEvents();
            // One Variant is reused for all three reads, since each successful GetParameter
            // overwrites it before it is converted.
            Variant v = new Variant();
            if (reader.GetParameter(PepId(), SS_PEP_BLOOM_BRIGHTNESS_THRESHOLD, ref v))
            {
                m_brightness_threshold_slider.Value1 = v.ToDouble();
            }
            if (reader.GetParameter(PepId(), SS_PEP_BLOOM_RADIUS, ref v))
            {
                m_radius_slider.Value1 = v.ToDouble();
            }
            if (reader.GetParameter(PepId(), SS_PEP_BLOOM_INTENSITY, ref v))
            {
                m_intensity_slider.Value1 = v.ToDouble();
            }
            
            
            RegisterControlEvents();
        }
        public override void EnableDisableControls()
        {
            var controller = Controller();
            if (controller == null) return;
            var reader = controller.PostEffectsReader;
            

        }
        /// <summary>
        /// All three values are written on every change, even if only one slider moved. The method
        /// then commits them under the post-effects provider id. With no controller or writer,
        /// nothing is written.
        /// </summary>
        private void ApplyDataChange()
        {
            var controller = Controller();
            if (controller == null) return;
            var writer = controller.PostEffectsWriter;
            if (writer == null) return;
            writer.SetParameter(PepId(), SS_PEP_BLOOM_BRIGHTNESS_THRESHOLD, new Variant(m_brightness_threshold_slider.Value1));
            writer.SetParameter(PepId(), SS_PEP_BLOOM_RADIUS, new Variant(m_radius_slider.Value1));
            writer.SetParameter(PepId(), SS_PEP_BLOOM_INTENSITY, new Variant(m_intensity_slider.Value1));
            controller.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
        }

        
    }
}
#pragma warning restore 1591
