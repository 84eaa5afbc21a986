/*
 * Collects every index at which list S holds an item comparing equal to Member, and outputs those
 * indices together with their count.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace MathComponents.SetComponents
{
    public class Component_SetMemberIndex : GH_Component
    {
        public Component_SetMemberIndex() : base("Member Index", "MIndex", "Find the occurences of a specific member in a set.", "Sets", "Sets")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{3FF27857-B988-417a-B495-B24C733DBD00}");
        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.MemberIndex_24x24;


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set", "S", "Set to operate on.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Member", "M", "Member to search for.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Index", "I", "Indices of member.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "N", "Number of occurences of the member.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_QuickCast> S = new List<IGH_QuickCast>();
            IGH_QuickCast M = null;

            // Both inputs must be read before anything is produced; if either read fails, no
            // output is set.
            if (DA.GetDataList(0, S) && DA.GetData(1, ref M))
            {
                // The list is filled in ascending order. With no match it stays empty and Count is
                // 0, and the component does not fail.
                List<int> indices = new List<int>();
                for (int i = 0; i <= S.Count - 1; i++)
                {
                    // Nulls are skipped before the comparison, which is made from M toward each
                    // member. For example, S={a, b, a} with M=a gives indices {0, 2} and Count 2.
                    if (!(S[i] is null) && M.QC_CompareTo(S[i]) == 0)
                        indices.Add(i);
                }

                DA.SetDataList(0, indices);
                DA.SetData(1, indices.Count);
            }
        }
    }
}
