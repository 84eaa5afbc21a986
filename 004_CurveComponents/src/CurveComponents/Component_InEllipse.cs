/*
 * Builds the Steiner inellipse of a triangle by mapping the incircle of a unit equilateral
 * triangle onto the given triangle. The circle is built in world XY and converted to a NURBS curve
 * so it can take non-uniform transforms. It is then scaled to the triangle's base and height,
 * sheared so the apex lies over the third corner, and carried into the triangle's plane, in that
 * order. The triangle's plane is output as well.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

namespace CurveComponents
{
  public class Component_InEllipse : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_InEllipse class.
    /// </summary>
    public Component_InEllipse()
      : base("InEllipse", "InEllipse", "Create the inscribed ellipse (Steiner ellipse) of a triangle.", "Curve", "Primitive")
    { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Corner A", "A", "First corner of triangle", GH_ParamAccess.item);
      pManager.AddPointParameter("Corner B", "B", "Second corner of triangle", GH_ParamAccess.item);
      pManager.AddPointParameter("Corner C", "C", "Third corner of triangle", GH_ParamAccess.item);
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Ellipse", "E", "Resulting ellipse", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane", "P", "Ellipse plane", GH_ParamAccess.item);

      pManager.HideParameter(1);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Point3d pA = Point3d.Unset;
      Point3d pB = Point3d.Unset;
      Point3d pC = Point3d.Unset;
      if (!DA.GetData(0, ref pA)) return;
      if (!DA.GetData(1, ref pB)) return;
      if (!DA.GetData(2, ref pC)) return;

      if (!pA.IsValid) return;
      if (!pB.IsValid) return;
      if (!pC.IsValid) return;

      // Source triangle (2D)
      Line line = new Line(pA, pB);
      // The plane has its origin at A and its x axis toward B, so AB becomes the base along x.
      Plane pl = new Plane(pA, pB, pC);

      double base_len = line.Length;
      double height = line.DistanceTo(pC, false);

      double closest = line.ClosestParameter(pC);
      // Turns C's parameter on AB into an offset from the base midpoint; with A=(0,0,0), B=(4,0,0)
      // and C=(1,3,0), the offset is (0.25 − 0.5) × 4 = −1.
      closest = (closest - 0.5) * base_len;

      // Scale the unit triangle to the base length and height of the source triangle
      Transform xform1 = Transform.Scale(Rhino.Geometry.Plane.WorldXY, base_len, height / Math.Sqrt(0.75), 0.0);

      // Shear the triangle so that its apex lies above the projection of the third corner
      Transform xform2 = Transform.Shear(Rhino.Geometry.Plane.WorldXY, new Vector3d(1, 0, 0), new Vector3d(closest / height, 1, 0), new Vector3d(0, 0, 1));

      // Transform to 3D
      Transform xform3 = Transform.ChangeBasis(pl, Rhino.Geometry.Plane.WorldXY);

      // Steiner ellipse combination
      double radius = Math.Tan(Math.PI / 6.0) / 2.0;
      // tan(π/6)/2 is the inradius of a unit equilateral triangle and (0.5, radius) is its
      // incenter. The transforms below turn this incircle into the inellipse.
      Circle cc = new Circle(new Point3d(0.5, radius, 0.0), radius);

      // A non-uniform scale turns the circle into an ellipse, a shape a NURBS curve can represent.
      Curve value = new ArcCurve(cc).ToNurbsCurve();
      value.Transform(xform1);
      // In the example, the apex at (2, 3) after scaling shifts by 3 × (−1/3) = −1 to (1, 3),
      // landing on C.
      value.Transform(xform2);
      value.Transform(xform3);

      DA.SetData(0, new GH_Curve(value));
      DA.SetData(1, new GH_Plane(pl));
    }

    public override GH_Exposure Exposure { get { return GH_Exposure.secondary | GH_Exposure.obscure; } }

    public override Guid ComponentGuid { get { return new Guid("{679A9C6A-AB97-4c20-B02C-680F9A9A1A44}"); } }
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.SteinerEllipse_24x24; }
    }
  }
}
