/*
 * Property panel for thickening, laid out as one options-list section: a toggle for on, a distance
 * stepper, and Offset only, Solid and Both sides check boxes. DisplayData reads the document's
 * thickening parameters through DisplacementDynamicAccess and copies them into the controls with
 * the change handlers detached, so filling the UI writes nothing back. Each handler then writes
 * its single value inside the page's ModifyPage and redraws. Values that differ across the
 * selection show as an indeterminate toggle, a null check state or the Varies text.
 * EnableDisableControls ties Solid and Both sides to Offset only.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.ComponentModel;

namespace RDK.Panels.MeshModifiers.Thickening
{
    class ThickeningSection : MeshModifierSection
    {
        bool m_hooks = false;
        ThickeningParameters m_parameters;

        ToggleSwitch m_is_on_cb;
        TableLayout m_is_on_cb_table;
        CheckBox m_offset_only_cb;
        CheckBox m_solid_cb;
        CheckBox m_both_sides_cb;
        Label m_distance_label;

        NumericUpDownWithUnitParsing m_distance_stepper;

        ThickeningPropertiesPage m_page;
        OptionsList m_ol;

        public ThickeningSection(ThickeningPropertiesPage page)
          :
          base()
        {
            // Controls must exist before the layout places them and before handlers are attached,
            // and the last call sets the Solid and Both sides enabled state from Offset only.
            m_page = page;

            InitializeControls();

            InitializeLayout();

            RegisterControls();

            EnableDisableControls();
        }

        void InitializeControls()
        {
            m_ol = new OptionsList(true, 0, false);

            m_is_on_cb = new ToggleSwitch();
            m_is_on_cb_table = new TableLayout
            {
                Rows =
                {
                    new TableRow(new TableCell(m_is_on_cb, false), null)
                }
            };
            m_offset_only_cb = new CheckBox();
            m_solid_cb = new CheckBox();
            m_both_sides_cb = new CheckBox();
            m_distance_label = new Label
            {
                Text = Rhino.UI.Localization.LocalizeString("Distance:", 616),
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // Shows four decimals and steps by 0.01. The Varies alternate text stands in for mixed
            // distances and is hidden once the value changes.
            m_distance_stepper = new NumericUpDownWithUnitParsing(true)
            {
                HideAlternateTextWhenValueChanges = true,
                DecimalPlaces = 4,
                Increment = 0.01f,
                AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 256),
                ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Default_NumericUpDownWithUnitParsingUpdateMode,
                TextAlignment = TextAlignment.Left,
                EscKeyDeletesValue = false,
            };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        void InitializeLayout()
        {
            Rhino.UI.Controls.OptionsList ol = new Rhino.UI.Controls.OptionsList(true, 0, false);

            ol.AddSection(Rhino.UI.Localization.LocalizeString("Thickening", 2023)/* "Thickening"*/);
            ol.AddSectionItem(Rhino.UI.Localization.LocalizeString("On", 597)/* "On"*/, m_is_on_cb_table);
            ol.AddSectionItem(Rhino.UI.Localization.LocalizeString("Distance", 2025)/* Distance"*/, m_distance_stepper);
            ol.AddSectionItem(Rhino.UI.Localization.LocalizeString("Offset only", 598)/*"Offset only"*/, m_offset_only_cb);
            ol.AddSectionItem(Rhino.UI.Localization.LocalizeString("Solid", 612) /*"Solid"*/, m_solid_cb);
            ol.AddSectionItem(Rhino.UI.Localization.LocalizeString("Both sides", 613)/*"Both sides"*/, m_both_sides_cb);

            // The options list fills the first row, and the null second row is an empty row below
            // it.
            Content = new RhinoPropertiesPageTableLayout { Rows = { ol, null } };
        }

        void EnableBindings(bool enable)
        {
            if (enable)
            {
                if (!m_hooks)
                {
                    m_hooks = true;
                }
            }
            else
            {
                if (m_hooks)
                {
                    m_hooks = false;
                }
            }
        }

        public override void DisplayData(Rhino.RhinoDoc doc)
        {
            // Parameters are fetched again on each call, keyed by the document's runtime serial
            // number.
            DisplacementDynamicAccess dda = new DisplacementDynamicAccess();

            m_parameters = dda.ThickeningParameters(doc.RuntimeSerialNumber);

            m_doc = doc;

            // The warning is updated before the null check, so it runs even when no parameters
            // come back.
            UpdatePluginNotLoadedWarning();

            // With no parameters, the controls keep their old values and their handlers stay
            // attached; those handlers then skip writing because m_parameters is null.
            if (null == m_parameters)
            {
                return;
            }

            // Handlers are detached so the assignments below are not taken as user edits and
            // written back to the document.
            UnRegisterControls();

            // Update the UI controls.
            if (m_parameters.IsVariesOn())
            {
                m_is_on_cb.Indeterminate = true;
            }
            else
            {
                m_is_on_cb.Indeterminate = false;
                m_is_on_cb.IsOn = m_parameters.GetOn();
            }
            if (m_parameters.IsVariesDistance())
            {
                m_distance_stepper.IsAlternateTextVisible = true;
            }
            else
            {
                m_distance_stepper.IsAlternateTextVisible = false;

                m_distance_stepper.Value = m_parameters.GetDistance();
            }
            // Distance enablement comes from the parameters whether or not the value varies.
            m_distance_stepper.Enabled = m_parameters.IsEnabledDistance();

            if (m_parameters.IsVariesOffsetOnly())
            {
                m_offset_only_cb.Checked = null;
            }
            else
            {
                m_offset_only_cb.Checked = m_parameters.GetOffsetOnly();
                m_offset_only_cb.Enabled = m_parameters.IsEnabledOffsetOnly();
            }
            if (m_parameters.IsVariesSolid())
            {
                m_solid_cb.Checked = null;
            }
            else
            {
                m_solid_cb.Checked = m_parameters.GetSolid();
                m_solid_cb.Enabled = m_parameters.IsEnabledSolid();
            }
            if (m_parameters.IsVariesBothSides())
            {
                m_both_sides_cb.Checked = null;
            }
            else
            {
                m_both_sides_cb.Checked = m_parameters.GetBothSides();
                m_both_sides_cb.Enabled = m_parameters.IsEnabledBothSides();
            }

            // EnableDisableControls only changes Enabled on two check boxes, so it raises none of
            // the handlers attached here.
            RegisterControls();

            // This runs last, so the Offset only state overrides the enabled flags just copied for
            // Solid and Both sides.
            EnableDisableControls();
        }

        /// <summary>
        /// Calls must stay paired with UnRegisterControls, because a handler added twice runs twice
        /// and each edit would then be written twice.
        /// </summary>
        void RegisterControls()
        {
            // Register events on controls.
            m_is_on_cb.PropertyChanged += OnThickeningOnChanged;
            m_distance_stepper.ValueChanged += OnDistanceChanged;
            m_offset_only_cb.CheckedChanged += OnOffsetOnlyChanged;
            m_solid_cb.CheckedChanged += OnSolidChanged;
            m_both_sides_cb.CheckedChanged += OnBothSidesChanged;
        }

        void UnRegisterControls()
        {
            // Un-register events on controls.
            m_is_on_cb.PropertyChanged -= OnThickeningOnChanged;
            m_distance_stepper.ValueChanged -= OnDistanceChanged;
            m_offset_only_cb.CheckedChanged -= OnOffsetOnlyChanged;
            m_solid_cb.CheckedChanged -= OnSolidChanged;
            m_both_sides_cb.CheckedChanged -= OnBothSidesChanged;
        }

        void OnBothSidesChanged(object sender, EventArgs e)
        {
            var bs = m_both_sides_cb.Checked;
            // A null state means the box showed a mixed value, so the click is turned into an
            // explicit false and this call writes nothing.
            if (!bs.HasValue)
            {
                m_both_sides_cb.Checked = false;  // convert from an indeterminate state when clicked
                return;
            }

            if (null == m_parameters)
            {
                return;
            }

            var on = bs.Value;

            // The write and the redraw run inside the page's ModifyPage. ReDraw gets the current
            // on state, so with thickening off it is passed false.
            m_page.ModifyPage(args =>
            {
                m_parameters.SetBothSides(on);
                ReDraw(m_parameters.GetOn());
            });
        }

        void OnSolidChanged(object sender, EventArgs e)
        {
            var s = m_solid_cb.Checked;
            if (!s.HasValue)
            {
                m_solid_cb.Checked = false;  // convert from an indeterminate state when clicked
                return;
            }

            if (null == m_parameters)
            {
                return;
            }

            var on = s.Value;

            m_page.ModifyPage(args =>
            {
                m_parameters.SetSolid(on);
                ReDraw(m_parameters.GetOn());
            });
        }

        void OnOffsetOnlyChanged(object sender, EventArgs e)
        {
            var oo = m_offset_only_cb.Checked;
            if (!oo.HasValue)
            {
                m_offset_only_cb.Checked = false;  // convert from an indeterminate state when clicked
                return;
            }

            // Enablement is refreshed before the null check, so Solid and Both sides follow Offset
            // only even when nothing can be written.
            EnableDisableControls();

            if (null == m_parameters)
            {
                return;
            }

            var on = oo.Value;

            m_page.ModifyPage(args =>
            {
                m_parameters.SetOffsetOnly(on);
                ReDraw(m_parameters.GetOn());
            });
        }

        void OnDistanceChanged(object sender, EventArgs e)
        {
            if (null == m_parameters)
            {
                return;
            }

            m_page.ModifyPage(args =>
            {
                // The stepper's value is read inside the lambda, at the moment ModifyPage runs it.
                m_parameters.SetDistance(m_distance_stepper.Value);
                ReDraw(m_parameters.GetOn());
            });
        }

        void OnThickeningOnChanged(object sender, PropertyChangedEventArgs e)
        {
            // watch for is_on property changed and make document modification here.

            if (e.PropertyName != nameof(ToggleSwitch.IsOn))
                return;

            EnableDisableControls();

            if (null == m_parameters)
            {
                return;
            }

            var on = m_is_on_cb.IsOn;

            m_page.ModifyPage(args =>
            {
                m_parameters.SetOn(on);
                ReDraw(true);
            });
        }

        void EnableDisableControls()
        {
            var oo = m_offset_only_cb.Checked;

            // Solid and Both sides are enabled only when Offset only is explicitly unchecked, and
            // checked or mixed (null) disables both. For example, a selection where Offset only
            // varies leaves both greyed out.
            if (!oo.HasValue || oo.Value)
            {
                m_solid_cb.Enabled = false;
                m_both_sides_cb.Enabled = false;
            }
            else
            {
                m_solid_cb.Enabled = true;
                m_both_sides_cb.Enabled = true;
            }
        }
    }
}
