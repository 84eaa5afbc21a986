using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System;

namespace CurveComponents
{
  /// <summary>
  /// Builds a line from a start point, a direction and a length; init code typed on the canvas is
  /// routed to the Length input.
  /// </summary>
  public class Component_LineSDL : GH_Component, IGH_InitCodeAware
  {
    public Component_LineSDL()
      : base("Line SDL", "Line",
          "Create a line segment defined by start point, tangent and length.}", "Curve",
      "Primitive")
    {
    }

    void IGH_InitCodeAware.SetInitCode(string code)
    {
      // Index 2 is the Length parameter registered below.
      base.AssignInitCodeToInputParameter(2, code);
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Start", "S", "Line start point", GH_ParamAccess.item);
      pManager.AddVectorParameter("Direction", "D", "Line tangent (direction)", GH_ParamAccess.item, Vector3d.ZAxis);
      // The defaults are a Z axis direction and length 1, so an unconnected component draws a unit
      // line along Z.
      pManager.AddNumberParameter("Length", "L", "Line length", GH_ParamAccess.item, 1.0);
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
      if (!DA.GetData(0, ref startPoint)) { return; }
      Rhino.Geometry.Vector3d direction = Rhino.Geometry.Vector3d.Unset;
      if (!DA.GetData(1, ref direction)) { return; }
      double length = double.NaN;
      if (!DA.GetData(2, ref length)) { return; }

      // Validity check
      if (!startPoint.IsValid) { return; }
      if (!direction.IsValid) { return; }
      if (!RhinoMath.IsValidDouble(length)) { return; }

      // Processing
      direction.Unitize();
      // A negative length reverses the line, and a length of zero collapses it to the start point.
      direction *= length;

      // Output
      DA.SetData(0, new Rhino.Geometry.Line(startPoint, startPoint + direction));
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
      get { return Properties.Resources.LineSDL_24x24; }
    }

    /// <summary>
    /// Each component must have a unique Guid to identify it. 
    /// It is vital this Guid doesn't change otherwise old ghx files 
    /// that use the old ID will partially fail during loading.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{4C619BC9-39FD-4717-82A6-1E07EA237BBE}"); }
    }
  }
}
