/*
 * Builds the symmetric difference of two lists in two passes. The first pass outputs the non-null
 * items of A that are absent from B. The second appends the non-null items of B that are absent
 * from A to the same output. Each pass uses a lookup table built from the other list's distinct
 * non-null items. Because only the opposite list is deduplicated, repeats within A or within B
 * stay in the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.SetComponents
{
    public class Component_SetSymmetricDifference : GH_Component
    {
        public Component_SetSymmetricDifference()
            : base("Set Difference (S)", "ExDiff", "Create the symmetric difference of two sets (the collection of objects present in A or B but not both).", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{D2461702-3164-4894-8C10-ED1FC4B52965}");

        protected override System.Drawing.Bitmap Icon => MathComponents.My.Resources.Resources.SymmetricDifference_24x24;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set A", "A", "First set for symmetric difference.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Set B", "B", "Second set for symmetric difference.", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("ExDifference", "X", "The symmetric difference between A and B.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var A_set = new List<IGH_QuickCast>();
            var B_set = new List<IGH_QuickCast>();

            // No output is written unless both lists are read.
            if (DA.GetDataList(0, A_set) && DA.GetDataList(1, B_set))
            {
                var tableB = new IGH_QuickCastTable();
                var output = new List<IGH_QuickCast>(Math.Min(A_set.Count, B_set.Count));

                // remove duplicates from B
                var loopTo = B_set.Count - 1;
                for (int i = 0; i <= loopTo; i++)
                {
                    if (B_set[i] is not null && !tableB.IsDefined(B_set[i]))
                    {
                        tableB.AddItem(B_set[i]);
                    }
                }

                // j is shared by both output passes, and each loop resets it to 0.
                int j;
                var loopTo1 = A_set.Count - 1;
                for (j = 0; j <= loopTo1; j++)
                {
                    // This pass gives the first half of the result, in A's order.
                    if (A_set[j] is not null && !tableB.IsDefined(A_set[j]))
                    {
                        output.Add(A_set[j]);
                    }
                }

                // remove duplicates from A
                var tableA = new IGH_QuickCastTable();
                // The table is built from the full A list, not from the first pass's output. Any B
                // item matching anything in A is therefore excluded, even items of A that were
                // themselves dropped.
                var loopTo2 = A_set.Count - 1;
                for (int i = 0; i <= loopTo2; i++)
                {
                    if (A_set[i] is not null && !tableA.IsDefined(A_set[i]))
                    {
                        tableA.AddItem(A_set[i]);
                    }
                }

                var loopTo3 = B_set.Count - 1;
                for (j = 0; j <= loopTo3; j++)
                {
                    // B's part is appended after A's part. For example, A = {1, 1, 2} with B = {2,
                    // 3, 3} gives {1, 1, 3, 3}.
                    if (B_set[j] is not null && !tableA.IsDefined(B_set[j]))
                    {
                        output.Add(B_set[j]);
                    }
                }

                DA.SetDataList(0, output);
            }
        }
    }
}
