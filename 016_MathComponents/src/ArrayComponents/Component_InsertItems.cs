/*
 * Grasshopper component that inserts items into a list at given indices, optionally wrapping
 * indices into the list's insertion range. A single index inserts every item as one block. Several
 * indices pair items with indices one to one, and a lone item is repeated to match. Without
 * wrapping, indices past the end pad the list with nulls through EnsureIndex. Later indices are
 * shifted as earlier inserts push items along, so every index refers to a position in the original
 * list.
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
    public class Component_InsertItems : GH_Component
    {
        public Component_InsertItems()
            : base("Insert Items", "Ins", "Insert a collection of items into a list.", "Sets", "List") { }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary | GH_Exposure.obscure; }
        }

        protected override Bitmap Icon
        {
            get { return Resources.InsertItem_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{E2039B07-D3F3-40f8-AF88-D74FED238727}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List to modify", GH_ParamAccess.list);
            pManager.AddGenericParameter("Item", "I", "Items to insert. If no items are supplied, nulls will be inserted.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Indices", "i", "Insertion index for each item", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Wrap", "W", "If true, indices will be wrapped", GH_ParamAccess.item, true);

            // Item is optional; with no items a single null is inserted.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List with inserted values", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var L = new List<IGH_Goo>();
            var V = new List<IGH_Goo>();
            var indices = new List<int>();

            bool wrap = false;

            if (!DA.GetDataList(0, L)) return;
            DA.GetDataList(1, V);
            if (!DA.GetDataList(2, indices)) return;
            if (!DA.GetData(3, ref wrap)) return;

            // Wrapping needs a non-empty range to wrap into.
            if ((L.Count == 0) && (wrap))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "You cannot insert values into an empty list and wrap the indices.");
                return;
            }

            // No indices means nothing to insert, so the list passes through unchanged.
            if (indices.Count == 0)
            {
                DA.SetDataList(0, L);
                return;
            }

            if (V.Count == 0)
                V.Add(null);

            // One item with several indices is broadcast: {X} with indices {0, 2, 4} becomes {X,
            // X, X}.
            if ((V.Count == 1) && (indices.Count > 1))
            {
                while (V.Count != indices.Count) V.Add(V[0]);
            }

            // A single index inserts the whole item list as one block, e.g. L = {A, B, C}, index
            // 1, items {X, Y} gives A, X, Y, B, C.
            if (indices.Count == 1)
            {
                //Wrap if required
                if (wrap) indices[0] = GH_MathUtil.WrapInteger(indices[0], L.Count + 1);
                // Wrapping above uses L.Count + 1 positions because index Count, the end of the
                // list, is a valid insertion point. Without wrapping, a negative index stops here.
                if (indices[0] < 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Negative indices are not allowed");
                    return;
                }

                //Ensure the list is appropriately long
                EnsureIndex(L, indices[0]);

                L.InsertRange(indices[0], V);
                DA.SetDataList(0, L);
                return;
            }

            // Past the broadcast step, several indices need exactly one item each.
            if (V.Count != indices.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "You should supply equal amounts of items and indices.");
                return;
            }

            //Additional Insertion indices are out of bounds, check for wrap, otherwise extend.
            for (int i = indices.Count - 1; i >= 0; i--)
            {
                // Indices 0 to L.Count are already valid insertion points and are left alone.
                // Others are wrapped, or the list is padded so the index becomes the end of the
                // list.
                int idx = indices[i];
                if ((idx >= 0) && (idx <= L.Count)) continue;

                if (wrap)
                {
                    idx = GH_MathUtil.WrapInteger(idx, L.Count + 1);
                    indices[i] = idx;
                }
                else
                {
                    EnsureIndex(L, indices[i]);
                }
            }

            //Don't touch the original indices, but overlay
            for (int i = 0; i <= indices.Count - 1; i++)
            {
                // After each insert, later indices at or past this position move up by one so they
                // still point at the same original item. For L = {A, B, C}, indices {1, 1} and
                // items {X, Y}, X goes in at 1 and Y at the shifted index 2, giving A, X, Y, B, C.
                L.Insert(indices[i], V[i]);
                for (int j = i + 1; j <= indices.Count - 1; j++)
                {
                    if (indices[j] >= indices[i])
                        indices[j] += 1;
                }
            }

            DA.SetDataList(0, L);
        }

        /// <summary>
        /// Pads the list with nulls until its Count equals index, which makes index a valid
        /// argument for Insert; lists already that long are untouched. For Count 3 and index 5,
        /// dist is 3 and two nulls are added.
        /// </summary>
        private void EnsureIndex(List<IGH_Goo> list, int index)
        {
            //Ensure the list is appropriately long
            int dist = index + 1 - list.Count;
            if (dist <= 1) return;
            if (dist == 2)
            {
                list.Add(null);
                return;
            }
            // Adds dist - 1 nulls, the general form of the single null added when dist is 2.
            list.AddRange(new IGH_Goo[dist - 2 + 1]);
        }
    }
}
