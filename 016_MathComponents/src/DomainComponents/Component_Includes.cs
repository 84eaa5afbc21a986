/*
 * Tests one number against one interval and outputs two results: whether the number lies in the
 * interval, and how far outside it lies. Values inside give a deviation of zero. Values outside
 * are measured to the nearer end.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.DomainComponents
{
  public class Component_Includes : GH_Component
  {

    public Component_Includes()
      : base
        (
            "Includes",
            "Inc",
            "Test a numeric value to see if it is included in the domain",
            "Maths",
            "Domain"
        )
    {

    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.secondary | GH_Exposure.obscure;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{F217F873-92F1-47ae-AD71-CA3C5A45C3F8}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.DomainIncludes_24x24;
      }
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddNumberParameter("Value", "V", "Value to test for inclusion", GH_ParamAccess.item);
      // The default domain of 0 to 1 lets the component run with only a value connected.
      pManager.AddIntervalParameter("Domain", "D", "Domain to test with", GH_ParamAccess.item, new Interval(0, 1));
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddBooleanParameter("Includes", "I", "True if the value is included in the domain", GH_ParamAccess.item);
      pManager.AddNumberParameter("Deviation", "D", "Distance between the value and the nearest value inside the domain", GH_ParamAccess.item);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      double value = 0;
      GH_Interval domain = null;

      if (DA.GetData(0, ref value) &&
          DA.GetData(1, ref domain))
      {
        // The deviation is fixed at zero in this branch, so it is only nonzero when the value
        // falls outside the interval.
        if (domain.Value.IncludesParameter(value))
        {
          DA.SetData(0, new GH_Boolean(true));
          DA.SetData(1, new GH_Number(0));

        }
        else
        {
          DA.SetData(0, new GH_Boolean(false));

          // Min and Max make the result independent of the interval's direction. For the domain 0
          // to 1, value 1.5 gives min(1.5, 0.5) = 0.5, and value -2 gives min(2, 3) = 2.
          DA.SetData(1, new GH_Number(Math.Min(
            Math.Abs(value - domain.Value.Min),
            Math.Abs(value - domain.Value.Max)
            )));
        }
      }
    }
  }
}
