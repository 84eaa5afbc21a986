/*
 * Command that adds one rotated linear dimension in the current style, measured between (1, 1) and
 * (5, 2) on the world XY plane, with the dimension line passing through (5, 4).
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
    public class TestDimLinear : Command
    {
        public override string EnglishName
        {
            get { return "TestDimLinear"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Rhino.DocObjects.DimensionStyle ds = doc.DimStyles.Current;
            Plane plane = Rhino.Geometry.Plane.WorldXY;
            Point3d p0 = new Point3d(1.0, 1.0, 0.0);
            Point3d p1 = new Point3d(5.0, 2.0, 0.0);
            Point3d dim_line_pt = new Point3d(5.0, 4.0, 0.0);
            // The horizontal direction is the world X axis and the rotation is 0, so the measured
            // distance is the X spacing of the points, 5 − 1 = 4 units.
            LinearDimension dim = LinearDimension.Create (AnnotationType.Rotated, ds, plane, plane.XAxis, p0, p1, dim_line_pt, 0.0);

            // The text is formatted for the document's model unit system, so the same 4 units can
            // read differently in another document.
            string text = dim.GetDistanceDisplayText(doc.ModelUnitSystem, ds);
            Guid id = doc.Objects.Add(dim);
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
