/*
 * Registers an upgrade that replaces a component having the UpgradeFrom GUID with
 * Component_VariableSubtraction, whose GUID UpgradeTo returns.
 */
using Grasshopper.Kernel;
using System;

namespace MathComponents.OperatorComponents
{

    //Must be public for reflection
    public class SubtractionUpdater : IGH_UpgradeObject
    {

        public DateTime Version
        {
            get
            {
                return new DateTime(2017, 6, 24);
            }
        }

        public Guid UpgradeFrom
        {
            get
            {
                return new Guid("{2C56AB33-C7CC-4129-886C-D5856B714010}");
            }
        }

        public Guid UpgradeTo
        {
            get
            {
                return new Guid("{9C007A04-D0D9-48E4-9DA3-9BA142BC4D46}");
            }
        }

        public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            IGH_Component _target = target as IGH_Component;

            // Only components can be swapped, so any other object gets null back.
            if (_target == null)
            {
                return null;
            }

            // SwapComponents puts a component with the UpgradeTo GUID in place of the target and
            // returns it.
            return GH_UpgradeUtil.SwapComponents(_target, UpgradeTo);
        }

    }

}
