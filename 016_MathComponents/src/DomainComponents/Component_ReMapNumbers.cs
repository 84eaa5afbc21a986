using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

namespace MathComponents.DomainComponents
{
  /// <summary>
  /// Remap numbers into a new domain.
  /// </summary>
  public class Component_RemapNumbers_OBSOLETE : GH_Component
  {
    public Component_RemapNumbers_OBSOLETE()
      : base
        (
            "Remap Numbers",
            "ReMap",
            "Remap numbers into a new numeric domain",
            "Maths",
            "Domain"
        )
    {

    }
    public override GH_Exposure Exposure => GH_Exposure.hidden;
    public override Guid ComponentGuid => new Guid("{9624AEEB-F2A1-49da-B1C7-8789DB217177}");

    protected override System.Drawing.Bitmap Icon => My.Resources.Resources.RemapNumbers_24x24;

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddNumberParameter("Values", "V", "Values to remap", GH_ParamAccess.list);
      pManager.AddIntervalParameter("Source", "S", "Optional source domain. If left blank, the value range will be used.", GH_ParamAccess.item);
      pManager.AddIntervalParameter("Target", "T", "Target domain", GH_ParamAccess.item, new Interval(0, 1));
      pManager[1].Optional = true;
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Result", "R", "Remapped numbers.", GH_ParamAccess.list);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<double> nums = new List<double>();
      // Source stays Unset when no input is given, which triggers the search for the range of the
      // values.
      Interval sourceDom = Interval.Unset;
      Interval targetDom = Interval.Unset;

      if (DA.GetDataList(0, nums))
      {
        DA.GetData(1, ref sourceDom);
        if (DA.GetData(2, ref targetDom) &&
            nums.Count > 0 && targetDom.IsValid)
        {
          //Find current min and max if required.
          //If the domain is not valid, search for the domain in the
          //number set.

          //Astonishingly, numbers can be infinity, so
          //the unset sentinel values don't work here.

          //And when i remap negative numbers into other domains,
          //the unset sentinel numbers stop working.
          //Who thought of negative numbers anyway?!?!
          if (!sourceDom.IsValid)
          {
            //Iterate over all values to establish the domain.
            var min = double.MaxValue;
            var max = double.MinValue;
            for (int i = 0; i < nums.Count; i++)
            {
              min = Math.Min(min, nums[i]);
              max = Math.Max(max, nums[i]);
            }

            sourceDom = new Interval(min, max);
          }

          // A zero-length domain on either side would divide by zero or collapse the result, so
          // every value maps to the target midpoint.
          if (sourceDom.IsSingleton || targetDom.IsSingleton)
          {
            //min and max are the same.
            //Set output values.
            for (int i = 0; i < nums.Count; i++)
              nums[i] = targetDom.Mid;
          }
          else
          {
            //Pre-calculate domain ratio.
            var d0 = 1.0f / sourceDom.Length;
            var d1 = targetDom.Length;

            for (int i = 0; i < nums.Count; i++)
            {
              //The number may technically be outside the min and max range.
              //It won't be remapped correctly!
              double remapped = (nums[i] - sourceDom.T0) * d0; //get normalized amount
              nums[i] = targetDom.T0 + remapped * d1; //interpolate into new domain
            }
          }

          DA.SetDataList(0, nums);
        }
      }
    }
  }

  /// <summary>
  /// Single-value remap where every input must be valid. Source defaults to [0,1].
  /// </summary>
  public class Component_RemapNumbers_OBSOLETE_AS_WELL : GH_Component
  {
    public Component_RemapNumbers_OBSOLETE_AS_WELL()
      : base
        (
            "Remap Numbers",
            "ReMap",
            "Remap numbers into a new numeric domain",
            "Maths",
            "Domain"
        )
    {

    }
    public override GH_Exposure Exposure => GH_Exposure.hidden;
    public override Guid ComponentGuid => new Guid("{FA314286-867B-41fa-A7F6-3F474197BB81}");

    protected override System.Drawing.Bitmap Icon => My.Resources.Resources.RemapNumbers_24x24;

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddNumberParameter("Value", "V", "Value to remap", GH_ParamAccess.item);
      pManager.AddIntervalParameter("Source", "S", "Optional source domain.", GH_ParamAccess.item, new Interval(0, 1));
      pManager.AddIntervalParameter("Target", "T", "Target domain", GH_ParamAccess.item, new Interval(0, 1));
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Result", "R", "Remapped number.", GH_ParamAccess.item);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      double num = double.NaN;
      Interval sourceDom = Interval.Unset;
      Interval targetDom = Interval.Unset;

      if (DA.GetData(0, ref num) &&
          DA.GetData(1, ref sourceDom) &&
          DA.GetData(2, ref targetDom) &&
          RhinoMath.IsValidDouble(num) && targetDom.IsValid && sourceDom.IsValid)
      {
        if (sourceDom.IsSingleton || targetDom.IsSingleton)
        {
          DA.SetData(0, targetDom.Mid);
        }
        else
        {
          // Example: 5 from [0,10] into [100,200] gives 0.5, then 150. Decreasing domains reverse
          // the direction.
          double remapped = (num - sourceDom.T0) / sourceDom.Length; //get normalized amount
          num = targetDom.T0 + remapped * targetDom.Length;           //interpolate into new domain

          DA.SetData(0, num);
        }
      }
    }
  }
}
