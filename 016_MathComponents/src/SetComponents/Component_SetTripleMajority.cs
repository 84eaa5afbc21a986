/*
 * Outputs the distinct items that appear in at least two of the three input lists, using QuickCast
 * hash tables as sets. A first pass records every item of A in touched. Passes over B and C then
 * emit any item already in touched and add the rest to it. The per-list tables inB and inC stop
 * repeats within one list from counting twice, and dbl stops any result item from being emitted
 * more than once.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace MathComponents.SetComponents
{
    public class Component_SetTripleMajority : GH_Component
    {
        public Component_SetTripleMajority() : base("Set Majority", "Majority", "Determine majority member presence amongst three sets.", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{D4136A7B-7422-4660-9404-640474BD2725}");
        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.SetMajority_24x24;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set A", "A", "First set.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Set B", "B", "Second set.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Set C", "C", "Third set.", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "Set containing all unique elements in that occur in at least two of the input sets.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_QuickCast> A = new List<IGH_QuickCast>();
            List<IGH_QuickCast> B = new List<IGH_QuickCast>();
            List<IGH_QuickCast> C = new List<IGH_QuickCast>();

            if (DA.GetDataList(0, A) && DA.GetDataList(1,B) && DA.GetDataList(2,C))
            {
                // touched holds items seen in any earlier list, dbl holds items already emitted,
                // and inB and inC hold items already seen in the current list.
                IGH_QuickCastTable touched = new IGH_QuickCastTable();
                IGH_QuickCastTable dbl = new IGH_QuickCastTable();
                IGH_QuickCastTable inB = new IGH_QuickCastTable();
                IGH_QuickCastTable inC = new IGH_QuickCastTable();
                List<IGH_QuickCast> result = new List<IGH_QuickCast>();

                // Repeats within A do no harm here because touched only records presence, so A={1,
                // 1} with empty B and C yields an empty result.
                for (int i = 0; i <= A.Count - 1; i++)
                {
                    if (!(A[i] is null) && !touched.IsDefined(A[i]))
                        touched.AddItem(A[i]);
                }

                for (int i = 0; i <= B.Count - 1; i++)
                {
                    if (!(B[i] is null) && !inB.IsDefined(B[i]))
                    {
                        inB.AddItem(B[i]);
                        // A hit in touched means the item was seen earlier in A; repeats within B
                        // are skipped, so two copies inside B alone never count as a majority.
                        if (touched.IsDefined(B[i]))
                        {
                            // Result order follows the first qualifying occurrence, with B items
                            // before C items: A={2, 1}, B={1, 2}, C={} gives {1, 2}.
                            if (!dbl.IsDefined(B[i]))
                            {
                                dbl.AddItem(B[i]);
                                result.Add(B[i]);
                            }
                        }
                        else
                            touched.AddItem(B[i]);
                    }
                }
                // Same rule as for B; an item seen in A or B is emitted on its first occurrence
                // in C. Example: A={1}, B={2}, C={1,2,3} gives {1,2}.
                for (int i = 0; i <= C.Count - 1; i++)
                {
                    if (!(C[i] is null) && !inC.IsDefined(C[i]))
                    {
                        inC.AddItem(C[i]);
                        if (touched.IsDefined(C[i]))
                        {
                            // An item in all three lists is already in dbl from the B pass, so
                            // A={1}, B={1}, C={1} gives {1} only once.
                            if (!dbl.IsDefined(C[i]))
                            {
                                dbl.AddItem(C[i]);
                                result.Add(C[i]);
                            }
                        }
                        else
                            touched.AddItem(C[i]);
                    }
                }

                // The output is empty, not missing, when no item reaches two lists.
                DA.SetDataList(0, result);
            }
        }
    }
}
