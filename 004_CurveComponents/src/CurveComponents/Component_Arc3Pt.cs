using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

namespace CurveComponents
{
  /// <summary>
  /// This default "Arc 3Pt" component has been fixed and now has functionality comparable to the obsolete Component_Arc3Pt implementation
  /// </summary>
  public class Component_Arc3Pt : GH_Component
  {
    public Component_Arc3Pt()
      : base("Arc 3Pt", "Arc", "Create an arc through three points.", "Curve", "Primitive")
    { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point A", "A", "Start point of arc", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "Point on arc interior", GH_ParamAccess.item);
      pManager.AddPointParameter("Point C", "C", "End point of arc", GH_ParamAccess.item);
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      // NOTE Preferred to previous behaviour; try to create arc, else output a line
      pManager.AddGeometryParameter("Arc", "A", "Resulting arc", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane", "P", "Arc plane", GH_ParamAccess.item);
      pManager.AddNumberParameter("Radius", "R", "Arc radius", GH_ParamAccess.item);

      pManager.HideParameter(1);
    }

    public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Point3d pt1 = Point3d.Unset;
      Point3d pt2 = Point3d.Unset;
      Point3d pt3 = Point3d.Unset;
      if (!DA.GetData(0, ref pt1)) return;
      if (!DA.GetData(1, ref pt2)) return;
      if (!DA.GetData(2, ref pt3)) return;

      if (!pt1.IsValid) return;
      if (!pt2.IsValid) return;
      if (!pt3.IsValid) return;

      Arc arc = new Arc(pt1, pt2, pt3);
      // Collinear or coincident points give an invalid arc, and then a line from A to C is output
      // instead.
      if (arc.IsValid)
      {
        DA.SetData(0, new GH_Arc(arc));
        DA.SetData(1, arc.Plane);
        DA.SetData(2, arc.Radius);
      }
      else
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Co-linear points result in a line segment instead of an arc");
        // The computed center value will not be the tangent, so let's create a perpendicular vector
        Vector3d vX = pt2 - pt1;

        // Coincident A and B would give a zero vector and no valid plane, so the world x-axis is
        // used instead.
        if (vX.IsTiny(1e-16)) vX = Rhino.Geometry.Vector3d.XAxis; // Avoid nulls and return a sensible default

        Vector3d vY = vX;
        // PerpendicularTo turns vY into a vector perpendicular to vX, giving the two axes of the
        // fallback plane.
        vY.PerpendicularTo(vX);

        DA.SetData(0, new GH_Line(new Line(pt1, pt3)));
        DA.SetData(1, new Plane(pt1, vX, vY));
        // A straight segment has an infinite radius.
        DA.SetData(2, double.PositiveInfinity);
      }
    }

    public override Guid ComponentGuid { get { return new Guid("{9FA1B081-B1C7-4a12-A163-0AA8DA9FF6C4}"); } }
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.Arc3Pt_24x24; }
    }
  }
}
