/*
 * Outputs the items of input A that do not occur in input B. The distinct non-null items of B are
 * loaded into a lookup table first. A is then walked in order, and each non-null item absent from
 * the table is appended to the output list. Repeats within A are not collapsed, since only B feeds
 * the membership test.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.SetComponents
{
    public class Component_SetDifference : GH_Component
    {
        public Component_SetDifference()
            : base("Set Difference", "Difference", "Create the difference of two sets (the collection of objects present in A but not in B).", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid => new Guid("{E3B1A10C-4D49-4140-B8E6-0B5732A26C31}");

        protected override System.Drawing.Bitmap Icon => MathComponents.My.Resources.Resources.SetDifference_24x24;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set A", "A", "Set to subtract from.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Set B", "B", "Substraction set.", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Union", "U", "The Set Difference of A minus B", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var A_set = new List<IGH_QuickCast>();
            var B_set = new List<IGH_QuickCast>();

            // Nothing is written unless both lists are read.
            if (DA.GetDataList(0, A_set) && DA.GetDataList(1, B_set))
            {
                var tableB = new IGH_QuickCastTable();
                var output = new List<IGH_QuickCast>(Math.Min(A_set.Count, B_set.Count));

                var loopTo = B_set.Count - 1;
                for (int i = 0; i <= loopTo; i++)
                {
                    // The table must be built from B before A is filtered against it in the next
                    // loop.
                    if (B_set[i] is not null && !tableB.IsDefined(B_set[i]))
                    {
                        tableB.AddItem(B_set[i]);
                    }
                }

                var loopTo1 = A_set.Count - 1;
                for (int i = 0; i <= loopTo1; i++)
                {
                    // For example, A = {1, 2, 2, 3} with B = {2} gives {1, 3}, and A = {1, 1} with
                    // an empty B gives {1, 1}. A's order and repeats are kept.
                    if (A_set[i] is not null && !tableB.IsDefined(A_set[i]))
                    {
                        output.Add(A_set[i]);
                    }
                }

                DA.SetDataList(0, output);
            }
        }
    }
}
