/*
 * A hidden Rhino command opens a modal dialog for trying out RichTextAreaWithAlternateText. The
 * dialog panel creates one view model as its DataContext. It then two-way binds its checkboxes, a
 * text box, the control under test, a message area and a read-only RichTextArea to that view
 * model's properties. A change made in any widget therefore passes through the view model to every
 * other widget bound to the same property. RunCommand builds the panel, gives its DataContext to a
 * CommandDialog, and shows the dialog over Rhino's main window.
 */
using Rhino;
using Rhino.Commands;
using Eto;
using Eto.Forms;
using Eto.Drawing;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Command = Rhino.Commands.Command;
using Style = Rhino.Commands.Style;

namespace Commands.Commands.Developer
{
    [CommandStyle(Style.Hidden)]
    public class TestRichTextAreaWithAlternateText : Command
    {
        public override string EnglishName => "TestRichTextAreaWithAlternateText";
        /// <summary>
        /// Holds the state shared by every control in the panel. Each setter goes through
        /// SetProperty, and the Text setter uses its bool result to react only to real changes.
        /// </summary>
        class DialogPanelViewModel : Rhino.UI.ViewModel
        {
            public bool ShowAlternateText
            {
                get => m_show_alternate_text;
                set => SetProperty(value, ref m_show_alternate_text);
            }
            bool m_show_alternate_text = true;

            public bool HideAlternateTextWhenValueChanges
            {
                get => m_hide_alternate_text_when_value_changes;
                set => SetProperty(value, ref m_hide_alternate_text_when_value_changes);
            }
            bool m_hide_alternate_text_when_value_changes = true;

            public bool SelectAllOnGotFocus
            {
                get => m_select_all_on_got_focus;
                set => SetProperty(value, ref m_select_all_on_got_focus);
            }
            bool m_select_all_on_got_focus = true;

            public string AlternateText
            {
                get => m_alternate_text;
                set => SetProperty(value, ref m_alternate_text);
            }
            /// <summary>
            /// ShowAlternateText starts true, so the control opens showing this string rather than
            /// the rich text.
            /// </summary>
            string m_alternate_text = "(varies)";

            public string Text
            {
                get => m_text;
                set
                {
                    // The message is updated only when SetProperty reports a new value, so
                    // assigning the same text leaves the counter alone. The post-increment means
                    // the first edit shows "Text changed(0)" and the second shows "Text
                    // changed(1)".
                    if (SetProperty(value, ref m_text))
                    {
                        Message = $"Text changed({m_change_count++})";
                    }
                }
            }
            string m_text = "Rich text test string";

            /// <summary>
            /// Counts text changes for the message and is never reset while the dialog is open.
            /// </summary>
            int m_change_count;

            public string Message
            {
                // Before the first text change m_message is null, so the bound TextArea gets an
                // empty string instead.
                get => m_message ?? string.Empty;
                set => SetProperty(value, ref m_message);
            }
            string m_message;

            public bool ReadOnly
            {
                get => m_read_only;
                set => SetProperty(value, ref m_read_only);
            }
            bool m_read_only;
        }
        class DialogPanel : Eto.Forms.Panel
        {
            public DialogPanel()
            {
                // ViewModel reads DataContext, so it is assigned before any Bind call below passes
                // ViewModel as the binding source.
                DataContext = new DialogPanelViewModel();
                var show_alternate_text_cb = new CheckBox { Text = @"Show alternate rich text" };
                show_alternate_text_cb.Bind(c => c.Checked, ViewModel, m => m.ShowAlternateText, DualBindingMode.TwoWay);

                var hide_alternate_text_when_value_changes_cb = new CheckBox { Text= "Hide alternate text when value changes" };
                hide_alternate_text_when_value_changes_cb.Bind(c => c.Checked, ViewModel, m => m.HideAlternateTextWhenValueChanges, DualBindingMode.TwoWay);

                var select_all_on_got_focus_cb = new CheckBox { Text = "Select all text in rich text on GotFocus" };
                select_all_on_got_focus_cb.Bind(c => c.Checked, ViewModel, m => m.SelectAllOnGotFocus, DualBindingMode.TwoWay);

                var readonly_cb = new CheckBox { Text = "Read-only" };
                readonly_cb.Bind(c => c.Checked, ViewModel, m => m.ReadOnly, DualBindingMode.TwoWay);

                var h = new Eto.Forms.TextBox();
                // This box and the control under test are both bound to AlternateText, so typing
                // here changes the alternate text the control displays.
                h.Bind(c => c.Text, ViewModel, m => m.AlternateText, DualBindingMode.TwoWay);

                var w = new RichTextAreaWithAlternateText();
                // Binds the inner RichTextArea's Text rather than the wrapper's, so edits reach
                // the view model's Text and trigger the change message.
                w.Bind(c => c.RichTextArea.Text, ViewModel, m => m.Text, DualBindingMode.TwoWay);
                w.Bind(c => c.AlternateText, ViewModel, m => m.AlternateText, DualBindingMode.TwoWay);
                w.Bind(c => c.ShowAlternateText, ViewModel, m => m.ShowAlternateText, DualBindingMode.TwoWay);
                w.Bind(c => c.HideAlternateTextWhenValueChanges, ViewModel, m => m.HideAlternateTextWhenValueChanges, DualBindingMode.TwoWay);
                w.Bind(c => c.SelectAllOnGotFocus, ViewModel, m => m.SelectAllOnGotFocus, DualBindingMode.TwoWay);
                w.Bind(c => c.ReadOnly, ViewModel, m => m.ReadOnly, DualBindingMode.TwoWay);

                var message_area = new TextArea();
                message_area.Bind(c => c.Text, ViewModel, r => r.Message, DualBindingMode.TwoWay);

                var read_only_rich_text = new Eto.Forms.RichTextArea { ReadOnly = true };
                // A second, read-only view of the same Text shows the value the view model
                // actually holds, whatever the alternate text is showing.
                read_only_rich_text.Bind(c => c.Text, ViewModel, m => m.Text, DualBindingMode.TwoWay);

                var layout = new TableLayout();
                layout.Padding = 10;
                layout.Spacing = new Eto.Drawing.Size(5, 5);
                layout.Rows.Add(show_alternate_text_cb);
                layout.Rows.Add(hide_alternate_text_when_value_changes_cb);
                layout.Rows.Add(select_all_on_got_focus_cb);
                layout.Rows.Add(readonly_cb);
                layout.Rows.Add(message_area);
                layout.Rows.Add(h);
                // Both ScaleHeight rows share the extra vertical space, while the other rows keep
                // their natural height.
                layout.Rows.Add(new TableRow(w) { ScaleHeight = true });
                layout.Rows.Add(new TableRow(read_only_rich_text) { ScaleHeight = true });
                Content = layout;
            }

            /// <summary>
            /// Yields null if DataContext ever holds something other than DialogPanelViewModel.
            /// </summary>
            private DialogPanelViewModel ViewModel => DataContext as DialogPanelViewModel;
        }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var panel = new DialogPanel();

            // DataContext is copied from the panel so the dialog and the panel refer to the same
            // view model.
            var command_dialog = new CommandDialog
            {
                Title = $"{EnglishName} Test",
                Content = panel,
                DataContext = panel.DataContext,
                MinimumSize = new Size(500, 600)
            };
            // The Result returned by ShowModal becomes the command's result. The dialog is
            // parented to Rhino's main window.
            return command_dialog.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
        }
    }
}
