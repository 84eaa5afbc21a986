/*
 * Keeps a hidden, obsolete evaluation component that outputs the point and tangent at a parameter,
 * plus the arc length from the curve's start to that parameter. It evaluates the curve without a
 * validity check and stops with no output for a non-finite or unset parameter. When the parameter
 * lies outside the domain it raises a warning but still evaluates.
 */
using System;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace AnalysisComponents
{
  /// <summary>
  /// Component to evaluate a point along a curve.
  /// </summary>
  [Obsolete]
  public class Component_EvaluateCurve_OBSOLETE_AS_WELL : GH_Component
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public Component_EvaluateCurve_OBSOLETE_AS_WELL()
      : base("Evaluate Curve", "Eval", "Evaluate a curve at the specified parameter.", "Curve", "Analysis")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to evaluate", GH_ParamAccess.item);
      pManager.AddNumberParameter("Parameter", "t", "Parameter on curve domain to evaluate", GH_ParamAccess.item);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Point on the curve at {t}", GH_ParamAccess.item);
      pManager.AddVectorParameter("Tangent", "T", "Tangent vector at {t}", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Length along the curve from the start to {t}", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      if (!DA.GetData(0, ref curve)) { return; }

      double t = double.NaN;
      if (!DA.GetData(1, ref t)) { return; }

      if (!RhinoMath.IsValidDouble(t)) { return; }

      // The parameter is compared with the domain ends with a slack of 1e-10, so only parameters
      // clearly outside trigger the warning, and evaluation continues either way.
      if (t < curve.Domain.Min - 1.0e-10 || t > curve.Domain.Max + 1.0e-10)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Parameter is outside the curve domain, results may be unpredictable.");
      }

      double l = curve.GetLength(new Interval(curve.Domain.Min, t));
      DA.SetData(0, curve.PointAt(t));
      // TangentAt returns a unit tangent, so its length does not reflect how fast the parameter
      // moves along the curve.
      DA.SetData(1, curve.TangentAt(t));
      DA.SetData(2, l);
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{FDF09135-FAE5-4e5f-B427-B1F384CA3009}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return CurveComponents.Properties.Resources.CurveEvaluate_24x24; }
    }

  }
}
