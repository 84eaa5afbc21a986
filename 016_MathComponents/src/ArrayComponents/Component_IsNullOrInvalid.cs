/*
 * Reports for a single item whether it is null and whether it is invalid, plus a text reason. The
 * input is optional and accessed as one item, so a missing item reaches SolveInstance as null and
 * is reported as both null and invalid. Documents holding the older tree-based version are
 * converted to this component by Upgrade_NullInvalidComponent.
 */
using System;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_IsNullOrInvalid : GH_Component
    {
        public Component_IsNullOrInvalid()
          : base("Null Item", "Null", "Test a data item for null or invalidity", "Sets", "List")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Item", "I", "Item to test", GH_ParamAccess.item);
            // Optional so that an unconnected or empty input is still handled and reported as null
            // below.
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Null Flags", "N", "True if item is Null", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Invalid Flags", "X", "True if item is Invalid", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "D", "A textual description of the object state", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo item = null;
            // The return value is not checked: a failed fetch leaves item null, and the null
            // branch reports exactly that case.
            DA.GetData(0, ref item);

            // A null item is flagged both null and invalid, with a fixed description.
            if (item == null) {
                DA.SetData(0, true);
                DA.SetData(1, true);
                DA.SetData(2, "Data does not exist");
            }
            else {
                DA.SetData(0, false);
                // A non-null item is never flagged null; its invalid flag is the negation of
                // IsValid, and the description comes from the goo's own IsValidWhyNot text.
                DA.SetData(1, !item.IsValid);
                DA.SetData(2, item.IsValidWhyNot);
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary | GH_Exposure.obscure;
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
                // This GUID is the UpgradeTo value in Upgrade_NullInvalidComponent, and the two
                // must stay equal for old documents to upgrade into this component.
                return new Guid("{C74EFD0E-7FE3-4c2d-8C9D-295C5672FB13}");
            }
        }
    }
}
