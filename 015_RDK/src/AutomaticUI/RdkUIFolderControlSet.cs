/*
 * Edits a folder path for one automatic UI row with a text box and a browse button that opens a
 * folder picker. It follows the same pattern as the file name control set. DisplayData fills the
 * box from the row with the handlers detached. A commit on Tab, Enter or an accepted dialog sets
 * the text on the row as a Variant and raises RowChanged.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Display;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.IO;

namespace RDK.AutomaticUI
{
    /// <summary>
    /// You use this class when you want to have any control for a Folder.
    /// Currently it is used by a freeform control, 
    /// a folder control. It could be used by more in the future.
    /// It uses a textbox control set to display a static non-editable text as
    /// the folder, a button to open a Folder dialog and is intended to be simple.
    /// </summary>
    class RdkUIFolderControlSet : RdkUIControlSet
    {
        private readonly TextBox m_text_box;
        private readonly Title m_label;
        private readonly Eto.Forms.Button m_filename_btn;
        /// <summary>
        /// Tracks whether the key and click handlers are attached, so the constructor's
        /// registration and the one after DisplayData never stack duplicates.
        /// </summary>
        private bool m_control_hook;

        public RdkUIFolderControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section) 
            : base(row, section)
        {
            m_text_box = new TextBox();
            m_label = new Title(m_EnableDisableCheckBox);

            var name = m_row.DisplayName();
            m_label.Text = name ?? "";

            m_filename_btn = new Eto.Forms.Button { Text = "..."};
            if(HostUtils.RunningOnWindows)
            {
                m_filename_btn.Size = new Size(50, 24);
            }

            RegisterControl();

            // Same two-row layout as the file control: the label on top, then a scaling text box
            // beside a fixed button, with a null row absorbing spare height.
            var layout = new TableLayout
            {
                Padding = new Eto.Drawing.Padding(0, 0, 2, 0),
                Spacing = StandardSpacing(),
                Rows =
                {
                    new TableRow(new TableCell(m_label, true), new TableCell("", false)),
                    new TableRow(new TableCell(m_text_box, true), new TableCell(m_filename_btn, false)),
                    null
                }
            };

            Content = layout;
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
            // Handlers are taken off while the box is refilled from the row and put back at the
            // end.
            UnRegisterControl();

            base.DisplayData();
			
            var v = m_row.Value();
            // When the row's value varies the box is emptied; a null value keeps the existing
            // text.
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
                m_filename_btn.Click += OnFilenameClick;
                m_control_hook = true;
            }
        }

        private void UnRegisterControl()
        {
            if (m_control_hook)
            {
                m_text_box.KeyDown -= OnValueChanged;
                m_filename_btn.Click -= OnFilenameClick;
                m_control_hook = false;
            }
        }

        private void OnFilenameClick(object sender, EventArgs e)
        {
            // The picker opens at whatever the text box holds, whether typed or chosen earlier.
            var dlg = new SelectFolderDialog()
            {
                Directory = m_text_box.Text,
                Title = Localization.LocalizeString("Select folder", 968)
            };

            var result = dlg.ShowDialog(null);
            // On Ok or Yes the chosen directory replaces the text and is committed to the row; any
            // other result changes nothing.
            if (result == DialogResult.Ok || result == DialogResult.Yes)
            {
                m_text_box.Text = dlg.Directory;
                m_row.SetValue(new Rhino.Render.Variant(m_text_box.Text));
                m_row.RowChanged("");
            }

        }

        private void OnValueChanged(object sender, KeyEventArgs e)
        {
            // Only Tab and Enter commit the typed path; other keystrokes stay in the box until
            // then.
            if (e.Key == Keys.Tab || e.Key == Keys.Enter)
            {
                m_row.SetValue(new Rhino.Render.Variant(m_text_box.Text));
                m_row.RowChanged("");
            }
        } // OnValueChanged
    }
}
