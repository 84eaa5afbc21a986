/*
 * Sorts a list of numeric keys and reorders up to three optional value lists in step with them.
 * Sorted keys go to output 0, and each reordered list goes to the output with the same index as
 * its input. SolveInstance reads all inputs, calls SortList once for each non-empty value list
 * against the keys in their input order, and sorts the keys last. The attributes class copies
 * input nicknames onto outputs during layout; Component_SortList_OBSOLETE2 is the component that
 * assigns it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.ArrayComponents
{
    public class Component_SortList_OBSOLETE : GH_Component
    {
        public Component_SortList_OBSOLETE()
            : base("Sort List", "Sort", "Sort a list of numeric keys.", "Sets", "List")
        {
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar. Its GUID is the one
        /// Upgrade_SortList replaces.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Keys", "K", "List of sortable keys", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values A", "A", "Optional list to sort synchronously", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values B", "B", "Optional list to sort synchronously", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values C", "C", "Optional list to sort synchronously", GH_ParamAccess.list);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("List", "L", "Sorted keys", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values A", "A", "Synchronous values in A", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values B", "B", "Synchronous values in B", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values C", "C", "Synchronous values in C", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> keys = new List<double>();
            List<IGH_Goo> values1 = new List<IGH_Goo>();
            List<IGH_Goo> values2 = new List<IGH_Goo>();
            List<IGH_Goo> values3 = new List<IGH_Goo>();

            // Gap logic is switched off only for value inputs that have no wires attached.
            if (Params.Input[1].SourceCount == 0) DA.DisableGapLogic(1);
            if (Params.Input[2].SourceCount == 0) DA.DisableGapLogic(2);
            if (Params.Input[3].SourceCount == 0) DA.DisableGapLogic(3);

            // If the keys cannot be read or the key list is empty, the solution ends with no
            // output set.
            if (!DA.GetDataList(0, keys) || keys.Count == 0) return;
            double[] keyArray = new double[keys.Count];
            for (int i = 0; i < keys.Count; i++)
            {
                keyArray[i] = keys[i];
            }

            DA.GetDataList(1, values1);
            DA.GetDataList(2, values2);
            DA.GetDataList(3, values3);

            // An empty value list is turned into null, so its SortList call below is skipped and
            // that output gets no data.
            if (values1.Count == 0) values1 = null;
            if (values2.Count == 0) values2 = null;
            if (values3.Count == 0) values3 = null;

            // Every call receives keyArray still in input order, because SortList sorts its own
            // copy. Sorting keyArray must wait until after these three calls.
            if (values1 != null) SortList(DA, keyArray, values1, 1);
            if (values2 != null) SortList(DA, keyArray, values2, 2);
            if (values3 != null) SortList(DA, keyArray, values3, 3);

            Array.Sort(keyArray);
            DA.SetDataList(0, keyArray);
        }

        /// <summary>
        /// Reorders valueList by the keys and writes the result to the output at param_index. The
        /// lengths must match exactly; otherwise a warning is added and that output is left unset.
        /// </summary>
        protected void SortList(IGH_DataAccess DA, double[] keyArray, List<IGH_Goo> valueList, int param_index)
        {
            if (keyArray.Length != valueList.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Key and Value lists have different lengths, synchronous sorting is impossible");
                return;
            }

            // Array.Sort reorders its key array in place, so sorting a copy leaves the caller's
            // keys unsorted for the next value list.
            double[] karray = new double[keyArray.Length];
            Array.Copy(keyArray, karray, keyArray.Length);
            IGH_Goo[] varray = valueList.ToArray();

            // Each value moves with its key: keys {25, 1, 10} with values {L, XS, M} become {1,
            // 10, 25} and {XS, M, L}. Array.Sort is not stable, so values with equal keys may not
            // keep their input order.
            Array.Sort(karray, varray);

            List<IGH_Goo> outList = new List<IGH_Goo>();
            outList.AddRange(varray);
            DA.SetDataList(param_index, outList);
        }

        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.Sort_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{2B2628EA-3F43-4ce9-8435-9A045D54B5C6}"); }
        }
        protected override string HelpDescription => this.Description + " In order for something to be sorted, it must first be comparable. Most types of data are not comparable, Numbers and Strings being pretty much the sole exceptions. If you want to sort other types of data, such as curves, you'll need to create a list of keys first.<BR><BR>\r\nLet's say we want to sort a list of curves by length. The first thing we need to do is create a new list of numbers which represents the length of each curve:<BR><BR>\r\nCurves = {<i>L, XS, M, XXL, S, XL</i>} <BR>\r\nLengths = {<i>25, 1, 10, 65, 3, 40</i>}<BR><BR>\r\nWe can now sort the numbers, while synchronously sorting the curves:<BR><BR>\r\nLengths = {<i>1, 3, 10, 25, 40, 65</i>}<BR>\r\nCurves = {<i>XS, S, M, L, XL, XXL</i>}";

    }

    public class Component_SortListAttributes_OBSOLETE : Grasshopper.Kernel.Attributes.GH_ComponentAttributes
    {

        public Component_SortListAttributes_OBSOLETE(Grasshopper.Kernel.IGH_Component comp) : base(comp)
        {
        }

        /// <summary>
        /// Before the base layout runs, copies each input's nickname to the output at the same
        /// index, index 0 included, so the key output shows the key input's nickname. This needs at
        /// least as many outputs as inputs.
        /// </summary>
        protected override void Layout()
        {
            int lastInput = this.Owner.Params.Input.Count - 1;
            int index = 0;

            while (index <= lastInput)
            {
                this.Owner.Params.Output[index].NickName = this.Owner.Params.Input[index].NickName;
                index++;
            }

            base.Layout();
        }
    }
}
