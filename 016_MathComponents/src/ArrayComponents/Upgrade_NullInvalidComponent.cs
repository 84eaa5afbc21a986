/*
 * Converts the tree-based null test into the item-based one when a document loads. An object whose
 * component GUID equals UpgradeFrom is passed to Upgrade, which swaps it for the UpgradeTo
 * component type. The new component's input and outputs are then adjusted and it is returned.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace MathComponents.ArrayComponents
{
    public class Upgrade_NullInvalidComponent : IGH_UpgradeObject
    {

        public Upgrade_NullInvalidComponent()
        {
        }

        public Guid UpgradeFrom
        {
            get
            {
                return new Guid("{66FBAAE1-0FCF-4dbf-BCBA-4395D8F6A3E6}");
            }
        }

        public Guid UpgradeTo
        {
            get
            {
                return new Guid("{C74EFD0E-7FE3-4c2d-8C9D-295C5672FB13}");
            }
        }


        public DateTime Version
        {
            get {
                return new DateTime(2011, 12, 5, 21, 4, 0);
            }
        }


        public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            // Targets that are not components, and swaps that fail, return null.
            IGH_Component comp = target as IGH_Component;
            if (comp == null) return null;

            var newcomp = GH_UpgradeUtil.SwapComponents(comp, this.UpgradeTo);
            if (newcomp == null) return null;

            // The old input used tree access and was required, whereas the new one reads a single
            // optional item.
            newcomp.Params.Input[0].Optional = true;
            newcomp.Params.Input[0].Access = GH_ParamAccess.item;

            // The old component had two outputs, so a third Description output is registered to
            // give the swapped component the same outputs as the new type.
            Param_String descripion = new Param_String();
            descripion.Name = "Description";
            descripion.NickName = "D";
            descripion.Description = "A textual description of the object state";
            newcomp.Params.RegisterOutputParam(descripion);

            return newcomp;
        }
    }
}
