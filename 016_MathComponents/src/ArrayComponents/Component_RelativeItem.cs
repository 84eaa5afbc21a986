/*
 * Pairs each item of a tree with another item of the same tree that lies at a relative offset. The
 * offset text is parsed into a GH_PathOffset, which computes a partner path and index for every
 * item at path p and index j, applying the wrap flags when the shift leaves the tree. Each item
 * with a partner goes to output A and its partner to output B, both under p, so the two outputs
 * share paths and lengths. Offset texts containing certain keywords end the solve before the tree
 * is read. Two offset fields are reset in BeforeSolveInstance before each solution.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_RelativeItem : GH_Component
    {
        /// <summary>
        /// Created once in the constructor and cleared again before every solution.
        /// </summary>
        private readonly List<OffsetMethod> _methodPath;
        private OffsetMethod _methodIndex;

        public Component_RelativeItem()
          : base("Relative Item", "RelItem", "Retrieve a relative item combo from a data tree", "Sets", "Tree")
        {
            _methodPath = new List<OffsetMethod>();
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Tree", "T", "Tree to operate on", GH_ParamAccess.tree);
            pManager.AddTextParameter("Offset", "O", "Relative offset for item combo", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Wrap Paths", "Wp", "Wrap paths when the shift is out of bounds", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Wrap Items", "Wi", "Wrap items when the shift is out of bounds", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Item A", "A", "Tree item", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Item B", "B", "Tree item relative to A", GH_ParamAccess.tree);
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
                return new Guid("{FAC0D5BE-E3FF-4bbb-9742-EC9A54900D41}");
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return Resources.RelativeItem_24x24;
            }
        }

        /// <summary>
        /// Runs once before the solve iterations and resets the offset state, so nothing carries
        /// over from a previous solution.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            _methodPath.Clear();
            _methodIndex = OffsetMethod.None;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string mask = null;
            if (DA.GetData(1, ref mask))
            {
                // The keyword test works on an upper-cased copy, so it is case-insensitive: both
                // "wrap" and "Wrap" match. On a match, gap logic is disabled and the iteration
                // returns without setting any output.
                string stub = mask.ToUpperInvariant();
                if (stub.Contains("WRAP") || stub.Contains("NOWRAP") || stub.Contains("CLIP") || stub.Contains("FLIP"))
                {
                    DA.DisableGapLogic();
                    return;
                }

                GH_Structure<IGH_Goo> structure = null;
                bool pathWrap = false;
                bool itemWrap = false;

                if (DA.GetDataTree(0, out structure))
                {
                    // Both wrap flags default to false and must be retrieved before any pairing
                    // runs.
                    if (DA.GetData(2, ref pathWrap) && DA.GetData(3, ref itemWrap))
                    {
                        // ParseString returns null for text it cannot read, which produces an
                        // error message and no output.
                        GH_PathOffset offset = GH_PathOffset.ParseString(mask);
                        if (offset == null) {
                            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Offset mask is not valid");
                            return;
                        }
                        // The wrap flags are applied to the parsed offset before any lookup, so
                        // they govern every OffsetPath call in the loop.
                        offset.PathWrap = pathWrap;
                        offset.ItemWrap = itemWrap;

                        GH_Structure<IGH_Goo> srcAs = new GH_Structure<IGH_Goo>();
                        GH_Structure<IGH_Goo> srcBs = new GH_Structure<IGH_Goo>();

                        for (int i = 0; i <= structure.PathCount - 1; i++) { 
                            GH_Path currentPath = structure.get_Path(i);

                            for (int j = 0; j <= structure.Branches[i].Count - 1; j++)
                            {
                                GH_Path path;
                                int index;

                                // OffsetPath resolves the partner path and index inside the same
                                // tree. When it returns false, for example on shifting past the
                                // last item with item wrap off, the item is skipped in both
                                // outputs so A and B stay aligned.
                                if (offset.OffsetPath(currentPath, j, structure, out path, out index))
                                {
                                    IGH_Goo itemA = structure.get_DataList(currentPath)[j];
                                    IGH_Goo itemB = structure.get_DataList(path)[index];

                                    // B items are appended under A's path rather than their own,
                                    // so the k-th item of a branch in A pairs with the k-th item
                                    // of the same branch in B.
                                    srcAs.Append(itemA, currentPath);
                                    srcBs.Append(itemB, currentPath);
                                }
                            }
                        }

                        DA.SetDataTree(0, srcAs);
                        DA.SetDataTree(1, srcBs);
                    }
                }
            }
        }
    }
}
