using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;


namespace CurveComponents
{
  /// <summary>
  /// Grasshopper component that drops polyline vertices whose removal keeps the result within the
  /// tolerance, and reports how many were removed.
  /// </summary>
  public class Component_ReducePolyline : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_ReducePolyline class.
    /// </summary>
    public Component_ReducePolyline()
      : base("Reduce", "RedPLine",
          "Reduce a polyline by removing least significant vertices.",
          "Curve", "Util")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Polyline", "P", "Polyline to reduce", GH_ParamAccess.item);
      pManager.AddNumberParameter("Tolerance", "T", "Tolerance (allowed deviation between original and reduction)", GH_ParamAccess.item, 1.0);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Polyline", "P", "Reduced polyline", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Reduction", "R", "Number of vertices removed during reduction", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve crvObj = null;

      // The validity check runs only after GetData succeeds, because short-circuit evaluation
      // skips it when no curve arrived.
      if (!DA.GetData(0, ref crvObj) || !crvObj.IsValid)
        return;

      if (!crvObj.TryGetPolyline(out Polyline polyline))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input curve is not a polyline");
        return;
      }

      double tolerance = double.NaN;

      // NaN or infinite tolerances end the solve silently with no output or message.
      if (!DA.GetData(1, ref tolerance) || !RhinoMath.IsValidDouble(tolerance))
        return;

      // The vertex count is taken before reducing, because ReduceSegments changes the polyline in
      // place. For example, 10 vertices reduced to 6 reports 4.
      int originalCount = polyline.Count;
      polyline.ReduceSegments(tolerance);
      DA.SetData(0, polyline);
      DA.SetData(1, originalCount - polyline.Count);
    }


    /// <summary>
    /// Gets the exposure of this component in the ribbon.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;


    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{884646C3-0E70-4ad1-90C5-42601EE26450}");


    /// <summary>
    /// Gets the icon for this component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon => Properties.Resources.ReducePolyline_24x24;
  }
}
