/*
 * Older form of the null test that handles a whole tree in one solve. Each branch is walked, and
 * for every item a null flag and an invalid flag are appended under the same path in the two
 * output trees. The flags are written straight into the outputs' VolatileData instead of through
 * DA setters, so the output trees mirror the input's paths and branch lengths one to one. Hidden
 * exposure keeps it off the toolbar, and Upgrade_NullInvalidComponent swaps it for the item-based
 * component.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_IsNullOrInvalid_OBSOLETE : GH_Component
    {
        public Component_IsNullOrInvalid_OBSOLETE()
          : base("Null Item", "Null", "Test a data item for null or invalidity", "Sets", "List")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Items", "I", "Items to test", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Null Flags", "N", "True if item is Null", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Invalid Flags", "X", "True if item is Invalid", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Gap logic is turned off because the outputs are filled directly below rather than
            // through SetData calls.
            DA.DisableGapLogic();

            GH_Structure<IGH_Goo> inputs = null;
            DA.GetDataTree(0, out inputs);

            // Both outputs are cast to boolean trees and cleared before filling, so flags from a
            // previous solve do not accumulate.
            GH_Structure<GH_Boolean> nulls = (GH_Structure<GH_Boolean>)this.Params.Output[0].VolatileData;
            GH_Structure<GH_Boolean> invalids = (GH_Structure<GH_Boolean>)this.Params.Output[1].VolatileData;
            nulls.Clear();
            invalids.Clear();

            for (int i = 0; i <= inputs.PathCount - 1; i++) {
                GH_Path path = inputs.get_Path(i);
                // The branch is taken as a List<IGH_Goo>, and null entries keep their positions in
                // it, so flags line up with the items they describe.
                List<IGH_Goo> items = (List<IGH_Goo>)inputs.get_Branch(path);

                List<GH_Boolean> nullsList = new List<GH_Boolean>(items.Count);
                List<GH_Boolean> invalidsList = new List<GH_Boolean>(items.Count);
                for (int j = 0; j <= items.Count - 1; j++) {
                    // A null item counts as both null and invalid. For example, branch {0} holding
                    // [pt, null] gives nulls [false, true] and invalids [!pt.IsValid, true].
                    if (items[j] == null) {
                        nullsList.Add(new GH_Boolean(true));
                        invalidsList.Add(new GH_Boolean(true));
                    }
                    else {
                        nullsList.Add(new GH_Boolean(false));
                        invalidsList.Add(new GH_Boolean(!items[j].IsValid));
                    }
                }
                // AppendRange keeps the source path, so each output branch matches its input
                // branch in path and length.
                nulls.AppendRange(nullsList, path);
                invalids.AppendRange(invalidsList, path);
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.IsNull_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // This GUID is the UpgradeFrom value in Upgrade_NullInvalidComponent; changing it
                // would stop saved documents from being upgraded.
                return new Guid("{66FBAAE1-0FCF-4dbf-BCBA-4395D8F6A3E6}");
            }
        }
    }
}
