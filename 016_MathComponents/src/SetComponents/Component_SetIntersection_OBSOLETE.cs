/*
 * Intersects two lists. The distinct non-null items of A fill a lookup table, and each non-null
 * item of B found there is appended to the output list. The component is registered as hidden, so
 * it is kept out of the component panels while its own ComponentGuid identifies it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.SetComponents
{
    public class Component_SetIntersection_OBSOLETE : GH_Component
    {
        public Component_SetIntersection_OBSOLETE()
            : base("Set Intersection", "Intersection", "Creates the intersection of two sets (the collection of unique objects present in both sets).", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid => new Guid("{8A55F680-CF53-4634-A486-B828DE92B71D}");

        protected override System.Drawing.Bitmap Icon => MathComponents.My.Resources.Resources.SetIntersection_24x24;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set A", "A", "First set for Intersection", GH_ParamAccess.list);
            pManager.AddGenericParameter("Set B", "B", "Second set for Intersection", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.AddGenericParameter("Union", "U", "The Set Union of A and B", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var A_set = new List<IGH_QuickCast>();
            var B_set = new List<IGH_QuickCast>();

            // Output is only set when both lists are read.
            if (DA.GetDataList(0, A_set) && DA.GetDataList(1, B_set))
            {
                var tableA = new IGH_QuickCastTable();
                var output = new List<IGH_QuickCast>(Math.Min(A_set.Count, B_set.Count));

                var loopTo = A_set.Count - 1;
                for (int i = 0; i <= loopTo; i++)
                {
                    // A is deduplicated into the table, but B is not.
                    if (A_set[i] is not null && !tableA.IsDefined(A_set[i]))
                    {
                        tableA.AddItem(A_set[i]);
                    }
                }

                var loopTo1 = B_set.Count - 1;
                for (int i = 0; i <= loopTo1; i++)
                {
                    // Items are taken from B, so B's order and repeats survive. For example, A =
                    // {1, 2} with B = {2, 2, 3} gives {2, 2}, where the variable-input
                    // intersection would give {2}.
                    if (B_set[i] is not null && tableA.IsDefined(B_set[i]))
                    {
                        output.Add(B_set[i]);
                    }
                }

                DA.SetDataList(0, output);
            }
        }
    }
}
