/*
 * Looks up a value by key. Keys and Values are parallel lists, and the output is the Values entry
 * at the position of the first key that compares equal to Search. Mismatched list lengths stop
 * with an error and no output. A key that is never found leaves the output empty and raises a
 * warning naming the search key.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.SetComponents
{
    public class Component_KeyMemberSearch : GH_Component
    {

        public Component_KeyMemberSearch() : base("Key/Value Search", "KeySearch", "Extract an item from a collection using a key-value match", "Sets", "Sets")
        {
        }

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.FindKeyValue_24x24;
        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{1EDCC3CF-CF84-41d4-8204-561162CFE510}");
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Keys", "K", "A list of key values.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values", "V", "A list of value data, one for each key.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Search", "S", "A key value to search for", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "Resulting item in the value list that matches the Search key", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_QuickCast> keys = new List<IGH_QuickCast>();
            List<IGH_Goo> values = new List<IGH_Goo>();
            IGH_QuickCast search = null;

            if (DA.GetDataList(0, keys) && DA.GetDataList(1, values) && DA.GetData(2,ref search))
            {
                // The lengths must match because index i is used for both lists, so K={a, b},
                // V={1} is rejected even if the search would hit a.
                if (keys.Count!=values.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal numbers of keys and values");
                    return;
                }

                for (int i = 0; i <= keys.Count - 1; i++)
                {
                    if (!(keys[i] is null))
                    {
                        // Null keys are skipped, and the comparison runs from the search item
                        // toward the key. The first equal key wins, so K={a, b, a}, V={1, 2, 3}
                        // with S=a yields 1.
                        if (search.QC_CompareTo(keys[i])==0)
                        {
                            DA.SetData(0, values[i]);
                            return;
                        }
                    }
                }

                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, string.Format("Search key [{0}] was not found", search));
            }
        }
    }
}
