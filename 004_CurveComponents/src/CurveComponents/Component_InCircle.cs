/*
 * Builds the incircle of the triangle given by three corner points, and outputs the circle, its
 * plane and its radius. After checking the input, the center is found where the angle bisectors at
 * corners A and B meet. The radius is the distance from that center to the line through A and B.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;

namespace CurveComponents
{
  public class Component_InCircle : GH_Component
  {
    public Component_InCircle()
      : base("InCircle", "InCircle", "Create the incircle of a triangle.", "Curve", "Primitive")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Corner A", "A", "First corner of triangle", GH_ParamAccess.item);
      pManager.AddPointParameter("Corner B", "B", "Second corner of triangle", GH_ParamAccess.item);
      pManager.AddPointParameter("Corner C", "C", "Third corner of triangle", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCircleParameter("Circle", "C", "Resulting circle", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane", "P", "Circle plane", GH_ParamAccess.item);
      pManager.AddNumberParameter("Radius", "R", "Circle radius", GH_ParamAccess.item);
      pManager.HideParameter(1);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Point3d a = Point3d.Unset;
      Point3d b = Point3d.Unset;
      Point3d c = Point3d.Unset;

      if (!DA.GetData(0, ref a)) { return; }
      if (!DA.GetData(1, ref b)) { return; }
      if (!DA.GetData(2, ref c)) { return; }

      if (!a.IsValid) { return; }
      if (!b.IsValid) { return; }
      if (!c.IsValid) { return; }

      // triangle sides
      Vector3d v1 = b - a;
      Vector3d v2 = c - b;
      Vector3d v3 = a - c;
      //Check for degeneracy
      if (v1.IsTiny(1e-10) || v2.IsTiny(1e-10) || v3.IsTiny(1e-10))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Triangle is degenerate, solution is not possible");
        return;
      }
      // IsParallelTo returns nonzero for parallel or opposite directions, so this catches three
      // distinct but colinear corners.
      if (v1.IsParallelTo(v2) != 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Triangle is degenerate, solution is not possible");
        return;
      }

      // The sides must be unit length so that adding two of them gives the angle bisector rather
      // than a direction skewed toward the longer side.
      v1.Unitize();
      v2.Unitize();
      v3.Unitize();

      // At A, -v3 points toward C and v1 points toward B, so their sum bisects angle A; the line
      // at B is built the same way from -v1 and v2.
      Line line1 = new Line(a, a + (-v3 + v1));
      Line line2 = new Line(b, b + (-v1 + v2));
      double t1 = 0;
      double t2 = 0;
      // The lines are treated as infinite, and t1 is the parameter on line1 where the two
      // bisectors meet, which is the incenter.
      bool rc = Rhino.Geometry.Intersect.Intersection.LineLine(line1, line2, out t1, out t2);
      if (!rc)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Incircle center could not be solved");
        return;
      }

      // The cross product of two sides is perpendicular to the triangle, so the circle lies in the
      // triangle's plane.
      Plane circlePlane = new Plane(line1.PointAt(t1), Vector3d.CrossProduct(v1, v2));
      Line sideLine = new Line(a, b);
      // The incenter is equally far from all three sides, so one side is enough; for corners
      // (0,0,0), (4,0,0), (0,3,0) the center is (1,1,0) and the radius is 1.
      double d = sideLine.DistanceTo(circlePlane.Origin, false);

      DA.SetData(0, new Circle(circlePlane, d));
      DA.SetData(1, circlePlane);
      DA.SetData(2, d);
    }

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    public override Guid ComponentGuid => new Guid("{28B1C4D4-AB1C-4309-ACCD-1B7A954ED948}");

    protected override System.Drawing.Bitmap Icon => Properties.Resources.InCircle_24x24;
  }
}
