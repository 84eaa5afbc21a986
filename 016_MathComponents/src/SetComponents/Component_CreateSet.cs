/*
 * Reduces an input list to its distinct items, in first-seen order, and outputs an index map from
 * each input position to its item's position in that set. Duplicates are found by
 * IGH_QuickCastTable, which compares hashes and then QC_CompareTo. Because the table stores no
 * positions, the index of a repeated item is found again by a linear scan of the set. For example,
 * [3, 5, 3, null] gives the set [3, 5] and the map [0, 1, 0, -1].
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.ExpressionComponents;

namespace MathComponents.SetComponents
{
    public class Component_CreateSet : GH_Component
    {
        public Component_CreateSet()
            : base("Create Set", "CSet", "Creates the valid set from a list of items (a valid set only contains distinct elements).", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{98C3C63A-E78A-43ea-A111-514FCF312C95}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return My.Resources.Resources.CreateSet_24x24; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List of data.", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Set", "S", "A set of all the distincts values in L", GH_ParamAccess.tree);
            // The map has one entry per input item, so it is always as long as the input list.
            pManager.AddIntegerParameter("Map", "M", "An index map from original indices to set indices", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_QuickCast> list = new List<IGH_QuickCast>();
            if(DA.GetDataList(0, list))
            {
                IGH_QuickCastTable table = new IGH_QuickCastTable();
                List<IGH_QuickCast> set = new List<IGH_QuickCast>(list.Count);
                List<GH_Integer> map = new List<GH_Integer>(list.Count);

                // Generate a valid set and a map from the original list to the set.
                for(int i = 0; i < list.Count; i++)
                {
                    // Handle null elements separately. We don't want to add nulls to the Set collection or else we'd have 
                    // GH complaining about no being able to cast nulls.
                    // By making sure we only add nulls to the map, we expect to don't run into insertion-of-nulls-to-set 
                    // casting problems.
                    if(list[i] == null)
                    {
                        // Nulls never reach the set, and their map entry is -1.
                        map.Add(new GH_Integer(-1));
                    }
                    else if(table.IsDefined(list[i]))
                    {
                        bool found = false;
                        // Linear scan per duplicate, so many repeats cost time proportional to the
                        // set size each.
                        for(int j=0; j<set.Count; j++)
                        {
                            if(set[j].QC_CompareTo(list[i]) == 0)
                            {
                                map.Add(new GH_Integer(j));
                                found = true;
                                break;
                            }
                        }

                        if(!found)
                            map.Add (new GH_Integer(-1));
                    }
                    else
                    {
                        // The first occurrence goes into both the table and the set, and its map
                        // entry is the new last index of the set.
                        table.AddItem(list[i]);
                        set.Add(list[i]);
                        map.Add(new GH_Integer(set.Count - 1));
                    }
                }
                // Both outputs are written only when input data was read; otherwise neither is
                // set.
                DA.SetDataList(0, set);
                DA.SetDataList(1, map);
            }
        }
    }
}
