/*
 * Finds the smallest and largest of a list of numbers and outputs them as one ascending interval.
 * Null or invalid items are skipped. If every item is skipped, the output is an unset interval. An
 * empty or unreadable list sets no output at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.DomainComponents
{
  public class Component_NumericBounds : GH_Component
  {
    public Component_NumericBounds()
      : base
        (
            "Bounds",
            "Bnd",
            "Create a numeric domain which encompasses a list of numbers.",
            "Maths",
            "Domain"
        )
    {

    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddNumberParameter("Numbers", "N", "Numbers to include in Bounds", GH_ParamAccess.list);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddIntervalParameter("Domain", "I", "Numeric Domain between the lowest and highest numbers in {N}", GH_ParamAccess.item);

    }

    #region Component overrides

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<GH_Number> values = new List<GH_Number>();

      if (DA.GetDataList(0, values) && values.Count > 0)
      {
        // The seeds are the extreme doubles, so the first valid number replaces both. For example,
        // 3, -1, 7 gives -1 to 7.
        double min = Double.MaxValue;
        double max = Double.MinValue;

        // This flag separates "all items skipped" from a real result. Without it, the untouched
        // seeds would be emitted as a reversed interval.
        bool atleastone = false;

        foreach (GH_Number val in values)
        {
          if (val != null && val.IsValid)
          {
            atleastone = true;
            min = Math.Min(min, val.Value);
            max = Math.Max(max, val.Value);
          }
        }

        // Interval.Unset marks the output as having no meaningful bounds instead of leaving it
        // empty.
        if (!atleastone)
        {
          DA.SetData(0, new GH_Interval(Interval.Unset));
          return;
        }

        //Values
        Interval domain = new Interval(min, max);

        //Set outputs
        DA.SetData(0, new GH_Interval(domain));

      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.secondary;
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
                return My.Resources.Resources.NumericBounds_24x24;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{F44B92B0-3B5B-493a-86F4-FD7408C3DAF3}"); }
    }

    #endregion
  }
}
