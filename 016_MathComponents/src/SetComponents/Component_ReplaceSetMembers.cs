/*
 * Replaces or removes members of list S that compare equal to any item in Find. With no Replace
 * items, matching members are dropped. Otherwise each match is swapped for the Replace item at the
 * same position as the Find item it hit. An empty Set produces no output, an empty Find passes S
 * through unchanged, and unequal Find and Replace counts stop with an error.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace MathComponents.SetComponents
{
    public class Component_ReplaceSetMembers : GH_Component
    {
        public Component_ReplaceSetMembers() : base("Replace Members", "Replace", "Replace members in a set.", "Sets", "Sets")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{BAFAC914-EDE4-4a59-A7B2-CC41BC3DE961}");
        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.ReplaceMember_24x24;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set", "S", "Set to operate on.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Find", "F", "Item(s) to replace.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Replace", "R", "Item(s) to replace with.", GH_ParamAccess.list);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "Sets with replaced members.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_QuickCast> S = new List<IGH_QuickCast>();
            List<IGH_QuickCast> F = new List<IGH_QuickCast>();
            List<IGH_QuickCast> R = new List<IGH_QuickCast>();

            if (DA.GetDataList(0, S) && DA.GetDataList(1, F))
            {
                // Replace is optional, so the outcome of this read is ignored, and an empty R
                // selects the removal branch below.
                DA.GetDataList(2, R);

                if (S.Count > 0)
                {
                    if (F.Count == 0)
                    {
                        DA.SetDataList(0, S);
                        return;
                    }

                    List<IGH_QuickCast> output = new List<IGH_QuickCast>();

                    if (R.Count == 0)
                    {
                        for (int i = 0; i <= S.Count - 1; i++)
                        {
                            // Here match means keep: it starts true and is cleared when S[i]
                            // equals any Find item, so S={1, 2, 3, 2}, F={2} gives {1, 3}. Null
                            // members never clear it and are kept.
                            bool match = true;
                            for (int j = 0; j <= F.Count - 1; j++)
                            {
                                // S[i] is null-checked before it is called, like the other
                                // components.
                                if (S[i] != null && S[i].QC_CompareTo(F[j]) == 0)
                                {
                                    match = false;
                                    break;
                                }
                            }
                            if (match)
                                output.Add(S[i]);
                        }
                    }
                    else
                    {

                        if (F.Count != R.Count)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal numbers of F and R items");
                            return;
                        }

                        for (int i = 0; i <= S.Count - 1; i++)
                        {
                            var x = S[i];

                            // Only the first matching Find item is used, and the substituted value
                            // is not searched again. So S={1, 2, 3}, F={2, 3}, R={3, 6} gives {1,
                            // 3, 6}, not {1, 6, 6}.
                            for (int j = 0; j <= F.Count - 1; j++)
                            {
                                if (x != null && x.QC_CompareTo(F[j]) == 0)
                                {
                                    x = R[j];
                                    break;
                                }
                            }
                            // Every position is emitted, matched or not, so the result has the
                            // same length as S, nulls included.
                            output.Add(x);
                        }
                    }
                    DA.SetDataList(0, output);
                }
            }
        }
    }
}
