/*
 * Splits one curve wherever it crosses any of several region curves and sorts the pieces into
 * inside and outside lists. The geometry work is done by the static helpers of
 * Component_TrimCurveRegion (plane fitting, intersection and containment), and this class only
 * gathers inputs, picks the plane and routes the results. The region list is tested as a union, so
 * a piece counts as inside when any closed region contains it.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace CurveComponents
{
  public class Component_TrimCurveMultipleRegions : Grasshopper.Kernel.GH_Component
  {
    public Component_TrimCurveMultipleRegions()
        : base("Trim with Regions", "Trim",
            "Trim a curve with multiple regions.", "Intersect", "Region")
    {
    }

    protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to trim", Grasshopper.Kernel.GH_ParamAccess.item);
      pManager.AddCurveParameter("Regions", "R", "Regions to trim against", Grasshopper.Kernel.GH_ParamAccess.list);

      pManager.AddPlaneParameter("Plane", "P", "Optional solution plane. If omitted the curve best-fit plane is used.", Grasshopper.Kernel.GH_ParamAccess.item);
      // The plane input may be empty, and then the fallback below picks a plane.
      pManager[2].Optional = true;
    }

    protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Inside", "Ci", "Split curves inside the regions", Grasshopper.Kernel.GH_ParamAccess.list);
      pManager.AddCurveParameter("Outside", "Co", "Split curves outside the regions", Grasshopper.Kernel.GH_ParamAccess.list);
    }

    protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
    {
      Rhino.Geometry.Curve crv = null;
      var regs = new List<Rhino.Geometry.Curve>();
      Rhino.Geometry.Plane solPlane = Rhino.Geometry.Plane.Unset;

      if (!DA.GetData(0, ref crv)) { return; }
      if (!DA.GetDataList(1, regs)) { return; }
      // The return value is ignored: if no plane arrives, solPlane stays Unset and the IsValid
      // test below replaces it.
      DA.GetData(2, ref solPlane);

      // An empty region list clears both outputs instead of passing the curve to Outside.
      if (regs.Count == 0)
      {
        DA.SetDataList(0, null);
        DA.SetDataList(1, null);
        return;
      }

      // Null entries are skipped. The break stops after the first open region, so the warning is
      // added at most once per solve.
      foreach (var r in regs)
        if (r != null)
          if (!r.IsClosed)
          {
            AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Warning, "Only closed trimming regions ought to be used.");
            break;
          }

      // Only the curve is fitted, not the regions, so a flat curve sets the projection plane.
      if (solPlane.IsValid == false) { solPlane = Component_TrimCurveRegion.FitPlane(crv); }

      double[] splitParams = Component_TrimCurveRegion.IntersectCurveRegion(crv, regs, solPlane);
      // With no crossings the curve is entirely on one side, and a single midpoint test classifies
      // all of it.
      if (splitParams.Length == 0)
      {
        if (Component_TrimCurveRegion.IsCurveInRegion(crv, regs, solPlane))
        {
          DA.SetDataList(0, new Rhino.Geometry.Curve[] { crv });
          DA.SetDataList(1, null);
          return;
        }

        DA.SetDataList(0, null);
        DA.SetDataList(1, new Rhino.Geometry.Curve[] { crv });
        return;
      }

      var trimResults = Component_ShatterCurve.ShatterCurve(crv, splitParams);

      var insideCurves = new List<Rhino.Geometry.Curve>();
      var outsideCurves = new List<Rhino.Geometry.Curve>();

      foreach (var curve in trimResults)
      {
        // Each piece is classified by its own midpoint only, so the tests never look at the piece
        // ends, which lie on region boundaries.
        if (Component_TrimCurveRegion.IsCurveInRegion(curve, regs, solPlane))
          insideCurves.Add(curve);
        else
          outsideCurves.Add(curve);
      }

      DA.SetDataList(0, insideCurves);
      DA.SetDataList(1, outsideCurves);
      return;
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.TrimCurveMultipleRegions_24x24; }
    }

    /// <summary>
    /// Each component must have a unique Guid to identify it. 
    /// It is vital this Guid doesn't change otherwise old ghx files 
    /// that use the old ID will partially fail during loading.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{26949C81-9B50-43b7-AC49-3203DEB6EEC7}"); }
    }
  }
}
