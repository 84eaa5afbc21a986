/*
 * Command that asks the user to pick an annotation and, if it is a text object, prints its rich
 * text and its plain text between bars, so leading and trailing spaces stay visible.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.DocObjects;

namespace Commands.Commands.Developer.Galrivel
{
    [CommandStyle(Style.ScriptRunner)]
    public class TestPlainText : Command
    {
        public override string EnglishName
        {
            get { return "TestPlainText"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The annotation filter also accepts dimensions and leaders; those fail the TextObject
            // cast below and print nothing.
            var go = new GetObject {GeometryFilter = ObjectType.Annotation};

            go.SetCommandPrompt("Pick some text");
            go.Get();

            // If no object was picked, objref is null and the command still returns Success.
            ObjRef objref = go.Object(0);
            if (objref != null)
            {
                var textobj = objref.Object() as TextObject;
                if (textobj != null)
                {
                    TextEntity text = textobj.TextGeometry;

                    RhinoApp.WriteLine($"TextString: |{text.RichText}|");
                    RhinoApp.WriteLine($"PlainText:  |{text.PlainText}|");
                }
            }

            return Result.Success;
        }
    }
}
