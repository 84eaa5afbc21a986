/*
 * Builds an arc from a base plane, a radius and an angle interval in radians, and outputs it with
 * its length. SolveInstance reads all three inputs and stops without output on any missing or
 * invalid value. It then applies the angle domain to an arc built from the plane and radius. When
 * that domain leaves the arc invalid, it rebuilds the arc from its end points and start tangent.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

namespace CurveComponents
{
  public class Component_Arc : GH_Component, IGH_InitCodeAware
  {
    public Component_Arc()
      : base("Arc", "Arc", "Create an arc defined by base plane, radius and angle domain.", "Curve", "Primitive")
    { }

    // Support Python script generation of Curve Records
    public void SetInitCode(string code)
    {
      // Index 1 is the radius input, so init code from a generated script is applied to the
      // radius.
      base.AssignInitCodeToInputParameter(1, code);
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPlaneParameter("Plane", "P", "Base plane of arc", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddNumberParameter("Radius", "R", "Radius of arc", GH_ParamAccess.item, 1.0);
      pManager.AddIntervalParameter("Angle", "A", "Angle domain in radians", GH_ParamAccess.item, new Interval(0, Math.PI));
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddArcParameter("Arc", "A", "Resulting arc", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Arc length", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Plane plane = Plane.Unset;
      double r = double.NaN;
      Interval angleRad = Interval.Unset;
      if (!DA.GetData(0, ref plane)) return;
      if (!DA.GetData(1, ref r)) return;
      if (!DA.GetData(2, ref angleRad)) return;

      if (!plane.IsValid) return;
      if (!RhinoMath.IsValidDouble(r)) return;
      if (!angleRad.IsValid) return;

      // The angle of 1 is only a placeholder; the domain assigned on the next line replaces it.
      Arc rc = new Arc(plane, r, 1);
      rc.AngleDomain = angleRad;
      if (!rc.IsValid)
      {
        // Unexpected values for angle domain will flip start and end point
        Point3d p1 = rc.StartPoint;
        Point3d p3 = rc.EndPoint;
        Vector3d dir = rc.TangentAt(rc.StartAngle);
        // For a decreasing domain such as (π, 0), the tangent is reversed so the rebuilt arc runs
        // in the same direction as the interval.
        if (angleRad.T1 < angleRad.T0) dir.Reverse();

        // The rebuilt arc passes through the two end points of the rejected arc and leaves the
        // start along dir.
        rc = new Arc(p1, dir, p3);
      }

      DA.SetData(0, rc);
      DA.SetData(1, rc.Length);
    }

    public override GH_Exposure Exposure { get { return GH_Exposure.tertiary | GH_Exposure.obscure; } }

    public override Guid ComponentGuid { get { return new Guid("{BB59BFFC-F54C-4682-9778-F6C3FE74FCE3}"); } }
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.Arc_24x24; }
    }
  }
}
