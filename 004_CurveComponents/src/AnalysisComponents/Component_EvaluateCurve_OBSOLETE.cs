/*
 * Keeps a hidden, obsolete component that evaluates one curve at one parameter and outputs the
 * point and the tangent there. An invalid curve or a non-finite or unset parameter ends the solve
 * with no output. A parameter outside the domain only raises a warning, and evaluation still goes
 * ahead.
 */
using System;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace AnalysisComponents
{
    [Obsolete]
    public class Component_EvaluateCurve_OBSOLETE : GH_Component
  {
    public Component_EvaluateCurve_OBSOLETE()
      : base("Evaluate Curve", "Eval", "Evaluate a curve at the specified parameter.", "Curve", "Analysis")
    {
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Base curve", GH_ParamAccess.item);
      pManager.AddNumberParameter("Parameter", "t", "Curve parameter to evaluate", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Point on the curve at {t}", GH_ParamAccess.item);
      pManager.AddVectorParameter("Tangent", "T", "Tangent vector at {t}", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      double t = double.NaN;
      if (!DA.GetData(0, ref curve)) { return; }

      if (!curve.IsValid) { return; }

      if (!DA.GetData(1, ref t)) { return; }

      // IsValidDouble rejects NaN, infinities and Rhino's unset value, so such inputs stop here
      // without a message.
      if (!RhinoMath.IsValidDouble(t)) { return; }

      // The 1e-10 slack lets rounding noise at the ends pass quietly: with domain [0, 10], t =
      // 10.00000000005 gives no warning, while t = 10.001 does.
      if (t < curve.Domain.Min - 1.0e-10 || t > curve.Domain.Max + 1.0e-10)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Parameter is outside the curve domain, results may be unpredictable");
      }


      DA.SetData(0, curve.PointAt(t));
      DA.SetData(1, curve.TangentAt(t));
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{164D0429-E5F5-4292-AA80-3F88D43CDAC2}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return CurveComponents.Properties.Resources.CurveEvaluate_24x24; }
    }

  }
}
