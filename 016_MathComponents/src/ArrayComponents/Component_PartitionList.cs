/*
 * Grasshopper component that splits a list into consecutive chunks, with sizes taken from a size
 * list that is cycled until all items are used. Each chunk becomes its own branch under the
 * input's target path, numbered from zero. A zero size yields an empty branch at its position.
 * Negative sizes count as zero, and a size total of zero is rejected because no chunk could ever
 * consume items.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_PartitionList : GH_Component
    {
        public Component_PartitionList()
            : base("Partition List", "Partition", "Partition a list into sub-lists", "Sets", "List")
        {
            // Hidden switches off the preview of this component's output.
            Hidden = true;
        }

        protected override Bitmap Icon
        {
            get { return Resources.PartitionList_24x24; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{5A93246D-2595-4c28-BC2D-90657634F92A}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List to partition", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Size", "S", "Size of partitions", GH_ParamAccess.list);

            var sizeParam = (Param_Integer)pManager[1];
            // Default sizes alternate 3 and 2 when nothing is connected.
            sizeParam.SetPersistentData(3, 2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Chunks", "C", "List chunks", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var L = new List<IGH_Goo>();
            var partSizes = new List<int>();

            DA.GetDataList(0, L);
            DA.GetDataList(1, partSizes);
            // Either list being empty means no partition and no output.
            if (L.Count == 0 || partSizes.Count == 0) return;

            int total = 0;
            for (int i = 0; i <= partSizes.Count - 1; i++)
            {
                if (partSizes[i] < 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Partial list lengths cannot be negative.");
                    partSizes[i] = 0;
                }
                total += partSizes[i];
            }

            // This check makes the loop below end: with at least one positive size, every full
            // cycle through the sizes advances p.
            if (total == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The sum-total of all partition sizes must be larger than zero");
                return;
            }

            int cSize = -1;
            int p = 0;
            GH_Structure<IGH_Goo> structure = new GH_Structure<IGH_Goo>();
            var basePath = DA.ParameterTargetPath(0);
            int branch = -1;

            // Trace for 7 items and sizes {3, 2}: branch 0 takes items 0-2 and branch 1 takes
            // items 3-4. Branch 2 (size 3 again) takes items 5-6, clipped to the list end, and
            // then the loop stops.
            while (true)
            {
                branch++;
                cSize++;
                if (cSize >= partSizes.Count)
                {
                    cSize = 0;
                }

                int size = partSizes[cSize];
                // Zero-size entries still claim a branch number, so branch indices stay aligned
                // with the size pattern.
                if (size == 0)
                {
                    structure.EnsurePath(basePath.AppendElement(branch));
                }
                else
                {
                    int start = p;
                    // Math.Min clips the last chunk when fewer items remain than the size asks
                    // for.
                    int end = Math.Min(p + size, L.Count);

                    if (start >= end) break;

                    List<IGH_Goo> list = new List<IGH_Goo>();
                    for (int k = start; k <= end - 1; k++)
                    {
                        list.Add(L[k]);
                    }

                    structure.AppendRange(list, basePath.AppendElement(branch));
                    p = end;

                    if (p >= L.Count)
                    {
                        break;
                    }
                }
            }
            DA.SetDataTree(0, structure);
        }
    }
}
