/*
 * Reports the structure of a data tree. It reads the whole tree in one call and walks its paths in
 * order. It outputs the list of paths, the item count of each branch at the same list position,
 * and the total number of paths. For branches {0} with 3 items and {1} with 5, the outputs are
 * paths [{0},{1}], lengths [3,5] and count 2.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_TreeStatistics : GH_Component
    {

        public Component_TreeStatistics()
          : base("Tree Statistics", "TStat", "Get some statistics regarding a data tree.", "Sets", "Tree")
        {
        }


        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary | GH_Exposure.obscure;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.DataTreeStatistics_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{99BEE19D-588C-41a0-B9B9-1D00FB03EA1A}");
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Tree", "T", "Data Tree to analyze", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPathParameter("Paths", "P", "All the paths of the tree", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Length", "L", "The length of each branch in the tree", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "C", "Number of paths and branches in the tree", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_Goo> tree = null;
            // If the tree cannot be fetched, no output is set for this iteration.
            if (DA.GetDataTree(0, out tree))
            {
                List<GH_Path> paths = new List<GH_Path>();
                List<int> lengths = new List<int>();
                // Stays 0 when the tree is null, which gives empty lists and a count of 0.
                int pathCount = 0;

                if (tree != null)
                {
                    pathCount = tree.PathCount;
                    for (int p = 0; p <= pathCount - 1; p++)
                    {
                        paths.Add(tree.get_Path(p));
                        // The branch is fetched by the same index as its path, so lengths[p]
                        // belongs to paths[p], and an empty branch gives 0.
                        lengths.Add(tree.get_Branch(p).Count);
                    }
                }

                DA.SetDataList(0, paths);
                DA.SetDataList(1, lengths);
                // Count is the number of paths, not the number of items in the tree.
                DA.SetData(2, pathCount);
            }
        }
    }
}
