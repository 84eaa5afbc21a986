/*
 * Tests whether every non-null item of input B also occurs in input A, so that B is a subset of A.
 * The distinct items of A go into a lookup table first. B is then scanned, and the first item
 * missing from the table ends the solve with false; if none is missing the output is true.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.SetComponents
{
    public class Component_IsSubset : GH_Component
    {
        public Component_IsSubset()
            : base("SubSet", "SubSet", "Test two sets for inclusion.", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid => new Guid("{4CFC0BB0-0745-4772-A520-39F9BF3D99BC}");

        protected override System.Drawing.Bitmap Icon => MathComponents.My.Resources.Resources.SubSet_24x24;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set A", "A", "Super set.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Set B", "B", "Sub set.", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Result", "R", "True if all items in B are present in A.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var A_set = new List<IGH_QuickCast>();
            var B_set = new List<IGH_QuickCast>();

            // The result is only written when both lists are read, and a failed read of A skips
            // reading B.
            if (DA.GetDataList(0, A_set) && DA.GetDataList(1, B_set))
            {
                var tableA = new IGH_QuickCastTable();

                var loopTo = A_set.Count - 1;
                for (int i = 0; i <= loopTo; i++)
                {
                    if (A_set[i] is not null && !tableA.IsDefined(A_set[i]))
                    {
                        tableA.AddItem(A_set[i]);
                    }
                }

                var loopTo1 = B_set.Count - 1;
                for (int i = 0; i <= loopTo1; i++)
                {
                    // One missing item is enough to fail. For example, A = {1, 2} and B = {2, 5}
                    // stops at 5 with false.
                    if (B_set[i] is not null && !tableA.IsDefined(B_set[i]))
                    {
                        DA.SetData(0, false);
                        return;
                    }
                }

                // Repeated items in B are accepted, and an empty B yields true because no item can
                // be missing.
                DA.SetData(0, true);
            }
        }
    }
}
