using Rhino.Collections;
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace CurveComponents
{
  /// <summary>
  /// Fits a best line through the points and trims it to the span covered by their projections.
  /// </summary>
  public class Component_LineFitPoints : GH_Component
  {
    public Component_LineFitPoints()
      : base("Fit Line", "FLine",
      "Fit a line to a collection of points.", "Curve", "Primitive")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Points to fit", GH_ParamAccess.list);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddLineParameter("Line", "L", "Line segment", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Data access
      var pts = new List<GH_Point>();
      if (!DA.GetDataList(0, pts)) { return; }

      // Validity check
      var _pts = new Point3dList(pts.Count);
      // Null and invalid points are dropped before counting, so the two-point minimum applies only
      // to usable points.
      foreach (var gh_pt in pts)
        if ((gh_pt != null) && (gh_pt.IsValid))
          _pts.Add(gh_pt.Value);

      if (_pts.Count < 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You need at least two points");
        return;
      }
      else if (_pts.Count == 2)
      {
        DA.SetData(0, new Rhino.Geometry.Line(_pts[0], _pts[1]));
        return;
      }

      // Processing
      Line suLine;
      if (!Line.TryFitLineToPoints(_pts, out suLine))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Line fitting failed");
        return;
      }

      // Determine interval
      double t0 = suLine.ClosestParameter(_pts[0]);
      double t1 = t0;

      for (int i = 1; i < _pts.Count; i++)
      {
        var t = suLine.ClosestParameter(_pts[i]);
        t0 = Math.Min(t0, t);
        t1 = Math.Max(t1, t);
      }

      // Output
      DA.SetData(0, new Rhino.Geometry.Line(suLine.PointAt(t0), suLine.PointAt(t1)));
    }

    /// <summary>
    /// Determine the exposure of the component.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.primary | GH_Exposure.obscure; }
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.FitLineToPoints_24x24; }
    }

    /// <summary>
    /// Each component must have a unique Guid to identify it. 
    /// It is vital this Guid doesn't change otherwise old ghx files 
    /// that use the old ID will partially fail during loading.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{1F798A28-9DE6-47b5-8201-CAC57256B777}"); }
    }
  }
}
