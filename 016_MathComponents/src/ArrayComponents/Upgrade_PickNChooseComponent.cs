/*
 * Registers an upgrade from the obsolete Pick'n'Choose GUID to the current one, so objects of the
 * old type are replaced by the new component.
 */
using System;

using Grasshopper.Kernel;

namespace MathComponents.ArrayComponents
{
    public class Upgrade_PickNChooseComponent : IGH_UpgradeObject
    {
        public Upgrade_PickNChooseComponent()
            : base()
        {
        }

        public Guid UpgradeFrom
        {
            get
            {
                return new Guid("{4356EF8F-0CA1-4632-9C39-9E6DCD2B9496}");
            }
        }

        public Guid UpgradeTo
        {
            get
            {
                return new Guid("{03B801EB-87CD-476a-A591-257FE5D5BF0F}");
            }
        }

        public DateTime Version
        {
            get
            {
                return new DateTime(2011, 12, 5, 21, 02, 00);
            }
        }

        public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            // Only components can be swapped, and any other object returns null. SwapComponents
            // puts a component of the UpgradeTo type in place of the target.
            var component = target as IGH_Component;
            if (component == null)
                return null;

            return GH_UpgradeUtil.SwapComponents(component, this.UpgradeTo);
        }
    }
}
