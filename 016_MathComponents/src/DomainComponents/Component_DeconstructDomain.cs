/*
 * Splits one incoming interval into its two stored ends and sends them to two number outputs. When
 * the input cannot be read, neither output is set.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;


namespace MathComponents.DomainComponents
{
  public class Component_DeconstructDomain : GH_Component
  {
    public Component_DeconstructDomain()
      : base
        (
            "Deconstruct Domain",
            "DeDomain",
            "Deconstruct a numeric domain into its component parts.",
            "Maths",
            "Domain"
        )
    {

    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddIntervalParameter("Domain", "I", "Base domain", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Start", "S", "Start of domain", GH_ParamAccess.item);
      pManager.AddNumberParameter("End", "E", "End of domain", GH_ParamAccess.item);
    }

    #region Component overrides

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Interval d = null;

      // T0 and T1 are taken as stored, so a decreasing domain from 5 to 2 reports Start 5 and End
      // 2 rather than putting the smaller value first.
      if (DA.GetData(0, ref d))
      {
        //Set outputs
        DA.SetData(0, d.Value.T0);
        DA.SetData(1, d.Value.T1);
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.primary;
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.DecomposeInterval_24x24;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{825EA536-AEBB-41e9-AF32-8BAEB2ECB590}"); }
    }

    #endregion
  }
}
