/*
 * Provides a contextual integer input that prompts on the Rhino command line. The prompt is
 * bounded by saved Minimum and Maximum limits and offers saved presets as clickable options.
 * Presets are edited in the value list editor and saved as indexed chunks.
 * AutoAssignContextualData loops over GetInteger prompts with an Undo option that can step back
 * inside the current prompt or to an earlier solve step, and assigns the collected list when the
 * prompt ends.
 */
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ContextualComponents
{
  [Guid("B228887E-0852-4D9F-BD46-2591646E0D7C")]
  public sealed class GetIntegerParameter : ContextualParameter<GH_Integer>
  {
    #region properties

    /// <summary>
    /// The defaults span the whole int range. The prompt takes the smaller and larger of the pair,
    /// so swapped limits still form a valid range.
    /// </summary>
    private int Minimum { get; set; } = int.MinValue;
    private int Maximum { get; set; } = int.MaxValue;
    /// <summary>
    /// Only the preset names are used when prompting; the expressions are only stored and restored.
    /// </summary>
    private List<GH_ValueListItem> Presets { get; set; } = new List<GH_ValueListItem>();
    /// <summary>
    /// One entry per preset index, used as the command-line option name for that preset.
    /// </summary>
    private List<string> OptionPrefix { get; set; } = new List<string>();

    #endregion

    public GetIntegerParameter() : base("Get Integer", "Get Integer", "Contextual integer input.")
    {
      OptionPrefix = InitAlphabet();
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer) {
      writer.SetInt32("Minimum", Minimum);
      writer.SetInt32("Maximum", Maximum);
      writer.SetInt32("ListCount", Presets.Count);
      for (var i = 0; i < Presets.Count; i++) {
        var chunk = writer.CreateChunk("ListItem", i);
        chunk.SetString("Name", Presets[i].Name);
        chunk.SetString("Expression", Presets[i].Expression);
      }
      return base.Write(writer);
    }

    /// <summary>
    /// Minimum and Maximum are read unconditionally, while ListCount is optional. A missing preset
    /// chunk is logged as an error and skipped, so the presets after it still load.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader) {
      Minimum = reader.GetInt32("Minimum");
      Maximum = reader.GetInt32("Maximum");
      Presets.Clear();
      var count = 0;
      if (reader.TryGetInt32("ListCount", ref count)) {
        for (int i = 0; i < count; i++) {
          var chunk = reader.FindChunk("ListItem", i);
          if (chunk is null) {
            reader.AddMessage("Missing chunk for List Value: " + i.ToString(), GH_Message_Type.error);
            continue;
          }
          var name = chunk.GetString("Name");
          var expression = chunk.GetString("Expression");
          var preset = new GH_ValueListItem(name, expression);
          Presets.Add(preset);
        }
      }
      return base.Read(reader);
    }

    protected override void Menu_AppendContextualItems(ToolStripDropDown menu)
    {
      Menu_AppendItem(menu, "Minimum…", MinimumClickedHandler);
      Menu_AppendItem(menu, "Maximum…", MaximumClickedHandler);
      Menu_AppendItem(menu, "Presets…", PresetsClickedHandler);
    }

    private void MinimumClickedHandler(Object sender, EventArgs e)
    {
      var promptNum = "Specify the lower limit for acceptable numeric values.";
      if (PromptNumber("Minimum", promptNum, Minimum, out int n))
      {
        this.RecordUndoEvent("Minimum");
        Minimum = n;
      }
    }

    private void MaximumClickedHandler(Object sender, EventArgs e)
    {
      var promptNum = "Specify the upper limit for acceptable numeric values.";
      if (PromptNumber("Maximum", promptNum, Maximum, out int n))
      {
        this.RecordUndoEvent("Maximum");
        Maximum = n;
      }
    }

    /// <summary>
    /// Replaces the presets only when the dialog is confirmed and the editor reports a change, and
    /// records undo first. The document may be null, in which case no undo event is recorded.
    /// </summary>
    private void PresetsClickedHandler(object sender, EventArgs e) {
      var editor = new GH_ValueListEditor();
      editor.AssignValues(Presets);
      editor.CenterFormOnCursor(true);
      if (editor.ShowDialog() == DialogResult.OK && editor.Changed) {
        var doc = OnPingDocument();
        doc?.UndoUtil.RecordGenericObjectEvent("Value List Change", this);
        Presets.Clear();
        Presets.AddRange(editor.RetrieveValues());
      }
    }

    protected override Bitmap Internal_Icon_24x24
    {
      get
      {
        var objectId = new Guid("2E3AB970-8545-46bb-836C-1C11E5610BCE"); // integer param
        var tmpl = Instances.ComponentServer.EmitObjectIcon(objectId);
        return ContextualiseIcon(tmpl);
      }
    }

    protected override GH_Integer ToT(object value)
    {
      // Accepts an int or a JSON token cast to int, and returns null for any other type.
      if (value is int iv) return new GH_Integer(iv);
      if (value is Newtonsoft.Json.Linq.JToken jtok) return new GH_Integer((int)jtok);
      return null;
    }

    protected override object FromT(GH_Integer value)
    {
      return value.Value;
    }

    public override bool AutoAssignContextualData(GH_ParameterContext context)
    {
      var doc = OnPingDocument();
      if (doc is null)
        return false;

      // hasDefault keeps the prompt from offering 0 as a default when no existing value was found.
      var hasDefault = false;
      var defVal = 0;
      if (AtMost == 1)
      {
        foreach (var goo in VolatileData.AllData(true))
        {
          if (!goo.CastTo(out int x)) break;
          defVal = x;
          hasDefault = true;
          break;
        }
      }

      var input = new List<int>();
      while(true)
      {
        using(var gi = new GetInteger())
        {
          gi.AcceptNothing(true);
          if (hasDefault)
            gi.SetDefaultInteger(defVal);

          gi.SetCommandPrompt(string.Format(ImpliedPrompt, input.Count));
          // Passing false keeps the limit values themselves acceptable. Minimum 10 with Maximum 0
          // gives the range 0 to 10.
          gi.SetLowerLimit(Math.Min(Minimum, Maximum), false);
          gi.SetUpperLimit(Math.Max(Minimum, Maximum), false);


          // Records, in the order options are added, the preset index behind each option, so a
          // preset that is skipped leaves no gap in the option numbering.
          var custom_options = new List<int>();
          if (Presets.Count > 0) {
            for(int i = 0; i < Presets.Count; i++) {
              var localName = Presets[i].Name;
              // A preset whose name parses as an integer gets an option named by the prefix at its
              // index and showing the number. A non-numeric name gets no option.
              if (localName.Length > 0) {
                if (int.TryParse(localName, out int integer)) {
                  if(OptionPrefix.Count > 0) {
                    var opVal = gi.AddOption(OptionPrefix[i], integer.ToString(), false);
                    custom_options.Add(i);
                  }
                }
              } else {
                // A preset with an empty name still gets an option, named by converting that name
                // to a command option name.
                localName = RhinoGet.StringToCommandOptionName(Presets[i].Name);
                var opVal = gi.AddOption(localName);
                custom_options.Add(i);
              }
            }
          }
          // int.MaxValue means no Undo option, so the comparison below cannot match. Undo is
          // offered once there is something to step back from: a value from this prompt or an
          // earlier solve step.
          int UNDOVALUE = int.MaxValue;
          if (context.SolveIndex > 0 || input.Count > 0)
          {
            UNDOVALUE = gi.AddOption("Undo");
          }

          var rc = gi.Get();
          if (rc == GetResult.Nothing)
          {
            break;
          }

          if (rc == GetResult.Cancel)
            return false;

          if (rc == GetResult.Number || rc == GetResult.Option)
          {
            if (UNDOVALUE == gi.OptionIndex())
            {
              // Drops the last value, re-solves silently and redraws, then keeps prompting.
              if (input.Count > 0)
              {
                input.RemoveAt(input.Count - 1);
                AssignContextualData(input);
                doc.NewSolution(false, GH_SolutionMode.Silent);
                context.RhinoDoc.Views.Redraw();
              }
              else if (context.SolveIndex > 0)
              {
                input.Clear();
                if (hasDefault)
                {
                  input.Add(defVal);
                }
                AssignContextualData(input);
                doc.NewSolution(false, GH_SolutionMode.Silent);
                context.RhinoDoc.Views.Redraw();
                context.SolveIndex--;
                return true;
              }
            }
            else
            {
              var option = gi.Option();
              if(option is object) {
                // With presets "5", "x" and "7", options are added for indices 0 and 2, so
                // custom_options is [0, 2], and option Index 2 picks Presets[2], which adds 7.
                var custom_value = 0;
                // Option indices are 1-based, hence the -1; custom_options maps each option to its preset.
                if(int.TryParse(Presets[custom_options[option.Index-1]].Name, out custom_value))
                {
                  if (custom_value != UNDOVALUE)
                    input.Add(custom_value);
                } else {
                  this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unable to cast string to integer.");
                }
              }
              else
              {
                // No option was picked, so the typed number, already bounded by the limits, is
                // stored.
                input.Add(gi.Number());
              }
            }
            // An Undo that removes a value also reaches this check and the immediate re-solve
            // below.
            if (input.Count >= AtMost)
              break;

            if (Immediate)
            {
              AssignContextualData(input);
              doc.NewSolution(false);
            }
          }
        }
      }

      if (input.Count == 0)
        return false;

      AssignContextualData(input);
      return true;
    }

    /// <summary>
    /// Numbers are written without quotes: values 3 and 4 with padding 0 become "[", "  3,", "  4",
    /// "]".
    /// </summary>
    public override string VolatileDataToJsonArray(int padding)
    {
      var w = "".PadRight(padding);
      var sb = new StringBuilder();
      sb.AppendLine("[");

      var values = new List<int>();
      foreach(var goo in VolatileData.AllData(true))
      {
        if(goo.CastTo(out int v))
        {
          values.Add(v);
        }
      }

      var written = false;
      foreach(var v in values)
      {
        if (written)
          sb.AppendLine(",");
        sb.Append(w + string.Format("  {0}", v));
        written = true;
      }
      
      sb.AppendLine();
      sb.AppendLine(w + "]");
      return sb.ToString();
    }
  }
}
