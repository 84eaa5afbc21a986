/*
 * Adds a line from (1,1,0) to (110,120,0) and an aligned linear dimension that measures it. The
 * dimension plane is built by hand, with its origin at the start point and its X axis along
 * (110,120). The three points are turned into 2D plane parameters before the dimension is created.
 * Both outcomes return Success, and only a successful add redraws the views.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.TestCommand)]
  public class DimTestAcCommand : Command
  {
    public override string EnglishName => "TestRndAc";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        Point3d p0 = new Point3d(1.0, 1.0, 0.0);
        Point3d p1 = new Point3d(110.0, 120.0, 0.0);
        var line = new Line(p0, p1);

        doc.Objects.AddLine(line);

        Point3d between = new Point3d((p1.X + p0.X) / 2, (p1.Y + p0.Y) / 2, 0.0);

        // default(Plane) starts with zeroed fields, and every axis is assigned below.
        Plane plane = default(Plane);
        plane.Origin = p0;

        Vector3d vec = new Vector3d(110.0, 120.0, 0.0);
        // The cross product of Z with vec gives (-120, 110, 0) before unitizing. This is perpendicular to
        // vec and lies in the XY plane, so the axes stay orthogonal.
        Vector3d x = Vector3d.CrossProduct(Vector3d.ZAxis, vec);
        vec.Unitize();
        x.Unitize();

        plane.XAxis = vec;
        plane.YAxis = x;
        plane.ZAxis = Vector3d.ZAxis;

        double s, t;
        // The X axis follows (110,120), while p1 - p0 is (109,119). So p0 maps to (0,0), p1 to
        // about (161.37, 0.06), and the midpoint to about (80.69, 0.03).
        plane.ClosestParameter(p0, out s, out t);
        Point2d p0_2d = new Point2d(s, t);
        plane.ClosestParameter(p1, out s, out t);
        Point2d p1_2d = new Point2d(s, t);
        plane.ClosestParameter(between, out s, out t);
        Point2d between_2d = new Point2d(s, t);

        var dim = new LinearDimension(plane, p0_2d, p1_2d, between_2d);
        dim.Aligned = true;

        if (doc.Objects.AddLinearDimension(dim) != System.Guid.Empty)
        {
            doc.Views.Redraw();
            return Result.Success;
        }
        return Result.Success;
    }
  }
}
