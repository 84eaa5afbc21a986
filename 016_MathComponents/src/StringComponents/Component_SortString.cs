/*
 * Sorts text keys by the rules of a chosen culture and can reorder a matching list of values in
 * step with them. The culture is applied by swapping the current thread's culture around the sort
 * calls, because the default string comparison used by List.Sort and Array.Sort follows the thread
 * culture. The previous culture is restored before the outputs are set. Without values, or when
 * the counts differ, only the keys are sorted and the values output is an empty list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.StringComponents
{
    public class Component_SortString : GH_Component
    {
        public Component_SortString()
            : base("Sort Text", "TSort", "Sort a collection of text fragments", "Sets", "Text")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{CEC16C67-7B8B-41F7-A5A5-F675177E524B}"); }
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

            pManager.AddCultureParameter("Culture", "C", "Cultural sorting rules", GH_ParamAccess.item, CultureInfo.InvariantCulture);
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
            CultureInfo info = null;

            if (DA.GetDataList(0, keys))
            {
                DA.GetDataList(1, vals);

                // A failed culture read or an empty key list ends the solve with no output.
                if (!DA.GetData(2, ref info)) return;
                if (keys.Count == 0) return;

                if (vals.Count > 0)
                {
                    // A count mismatch reports an error but the solve continues, because clearing
                    // vals sends it down the keys-only path.
                    if (vals.Count != keys.Count)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of keys and values");
                        vals.Clear();
                    }
                }

                CultureInfo current = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = info;

                if (vals.Count == 0)
                {
                    keys.Sort();
                    Thread.CurrentThread.CurrentCulture = current;

                    DA.SetDataList(0, keys);
                    DA.SetDataList(1, new List<IGH_Goo>());
                    return;
                }

                var keyArray = keys.ToArray();
                var valArray = vals.ToArray();

                // Array.Sort with two arrays moves each value with its key, so keys {"b","a"} with
                // values {1,2} become {"a","b"} and {2,1}. The sort is not stable, so values under
                // equal keys may come out in either order.
                Array.Sort(keyArray, valArray);

                Thread.CurrentThread.CurrentCulture = current;
                DA.SetDataList(0, keyArray);
                DA.SetDataList(1, valArray);
            }
        }
    }
}
