/*
 * Command that builds a center mark in the document's current dimension style, centered at (3, 4,
 * 0) on the world XY plane, adds it to the document and redraws.
 */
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
    public class TestCentermark : Command
    {
        public override string EnglishName
        {
            get { return "TestCentermark"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Plane plane = Rhino.Geometry.Plane.WorldXY;
            Point3d center = new Point3d(3.0, 4.0, 0.0);
            // The style is read when the command runs, so changing the current style changes how
            // the mark looks; 2.0 is the size passed to Create.
            Centermark dim = Centermark.Create(doc.DimStyles.Current, plane, center, 2.0);
            doc.Objects.Add(dim);
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
