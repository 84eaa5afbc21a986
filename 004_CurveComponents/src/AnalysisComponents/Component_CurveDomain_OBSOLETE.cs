/*
 * Keeps a hidden, obsolete component that outputs the parameter domain of one input curve as an
 * interval. An invalid curve ends the solve with nothing output, and the component supplies no
 * icon.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace AnalysisComponents
{
    [Obsolete]
    public class Component_CurveDomain_OBSOLETE : GH_Component
  {
    public Component_CurveDomain_OBSOLETE()
      : base("Curve Domain", "Dom", "Retrieve the domain of a curve. This component is obsolete.", "Curve", "Analysis")
    {
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Base curve", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddIntervalParameter("Domain", "D", "Curve domain", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      if (!DA.GetData(0, ref curve)) { return; }

      if (!curve.IsValid) { return; }

      // The domain is output as stored, independent of the curve's length; a curve parameterized
      // from 0 to 10 gives the interval 0 to 10 even if it is 3 units long.
      DA.SetData(0, curve.Domain);
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{15AC45A8-B190-420a-BD66-E78ED6BCFAA4}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return null; }
    }
  }
}
