/*
 * Provides a contextual input that collects file paths through a standard open-file dialog. A
 * filter string is saved with the file. AutoAssignContextualData shows one dialog per value until
 * AtMost paths are collected or a dialog is dismissed, then assigns the absolute paths.
 * VolatileDataToJsonArray writes the paths as escaped JSON strings.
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
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;

namespace ContextualComponents
{
  [Guid("E83DD8B2-42AA-41E6-9254-882CDDEC0A2E")]
  public sealed class GetFilePathParameter : ContextualParameter<GH_String>
  {
    #region properties
    /// <summary>
    /// Uses the OpenFileDialog filter format, in which display text and pattern alternate,
    /// separated by '|'.
    /// </summary>
    private string FileFilter { get; set; } = "All Files|*.*";
    #endregion

    public GetFilePathParameter() : base("Get File Path", "Get File Path", "Contextual file path input.")
    {
    }

    protected override Bitmap Internal_Icon_24x24
    {
      get
      {
        var objectId = new Guid("06953BDA-1D37-4d58-9B38-4B3C74E54C8F");
        var tmpl = Instances.ComponentServer.EmitObjectIcon(objectId);
        return ContextualiseIcon(tmpl);
      }
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      writer.SetString("FileFilter", FileFilter);
      return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // to preserve backwards compatible
      if (reader.ItemExists("FileFilter"))
      {
        FileFilter = reader.GetString("FileFilter");
      }
      return base.Read(reader);
    }

    /// <summary>
    /// Strings are wrapped directly, and any other object is wrapped through its ToString text.
    /// </summary>
    protected override GH_String ToT(object value)
    {
      if (value is string sv) return new GH_String(sv);
      return new GH_String(value.ToString());
    }

    protected override object FromT(GH_String value)
    {
      return value.Value;
    }

    public override bool AutoAssignContextualData(GH_ParameterContext context)
    {
      var doc = OnPingDocument();
      if (doc is null)
        return false;

      var title = "Select one existing file.";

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
      // Each pass opens a fresh dialog for a single file, so AtMost 3 can mean up to three
      // dialogs.
      while(input.Count < this.AtMost)
      {
        var open = new OpenFileDialog();
        open.Multiselect = false;
        open.Title = title;
        open.Filter = FileFilter;
        // With the existence check off, a typed name of a file that does not exist is also
        // accepted.
        open.CheckFileExists = false;
        var rc = open.ShowDialog(Instances.DocumentEditor);
        if (rc == DialogResult.OK)
        {
          // Normalises the chosen name to an absolute path before storing it.
          input.Add(Path.GetFullPath(open.FileName));
          // Only intermediate picks trigger an immediate re-solve; the last pick is assigned after
          // the loop.
          if (input.Count < this.AtMost && Immediate)
          {
            AssignContextualData(input);
            doc.NewSolution(false);
          }
        }
        else
        {
          // Cancelling a dialog keeps the earlier picks, unlike Escape in the command-line
          // prompts, which returns false.
          break;
        }
      }

      // Returns false and leaves the existing data untouched when no file was chosen.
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
        if (goo.CastTo(out string v))
        {
          values.Add(v);
        }
      }

      var written = false;
      foreach (var v in values)
      {
        if (written)
          sb.AppendLine(",");
        // JsonConvert.ToString adds the quotes and escapes backslashes, so C:\a is written as
        // "C:\\a".
        sb.Append(w + "  " + Newtonsoft.Json.JsonConvert.ToString(v));
        written = true;
      }

      sb.AppendLine();
      sb.AppendLine(w + "]");
      return sb.ToString();
    }
  }
}
