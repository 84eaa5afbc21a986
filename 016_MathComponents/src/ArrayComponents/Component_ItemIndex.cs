/*
 * Finds the position of one item in a list. The list and the search item are both read, an empty
 * list answers -1 at once, and otherwise List.IndexOf gives the first matching index or -1.
 * Matching uses the default equality of the goo objects, so an item is found only if it compares
 * equal through Equals.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_ItemIndex : GH_Component
    {
        public Component_ItemIndex()
          : base("Item Index", "Index", "Retrieve the index of a certain item in a list.", "Sets", "List")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List to search", GH_ParamAccess.list);
            pManager.AddGenericParameter("Item", "i", "Item to search for", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Index", "i", "The index of item in the list, or -1 if the item could not be found.", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> inputs = new List<IGH_Goo>();
            IGH_Goo item = null;

            // Both inputs must be retrieved; if either fetch fails, no index is output for this
            // iteration.
            if (DA.GetDataList(0, inputs))
            {
                if (DA.GetData(1, ref item))
                {
                    // With an empty list the answer is -1 without any search.
                    if (inputs.Count == 0)
                    {
                        DA.SetData(0, -1);
                        return;
                    }

                    // IndexOf returns the lowest matching index, so the list [a, b, a] searched
                    // for a gives 0.
                    DA.SetData(0, inputs.IndexOf(item));
                }
            }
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
                return Resources.ItemIndex_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{A759FD55-E6BE-4673-8365-C28D5B52C6C0}");
            }
        }
    }
}
