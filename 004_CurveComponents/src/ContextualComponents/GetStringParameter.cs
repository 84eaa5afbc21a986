/*
 * Provides a contextual text input that prompts on the Rhino command line and offers saved presets
 * as options. Presets are edited in the value list editor and saved as indexed chunks.
 * AutoAssignContextualData collects typed strings or preset names until Enter, the AtMost limit or
 * Escape, then assigns the list. VolatileDataToJsonArray writes the current values as escaped JSON
 * strings.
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
  [Guid("FED87BDD-8327-49CD-949C-09D70F3C345C")]
  public sealed class GetStringParameter : ContextualParameter<GH_String>
  {
    #region properties
    /// <summary>
    /// Only the preset names are used as values; the expressions are saved and restored unchanged.
    /// </summary>
    private List<GH_ValueListItem> Presets { get; set; } = new List<GH_ValueListItem>();
    #endregion

    public GetStringParameter() : base("Get String", "Get String", "Contextual text input.")
    {
    }

    protected override Bitmap Internal_Icon_24x24
    {
      get
      {
        var objectId = new Guid("3EDE854E-C753-40eb-84CB-B48008F14FD4"); // string param
        var tmpl = Instances.ComponentServer.EmitObjectIcon(objectId);
        return ContextualiseIcon(tmpl);
      }
    }

    protected override GH_String ToT(object value)
    {
      if (value is string sv) return new GH_String(sv);
      return new GH_String(value.ToString());
    }

    protected override object FromT(GH_String value)
    {
      return value.Value;
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer) {
      writer.SetInt32("ListCount", Presets.Count);
      for (var i = 0; i < Presets.Count; i++) {
        var chunk = writer.CreateChunk("ListItem", i);
        chunk.SetString("Name", Presets[i].Name);
        chunk.SetString("Expression", Presets[i].Expression);
      }
      return base.Write(writer);
    }

    /// <summary>
    /// ListCount is optional, so a file without it loads with no presets. A missing chunk is logged
    /// as an error and skipped.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader) {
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
      Menu_AppendItem(menu, "Presets…", PresetsClickedHandler);
    }

    /// <summary>
    /// Undo is recorded before the list is replaced, and only when the dialog is confirmed and the
    /// editor reports a change.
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

    public override bool AutoAssignContextualData(GH_ParameterContext context)
    {
      var doc = OnPingDocument();
      if (doc is null)
        return false;

      // For a single-value parameter, the first existing item becomes the default. A blank or
      // whitespace-only value is not offered.
      string defVal = null;
      if (AtMost == 1)
      {
        foreach (var goo in VolatileData.AllData(true))
        {
          if (!goo.CastTo(out string x)) break;
          defVal = x;
          break;
        }
      }

      var input = new List<string>();
      while(true)
      {
        var gs = new GetString();
        gs.AcceptNothing(true);
        gs.SetCommandPrompt(string.Format(ImpliedPrompt, input.Count));
        if (!string.IsNullOrWhiteSpace(defVal))
        {
          gs.SetDefaultString(defVal);
        }

        // Options are added in preset order, so an option's 1-based Index minus one finds its
        // preset. With presets "Red" and "Green", option Index 2 adds "Green", the raw name rather
        // than the converted option name.
        if (Presets.Count > 0) {
          for(int i = 0; i < Presets.Count; i++) {
            var opvalue = gs.AddOption(RhinoGet.StringToCommandOptionName(Presets[i].Name));
          }
        }

        // GetLiteralString takes the whole typed line, spaces included, as one string.
        var rc = gs.GetLiteralString();
        if (rc == GetResult.Nothing)
        {
          break;
        }

        // Escape discards every value collected so far, while Enter keeps them.
        if (rc == GetResult.Cancel)
          return false;

        if(rc == GetResult.String || rc == GetResult.Option) {
          var option = gs.Option();
          if (option is object) {
            input.Add(Presets[option.Index-1].Name);
          } else {
            input.Add(gs.StringResult());
          }
          
          // At the limit the loop exits, and the final assignment happens after the loop.
          if (input.Count >= AtMost)
            break;

          if (Immediate)
          {
            AssignContextualData(input);
            doc.NewSolution(false);
          }
        }
      }

      // Returns false and leaves the existing data untouched when no string was entered.
      if (input.Count == 0)
        return false;

      AssignContextualData(input);
      return true;
    }

    public override string VolatileDataToJsonArray(int padding)
    {
      var w = "".PadRight(padding);
      var sb = new StringBuilder();
      sb.AppendLine("[");

      var values = new List<string>();
      foreach(var goo in VolatileData.AllData(true))
      {
        if(goo.CastTo(out string v))
        {
          values.Add(v);
        }
      }

      var written = false;
      foreach(var v in values)
      {
        if (written)
          sb.AppendLine(",");
        // Strings are written between quotes with JSON escaping.
        sb.Append(w + "  " + Newtonsoft.Json.JsonConvert.ToString(v));
        written = true;
      }
      
      sb.AppendLine();
      sb.AppendLine(w + "]");
      return sb.ToString();
    }
  }
}
