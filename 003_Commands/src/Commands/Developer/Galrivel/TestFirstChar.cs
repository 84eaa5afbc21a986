/*
 * Hidden test command that reports the formatting of the first character in a picked annotation's
 * rich text. The dimension style's font supplies the starting bold, italic, underline and face
 * name values, which FirstCharProperties can overwrite through its ref arguments. All four values
 * are printed to the command line whatever the call returns, but the command reports success only
 * when it returns true.
 */
using System;

using Rhino;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;

namespace Commands.Commands.Developer.Galrivel
{
  [CommandStyle(Style.Hidden)]
  public class TestFirstChar : Command
  {
    public override string EnglishName => "TestFirstChar";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Result ret_val = Result.Failure;
      GetObject go = new GetObject();
      go.SetCommandPrompt("Pick annotation");
      GetResult res = go.Get();
      if (res != GetResult.Object) return ret_val;
      ObjRef objref = go.Object(0);
      AnnotationObjectBase annotation = objref.Object() as AnnotationObjectBase;
      if (annotation == null) return ret_val;
      var txt = annotation.Geometry as AnnotationBase;
      string str = txt.RichText;

      bool bold = false;
      bool italic = false;
      bool underlined = false;
      string facename = string.Empty;

      var ds = txt.DimensionStyle;
      bold = ds.Font.Bold;
      italic = ds.Font.Italic;
      underlined = ds.Font.Underlined;
      facename = ds.Font.LogfontName;

      if (AnnotationBase.FirstCharProperties(str, ref bold, ref italic, ref underlined, ref facename))
        ret_val = Result.Success;

      RhinoApp.WriteLine("Bold: " + (bold ? "yes" : "no"));
      RhinoApp.WriteLine("Italic: " + (italic ? "yes" : "no"));
      RhinoApp.WriteLine("Underline: " + (underlined ? "yes" : "no"));
      RhinoApp.WriteLine("Facename: " + facename);

      doc.Views.Redraw();
      return ret_val;
    }
  }
}
