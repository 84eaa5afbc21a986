/*
 * IGH_QuickCastTable is a chained hash table for IGH_QuickCast items. Equality is decided by
 * QC_Hash followed by QC_CompareTo, and it backs duplicate detection in the set components.
 * Component_CreateSet_OBSOLETE is the hidden older Create Set. It keeps the first occurrence of
 * each non-null item in input order and, unlike Component_CreateSet, outputs no index map.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.SetComponents
{
    /// <summary>
    /// Provides a hash table implementation for any object that implements IGH_QuickCast.
    /// Used by Create Set to detect duplicate items.
    /// </summary>
    class IGH_QuickCastTable
    {
        /// <summary>
        /// Key is QC_Hash; each value lists the items sharing that hash in insertion order, so
        /// unequal items with the same hash coexist.
        /// </summary>
        private Dictionary<int, List<IGH_QuickCast>> m_table;
        /// <summary>
        /// Initializes a new instance of the IGH_QuickCastTable class.
        /// </summary>
        public IGH_QuickCastTable()
        {
            m_table = new Dictionary<int, List<IGH_QuickCast>>();
        }

        /// <summary>
        /// Determines whether an equal items has already been stored.
        /// </summary>
        /// <param name="qc">Test item to look for.</param>
        public bool IsDefined(IGH_QuickCast qc)
        {
            // An item counts as present only if some item under its hash compares equal with
            // QC_CompareTo returning 0; a matching hash alone is not enough.
            int hash = qc.QC_Hash();
            if(m_table.ContainsKey(hash))
            {
                List<IGH_QuickCast> collision = m_table[hash];
                foreach(IGH_QuickCast item in collision)
                {
                    if(item.QC_CompareTo(qc) == 0)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Nothing here rejects duplicates, so callers check IsDefined first to keep each bucket
        /// free of equal items.
        /// </summary>
        public void AddItem(IGH_QuickCast qc)
        {
            int hash = qc.QC_Hash();
            if(m_table.ContainsKey(hash))
            {
                m_table[hash].Add(qc);
            }
            else
            {
                List<IGH_QuickCast> collision = new List<IGH_QuickCast>(1);
                collision.Add(qc);
                m_table.Add(hash, collision);
            }
        }
        /// <summary>
        /// Builds a new list on every read, grouped by hash bucket in dictionary enumeration order,
        /// which need not match insertion order.
        /// </summary>
        public List<IGH_QuickCast> Items
        {
            get
            {
                List<IGH_QuickCast> result = new List<IGH_QuickCast>();
                foreach(List<IGH_QuickCast> collision in m_table.Values)
                {
                    result.AddRange(collision);
                }
                return result;
            }
        }
    }

    public class Component_CreateSet_OBSOLETE : GH_Component
    {
        public Component_CreateSet_OBSOLETE()
            : base("Create Set", "CSet", "Creates the valid set from a list of items (a valid set only contains distinct elements).", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{2CB4BF85-A282-464c-B42C-8E735D2A0A74}"); }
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
            pManager.AddGenericParameter("Set", "S", "A set of all the distincts values in L.", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_QuickCast> list = new List<IGH_QuickCast>();
            if(DA.GetDataList(0, list))
            {
                // A fresh table per solve, so duplicates are detected only within the current
                // list.
                IGH_QuickCastTable table = new IGH_QuickCastTable();
                List<IGH_QuickCast> set = new List<IGH_QuickCast>(list.Count);
                for(int i = 0; i < list.Count; i++)
                {
                    // Nulls are skipped, and later duplicates are dropped; for example, [2, null,
                    // 7, 2] gives [2, 7].
                    if(list[i] != null && !table.IsDefined(list[i]))
                    {
                        table.AddItem(list[i]);
                        set.Add(list[i]);
                    }
                }
                // Nothing is set when the input list could not be read.
                DA.SetDataList(0, set);
            }
        }
    }
}
