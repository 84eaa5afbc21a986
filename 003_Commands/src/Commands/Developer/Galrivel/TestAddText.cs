/*
 * Command that, when run, adds one text object reading a fixed sentence at height 0.4 in Arial on
 * the world XY plane, then redraws the views and reports success.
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
    public class TestAddText : Command
    {
        public override string EnglishName
        {
            get { return "TestAddText"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The two false flags ask for text that is neither bold nor italic.
            Guid id = doc.Objects.AddText("Add some text, height 0.4", Plane.WorldXY, 0.4, "Arial", false, false);

            doc.Views.Redraw();

            return Result.Success;
        }

    }
}
