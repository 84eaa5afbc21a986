/*
 * Builds one numeric interval from a start and an end number and outputs it as a Grasshopper
 * domain. Both inputs must be read before anything is set, and no reordering or validation is
 * applied to the pair.
 */
using System;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.DomainComponents
{
  public class Component_ConstructDomain : GH_Component
  {
    public Component_ConstructDomain()
      : base
        (
            "Construct Domain",
            "Dom",
            "Create a numeric domain from two numeric extremes.",
            "Maths",
            "Domain"
        )
    {

    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddNumberParameter("Domain start", "A", "Start value of numeric domain", GH_ParamAccess.item, 0);
      pManager.AddNumberParameter("Domain end", "B", "End value of numeric domain", GH_ParamAccess.item, 1);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddIntervalParameter("Domain", "I", "Numeric domain between {A} and {B}", GH_ParamAccess.item);

    }

    #region Component overrides

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      double a = 0;
      double b = 0;

      // Both inputs default to 0 and 1, so an unconnected component outputs 0 to 1; the values are
      // not sorted, so A=5, B=2 gives a decreasing domain from 5 down to 2.
      if (DA.GetData(0, ref a) && DA.GetData(1, ref b))
        DA.SetData(0, new Interval(a, b));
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
        return My.Resources.Resources.ComposeInterval_24x24;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{D1A28E95-CF96-4936-BF34-8BF142D731BF}"); }
    }

    #endregion
  }
}
