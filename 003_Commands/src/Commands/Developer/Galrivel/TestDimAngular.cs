/*
 * Command that adds one angular dimension in the current style on the world XY plane, built from a
 * fixed center and four fixed points, and formats its angle text before adding it.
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
    public class TestDimAngular : Command
    {
        public override string EnglishName
        {
            get { return "TestDimAngular"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            DimensionStyle ds = doc.DimStyles.Current;
            Plane plane = Rhino.Geometry.Plane.WorldXY;
            Point3d center = new Point3d(4.0, 4.0, 0.0);

            Point3d p1 = new Point3d(1.0, 2.0, 0.0);
            Point3d p2 = new Point3d(5.0, 5.0, 0.0);
            Point3d p3 = new Point3d(1.0, 3.0, 0.0);
            Point3d p4 = new Point3d(6.0, 7.0, 0.0);

            // These assignments overwrite every value set above, so the dimension is built from
            // center (3, 1) and points (2, 2), (6, 1), (8, 8), (7, 3), all with Z 0; the unary
            // plus changes nothing.
            center.X = +3.0;
            center.Y = +1.0;
            p1.X = +2.0;
            p1.Y = +2.0;
            p2.X = +6.0;
            p2.Y = +1.0;
            p3.X = +8.0;
            p3.Y = +8.0;
            p4.X = +7.0;
            p4.Y = +3.0;
            
            // Create takes the style by its Id here, while the other dimension commands pass the
            // style object itself.
            AngularDimension dim = AngularDimension.Create (ds.Id, plane, center, p1, p2, p3, p4);
            string text = dim.GetAngleDisplayText(ds);
            Guid id = doc.Objects.Add(dim);
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
