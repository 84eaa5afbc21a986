using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  /// <summary>
  /// Grasshopper component that collapses polyline segments shorter than a tolerance and reports
  /// how many were collapsed.
  /// </summary>
  public class Component_CollapsePolylineSegments : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_CollapsePolylineSegments class.
    /// </summary>
    public Component_CollapsePolylineSegments()
      : base("Polyline Collapse", "PCol",
          "Collapse short segments in a polyline curve.",
          "Curve", "Util")
    { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Polyline", "P", "Polyline curve", GH_ParamAccess.item);
      pManager.AddNumberParameter("Tolerance", "t", "Segment length tolerance", GH_ParamAccess.item, 1.0);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Polyline", "Pl", "Resulting polyline", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Count", "N", "Number of segments that were collapsed", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve crv = null;
      double tol = 0.0;

      if (!DA.GetData(0, ref crv))
        return;

      if (!DA.GetData(1, ref tol))
        return;

      // A zero or negative tolerance passes the input curve through unchanged and reports zero
      // collapses, without checking that it is a polyline.
      if (tol <= 0.0)
      {
        DA.SetData(0, crv);
        DA.SetData(1, 0);
        return;
      }

      // Only curves that convert exactly to a polyline are handled; any other curve yields an
      // error and no output.
      if (!crv.TryGetPolyline(out Polyline polyline))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve is not a polyline");
        return;
      }

      // CollapseShortSegments works on this local copy, so the input curve is left untouched; the
      // returned count goes straight to the second output.
      int count = polyline.CollapseShortSegments(tol);
      // The result is wrapped as a new PolylineCurve so the output is a curve object.
      DA.SetData(0, new Grasshopper.Kernel.Types.GH_Curve(new PolylineCurve(polyline)));
      DA.SetData(1, count);
    }
      
    /// <summary>
    /// Gets the exposure of this component in the ribbon.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{BE298882-28C9-45b1-980D-7192A531C9A9}");

    /// <summary>
    /// Gets the icon for this component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon => Properties.Resources.CollapsePolyline_24x24;
  }
}
