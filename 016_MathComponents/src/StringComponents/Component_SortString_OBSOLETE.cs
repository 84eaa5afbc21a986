/*
 * Sorts text keys, and optionally an equal-length list of values alongside them, like
 * Component_SortString but without a culture input. It shares that component's name, nickname and
 * icon, but has its own GUID and hidden exposure. Sorting uses whatever culture the running thread
 * already has, so the order can differ under different regional settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.StringComponents
{
    public class Component_SortString_OBSOLETE : GH_Component
    {
        public Component_SortString_OBSOLETE()
            : base("Sort Text", "TSort", "Sort a collection of text fragments", "Sets", "Text")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{1FF80A00-1B1D-4fb3-926A-0C246261FC55}"); }
        }

        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.SortString_24x24; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Keys", "K", "Text fragments to sort (sorting key)", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values", "V", "Optional values to sort synchronously", GH_ParamAccess.list);

            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Keys", "K", "Sorted text fragments", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values", "V", "Sorted values", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var keys = new List<string>();
            var vals = new List<IGH_Goo>();

            if (DA.GetDataList(0, keys))
            {
                DA.GetDataList(1, vals);

                if (keys.Count == 0) return;
                if (vals.Count > 0)
                {
                    // Unequal counts raise an error and empty vals, so the keys are still sorted
                    // and the values output is an empty list.
                    if (vals.Count != keys.Count)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of keys and values");
                        vals.Clear();
                    }
                }

                if (vals.Count == 0)
                {
                    keys.Sort();
                    DA.SetDataList(0, keys);
                    DA.SetDataList(1, new List<IGH_Goo>());
                    return;
                }

                var keyArray = keys.ToArray();
                var valArray = vals.ToArray();

                // Array.Sort applies the same swaps to valArray as to keyArray, which keeps each
                // pair together. The order of equal keys is not guaranteed.
                Array.Sort(keyArray, valArray);

                DA.SetDataList(0, keyArray);
                DA.SetDataList(1, valArray);
            }
        }
    }
}
