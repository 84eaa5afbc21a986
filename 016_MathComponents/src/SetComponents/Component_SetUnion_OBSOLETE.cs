/*
 * Hidden older Set Union that outputs the distinct non-null items of A followed by the new ones
 * from B. Duplicates are detected with one shared IGH_QuickCastTable across both lists. For
 * example, A = [1, 2, 2] and B = [2, 3] give [1, 2, 3].
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.SetComponents
{
    public class Component_SetUnion_OBSOLETE : GH_Component
    {
        public Component_SetUnion_OBSOLETE()
            : base("Set Union", "SUnion", "Creates the union of two sets (the collection of unique objects present in either set).", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{AB34845D-4AB9-4ff4-8870-EEDD0C5594CB}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return My.Resources.Resources.SetUnion_24x24; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set A", "A", "First set for Union.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Set B", "B", "Second set for Union.", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Union", "U", "The Set Union of A and B.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_QuickCast> A = new List<IGH_QuickCast>();
            List<IGH_QuickCast> B = new List<IGH_QuickCast>();
            // Both lists must be read; if either fails, no union is output.
            if(DA.GetDataList(0, A) && DA.GetDataList(1, B))
            {
                // One table for both loops, so an item in B equal to any earlier item of A is
                // dropped.
                IGH_QuickCastTable table = new IGH_QuickCastTable();
                // Capacity covers the case where every item is distinct and non-null.
                List<IGH_QuickCast> result = new List<IGH_QuickCast>(A.Count + B.Count);
                for(int i = 0; i < A.Count; i++)
                {
                    if(A[i] != null && !table.IsDefined(A[i]))
                    {
                        table.AddItem(A[i]);
                        result.Add(A[i]);
                    }
                }
                // B is processed after A, so items from A always come first and keep their order.
                for(int j = 0; j < B.Count; j++)
                {
                    if(B[j] != null && !table.IsDefined(B[j]))
                    {
                        table.AddItem(B[j]);
                        result.Add(B[j]);
                    }
                }
                DA.SetDataList(0, result);
            }
        }
    }
}
