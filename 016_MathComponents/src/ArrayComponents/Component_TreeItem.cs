/*
 * Returns one item from a data tree, chosen by branch path and by index within that branch,
 * optionally wrapping the index into the branch's bounds. A missing path gives an error and an
 * out-of-range index a warning; in both cases the output gets no item for that iteration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;

namespace MathComponents.ArrayComponents
{
    public class Component_TreeItem : GH_Component
    {
        public Component_TreeItem() : base("Tree Item", "Item",
            "Retrieve a specific item from a data tree.",
            "Sets", "Tree")
        {
        }
     
        #region Implementation of GH_Component

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Tree", "T", "Data Tree", GH_ParamAccess.tree);
            pManager.AddPathParameter("Path", "P", "Data tree branch path", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index", "i", "Item index", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Wrap", "W", "Wrap index to list bounds", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Element", "E", "Item at {P:i'}", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_Goo> tree = null;

            if (DA.GetDataTree(0, out tree))
            {
                // Path, index and wrap arrive as wrapper types, so their values are read through
                // .Value below.
                GH_StructurePath path = null;
                GH_Integer index = null;
                GH_Boolean wrap = null;

                // All three inputs must be present; if any is missing, the iteration ends with no
                // output and no message.
                if (DA.GetData(1, ref path))
                    if (DA.GetData(2, ref index))
                        if (DA.GetData(3, ref wrap))
                        {
                            if (!tree.PathExists(path.Value))
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Path {0} does not exist within this tree", path.Value));
                                return;
                            }

                            List<IGH_Goo> inList = tree.get_DataList(path.Value);

                            // With Wrap on, the index is tiled into the branch, so index 7 in a
                            // 5-item branch reads item 2.
                            if (wrap.Value)
                                index = new GH_Integer(GH_MathUtil.WrapInteger(index.Value, inList.Count));

                            // Without wrapping, any index outside 0 to Count − 1 stops here with a
                            // warning and no output.
                            if (index.Value < 0)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Supplied index too low, no possible solution");
                                return;
                            }

                            if (index.Value >= inList.Count)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Supplied index too high, no possible solution");
                                return;
                            }

                            DA.SetData(0, inList[index.Value]);
                        }
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary | GH_Exposure.obscure; }
        }

        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.DataTreeItem_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{C1EC65A3-BDA4-4fad-87D0-EDF86ED9D81C}"); }
        }

        protected override string HelpDescription
        {
            get
            {
                return Description + " Elements in a list are identified by their index. The first element is stored at index zero, the second element is stored at index one and so on and so forth. This component allows you to extract a single item from a list by index. <BR><BR> If Wrap equals true, then the index is always remapped (tiled) to be within the valid range of indices.";
            }
        }

        #endregion
    }
}
