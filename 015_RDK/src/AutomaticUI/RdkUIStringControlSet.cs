/*
 * Edits a plain string value for one automatic UI row with a label and a text box. The constructor
 * builds one of two layouts, depending on whether the base class supplies an extra control for the
 * row. DisplayData fills the box from the row with the key handler detached. The typed text
 * reaches the row, as a Variant followed by RowChanged, only when Tab or Enter is pressed.
 */
using Eto.Forms;
using Rhino.Runtime;
using Rhino.UI;

namespace RDK.AutomaticUI
{
    /// <summary>
    /// You use this class when you want to have any control for a string value.
    /// Currently it is used by a freeform control, group control, string control, a color hardware control,
    /// a file name control and a directory control. It could be used by more in the future.
    /// It uses a textbox control set to display a static non-editable text as
    /// the name and is intended to be simple.
    /// </summary>
    class RdkUIStringControlSet : RdkUIControlSet
    {
        private readonly TextBox m_text_box;
        private readonly Title m_label;
        /// <summary>
        /// Whether OnValueChanged is attached to the text box; it is checked so that registering
        /// twice adds only one handler.
        /// </summary>
        private bool m_control_hook;

        public RdkUIStringControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section) 
            : base(row, section)
        {
            m_text_box = new TextBox();
            m_label = new Title(m_EnableDisableCheckBox);

            var name = m_row.DisplayName();
            m_label.Text = name ?? "";

            RegisterControl();

            // With an extra control, the label and a spacer form a left column beside it in a
            // scaling right cell, and the text box takes its own row underneath.
            var extra_reqs = ExtraReqsControl();
            if (extra_reqs != null)
            {
                var top_bar = new TableLayout
                {
                    Spacing = StandardSpacing(),
                    Rows =
                    {
                        null,
                        new TableRow(new TableCell(InLabelColumn(m_label), false), new TableCell(ControlSpacer(), false)),
                        null
                    }
                };

                var right = new TableLayout
                {
                    Spacing = StandardSpacing(),
                    Rows =
                    {
                        null,
                        new TableRow(extra_reqs),
                        null
                    }
                };

                var top = new TableLayout
                {
                    Rows =
                    {
                        new TableRow(new TableCell(top_bar, false),
                            new TableCell(right, true))
                    }
                };

                // Only the vertical part of the standard spacing is kept, since this layout stacks
                // rows in a single column.
                var layout = new TableLayout
                {
                    Spacing = new Eto.Drawing.Size(0, StandardSpacing().Height),
                    Rows =
                    {
                        new TableRow(top),
                        new TableRow(m_text_box),
                        null
                    }
                };

                Content = layout;
            }
            else
            {
                // Without an extra control, the label simply sits above the text box.
                var layout = new TableLayout
                {
                    Spacing = StandardSpacing(),
                    Rows =
                    {
                        new TableRow(m_label),
                        new TableRow(m_text_box),
                        null
                    }
                };

                Content = layout;
            }
        }

        public override void HookListeners()
        {
            base.HookListeners();
        }

        public override void UnHookListeners()
        {
            base.UnHookListeners();
        }

        public override void DisplayData()
        {
            // The key handler is detached while the box is refilled and attached again at the end
            // of the method.
            UnRegisterControl();

            base.DisplayData();
			
            var v = m_row.Value();
            // A varying value empties the box, and a null value leaves the previous text as it
            // was.
            if (v.Varies)
            {
                m_text_box.Text = "";
            }
            else
            {
                var q = m_row.Value();
                if (!q.IsNull)
                {
                    m_text_box.Text = q.ToString(null);
                }
            }

            RegisterControl();
        }

        public override void EnableDisable(bool bEnabled)
        {
            base.EnableDisable(bEnabled);

            m_text_box.Enabled = bEnabled;
        }


        private void RegisterControl()
        {
            if (!m_control_hook)
            {
                m_text_box.KeyDown += OnValueChanged;
                m_control_hook = true;
            }
        }

        private void UnRegisterControl()
        {
            if (m_control_hook)
            {
                m_text_box.KeyDown -= OnValueChanged;
                m_control_hook = false;
            }
        }

        private void OnValueChanged(object sender, KeyEventArgs e)
        {
            // Any key other than Tab or Enter leaves the row untouched; the whole text is read at
            // commit time.
            if(e.Key == Keys.Tab || e.Key == Keys.Enter)
            {
                m_row.SetValue(new Rhino.Render.Variant(m_text_box.Text));
                m_row.RowChanged("");
            }            
        }
    }
}
