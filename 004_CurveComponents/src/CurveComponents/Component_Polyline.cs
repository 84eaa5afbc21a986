using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace CurveComponents
{
  /// <summary>
  /// Joins the valid input points in order, optionally closes the polyline, and collapses
  /// zero-length segments.
  /// </summary>
  public class Component_Polyline : GH_Component
  {
    public Component_Polyline()
      : base("PolyLine", "PLine",
          "Create a polyline connecting a number of points.", "Curve",
           "Spline")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Vertices", "V", "Polyline vertex points", GH_ParamAccess.list);
      pManager.AddBooleanParameter("Closed", "C", "Close polyline", GH_ParamAccess.item, false);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Polyline", "Pl", "Resulting polyline", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Data access
      bool closed = false;
      // Closed is read before the vertices, but a missing value on either input ends the solve.
      if (!DA.GetData(1, ref closed)) { return; }
      var points = new List<GH_Point>();
      if (!DA.GetDataList(0, points)) { return; }

      // Validity check
      var polyline = new Polyline(points.Count);
      foreach (var p in points)
        if ((p != null) && (p.IsValid))
          polyline.Add(p.Value);

      // Fewer than two usable points cannot form a segment, so no output is set.
      if (polyline.Count < 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Insufficient points for a polyline."); return; }

      // Processing
      if (closed && !(polyline.IsClosed))
        polyline.Add(polyline.First);

      // Only segments shorter than 1e-16, in effect exact duplicates, are removed; near-duplicates
      // within document tolerance stay.
      int dupeCount = polyline.DeleteShortSegments(1e-16);
      if (dupeCount == 1)
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "1 zero length segment was collapsed to create a valid polyline");
      else if (dupeCount > 1)
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, string.Format("{0} zero length segments were collapsed to create a valid polyline", dupeCount));

      // Output
      DA.SetData(0, polyline);
    }

    /// <summary>
    /// Determine the exposure of the component.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.primary; }
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.Polyline_24x24; }
    }

    /// <summary>
    /// Each component must have a unique Guid to identify it. 
    /// It is vital this Guid doesn't change otherwise old ghx files 
    /// that use the old ID will partially fail during loading.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{71B5B089-500A-4ea6-81C5-2F960441A0E8}"); }
    }
  }
}
