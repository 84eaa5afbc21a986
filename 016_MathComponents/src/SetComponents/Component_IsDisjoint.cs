/*
 * Reports whether two lists share no items. The distinct non-null items of input A are loaded into
 * a lookup table. Input B is then scanned against that table, and the boolean output becomes false
 * at the first match and true otherwise.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.SetComponents
{
    public class Component_IsDisjoint : GH_Component
    {
        public Component_IsDisjoint()
            : base("Disjoint", "Disjoint", "Test whether two sets are disjoint.", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{81800098-1060-4e2b-80D4-17F835CC825F}");

        protected override System.Drawing.Bitmap Icon => MathComponents.My.Resources.Resources.DisjointSets_24x24;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set A", "A", "First set.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Set B", "B", "Second set.", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Result", "R", "True if none of the items in A occur in B.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var A_set = new List<IGH_QuickCast>();
            var B_set = new List<IGH_QuickCast>();

            // Both lists must be read. The && short-circuits, so B is not read when A fails, and
            // in either failure case no result is written.
            if (DA.GetDataList(0, A_set) && DA.GetDataList(1, B_set))
            {
                var tableA = new IGH_QuickCastTable();
                var loopTo = A_set.Count - 1;
                for (int i = 0; i <= loopTo; i++)
                {
                    // Nulls are skipped, and the IsDefined guard stops the same value being added
                    // twice, so the table holds each distinct item of A once.
                    if (A_set[i] is not null && !tableA.IsDefined(A_set[i]))
                    {
                        tableA.AddItem(A_set[i]);
                    }
                }

                var loopTo1 = B_set.Count - 1;
                for (int i = 0; i <= loopTo1; i++)
                {
                    // One shared item is enough. For A = {1, 2} and B = {3, 2}, the second B item
                    // matches and the result is false without checking further.
                    if (B_set[i] is not null && tableA.IsDefined(B_set[i]))
                    {
                        DA.SetData(0, false);
                        return;
                    }
                }

                // Reached when no B item was found in A, which includes an empty B or a B holding
                // only nulls.
                DA.SetData(0, true);
            }
        }
    }
}
