/*
 * Collapses runs of equal neighbours in a list to their first member and reports how many items
 * were dropped. Each non-null item is compared only against the last kept one. With Wrap on, a
 * final pass also treats the last and first kept items as neighbours. Null entries are discarded
 * without being counted.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace MathComponents.SetComponents
{
    public class Component_RemoveConsecutive : GH_Component
    {
        public Component_RemoveConsecutive() : base("Delete Consecutive", "DCon", "Delete consecutive similar members in a set.", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid => new Guid("{190D042C-2270-4bc1-81C0-4F90C170C9C9}");
        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.RemoveConsecutive_24x24;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set", "S", "Set to operate on.", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Wrap", "W", "If true, the last and first member are considered to be adjacent.", GH_ParamAccess.item,false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Set", "S", "Set with consecutive identical members removed.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "N", "Number of members removed.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_QuickCast> S = new List<IGH_QuickCast>();
            bool wrap = false;

            if (DA.GetDataList(0, S) && DA.GetData(1, ref wrap))
            {
                List<IGH_QuickCast> output = new List<IGH_QuickCast>();
                int deleteCount = 0;

                for (int i = 0; i <= S.Count - 1; i++)
                {
                    if (!(S[i] is null))
                    {
                        // The comparison is always against the last kept item rather than the raw
                        // previous entry, so nulls between equal items do not split a run: {1,
                        // null, 1} becomes {1} with Count 1.
                        if (output.Count==0)
                        {
                            output.Add(S[i]);
                        }
                        else if (output[output.Count - 1].QC_CompareTo(S[i]) == 0)
                        {
                            deleteCount++;
                        }
                        else
                        {
                            output.Add(S[i]);
                        }
                    }
                }

                // Wrap removes at most one item, the last kept one, when it equals the first. For
                // {1, 1, 2, 1} the loop gives {1, 2, 1} with Count 1, and this step then gives {1,
                // 2} with Count 2. Requiring more than one item stops a single survivor from being
                // compared with itself.
                if (wrap && output.Count > 1)
                {
                    if (output[0].QC_CompareTo(output[output.Count - 1])==0)
                    {
                        output.RemoveAt(output.Count - 1);
                        deleteCount++;
                    }
                }

                DA.SetDataList(0, output);
                DA.SetData(1, deleteCount);
            }
        }
    }
}
