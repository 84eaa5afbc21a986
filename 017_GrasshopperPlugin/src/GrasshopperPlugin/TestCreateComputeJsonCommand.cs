/*
 * Hidden command that opens a Grasshopper definition and writes a .json file beside it, listing
 * its contextual input parameters and embedding the definition file as base64. DocumentContextuals
 * collects the enabled objects that implement IGH_ContextualParameter and orders them by canvas
 * pivot Y. WriteComponentJson then emits each object's nickname, instance id and serialized data.
 * The JSON is built by string concatenation, with a comma line inserted before every entry after
 * the first.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Commands;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace GrasshopperPlugin
{
  [CommandStyle(Style.Hidden)]
  public class TestCreateComputeJsonCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      get { return "TestCreateComputeJson"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      GH_DocumentIO docIO = new GH_DocumentIO();
      if (!docIO.Open())
        return Result.Cancel;

      using (GH_Document document = docIO.Document)
      {
        if (document == null) return Result.Failure;
        List<IGH_ContextualParameter> contextParams = DocumentContextuals(document);
        if (contextParams.Count< 1)
        {
          RhinoApp.WriteLine("No context input components found in this definition");
          return Result.Failure;
        }

        var json = new StringBuilder();
        json.AppendLine("{");
        json.AppendLine("  \"input\": [");
        bool written = false;
        foreach (var p in contextParams)
        {
          if (written)
            json.AppendLine(",");
          WriteComponentJson(p as IGH_DocumentObject, json);
          written = true;
        }

        json.AppendLine();
        json.AppendLine("  ],");
        // Embeds the bytes read from document.FilePath on disk, so unsaved edits in the open
        // document are not included.
        var definitionStr = Convert.ToBase64String(System.IO.File.ReadAllBytes(document.FilePath));
        json.AppendLine("  \"definition\": \"" + definitionStr + "\"");
        json.AppendLine("}");

        var filePath = document.FilePath;
        // Replaces everything from the last dot on, e.g. C:\defs\box.gh becomes C:\defs\box.json,
        // overwriting any existing file.
        var index = filePath.LastIndexOf('.');
        var jsonPath = (filePath.Substring(0, index) + ".json");
        System.IO.File.WriteAllText(jsonPath, json.ToString());
        RhinoApp.WriteLine("json written to " + jsonPath);

        return Result.Success;
      }
    }

    static List<IGH_ContextualParameter> DocumentContextuals(GH_Document doc)
    {
      doc.EnabledObjects();
      var contextParams = new List<IGH_ContextualParameter>();
      foreach (var obj in doc.EnabledObjects())
      {
        if (obj is IGH_ContextualParameter p)
          contextParams.Add(p);
      }

      // sort them top to bottom
      contextParams.Sort((a, b) =>
      {
        IGH_DocumentObject docObjA = (IGH_DocumentObject)a;
        IGH_DocumentObject docObjB = (IGH_DocumentObject)b;
        var pivotA = docObjA.Attributes.Pivot;
        return pivotA.Y.CompareTo(docObjB.Attributes.Pivot.Y);
      });

      return contextParams;
    }

    static void WriteComponentJson(IGH_DocumentObject docObject, StringBuilder json)
    {
      json.AppendLine("    {");
      json.AppendLine("      \"nickname\": \"" + docObject.NickName + "\",");
      json.AppendLine("      \"instanceGuid\": \"" + docObject.InstanceGuid + "\",");

      json.Append("      \"data\": ");
      var type = docObject.GetType();
      // Found by reflection on the runtime type, so parameter types without this public method get
      // no data written.
      var volatileDataMethod = type.GetMethod("VolatileDataToJsonArray");
      if (docObject is IGH_Param param && volatileDataMethod != null)
      {
        // Collects the parameter's data first, so the reflective call below serializes current
        // values.
        param.CollectData();
        var data = volatileDataMethod.Invoke(docObject, new object[]
        {
          6
        }) as string;
        json.Append(data);
      }

      json.Append("    }");
    }
  }
}
