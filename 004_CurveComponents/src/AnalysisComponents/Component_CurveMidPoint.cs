/*
 * Outputs the point halfway along a curve's length.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;

namespace AnalysisComponents
{
  public class Component_CurveMidPoint : GH_Component
  {
    public Component_CurveMidPoint()
      : base("Curve Middle", "MidPt", "Get the point in the middle of a curve", "Curve", "Analysis")
    {
    }

    public override GH_Exposure Exposure => GH_Exposure.primary;

    public override Guid ComponentGuid => new Guid("{CCC7B468-E743-4049-891F-299432545898}");

    protected override Bitmap Icon => CurveComponents.Properties.Resources.MidPoint_24x24;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve for mid-point.", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Midpoint", "M", "Point in the middle of the curve", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      Curve curve = null;
      if (!access.GetData(0, ref curve))
        return;
      // A null curve leaves the output unset.
      if (curve is null)
        return;
      // Normalized length measures along arc length, so on an unevenly parameterised curve this
      // differs from evaluating the middle of the domain.
      var pt = curve.PointAtNormalizedLength(0.5);
      access.SetData(0, pt);
    }
  }
}
