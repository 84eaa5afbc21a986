/*
 * Builds an ellipse on a plane from two radii and computes its two focus points. The ellipse uses
 * the radii exactly as given. The foci are computed afterward from the absolute values of the
 * radii. They lie on the plane's x axis when the first radius is larger and on its y axis when the
 * second is. Both sit at the plane origin when the radii are equal.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

namespace CurveComponents
{
  public class Component_Ellipse : GH_Component
  {
    public Component_Ellipse()
      : base("Ellipse", "Ellipse", "Create an ellipse defined by base plane and two radii.", "Curve", "Primitive")
    { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPlaneParameter("Plane", "P", "Base plane of ellipse", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddNumberParameter("Radius 1", "R1", "Radius in {x} direction", GH_ParamAccess.item, 1.0);
      pManager.AddNumberParameter("Radius 2", "R2", "Radius in {y} direction", GH_ParamAccess.item, 1.0);
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Ellipse", "E", "Resulting ellipse", GH_ParamAccess.item);
      pManager.AddPointParameter("Focus 1", "F1", "First focus point", GH_ParamAccess.item);
      pManager.AddPointParameter("Focus 2", "F2", "Second focus point", GH_ParamAccess.item);

      // Only the ellipse is previewed; both focus outputs are hidden.
      pManager.HideParameter(1);
      pManager.HideParameter(2);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Plane pn = Plane.Unset;
      double r1 = Double.NaN;
      double r2 = Double.NaN;
      if (!DA.GetData(0, ref pn)) return;
      if (!DA.GetData(1, ref r1)) return;
      if (!DA.GetData(2, ref r2)) return;

      if (!pn.IsValid) return;
      if (!RhinoMath.IsValidDouble(r1)) return;
      if (!RhinoMath.IsValidDouble(r2)) return;

      Ellipse value = new Ellipse(pn, r1, r2);

      // Taking absolute values here leaves the ellipse already built unchanged and only affects
      // the focus calculation.
      r1 = Math.Abs(r1);
      r2 = Math.Abs(r2);

      // Compute foci
      Point3d f1;
      Point3d f2;
      if (r1 == r2)
      {
        f1 = pn.Origin;
        f2 = f1;
      }
      else
      {
        // These distances measure the two semi-axes along the plane's own axes.
        double d1 = pn.Origin.DistanceTo(pn.PointAt(r1, 0.0));
        double d2 = pn.Origin.DistanceTo(pn.PointAt(0.0, r2));
        if (r1 > r2)
        {
          // The focal distance is the square root of a² − b²; radii 5 and 3 give 4, so the foci
          // sit at x = −4 and x = 4.
          var l = Math.Sqrt(d1 * d1 - d2 * d2);
          f1 = pn.PointAt(-l, 0.0);
          f2 = pn.PointAt(l, 0.0);
        }
        else
        {
          // The same rule is applied along y, with the first focus on the positive side.
          var l = Math.Sqrt(d2 * d2 - d1 * d1);
          f1 = pn.PointAt(0.0, l);
          f2 = pn.PointAt(0.0, -l);
        }
      }

      DA.SetData(0, value);
      DA.SetData(1, f1);
      DA.SetData(2, f2);
    }

    public override GH_Exposure Exposure { get { return GH_Exposure.secondary | GH_Exposure.obscure; } }

    public override Guid ComponentGuid { get { return new Guid("{46B5564D-D3EB-4bf1-AE16-15ED132CFD88}"); } }

    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.Ellipse_24x24; }
    }
  }
}
