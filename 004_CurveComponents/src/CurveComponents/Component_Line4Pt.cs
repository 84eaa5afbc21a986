using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  /// <summary>
  /// Projects two points onto the infinite extension of a guide line and connects the projections.
  /// </summary>
  public class Component_Line4Pt : GH_Component
  {
    public Component_Line4Pt()
      : base("Line 4Pt", "Ln4Pt",
      "Create a line from four points.", "Curve", "Primitive")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddLineParameter("Line", "L", "Guide line.", GH_ParamAccess.item);
      pManager.AddPointParameter("Point A", "A", "First point to project onto the guide.", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "Second point to project onto the guide.", GH_ParamAccess.item);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddLineParameter("Line", "L", "Line segment between A and B", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Data access
      Rhino.Geometry.Line guide = Rhino.Geometry.Line.Unset;
      if (!DA.GetData(0, ref guide)) { return; }
      Rhino.Geometry.Point3d pointA = Rhino.Geometry.Point3d.Unset;
      if (!DA.GetData(1, ref pointA)) { return; }
      Rhino.Geometry.Point3d pointB = Rhino.Geometry.Point3d.Unset;
      if (!DA.GetData(2, ref pointB)) { return; }

      // Validity check
      if (!guide.IsValid) { return; }
      if (!pointA.IsValid) { return; }
      if (!pointB.IsValid) { return; }

      // Processing
      Rhino.Geometry.Point3d projA = guide.ClosestPoint(pointA, false);
      Rhino.Geometry.Point3d projB = guide.ClosestPoint(pointB, false);

      // Output
      DA.SetData(0, new Rhino.Geometry.Line(projA, projB));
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
      get { return Properties.Resources.Line2Pt_24x24; }
    }

    /// <summary>
    /// Each component must have a unique Guid to identify it. 
    /// It is vital this Guid doesn't change otherwise old ghx files 
    /// that use the old ID will partially fail during loading.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{B9FDE5FA-D654-4306-8EE1-6B69E6757604}"); }
    }
  }
}
