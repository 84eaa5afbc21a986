/*
 * Turns a list of numbers into a chain of intervals, where each interval starts where the previous
 * one ended. In additive mode each number after the first is a step added to a running total.
 * Otherwise each number is used directly as the next boundary. A list with a single number
 * produces an empty list of domains.
 */
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MathComponents.DomainComponents
{
    public class Component_MakeConsecutiveDomains : GH_Component
    {
        public Component_MakeConsecutiveDomains()
          : base("Consecutive Domains", "Consec", "Create consecutive domains from a list of numbers", "Maths", "Domain")
        { }

      protected override System.Drawing.Bitmap Icon
      {
        get
        {
          return My.Resources.Resources.ConsecutiveIntervals_24x24;
        }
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
        get
        { return new Guid("{95992B33-89E1-4d36-BD35-2754A11AF21E}"); }
      }

      protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Numbers", "N", "Numbers for consecutive domains", GH_ParamAccess.list, new double[] { 0, 0.5, 1, 1.5, 2 });
            // Additive defaults to true, so the default numbers are treated as step sizes, not as
            // boundaries.
            pManager.AddBooleanParameter("Additive", "A", "If True, values are added to a sum-total", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domains", "D", "Domains describing the spaces between the numbers", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> values = new List<double>();
            bool add = true;

            if (DA.GetDataList(0, values) && DA.GetData(1, ref add) && values.Count > 0)
            {
                double first = values[0];
                // The first value is only ever a starting boundary and never a step. With the
                // defaults 0, 0.5, 1, 1.5, 2 additive gives 0–0.5, 0.5–1.5, 1.5–3, 3–5, while
                // non-additive gives 0–0.5, 0.5–1, 1–1.5, 1.5–2.
                double addon = first;

                List<Interval> outputs = new List<Interval>();

                for (int i = 1; i < values.Count; i++)
                {
                    if (add)
                        addon = first + values[i];
                    else
                        addon = values[i];

                    outputs.Add(new Interval(first, addon));

                    // Carrying the end forward makes the output domains share boundaries with no
                    // gaps or overlaps between neighbours.
                    first = addon;
                }

                DA.SetDataList(0, outputs);
            }
        }
    }
}
