/*
 * A hidden, number-only version of truncation. It clamps the factor to the range 0 to 1, sorts a
 * copy of the input and outputs the items left after removing the factor times half the count from
 * each end. An empty list or a factor of 1 produces no output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.OperatorComponents
{
    public class Component_Truncate_OBSOLETE : GH_Component
    {
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Input", "I", "Input values for mass addition", GH_ParamAccess.list);
            pManager.AddNumberParameter("Truncation factor", "t", "Truncation factor. Must be between 0.0 (no trucation) and 1.0 (full truncation)", GH_ParamAccess.item, 0d);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Result", "T", "Truncated set", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var numbers = new List<GH_Number>();
            GH_Number no_trunc = null;

            if (DA.GetDataList(0, numbers) && DA.GetData(1, ref no_trunc))
            {
                if (numbers.Count == 0)
                {
                    return;
                }

                // The copy means the sort reorders this list rather than the one filled by
                // GetDataList.
                var data = new List<GH_Number>(numbers.Count);
                data.AddRange(numbers);
                double trunc_factor = no_trunc.Value;

                // The factor is clamped rather than rejected, so -0.2 acts as 0 and 3 acts as 1.
                trunc_factor = System.Math.Max(trunc_factor, 0d);
                trunc_factor = System.Math.Min(trunc_factor, 1d);

                // A factor of 1 leaves the output unset.
                if (trunc_factor != 1d)
                {
                    // Convert.ToInt32 sends halves to the even integer: 6 items at factor 0.5 give
                    // 1.5, which rounds to 2 and keeps sorted indices 2 and 3.
                    int truncation_count = Convert.ToInt32(trunc_factor * 0.5 * data.Count);
                    data.Sort();

                    var reduced_data = new List<GH_Number>();
                    checked
                    {
                        // When the cut reaches half of an even count, the start index passes the
                        // end index and nothing is added. For example, 4 items at factor 0.9 cut 2
                        // from each end.
                        for (int i = truncation_count; i <= data.Count - 1 - truncation_count; i++)
                        {
                            reduced_data.Add(data[i]);
                        }
                    }
                    DA.SetDataList(0, reduced_data);
                }
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{A8DE2000-073D-412d-A0B2-3A4894BA71F8}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.BoxPlot_24x24;
            }
        }

        public Component_Truncate_OBSOLETE()
            : base("Truncate", "Trunc", "Perform truncation of numerical extremes", "Scalar", "Util")
        {
        }
    }
}
