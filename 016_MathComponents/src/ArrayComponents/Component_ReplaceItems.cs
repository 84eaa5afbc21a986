/*
 * Grasshopper component that overwrites items of a list at given indices, leaving the other items
 * in place. A single index writes the supplied items as a consecutive run starting there, growing
 * the list when the run passes the end. Several indices pair items with indices one to one, and a
 * lone item is broadcast. Indices must name existing items, so wrapping uses L.Count. Without
 * wrapping, out-of-range indices are skipped with a warning.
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
    public class Component_ReplaceItems : GH_Component
    {
        public Component_ReplaceItems()
            : base("Replace Items", "Replace", "Replace certain items in a list.", "Sets", "List") { }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary | GH_Exposure.obscure; }
        }

        protected override Bitmap Icon
        {
            get { return Resources.ItemReplace_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{7A218BFB-B93D-4c1f-83D3-5A0B909DD60B}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List to modify", GH_ParamAccess.list);
            pManager.AddGenericParameter("Item", "I", "Items to replace with. If no items are supplied, nulls will be inserted.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Indices", "i", "Replacement index for each item", GH_ParamAccess.list);
            // Wrap defaults to false, so out-of-range indices are reported unless wrapping is
            // switched on.
            pManager.AddBooleanParameter("Wrap", "W", "If true, indices will be wrapped", GH_ParamAccess.item, false);

            pManager[1].Optional = true;
            // Indices is optional too; with none the list is returned unchanged.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List with replaced values", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var L = new List<IGH_Goo>();
            var V = new List<IGH_Goo>();
            var indices = new List<int>();

            bool wrap = false;

            if (!DA.GetDataList(0, L)) return;
            DA.GetDataList(1, V);
            DA.GetDataList(2, indices);
            if (!DA.GetData(3, ref wrap)) return;

            // An empty list has no item to overwrite and no range to wrap into, so it is an error.
            if (L.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot replace values in an empty list.");
                return;
            }

            if (indices.Count == 0)
            {
                DA.SetDataList(0, L);
                return;
            }

            // With no items, a single null becomes the replacement value.
            if (V.Count == 0)
                V.Add(null);

            if ((V.Count == 1) && (indices.Count > 1))
            {
                while (V.Count != indices.Count) V.Add(V[0]);
            }

            if (indices.Count == 1)
            {
                //Wrap if required
                if (wrap) indices[0] = GH_MathUtil.WrapInteger(indices[0], L.Count);
                // Checked after the optional wrap, so only the resulting index counts.
                if (indices[0] < 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Negative indices are not allowed");
                    return;
                }

                // The starting index must name an existing item; only the run that follows may
                // extend past the end.
                if (indices[0] >= L.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Index too high, it must already exist within the original list");
                    return;
                }

                // Example: L = {A, B, C}, index 2, items {X, Y} overwrites C with X and appends Y,
                // giving A, B, X, Y.
                for (int i = 0; i <= V.Count - 1; i++)
                {
                    if (L.Count > indices[0] + i)
                        L[indices[0] + i] = V[i];
                    else
                        L.Add(V[i]);
                }

                DA.SetDataList(0, L);
                return;
            }

            if (V.Count != indices.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "You should supply equal amounts of items and indices.");
                return;
            }

            //Out of bounds replacement indices are wrapped if required, otherwise skipped.
            for (int i = 0; i <= indices.Count - 1; i++)
            {
                int idx = indices[i];
                // Each out-of-range index is wrapped or skipped on its own, so the valid pairs
                // still apply. For L = {A, B, C}, indices {0, 5} and items {X, Y} without wrap,
                // the result is X, B, C with a warning for 5.
                if ((idx < 0) || (idx >= L.Count))
                {
                    if (wrap)
                    {
                        idx = GH_MathUtil.WrapInteger(idx, L.Count);
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Index [{idx}] out of range");
                        continue;
                    }
                }

                // Duplicate indices are applied in order, so the last item given for an index
                // wins.
                L[idx] = V[i];
            }

            DA.SetDataList(0, L);
        }
    }
}
