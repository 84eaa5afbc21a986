/*
 * Command that adds one ordinate dimension in the current style on the world XY plane, with its
 * base at the origin, the measured point at (4, 4) and the knot point at (1, 2).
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
    public class TestDimOrdinate : Command
    {
        public override string EnglishName
        {
            get { return "TestDimOrdinate"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            DimensionStyle ds = doc.DimStyles.Current;
            Plane plane = Rhino.Geometry.Plane.WorldXY;
            Point3d p0 = new Point3d(0.0, 0.0, 0.0);
            Point3d p1 = new Point3d(4.0, 4.0, 0.0);
            Point3d knot = new Point3d(1.0, 2.0, 0.0);
            // MeasuredDirection.Xaxis selects the X offset between p0 and p1, here 4 − 0 = 4; the
            // two 0.5 values are passed as the last two Create arguments.
            OrdinateDimension dim = OrdinateDimension.Create(ds, plane, OrdinateDimension.MeasuredDirection.Xaxis, p0, p1, knot, 0.5, 0.5);
            string text = dim.GetDistanceDisplayText(doc.ModelUnitSystem, ds);
            Guid id = doc.Objects.Add(dim);
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
