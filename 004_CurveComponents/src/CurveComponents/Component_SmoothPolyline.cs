using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace CurveComponents
{
  /// <summary>
  /// Grasshopper component that smooths polyline vertices by applying the same strength a given
  /// number of times.
  /// </summary>
  public class Component_SmoothPolyline : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_SmoothPolyline class.
    /// </summary>
    public Component_SmoothPolyline()
      : base("Smooth Polyline", "SmoothPLine",
          "Smooth the vertices of a polyline curve.",
          "Curve", "Util")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Polyline", "P", "Polyline to smooth", GH_ParamAccess.item);
      pManager.AddNumberParameter("Strength", "S", "Smoothing strength (0 = none, 1 = maximum)", GH_ParamAccess.item, 1.0);
      pManager.AddIntegerParameter("Times", "T", "Number of times to apply the smoothing operation", GH_ParamAccess.item, 1);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Polyline", "P", "Smoothed polyline", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve crv = null;
      if (!DA.GetData(0, ref crv) || !crv.IsValid)
        return;

      if (!crv.TryGetPolyline(out Polyline polyline))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input curve is not a polyline");
        return;
      }

      double strength = double.NaN;
      // An invalid strength, such as NaN or infinity, ends the solve silently.
      if (!DA.GetData(1, ref strength) || !RhinoMath.IsValidDouble(strength))
        return;

      int count = 0;
      // A zero or negative count produces no output at all, instead of returning the polyline
      // unchanged.
      if (!DA.GetData(2, ref count) || count <= 0)
        return;

      // Each pass smooths the result of the previous pass, so three passes at strength 0.5 differ
      // from one pass at 1.5.
      for (int i = 0; i < count; i++)
        polyline.Smooth(strength);

      DA.SetData(0, polyline);
    }

    /// <summary>
    /// Gets the exposure of this component in the ribbon.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;


    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{5C5FBC42-3E1D-4081-9CF1-148D0B1D9610}");

    /// <summary>
    /// Gets the icon for this component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon => Properties.Resources.SmoothPolyline_24x24;
  }
}
