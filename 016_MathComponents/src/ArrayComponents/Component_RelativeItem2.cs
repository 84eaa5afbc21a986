/*
 * Pairs each item of tree A with an item of tree B found by a relative offset. The offset text is
 * parsed into a GH_PathOffset, which takes the path and index of every item in A and computes a
 * path and index in B, applying the wrap flags at B's bounds. Successful pairs are appended under
 * A's path in both outputs, so the outputs share paths and lengths. All five inputs must be
 * retrieved before any pairing runs.
 */
using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_RelativeItem2 : GH_Component
    {
        public Component_RelativeItem2()
          : base("Relative Items", "RelItem2", "Retrieve a relative item combo from two data trees", "Sets", "Tree")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Tree A", "A", "First Data Tree", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Tree B", "B", "Second Data Tree", GH_ParamAccess.tree);
            pManager.AddTextParameter("Offset", "O", "Relative offset for item combo", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Wrap Paths", "Wp", "Wrap paths when the shift is out of bounds", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Wrap Items", "Wi", "Wrap items when the shift is out of bounds", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Item A", "A", "Item in tree A", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Item B", "B", "Relative item in tree B", GH_ParamAccess.tree);
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary | GH_Exposure.obscure;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{2653B135-4DF1-4a6b-820C-55E2AD3BC1E0}");
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return Resources.RelativeItem2_24x24;
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_Goo> structureA = null;
            GH_Structure<IGH_Goo> structureB = null;
            string mask = null;
            bool pathWrap = false;
            bool itemWrap = false;

            if (DA.GetDataTree(0, out structureA))
            {
                if (DA.GetDataTree(1, out structureB))
                {
                    if (DA.GetData(2, ref mask))
                    {
                        if (DA.GetData(3, ref pathWrap) && DA.GetData(4, ref itemWrap))
                        {
                            // ParseString returns null for text it cannot read, which produces an
                            // error message and no output.
                            GH_PathOffset offset = GH_PathOffset.ParseString(mask);
                            if (offset == null) {
                                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Offset mask is not valid");
                                return;
                            }
                            // The wrap flags default to false and are set on the offset before any
                            // lookup.
                            offset.PathWrap = pathWrap;
                            offset.ItemWrap = itemWrap;

                            GH_Structure<IGH_Goo> srcAs = new GH_Structure<IGH_Goo>();
                            GH_Structure<IGH_Goo> srcBs = new GH_Structure<IGH_Goo>();

                            for (int i = 0; i <= structureA.PathCount - 1; i++)
                            {
                                GH_Path currentPath = structureA.get_Path(i);

                                // Branches[i] and get_Path(i) refer to the same branch, so j runs
                                // over the items stored under currentPath.
                                for (int j = 0; j <= structureA.Branches[i].Count - 1; j++)
                                {
                                    GH_Path path;
                                    int index;

                                    // The lookup is resolved against structureB, so bounds and
                                    // wrapping use B's paths and branch lengths while j comes from
                                    // A. An A item with no partner in B is dropped from both
                                    // outputs.
                                    if (offset.OffsetPath(currentPath, j, structureB, out path, out index))
                                    {
                                        IGH_Goo itemA = structureA.get_DataList(currentPath)[j];
                                        // path and index are the values OffsetPath produced for
                                        // tree B, so this reads the partner item.
                                        IGH_Goo itemB = structureB.get_DataList(path)[index];

                                        // Both items are stored under A's path, so the outputs
                                        // line up by path and position, and B's own path is not
                                        // kept.
                                        srcAs.Append(itemA, currentPath);
                                        srcBs.Append(itemB, currentPath);
                                    }
                                }
                            }

                            // If tree A has no items, both outputs are empty trees.
                            DA.SetDataTree(0, srcAs);
                            DA.SetDataTree(1, srcBs);
                        }
                    }
                }
            }
        }
    }
}
