/*
 * Command that adds one radius dimension in the current style for a circle centered at (2, 2) and
 * passing through (4, 4), choosing the knot point from the style's leader content angle setting.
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
    public class TestDimRadial : Command
    {
        public override string EnglishName
        {
            get { return "TestDimRadial"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            DimensionStyle ds = doc.DimStyles.Current;
            Plane plane = Rhino.Geometry.Plane.WorldXY;
            Point3d center = new Point3d(2.0, 2.0, 0.0);
            Point3d p0 = new Point3d(4.0, 4.0, 0.0);
            Point3d knot = new Point3d(8.0, 6.0, 0.0);
            // With aligned leader content, knot moves from (8, 6) to (8, 8), which lies on the
            // line from the center through (4, 4); otherwise it stays at (8, 6).
            if (ds.LeaderContentAngleType == DimensionStyle.LeaderContentAngleStyle.Aligned)
                knot.Y = 8.0;

            Guid id;
            // AnnotationType.Radius measures from center to p0, about 2.83 for these points, that
            // is sqrt(2² + 2²).
            RadialDimension dim = RadialDimension.Create(ds, AnnotationType.Radius, plane, center, p0, knot);
            string text = dim.GetDistanceDisplayText(doc.ModelUnitSystem, ds);
            id = doc.Objects.Add(dim);

            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
