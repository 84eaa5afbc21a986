/*
 * Builds the circle that passes through three input points and also outputs its plane and radius.
 * SolveInstance reads the three points in input order and stops quietly if any is missing or
 * invalid. It then asks RhinoCommon for the circumscribed circle and reports an error when the
 * points cannot define one.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace CurveComponents
{
  public class Component_Circle3Pt : GH_Component
  {
    public Component_Circle3Pt()
      : base("Circle 3Pt", "Circle", "Create a circle defined by three points.", "Curve", "Primitive")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point A", "A", "First point on circle", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "Second point on circle", GH_ParamAccess.item);
      pManager.AddPointParameter("Point C", "C", "Third point on circle", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCircleParameter("Circle", "C", "Resulting circle", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane", "P", "Circle plane", GH_ParamAccess.item);
      pManager.AddNumberParameter("Radius", "R", "Circle radius", GH_ParamAccess.item);

      // Output 1 (the plane) stays available to downstream components but is not drawn in the
      // viewport, so only the circle is previewed.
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

      // Three colinear points have no circumscribed circle, so the Circle built here comes back
      // invalid; the check below turns that into a visible error instead of emitting a bad circle.
      Circle circle = new Circle(a, b, c);
      if (!circle.IsValid)
      {
        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Points should not be co-linear");
        return;
      }

      // The plane and radius are read from the finished circle, so all three outputs always
      // describe the same result.
      DA.SetData(0, circle);
      DA.SetData(1, circle.Plane);
      DA.SetData(2, circle.Radius);
    }

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    public override Guid ComponentGuid => new Guid("{47886835-E3FF-4516-A3ED-1B419F055464}");

    protected override System.Drawing.Bitmap Icon => Properties.Resources.Circle3Pt_24x24;
  }
}
