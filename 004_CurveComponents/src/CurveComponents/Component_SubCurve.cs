/*
 * Extracts the part of a curve that lies inside a given parameter interval. The interval is made
 * increasing and clipped to the curve's domain before Curve.Trim is called. A null or invalid
 * result is reported as an error.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_SubCurve : GH_Component
  {
    public Component_SubCurve()
      : base("Sub Curve", "SubCrv", "Construct a curve from the sub-domain of a base curve.", "Curve", "Spline") { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Base curve", "C", "Base curve", GH_ParamAccess.item);
      pManager.AddIntervalParameter("Domain", "D", "Sub-domain to extract", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Resulting sub curve", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Rhino.Geometry.Curve crv = null;
      Interval domain = Rhino.Geometry.Interval.Unset;

      if (!DA.GetData(0, ref crv))
        return;
      if (!DA.GetData(1, ref domain))
        return;
      if (!domain.IsValid)
        return;

      // A reversed interval is flipped. For example, (5, 2) becomes (2, 5).
      domain.MakeIncreasing();
      // Ends outside the curve domain are clipped. For example, on a 0..10 curve, −3..4 becomes
      // 0..4.
      if (domain.T0 < crv.Domain.Min)
        domain.T0 = crv.Domain.Min;
      if (domain.T1 > crv.Domain.Max)
        domain.T1 = crv.Domain.Max;

      Curve sub = crv.Trim(domain);
      // Both a null trim and an invalid trimmed curve produce the same error.
      if (sub == null || !sub.IsValid)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to extract subcurve.");
        return;
      }

      DA.SetData(0, sub);
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.secondary | GH_Exposure.obscure; }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{429CBBA9-55EE-4e84-98EA-876C44DB879A}");
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.SubCurve_24x24;
      }
    }
  }
}
