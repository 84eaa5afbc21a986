/*
 * Replaces a component whose GUID is UpgradeFrom with a new Component_CSNET_Script. It copies the
 * old script through Duplicate and then swaps the new component into the document with
 * GH_UpgradeUtil.SwapComponents.
 */
using System;
using Grasshopper.Kernel;

namespace ScriptComponents
{
    public class Upgrader_CS : IGH_UpgradeObject
    {
        public DateTime Version
        {
            get { return new DateTime(2011, 11, 30, 21, 0, 0); }
        }

        public Guid UpgradeFrom
        {
            get { return new Guid("F5E3456B-DCFC-4faa-AC4E-7804CB75EE6D"); }
        }

        /// <summary>
        /// Equals Component_CSNET_Script.ComponentGuid, so the upgrade lands on that component.
        /// </summary>
        public Guid UpgradeTo
        {
            get { return new Guid("A9A8EBD2-FFF5-4c44-A8F5-739736D129BA"); }
        }

        /// <summary>
        /// Returns null, and does not replace the target, when it is not a
        /// Component_CSNET_Script_OBSOLETE or when the swap reports failure.
        /// </summary>
        public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            Component_CSNET_Script_OBSOLETE obsolete = target as Component_CSNET_Script_OBSOLETE;
            if (obsolete == null)
                return null;

            // Create an instance of the new component.
            Component_CSNET_Script upgrade = new Component_CSNET_Script();
            upgrade.ScriptSource = obsolete.m_script.Duplicate();

            // Swap the two.
            if (GH_UpgradeUtil.SwapComponents(obsolete, upgrade))
            {
                return upgrade;
            }

            return null;
        }
    }
}
