/*
 * Collects one string per attribute field of a block definition, either through command-line
 * prompts or through a modal dialog whose content is this scrollable panel. Fields that share a
 * key are asked only once. On the prompt path, later duplicates reuse the first answer. On the
 * dialog path, only the first field of each key gets a row, and after the dialog closes that row's
 * view model is copied into every other index with the key. Values holds one view model per field
 * in field order, so the returned list lines up one-to-one with the fields.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Runtime;
using static Rhino.Runtime.TextFields;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Eto.Drawing;

namespace Commands.Commands.Insert
{
    class BlockAttributesPanel : Scrollable
    {
        /// <summary>
        /// ShowCommandDialog assigns a new dialog here before showing it.
        /// </summary>
        static CommandDialog g_dialog = new CommandDialog();

        public static Result GetAttributeValues(bool useDialog, InstanceDefinition instanceDefinition, out List<string> values)
        {
            if (useDialog == false)
                return ScrtipGetAttributeValues(instanceDefinition, out values);
            return ShowCommandDialog(instanceDefinition, out values);
        }

        /// <summary>
        /// Backs one text box through a two-way binding. Its Value becomes the returned string for
        /// that field and starts at the field's default value.
        /// </summary>
        public class ValueViewModel : ViewModel
        {
            string _value;

            public ValueViewModel(InstanceAttributeField field)
            {
                _value = field.DefaultValue;
            }

            public string Value
            {
                get => _value;
                set => SetProperty(value, ref _value);
            }
        }

        public static Result ScrtipGetAttributeValues(InstanceDefinition instanceDefinition, out List<string> values)
        {
            values = new List<string>();
            var fields = TextFields.GetInstanceAttributeFields(instanceDefinition);
            // Maps each key already answered to its answer. For example, keys A, B, A prompt twice
            // and still return three values.
            var d = new Dictionary<string, string>();
            foreach (var field in fields)
            {
                if (d.TryGetValue(field.Key, out var existingValue))
                {
                    values.Add(existingValue ?? string.Empty);
                    continue;
                }

                var value = field.DefaultValue;
                // With acceptNothing true, pressing Enter returns Nothing and keeps the preloaded
                // default, which is accepted below like Success.
                var rc = RhinoGet.GetString(FieldPrompt(field), true, ref value);

                if (rc == Result.Success || rc == Result.Nothing)
                {
                    values.Add(value ?? string.Empty);
                    d[field.Key] = value;
                }
                else
                {
                    // Any other result, such as Cancel, stops prompting and returns values holding
                    // only the answers given so far.
                    return rc;
                }
            }
            return Result.Success;
        }

        public static Result ShowCommandDialog(InstanceDefinition instanceDefinition, out List<string> values)
        {
            values = new List<string>();
            var fields = TextFields.GetInstanceAttributeFields(instanceDefinition);
            // A null or empty field list returns Nothing with an empty values list and shows no
            // dialog.
            if ((fields?.Length ?? 0) < 1)
                return Result.Nothing;
            var panel = new BlockAttributesPanel(fields);
            g_dialog = new CommandDialog
            {
                Resizable = true,
                Title = Localization.LocalizeString("Block Attributes", 1552),
                Content = panel 
            };
            // Any result other than Success, such as a cancelled dialog, is returned with values
            // left empty.
            var rc = g_dialog.ShowModal(RhinoEtoApp.MainWindow);
            if (rc != Result.Success)
                return rc;
            
            foreach (var key in panel.Keys)
            {
                // For a key at indices [1, 4], slot 4 receives the same view model object as slot
                // 1, so both return the text typed into the one visible row. Slot 1 is also
                // assigned to itself.
                if(key.Value.Count > 1)
                {
                    foreach (var index in key.Value)
                    {
                        panel.Values[index] = panel.Values[key.Value[0]];
                    }
                }
            }
            
            foreach (var v in panel.Values)
            {
                values.Add(v.Value);
            }
            return Result.Success;
        }

        /// <summary>
        /// One view model per field in field order, including fields whose key repeats.
        /// </summary>
        public List<ValueViewModel> Values { get; } = new List<ValueViewModel>();

        /// <summary>
        /// Maps each field key to the indices in Values that carry it. The first index is the one
        /// shown as a row.
        /// </summary>
        public Dictionary<string, List<int>> Keys { get; } = new Dictionary<string, List<int>>();

        public BlockAttributesPanel(IEnumerable<InstanceAttributeField> fields)
        {
            Border = BorderType.None;
            var layout = new RhinoDialogTableLayout(false);
            foreach (var field in fields)
            {
                // FromField returns null for a repeated key, so that field gets no row.
                var formRow = FromField(field);
                if (formRow != null)
                {
                    layout.Rows.Add(formRow);
                }
            }
            // add filler row, so everything aligns to the top
            layout.Rows.Add(null);

            Content = layout;
        }


        private void FieldButtonClick(int index)
        {
            // An out-of-range index is ignored.
            if (index < 0 || index >= Values.Count)
                return;

            // Only a Success result from the text field dialog writes the built format string into
            // this row's view model, which the binding then shows in the text box.
            var vm = new TextFieldViewModel(RhinoDoc.ActiveDoc, elementContext: false);
            var dlg = TextFieldPanel.CreateDialog(vm);
            var rc = dlg.ShowModal(RhinoEtoApp.MainWindow);
            if (rc != Result.Success)
                return;
            var v = Values[index];
            v.Value = vm.CalculateFinalFormatString();
        }

        private TableRow FromField(InstanceAttributeField field)
        {
            var textBox = new TextBox();
            textBox.TextBinding.BindDataContext<ValueViewModel>(m => m.Value, Eto.Forms.DualBindingMode.TwoWay);

            var vm = new ValueViewModel(field);
            Values.Add(vm);
            // This field's position in Values, captured by the button handler below.
            int index = Values.Count - 1;
            bool exists = Keys.TryGetValue(field.Key, out var indices);
            if (!exists)
            {
                Keys[field.Key] = indices = new List<int>();
            }
            indices.Add(index);
            // For a repeated key, the view model is still added so indices stay aligned with the
            // fields, but no row is built.
            if (exists)
            {
                return null;
            }
            textBox.DataContext = vm;

            // add a field picker button
            var fieldButton = new ImageButton
            {
                ToolTip = Localization.LocalizeString("Text fields", this, 1385),
                Image = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(Rhino.Resources.ResourceIds.TextFunctionPng)
            };
            // Setting the width equal to the height makes the button square.
            fieldButton.Width = fieldButton.Height;
            fieldButton.Click += (sender, e) => EtoExtensions.PushPickButton(this, (s, e2) => FieldButtonClick(index));

            return new TableRow(
                new TableCell(new Label { Text = FieldPrompt(field), VerticalAlignment = Eto.Forms.VerticalAlignment.Center }),
                new TableCell(textBox) { ScaleWidth = true },
                fieldButton);
        }

        static string FieldPrompt(InstanceAttributeField field)
        {
            // A null, empty or whitespace-only prompt falls back to the key.
            if (!string.IsNullOrWhiteSpace(field.Prompt))
                return field.Prompt;
            return field.Key;
        }
    }
}
