/*
 * Edits a file path for one automatic UI row through a text box and a browse button that opens a
 * file dialog. DisplayData shows the row's value as text. Typed text is committed only when Tab or
 * Enter is pressed, or when the dialog returns a file. Each commit wraps the text in a Variant,
 * sets it on the row and calls RowChanged. The key and click handlers are attached in the
 * constructor and detached around every DisplayData, tracked by m_control_hook.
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
    /// You use this class when you want to have any control for a filename.
    /// Currently it is used by a freeform control, group control, string control, 
    /// a file name control and a directory control. It could be used by more in the future.
    /// It uses a textbox control set to display a static non-editable text as
    /// the name, a button to open a file dialog and is intended to be simple.
    /// </summary>
    class RdkUIFilenameControlSet : RdkUIControlSet
    {
        private readonly TextBox m_text_box;
        private readonly Title m_label;
        private readonly Eto.Forms.Button m_filename_btn;
        /// <summary>
        /// Whether OnValueChanged and OnFilenameClick are currently attached; the register and
        /// unregister pair checks it so the handlers are never added twice.
        /// </summary>
        private bool m_control_hook;

        public RdkUIFilenameControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section) 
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

            // The label sits above the text box. The text box cell scales while the button keeps
            // its size, and the trailing null row takes any spare height.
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
            UnRegisterControl();

            base.DisplayData();
			
            var v = m_row.Value();
            // A varying value clears the box, while a null value leaves whatever text the box
            // already had.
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
            var current_filename = m_text_box.Text;
            // Existence is checked before the dialog opens because only an existing file supplies
            // the starting directory below.
            bool bstat = System.IO.File.Exists(current_filename);

            var dlg = new Eto.Forms.OpenFileDialog();

            if (!string.IsNullOrEmpty(current_filename))
            {
                dlg.FileName = current_filename;
            }
            var ff =new FileFilter{Name = Localization.LocalizeString("All files (*.*)", 831), Extensions = new string[] { ".*" }};
            dlg.Filters.Add(ff);
            dlg.CurrentFilter = ff;
            
            if (bstat)
            {
                dlg.Directory = new Uri(Path.GetDirectoryName(current_filename));
            }
            
            var result = dlg.ShowDialog(ParentWindow);
            // Ok and Yes both count as acceptance; any other result leaves the text and the row
            // unchanged.
            if (result == DialogResult.Ok || result == DialogResult.Yes)
            {
                m_text_box.Text = dlg.FileName;
                m_row.SetValue(new Rhino.Render.Variant(m_text_box.Text));
                m_row.RowChanged("");
            }
        }


        private void OnValueChanged(object sender, KeyEventArgs e)
        {
            // Other keys only edit the box. The row sees the text when the user leaves with Tab or
            // confirms with Enter.
            if (e.Key == Keys.Tab || e.Key == Keys.Enter)
            {
                m_row.SetValue(new Rhino.Render.Variant(m_text_box.Text));
                m_row.RowChanged("");
            }
        } // OnValueChanged
    }
}
