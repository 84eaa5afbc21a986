using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  /// <summary>
  /// Builds a straight segment between two points; identical points still produce a zero-length
  /// line.
  /// </summary>
  public class Component_Line : GH_Component
  {
    public Component_Line()
	  : base("Line", "Ln",
	   "Create a line between two points.", "Curve", "Primitive")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Start Point", "A", "Line start point", GH_ParamAccess.item);
      pManager.AddPointParameter("End Point", "B", "Line end point", GH_ParamAccess.item);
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
      Rhino.Geometry.Point3d startPoint = Rhino.Geometry.Point3d.Unset;
      // If either input is missing, no output is set for this iteration.
      if (!DA.GetData(0, ref startPoint)) { return; }
      Rhino.Geometry.Point3d endPoint = Rhino.Geometry.Point3d.Unset;
      if (!DA.GetData(1, ref endPoint)) { return; }

      // Validity check
      if (!startPoint.IsValid) { return; }
      // A point that is read but Unset or non-finite is skipped without any runtime message.
      if (!endPoint.IsValid) { return; }

      // Output
      DA.SetData(0, new Rhino.Geometry.Line(startPoint, endPoint));
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.LineAB_24x24; }
    }

    /// <summary>
    /// Determine the exposure of the component.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.primary; }
    }

    /// <summary>
    /// Each component must have a unique Guid to identify it. 
    /// It is vital this Guid doesn't change otherwise old ghx files 
    /// that use the old ID will partially fail during loading.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{4C4E56EB-2F04-43f9-95A3-CC46A14F495A}"); }
    }
  }
}
