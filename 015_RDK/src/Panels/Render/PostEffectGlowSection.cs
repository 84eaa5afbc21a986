/*
 * Provides the settings section for the glow post effect, with a radius slider, an intensity
 * slider and up to ten colour rows. Each colour row has an enable checkbox, a colour button and a
 * sensitivity slider. Controls for all ten rows are created once, while m_rows_count decides how
 * many of them CreateColorsTable places into m_color_panel. Row i is stored in parameters whose
 * names end in "-i". On the first DisplayData, the visible row count is guessed from the last row
 * that is enabled or not white. Any change writes the two globals and all ten rows, visible or
 * not, and then commits them.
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
using RDK.Controls;
using Slider = Rhino.UI.Controls.Slider;

using static Rhino.UI.EtoExtensions;

namespace RDK.Panels.Render
{
    internal class PostEffectGlowSection: PostEffectSection
    {
        private Slider m_editAreaMultiplier, m_editGain;
        /// <summary>
        /// These three lists run in parallel: index i in each holds the controls for the row stored
        /// with suffix "-i".
        /// </summary>
        private System.Collections.Generic.List<Slider> m_edits;
        private System.Collections.Generic.List<CheckBox> m_checks;
        private System.Collections.Generic.List<ColorButton> m_colors;
        private static readonly string SS_PEP_GLOW = "glow";
        private static readonly string SS_PEP_GLOW_GAIN = "gain";
        private static readonly string SS_PEP_GLOW_AREA_VALUE = "area-value";

        private static readonly string SS_PEP_GLOW_ITEM_COLOR = "color";
        private static readonly string SS_PEP_GLOW_ITEM_ENABLED = "enabled";
        private static readonly string SS_PEP_GLOW_ITEM_SENSITIVITY = "sensitivity";
        /// <summary>
        /// This panel's content is replaced with a freshly built table whenever the visible row
        /// count changes.
        /// </summary>
        private Panel m_color_panel;
        private Button m_add;
        private Button m_remove;

        /// <summary>
        /// White acts as the reset colour for a row. GuessNumberOfInterestingRows treats a row that
        /// is disabled and white as unused.
        /// </summary>
        System.Drawing.Color AbsoluteWhite { get => System.Drawing.Color.FromArgb(255, 255, 255, 255); }
        private bool m_events_enabled = false;
        /// <summary>
        /// A value of -1 means the count is not yet known. CreateColorsTable then adds only the
        /// header row, and the first DisplayData replaces it with a guess.
        /// </summary>
        private int m_rows_count = -1;
        /// <summary>
        /// The limit on visible rows, and also the number of row parameter slots that are read and
        /// written.
        /// </summary>
        private readonly int m_max_rows = 10;

        public PostEffectGlowSection()
        {
            InitializeComponents();
            InitializeLayout();
            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }

        public override LocalizeStringPair Caption => new LocalizeStringPair("Glow Properties", Localization.LocalizeString("Glow Properties", 1409));

        public override int SectionHeight => Content.Height + 2;

        public override string BuiltInName() => SS_PEP_GLOW;

        public override PostEffectType Type() => PostEffectType.Early;

        private void InitializeComponents()
        {
            // The radius slider has a range of 0 to 0.1 and a default of 0.025. It is stored under
            // "area-value".
            m_editAreaMultiplier = new Slider(this, false);
            m_editAreaMultiplier.SetMinMax(0, 0.1);
            m_editAreaMultiplier.AllowValuesToCrossRange = true;
            m_editAreaMultiplier.AllowValuesToCrossMinRange = false;
            m_editAreaMultiplier.AllowValuesToCrossMaxRange = true;
            m_editAreaMultiplier.Decimals = 2;
            m_editAreaMultiplier.Value1 = 0.025;
            m_editAreaMultiplier.DrawTextOnTop = true;

            // The intensity slider has a range of 0 to 2 and a default of 1. It is stored under
            // "gain".
            m_editGain = new Slider(this, false);
            m_editGain.SetMinMax(0, 2);
            m_editGain.AllowValuesToCrossRange = true;
            m_editGain.AllowValuesToCrossMinRange = false;
            m_editGain.AllowValuesToCrossMaxRange = true;
            m_editGain.Decimals = 2;
            m_editGain.Value1 = 1;
            m_editGain.DrawTextOnTop = true;

            m_edits = new System.Collections.Generic.List<Slider>();
            m_checks = new System.Collections.Generic.List<CheckBox>();
            m_colors = new System.Collections.Generic.List<ColorButton>();
            m_color_panel = new Panel();
            m_add = new Button { Text = "+", Width = 40 };
            m_remove = new Button { Text = "-", Width = 40 };
            // Every row up to the maximum gets its controls now. Rows that are hidden still keep
            // values and handlers, and ApplyDataChange still writes them.
            for (int i = 0; i < m_max_rows; i++)
            {
                var s = new Slider(this, false);
                // Sensitivity has a range of 0 to 0.5 and a default of 0.15. This matches the
                // value that removing a row resets to.
                s.SetMinMax(0, 0.5f);
                s.AllowValuesToCrossRange = true;
                s.AllowValuesToCrossMinRange = false;
                s.AllowValuesToCrossMaxRange = true;
                s.DrawTextOnTop = true;
                s.Decimals = 2;
                s.Value1 = 0.15;
                m_edits.Add(s);
                m_checks.Add(new CheckBox());
                m_colors.Add(new ColorButton());
            }
        }

        private void InitializeLayout()
        {
            var spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Separated);
            // The trailing null cell takes up the spare width, so the + and - buttons stay at the
            // left.
            var buttons_layout = new TableLayout
            {
                Spacing = spacing,
                Rows =
                {
                    new TableRow(new TableCell(m_add), new TableCell(m_remove), null),
                }
            };
            var layout1 = new TableLayout
            {
                Spacing = spacing,
                Rows =
                {
                   new TableRow (new TableCell(new Label { Text = Localization.LocalizeString("Radius:", 644), VerticalAlignment = VerticalAlignment.Center }), m_editAreaMultiplier),
                   new TableRow (new TableCell(new Label { Text = Localization.LocalizeString("Intensity:", 652), VerticalAlignment = VerticalAlignment.Center}), m_editGain),
                }
            };
            // At this point m_rows_count is -1, so this table shows only the headers until
            // DisplayData rebuilds it.
            var color_panel = CreateColorsTable();
            m_color_panel.Content = color_panel;
            

            Content = new TableLayout()
            {
                Spacing = spacing,
                Rows = { layout1, null, null, m_color_panel,
                    buttons_layout,
                    null,}
            };
            
        }
        /// <summary>
        /// Builds a header row, then one row for each of the first m_rows_count entries, reusing
        /// the same control instances. Because the instances are reused, values and subscriptions
        /// carry over when the table is rebuilt.
        /// </summary>
        private TableLayout CreateColorsTable()
        {
            var result = new TableLayout { Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Separated) };
            result.Rows.Add(new TableRow(
            (TableCell)new Label { VerticalAlignment = VerticalAlignment.Center, Text = Localization.LocalizeString("On", 1414), TextAlignment = TextAlignment.Left },
            (TableCell)new Label { Text = Localization.LocalizeString("Color", 1415), TextAlignment = TextAlignment.Left },
            new TableCell(new Label { Text = Localization.LocalizeString("Sensitivity", 1416), TextAlignment = TextAlignment.Left })));
            for (int i = 0; i < m_rows_count; i++)
            {
                result.Rows.Add(new TableRow(m_checks[i], m_colors[i], m_edits[i]));
            }
            return result;
        }

        private void OnLoadComplete(object sender, EventArgs e)
        {
            EnableDisableControls();
            RegisterControlEvents();
        }
        private void OnUnLoad(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
        }
        /// <summary>
        /// Subscribes every row up to the maximum, not only the visible ones, together with the add
        /// and remove buttons.
        /// </summary>
        private void RegisterControlEvents()
        {
            if (!m_events_enabled)
            {
                m_add.Click += OnAddButtonClick;
                m_remove.Click += OnRemoveButtonClick;
                var len = m_checks.Count;
                for (var i = 0; i < len; i++)
                {
                    m_checks[i].CheckedChanged += OnChangeAnything;
                    m_colors[i].PropertyChanged += OnChangeAnything;
                    m_edits[i].PropertyChanged += OnChangeAnything;
                }
                m_editGain.PropertyChanged += OnChangeAnything;
                m_editAreaMultiplier.PropertyChanged += OnChangeAnything;
                KeyDown += OnKeyDown;
                m_events_enabled = true;
            }
        }
        private void UnRegisterControlEvents()
        {
            if (m_events_enabled)
            {
                m_add.Click -= OnAddButtonClick;
                m_remove.Click -= OnRemoveButtonClick;
                var len = m_checks.Count;
                for (var i = 0; i < len; i++)
                {
                    m_checks[i].CheckedChanged -= OnChangeAnything;
                    m_colors[i].PropertyChanged -= OnChangeAnything;
                    m_edits[i].PropertyChanged -= OnChangeAnything;
                }
                m_editGain.PropertyChanged -= OnChangeAnything;
                m_editAreaMultiplier.PropertyChanged -= OnChangeAnything;
                KeyDown -= OnKeyDown;
                m_events_enabled = false;
            }
        }
        /// <summary>
        /// Grows the visible count by one, up to the limit, and rebuilds the table. It then checks
        /// the last visible row. That check raises CheckedChanged, which writes and commits. For
        /// example, 3 rows become 4 and m_checks[3] becomes checked.
        /// </summary>
        private void OnAddButtonClick(object sender, EventArgs e)
        {
            if (m_rows_count < m_max_rows)
                m_rows_count++;
            var color_panel = CreateColorsTable();
            m_color_panel.Content = color_panel;
            m_checks[m_rows_count - 1].Checked = true;
        }
        /// <summary>
        /// Shrinks the visible count by one, down to a floor of 1, and rebuilds the table. It then
        /// resets the row at the new count index, which is the one just hidden, to white, unchecked
        /// and 0.15. For example, 4 rows become 3 and row 3 is reset. Its checkbox and colour
        /// events write the reset values.
        /// </summary>
        private void OnRemoveButtonClick(object sender, EventArgs e)
        {
            if (m_rows_count > 1)
                m_rows_count--;
            var color_panel = CreateColorsTable();
            m_color_panel.Content = color_panel;
            // The reset values go through Variant so they use the same conversions as the values
            // read and written elsewhere.
            var unset_value = new Variant((float)0.15);
            var unset_color = new Variant(AbsoluteWhite);
            
            //unset row
            m_colors[m_rows_count].Color = unset_color.ToColor4f().ToEto();
            m_checks[m_rows_count].Checked = false;
            m_edits[m_rows_count].Value1 = unset_value.ToDouble();
        }
        /// <summary>
        /// This overload handles checkbox CheckedChanged, and every toggle writes immediately.
        /// </summary>
        private void OnChangeAnything(object sender, EventArgs e)
        {
            ApplyDataChange();
        }
        /// <summary>
        /// Colour buttons report "Color" and sliders report "OnEndChanged". Any other property
        /// notification is ignored.
        /// </summary>
        private void OnChangeAnything(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName.Equals("OnEndChanged")||e.PropertyName.Equals("Color"))
                ApplyDataChange();
        }
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Keys.F1 == e.Key)
                OnHelpClick(sender, e);
        }
        private void OnHelpClick(object sender, EventArgs e)
        {
            var controller = Controller();
            if (controller == null) return;
            var reader = controller.PostEffectsReader;
            if (reader == null) return;
            reader.DisplayHelp(PepId());
        }
        
        /// <summary>
        /// Treats two floats as equal when they differ by less than 0.001 in absolute value. For
        /// example, 0.9995 and 1 give d = 0.0005, so they are the same.
        /// </summary>
        internal static bool Same(float a, float b)
        {
            var d = a - b; 
            if (d < 0) d = -d;
            return d < 0.001;
        }
        /// <summary>
        /// Colours match when all four channels match within that tolerance.
        /// </summary>
        internal static bool SameColor(Color4f c, Color4f d) =>
            Same(c.R, d.R) && Same(c.G, d.G) && Same(c.B, d.B) && Same(c.A, d.A);
        /// <summary>
        /// Scans from the highest row index down. It returns i + 1 for the first row whose enabled
        /// and colour parameters both exist and that is either enabled or not white. For example,
        /// if row 2 is disabled and white but row 1 is enabled, it returns 2. It returns 1 when no
        /// row qualifies and 0 when there is no controller or reader.
        /// </summary>
        public int GuessNumberOfInterestingRows()
        {
            var controller = Controller();
            if (controller == null) return 0;
            var reader = controller.PostEffectsReader;
            if (reader == null) return 0;
            var pep_id = PepId();
            var aw = new Color4f(AbsoluteWhite);
            for (var i = m_max_rows - 1; i >= 0; --i)
            {
                var enabled = new Variant(false);
                var color = new Variant(AbsoluteWhite);
                var suffix = $"-{i}";
                var has_all = true;
                has_all &= reader.GetParameter(pep_id, SS_PEP_GLOW_ITEM_ENABLED + suffix, ref enabled);
                has_all &= reader.GetParameter(pep_id, SS_PEP_GLOW_ITEM_COLOR + suffix, ref color);
                if (has_all)
                {
                    var en = enabled.ToBoolean();
                    var cl = color.ToColor4f();
                    if (en || !SameColor(cl, aw))
                        return i + 1;
                }
            }
            return 1;
        }
        /// <summary>
        /// The handlers are detached while the controls are filled, so loading does not write back.
        /// The row count is guessed only when it is still negative, which means the first display.
        /// All ten rows are then loaded. The table is rebuilt only after a guess, because otherwise
        /// the visible rows have not changed.
        /// </summary>
        public override void DisplayData()
        {
            base.DisplayData();
            var controller = Controller();
            if (controller == null) return;
            var reader = controller.PostEffectsReader;
            if (reader == null) return;
            UnRegisterControlEvents();
            Variant v = new Variant();
            if (reader.GetParameter(PepId(), SS_PEP_GLOW_AREA_VALUE, ref v))
            {
                m_editAreaMultiplier.Value1 = v.ToDouble();
            }
            if (reader.GetParameter(PepId(), SS_PEP_GLOW_GAIN, ref v))
            {
                m_editGain.Value1 = v.ToDouble();
            }
            var pep_id = PepId();
            var guess_positions = m_rows_count < 0;
            if (guess_positions)
                m_rows_count = GuessNumberOfInterestingRows();
            var len = m_checks.Count;
            for (var i = 0; i < len; i++)
            {
                // These initial Variants give the value types for the reads. Their values are used
                // only if every read for the row succeeds.
                var enabled = new Variant(false);
                var sense = new Variant(0f);
                var color = new Variant(System.Drawing.Color.Aqua);
                var suffix = $"-{i}";
                var has_all = true;
                has_all &= reader.GetParameter(pep_id, SS_PEP_GLOW_ITEM_ENABLED + suffix, ref enabled);
                has_all &= reader.GetParameter(pep_id, SS_PEP_GLOW_ITEM_SENSITIVITY + suffix, ref sense);
                has_all &= reader.GetParameter(pep_id, SS_PEP_GLOW_ITEM_COLOR + suffix, ref color);
                
                // A row is updated only when all three of its parameters were found, so a partly
                // stored row keeps its current controls.
                if (has_all)
                {
                    m_colors[i].Color = color.ToColor4f().ToEto();
                    m_checks[i].Checked = enabled.ToBoolean();
                    m_edits[i].Value1 = sense.ToDouble();
                }
            }
            if(guess_positions)
            {
                m_color_panel.Content = CreateColorsTable();
            }
            RegisterControlEvents();
        }
        /// <summary>
        /// Remove is disabled at one row and add is disabled at the maximum. This check runs when
        /// the section finishes loading.
        /// </summary>
        public override void EnableDisableControls()
        {
            m_add.Enabled = true;
            m_remove.Enabled = true;
            if (m_rows_count == 1)
                m_remove.Enabled = false;
            if (m_rows_count == m_max_rows)
                m_add.Enabled = false;
        }
        /// <summary>
        /// Writes the two global values and then every row slot up to the maximum, including hidden
        /// ones. It then commits under the post-effects provider id.
        /// </summary>
        private void ApplyDataChange()
        {
            var controller = Controller();
            if (controller == null) return;
            var writer = controller.PostEffectsWriter;
            if (writer == null) return;
            writer.SetParameter(PepId(), SS_PEP_GLOW_GAIN, new Variant(m_editGain.Value1));
            writer.SetParameter(PepId(), SS_PEP_GLOW_AREA_VALUE, new Variant(m_editAreaMultiplier.Value1));

            var len = m_checks.Count;
            for (var i = 0; i < len; i++)
            {
                var enabled = m_checks[i].Checked.Value;
                // The sensitivity is stored as a float, matching the float written for reset rows.
                var sense = ((float)m_edits[i].Value1.Value);
                var eotColor = m_colors[i].Color.Value;
                // The colour is rebuilt as a Color4f from the Eto colour's float channels, keeping
                // alpha.
                var color = new Color4f(eotColor.R, eotColor.G, eotColor.B, eotColor.A);
                
                var suffix = $"-{i}";
                writer.SetParameter(PepId(), SS_PEP_GLOW_ITEM_ENABLED + suffix, new Variant(enabled));
                writer.SetParameter(PepId(), SS_PEP_GLOW_ITEM_SENSITIVITY + suffix, new Variant(sense));
                writer.SetParameter(PepId(), SS_PEP_GLOW_ITEM_COLOR + suffix, new Variant(color));

            }
            controller.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
    }
}
#pragma warning restore 1591
