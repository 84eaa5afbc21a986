/*
 * Provides a Grasshopper parameter that asks for numbers on the Rhino command line. It holds
 * optional limits and a list of named presets, all editable from the right-click menu and saved by
 * Write and Read. AutoAssignContextualData repeats GetNumber prompts and adds values to a local
 * list until Enter, Cancel or the AtMost limit is reached. Presets with numeric names appear as
 * command-line options, and an Undo option removes the last value or steps the context's
 * SolveIndex back. ToT and FromT convert between raw values and GH_Number, and
 * VolatileDataToJsonArray writes the current data as a JSON number array.
 */
using System;
using System.Collections.Generic;

namespace ContextualComponents
{
    [System.Runtime.InteropServices.Guid("7B36B876-9451-46F5-8220-A200D969CC66")]
    public sealed class GetNumberParameter : ContextualParameter<Grasshopper.Kernel.Types.GH_Number>
    {
        /// <summary>
        /// The defaults span the whole double range, so the prompt imposes no practical limit until
        /// the user sets one.
        /// </summary>
        private double Minimum { get; set; } = double.MinValue;
        private double Maximum { get; set; } = double.MaxValue;
        /// <summary>
        /// A preset's Name is what gets parsed as its number; the Expression is only saved and
        /// restored.
        /// </summary>
        private List<Grasshopper.Kernel.Special.GH_ValueListItem> Presets { get; set; } = new List<Grasshopper.Kernel.Special.GH_ValueListItem>();
        /// <summary>
        /// Filled once in the constructor and indexed by preset position when option names are
        /// built for numeric presets.
        /// </summary>
        private List<string> OptionPrefix { get; set; }  = new List<string>();

        public GetNumberParameter()
          : base("Get Number", "Get Number", "Contextual numeric input.")
        {
            OptionPrefix = InitAlphabet();
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetDouble("Minimum", Minimum);
            writer.SetDouble("Maximum", Maximum);
            // Presets are stored as a ListCount value plus one indexed "ListItem" chunk per
            // preset, holding Name and Expression.
            writer.SetInt32("ListCount", Presets.Count);
            for (int i = 0; i < Presets.Count; i++)
            {
            	var chunk = writer.CreateChunk("ListItem", i);
                chunk.SetString("Name", Presets[i].Name);
                chunk.SetString("Expression", Presets[i].Expression);
            }
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            Minimum = reader.GetDouble("Minimum");
            Maximum = reader.GetDouble("Maximum");
            // The list is cleared first, so loaded presets replace any existing ones instead of
            // being appended.
            this.Presets.Clear();
            int count = 0;
            if (reader.TryGetInt32("ListCount", ref count))
            {
                for (int i = 0; i < count; i++)
                {
            		var chunk=reader.FindChunk("ListItem",i);
            		// A missing chunk is logged as an error and skipped, so the loaded list can be
            		// shorter than ListCount.
            		if (chunk == null)
                		reader.AddMessage("Missing chunk for List Value: " + i, GH_IO.Serialization.GH_Message_Type.error);
                    else
		                {
                        string name = chunk.GetString("Name");
                        string expression = chunk.GetString("Expression");
                        var item = new Grasshopper.Kernel.Special.GH_ValueListItem(name, expression);
                        this.Presets.Add(item);
		                }
                }
            }
            return base.Read(reader);
        }

        protected override void Menu_AppendContextualItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            var minimumItem = Menu_AppendItem(menu, "Minimum…", MinimumClickedHandler);
            var maximumItem = Menu_AppendItem(menu, "Maximum…", MaximumClickedHandler);

            Menu_AppendItem(menu, "Presets…", PresetsClickedHandler);
        }

        private void MinimumClickedHandler(object sender, System.EventArgs e)
        {
            // The limit changes, and an undo step is recorded, only when the prompt is accepted;
            // the solution is not expired.
            if (PromptNumber("Minimum", "Specify the lower limit for acceptable numeric values.", Minimum, out double value))
            {
                RecordUndoEvent("Minimum");
                Minimum = value;
                return;
            }
        }
        private void MaximumClickedHandler(object sender, System.EventArgs e)
        {
            if (PromptNumber("Maximum", "Specify the upper limit for acceptable numeric values.", Maximum, out double value))
            {
                RecordUndoEvent("Maximum");
                Maximum = value;
                return;
            }
        }

        private void PresetsClickedHandler(object sender, System.EventArgs e)
        {
            var form = new Grasshopper.GUI.GH_ValueListEditor();
            form.AssignValues(Presets);
            Grasshopper.GUI.GH_WindowsFormUtil.CenterFormOnCursor(form, true);
            System.Windows.Forms.DialogResult rc = Grasshopper.EtoExtensions.ShowDialog(form);

            // Presets are replaced only when the editor is closed with OK and reports a change;
            // the undo event is recorded before the list changes.
            if (rc == System.Windows.Forms.DialogResult.OK && form.Changed)
            {
                var doc = OnPingDocument();
                if (null != doc)
                    doc.UndoUtil.RecordGenericObjectEvent("Value List Change", this);
                Presets.Clear();
                Presets.AddRange(form.RetrieveValues());
            }
        }

        // Use the standard number parameter icon, marked as contextual.
        protected override System.Drawing.Bitmap Internal_Icon_24x24 { get { System.Guid numberParamGuid = new System.Guid("3E8CA6BE-FDA8-4aaf-B5C0-3C54C8BB7312"); System.Drawing.Bitmap numberParamIcon = Grasshopper.Instances.ComponentServer.EmitObjectIcon(numberParamGuid); return ContextualiseIcon(numberParamIcon); } }

        /// <summary>
        /// Cast input goo to number.
        /// </summary>
        protected override Grasshopper.Kernel.Types.GH_Number ToT(object value)
        {
          // Accepts double, float, int and JToken values; any other type yields null instead of a
          // number.
          if (value is double)
          {
            double v = (double)value;
            return new Grasshopper.Kernel.Types.GH_Number(v);
          }
          if (value is float)
          {
            float v = (float)value;
            return new Grasshopper.Kernel.Types.GH_Number((double)v);
          }
          if (value is int)
          {
            var v = (int)value;
            return new Grasshopper.Kernel.Types.GH_Number((double)v);
          }
          if (value is Newtonsoft.Json.Linq.JToken)
          {
            var v = value as Newtonsoft.Json.Linq.JToken;
            // The explicit JToken-to-double conversion reads the token's numeric value.
            return new Grasshopper.Kernel.Types.GH_Number((double)v);
          }

          return null;
        }
        /// <summary>
        /// Returns the raw double held by the goo.
        /// </summary>
        protected override object FromT(Grasshopper.Kernel.Types.GH_Number value) { return value.Value; }

        //Auto assign base class members using a GetNumber interaction.
        public override bool AutoAssignContextualData(Grasshopper.Kernel.GH_ParameterContext context)
        {
            var parent_doc = OnPingDocument();
            if (parent_doc == null)
                return false;

            // NaN marks "no default", because any real number could be a valid default.
            double defaultdoubleValue = double.NaN;
            if (AtMost == 1)
            {
                // If we have input data, extract the first value to store an Anchor value.
                foreach (var v in VolatileData.AllData(true))
                {
                    // Only the first data item is examined, since both paths break; e.g. data 5
                    // then 7 gives a default of 5, while a first item that cannot be cast leaves
                    // NaN.
                    if (v.CastTo(out double vd))
                    {
                        defaultdoubleValue = vd;
                        break;
                    }
                    break;
                }
            }

            // Values build up across prompt passes; each pass creates a new GetNumber.
            List<double> values = new List<double>();
            while (true)
            {
                using (var getNumber = new Rhino.Input.Custom.GetNumber())
                {
                    getNumber.AcceptNothing(true);
                    // The number of values entered so far is passed as argument {0} of
                    // ImpliedPrompt.
                    getNumber.SetCommandPrompt(string.Format(ImpliedPrompt, values.Count));

                    // Set the limits of the input numbers. This helps on some commands.
                    getNumber.SetLowerLimit(Math.Min(Minimum, Maximum), false);
                    // Math.Min and Math.Max normalise swapped limits: with Minimum 10 and Maximum
                    // 0 the range is still 0 to 10, and false makes each bound inclusive.
                    getNumber.SetUpperLimit(Math.Max(Minimum, Maximum), false);

                    // Maps each added option, by position, to the index of its preset in Presets.
                    List<int> CommandLineOptionIndex = new List<int>();
                    // Add Preset values to command line options.
                    if (Presets.Count > 0)
                    {
                      for (int i = 0; i < Presets.Count; i++)
                        {
                            string commandOptionName = Presets[i].Name;
                            // A non-empty name that does not parse as a number adds no option and
                            // no mapping entry.
                            if (commandOptionName.Length > 0)
                            {
                                // If the string parses to double, assign the same string a
                                // prefix character and add it as a command line option.
                                if (double.TryParse(commandOptionName, out double testnum))
                                {
                                    // Example: a preset named "2.5" at index 0 becomes an option
                                    // named OptionPrefix[0] with the value "2.5".
                                    if (OptionPrefix.Count > 0)
                                    {
                                        getNumber.AddOption(OptionPrefix[i], testnum.ToString(), false);
                                        // Add option for StringList index lookup.
                                        CommandLineOptionIndex.Add(i);
                                    }
                                }
                            }
                            else
                            {// Add command line options if the command line String is empty.
                                // Reached when the preset name is empty; the index is still
                                // recorded, so mapping positions stay aligned with the added
                                // options.
                                commandOptionName = Rhino.Input.RhinoGet.StringToCommandOptionName(Presets[i].Name);
                                int j = getNumber.AddOption(commandOptionName);
                                // Add option for StringList index lookup.
                                CommandLineOptionIndex.Add(i);
                            }
                        }
                    }
                    // Assign default double value if one is found.
                    if (!double.IsNaN(defaultdoubleValue))
                        getNumber.SetDefaultNumber(defaultdoubleValue);

                    // Undo is added after all preset options, and int.MaxValue remains when Undo
                    // is absent.
                    int option_index = int.MaxValue;
                    if (context.SolveIndex > 0 || values.Count > 0)
                    {
                        option_index = getNumber.AddOption("Undo");
                    }

                    var rc = getNumber.Get();

                    if (rc == Rhino.Input.GetResult.Nothing)
                        break;

                    // Cancel ends the loop the same way Enter does, so values entered before it
                    // are still assigned.
                    if (rc == Rhino.Input.GetResult.Cancel)
                        break;

                    if (rc == Rhino.Input.GetResult.Number || rc == Rhino.Input.GetResult.Option)
                    {
                        // Undo with values removes the last one and re-solves; with none and
                        // SolveIndex above zero, it steps back instead.
                        if (option_index == getNumber.OptionIndex())
                        {
                            if (values.Count > 0)
                            {
                                values.RemoveAt(values.Count - 1);
                                AssignContextualData(values);
                                parent_doc.NewSolution(false, Grasshopper.Kernel.GH_SolutionMode.CommandLine);
                                context.RhinoDoc.Views.Redraw();
                            }
                            else if (context.SolveIndex > 0)
                            {
                                // Stepping back restores the default taken from the existing data,
                                // if there was one, before decrementing SolveIndex and returning
                                // true.
                                values.Clear();
                                if (!double.IsNaN(defaultdoubleValue))
                                    values.Add(defaultdoubleValue);

                                AssignContextualData(values);
                                parent_doc.NewSolution(false, Grasshopper.Kernel.GH_SolutionMode.CommandLine);
                                context.RhinoDoc.Views.Redraw();
                                context.SolveIndex--;
                                return true;
                            }
                        }
                        else
                        {
                            // A non-null option means a preset was chosen; its Name is parsed
                            // again to get the value.
                            var cli_option = getNumber.Option();
                            // If this is a preset, add the preset number.
                            if (cli_option != null)
                            {
                                // Option indices count from 1, so index - 1 looks up the preset
                                // among those that added an option. This holds only while Undo
                                // comes last.
                                if (double.TryParse(Presets[CommandLineOptionIndex[cli_option.Index - 1]].Name, out double tmpPresetValue))
                                    values.Add(tmpPresetValue);
                                else
                                    AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Unable to cast string to number.");
                            }
                            else
                            {
                                // A typed number has no option attached and is added as entered.
                                values.Add(getNumber.Number());
                            }
                        }

                        // In Immediate mode each new value is assigned and solved at once.
                        if (Immediate)
                        {
                            AssignContextualData(values);
                            parent_doc.NewSolution(false);
                            context.RhinoDoc.Views.Redraw();
                        }
                    }

                    // Example: with AtMost = 1, the loop ends after the first accepted value.
                    if (values.Count >= AtMost)
                        break;
                }
            }

            // Ending with no values assigns nothing and returns false.
            if (values.Count == 0)
                return false;

            AssignContextualData(values);
            return true;

        }

        //This function uses the input data to build and return a JSON string representing the data.
        public override string VolatileDataToJsonArray(int padding)
        {
            string pad = "".PadRight(padding);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("[");
            List<double> vdt = new List<double>();
            // Items that cannot be cast to double are left out of the output.
            foreach (var v in VolatileData.AllData(true))
            {
                if (v.CastTo(out double vd))
                {
                    vdt.Add(vd);
                }
            }
            // The flag becomes true after the first item, so commas go before every item except
            // the first.
            bool written = false;
            // Example: values 1.5 and 2 with padding 2 produce "[", "    1.5,", "    2", "  ]" on
            // separate lines; with no values, an empty line sits between the brackets.
            foreach (double value in vdt)
            {
                if (written)
                {
                    sb.AppendLine(",");
                }
                // Values use invariant culture formatting, so the decimal separator is always a point.
                sb.Append(pad + "" + "  " + value.ToString(System.Globalization.CultureInfo.InvariantCulture));

                written = true;
            }

            sb.AppendLine();
            sb.AppendLine(pad + "]");
            return sb.ToString();
        }

    }
}
