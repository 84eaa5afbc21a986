/*
 * Finds the member of list S closest to item D by asking D for its QuickCast distance to each
 * non-null member and keeping the smallest. A member whose distance throws inside the loop is
 * skipped, so only measurable members compete. The outputs are the winning member and its index,
 * or null and -1 with a warning when nothing could be measured.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace MathComponents.SetComponents
{
    public class Component_FindNearest : GH_Component
    {
        public Component_FindNearest() : base("Find similar member", "FSim", "Find the most similar member in a set.", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid => new Guid("{B4D4235F-14FF-4d4e-A29A-B358DCD2BAF4}");
        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.FindNearestMember_24x24;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "Data to search for.", GH_ParamAccess.item);
            pManager.AddGenericParameter("Set", "S", "Set to search.", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Hit", "H", "Member in S closest to D.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index", "i", "Index of H in set.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_QuickCast> S = new List<IGH_QuickCast>();
            IGH_QuickCast D = null;

            if (DA.GetData(0, ref D) && DA.GetDataList(1, S))
            {
                // -1 is the no-hit marker tested after the loop, and it is also what the Index
                // output reports in that case.
                int index = -1;
                double dMin = double.MaxValue;

                for (int i = 0; i <= S.Count - 1; i++)
                {
                    if (!(S[i] is null))
                    {
                        try
                        {
                            double d = D.QC_Distance(S[i]);
                            // Strict less-than keeps the earliest index on ties, so distances {3,
                            // 1, 1} give index 1. Once a distance of exactly zero is found, the
                            // scan stops and that member is reported.
                            if (d<dMin)
                            {
                                dMin = d;
                                index = i;
                                if (dMin == 0)
                                    break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                if (index<0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "None of the members in S could be measured");
                    DA.SetData(0, null);
                    DA.SetData(1, index);
                }
                else
                {
                    DA.SetData(0, S[index]);
                    DA.SetData(1, index);
                }

            }
        }
    }
}
