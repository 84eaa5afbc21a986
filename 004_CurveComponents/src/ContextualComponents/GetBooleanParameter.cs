/*
 * Provides a contextual boolean input whose values are picked on the Rhino command line from two
 * named options. The option labels can be edited from the context menu and are saved with the
 * file. AutoAssignContextualData repeats a GetOption prompt, collecting bools until Enter, the
 * AtMost limit or Escape, then passes the list to AssignContextualData. ToT and FromT convert
 * between raw values and GH_Boolean, and VolatileDataToJsonArray prints the current values.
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
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ContextualComponents
{
  [Guid("51EF601D-F86E-4EE4-BCF2-3D459D3E95E9")]
  public sealed class GetBooleanParameter : ContextualParameter<GH_Boolean>
  {
    #region properties
    /// <summary>
    /// Changes only the label shown on the command line; picking this option still yields true.
    /// </summary>
    private string TrueValue { get; set; } = "True";
    private string FalseValue { get; set; } = "False";
    #endregion

    public GetBooleanParameter() : base("Get Boolean", "Get Boolean", "Contextual boolean input.")
    {
    }

    protected override Bitmap Internal_Icon_24x24
    {
      get
      {
        var objectId = new Guid("CB95DB89-6165-43b6-9C41-5702BC5BF137"); // boolean param
        var tmpl = Instances.ComponentServer.EmitObjectIcon(objectId);
        return ContextualiseIcon(tmpl);
      }
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer) {
      writer.SetString("TrueValue", TrueValue);
      writer.SetString("FalseValue", FalseValue);
      return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader) {
      // Each key is read only when present, so older files keep the default labels.
      if (reader.ItemExists("TrueValue")) TrueValue = reader.GetString("TrueValue");
      if (reader.ItemExists("FalseValue")) FalseValue = reader.GetString("FalseValue");
      return base.Read(reader);
    }

    protected override void Menu_AppendContextualItems(ToolStripDropDown menu)
    {
      Menu_AppendItem(menu, "True Value…", TrueClickedHandler);
      Menu_AppendItem(menu, "False Value…", FalseClickedHandler);
    }

    private void TrueClickedHandler(Object sender, EventArgs e)
    {
      // The edit box always starts with "True", not the current label. The undo event is recorded
      // before the assignment, so undo restores the previous label.
      if (Dialogs.ShowEditBox("True Value", "Specify the value to use for the 'true' state.", "True", false, out string n))
      {
        this.RecordUndoEvent("True Value Changed");
        TrueValue = n;
      }
    }

    private void FalseClickedHandler(Object sender, EventArgs e)
    {
      // Same flow as the true label; nothing changes unless the dialog is confirmed.
      if (Dialogs.ShowEditBox("False Value", "Specify the value to use for the 'false' state.", "False", false, out string n))
      {
        this.RecordUndoEvent("False Value Changed");
        FalseValue = n;
      }
    }

    /// <summary>
    /// Accepts a bool or a JSON token cast to bool, and returns null for any other type. Newtonsoft
    /// throws when the token is not convertible to a boolean.
    /// </summary>
    protected override GH_Boolean ToT(object value)
    {
      if (value is bool bv) return new GH_Boolean(bv);
      if (value is Newtonsoft.Json.Linq.JToken jtok) return new GH_Boolean((bool)jtok);
      return null;
    }

    protected override object FromT(GH_Boolean value)
    {
      return value.Value;
    }

    /// <summary>
    /// Returns false when the parameter has no document, when Escape is pressed, or when Enter ends
    /// the prompt before any value is picked. Otherwise it assigns the collected list and returns
    /// true.
    /// </summary>
    public override bool AutoAssignContextualData(GH_ParameterContext context)
    {
      var doc = OnPingDocument();
      if (doc is null)
        return false;

      bool defVal = false;
      // With a single-value parameter, looks only at the first existing item; the loop exits after
      // that item whether or not it casts.
      if (AtMost == 1)
      {
        foreach (var goo in VolatileData.AllData(true))
        {
          if (!goo.CastTo(out bool x)) break;
          defVal = x;
          break;
        }
      }

      var input = new List<bool>();
      while(true)
      {
        using(var go = new GetOption())
        {
          bool result = false;
          bool x = true;
          // The implied prompt is formatted with the number of values already collected, so it
          // reads 0 on the first pass and 1 on the next.
          go.SetCommandPrompt(string.Format(ImpliedPrompt, input.Count));
          go.AcceptNothing(x);

          // AddOption returns the option's index, which is compared below to tell which label was
          // picked.
          var truOption = go.AddOption(this.TrueValue);

          var falOption = go.AddOption(this.FalseValue);

          go.Get();
          Result rc = go.CommandResult();
          // Enter keeps the values collected so far. Escape, on the next check, discards them all
          // by returning false.
          if (rc == Result.Nothing)
            break;
          if (rc == Result.Cancel)
            return false;
          if (rc == Result.Success && go.Result() == GetResult.Option)
          {
            var option = go.Option();
            if (option is object) {
              if (option.Index == truOption) {
                result = true;
              }else if (option.Index == falOption) {
                result = false;
              }
              input.Add(result);
              // At the limit the loop exits, and the final assignment happens after the loop.
              if (input.Count >= AtMost)
                break;

              // Immediate mode pushes the partial list and re-solves, so the preview updates
              // between picks.
              if (Immediate)
              {
                AssignContextualData(input);
                doc.NewSolution(false);
              }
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
    /// Writes each value as quoted text through string.Format. With padding 2 and values true,
    /// false, the output is "[", then four spaces and "True" followed by a comma, then four spaces
    /// and "False", then two spaces and "]".
    /// </summary>
    public override string VolatileDataToJsonArray(int padding)
    {
      var w = "".PadRight(padding);
      var sb = new StringBuilder();
      sb.AppendLine("[");

      var values = new List<bool>();
      // Items that do not cast to bool are skipped rather than written.
      foreach(var goo in VolatileData.AllData(true))
      {
        if(goo.CastTo(out bool v))
        {
          values.Add(v);
        }
      }

      var written = false;
      foreach(var v in values)
      {
        if (written)
          sb.AppendLine(",");
        sb.Append(w + string.Format("  \"{0}\"", v));
        written = true;
      }
      
      sb.AppendLine();
      sb.AppendLine(w + "]");
      return sb.ToString();
    }
  }
}
