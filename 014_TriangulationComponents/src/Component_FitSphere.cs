/*
 * Fits a sphere to a point list with Sphere.FitSphereToPoints and outputs its centre, its radius
 * and the sphere itself. Null points are dropped first and at least three must remain. A fit that
 * is invalid or has a radius below SqrtEpsilon gives an error and no outputs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;
using Rhino.Collections;

namespace TriangulationComponents
{
  public class Component_FitSphere : GH_Component
  {
    public Component_FitSphere()
      : base("Sphere Fit", "SFit", "Fit a sphere to a 3D collection of points", "Surface", "Primitive")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Points to fit", GH_ParamAccess.list);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Center", "C", "Center of fitted sphere", GH_ParamAccess.item);
      pManager.AddNumberParameter("Radius", "R", "Radius of fitted sphere", GH_ParamAccess.item);
      pManager.AddSurfaceParameter("Sphere", "S", "Sphere surface", GH_ParamAccess.item);
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.tertiary | GH_Exposure.obscure;
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.SphereFit_24x24;
      }
    }

    public override System.Guid ComponentGuid
    {
      get
      {
        return new Guid("{E7FFB3AF-2D77-4804-A260-755308BF8285}");
      }
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<GH_Point> pts = new List<GH_Point>();
      if (DA.GetDataList(0, pts))
      {
        List<GH_Point> valid = DA.Util_RemoveNullRefs(pts);
        // Three points are the minimum here, while the facet dome component asks for four before
        // fitting the same way.
        if (valid.Count < 3)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for sphere fit. You need at least three.");
          return;
        }

        Point3dList input = new Point3dList(valid.Count);
        // The loop walks the original list and skips nulls, which collects exactly the points
        // counted in valid.
        foreach (GH_Point p in pts)
        {
          if (p != null)
          {
            input.Add(p.Value);
          }
        }

        Sphere fit = Sphere.FitSphereToPoints(input);
        if (fit.IsValid)
        {
          // A fit that is valid but has a tiny radius is still rejected, so no collapsed sphere is
          // reported.
          if (fit.Radius < Rhino.RhinoMath.SqrtEpsilon)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sphere fit has invalid radius");
            return;
          }

          // Outputs are set only after both checks pass, so either all three are filled or none
          // is.
          DA.SetData(0, fit.Center);
          DA.SetData(1, fit.Radius);
          DA.SetData(2, fit);
        }
        else
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sphere could not be fitted");
        }
      }
    }
  }
}
