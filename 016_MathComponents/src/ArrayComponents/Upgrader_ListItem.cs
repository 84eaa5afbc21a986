using System;
using Grasshopper.Kernel;

namespace MathComponents.ArrayComponents
{
    public class Upgrader_ListItem : IGH_UpgradeObject
    {
        public Upgrader_ListItem()
        {
        }

        public Guid UpgradeFrom
        {
            get { return new Guid("{285DDD8A-5398-4a3e-B3C2-361025711A51}"); }
        }

        public Guid UpgradeTo
        {
            get { return new Guid("{59DAF374-BC21-4A5E-8282-5504FB7AE9AE}"); }
        }

        public DateTime Version
        {
            get { return new DateTime(2013, 3, 28, 17, 43, 0); }
        }

        /// <summary>
        /// Only components can be replaced; anything else returns null, which leaves the target
        /// unchanged.
        /// </summary>
        public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            // Attempt to cast the target as a component.
            var ghComp = target as IGH_Component;
            if (ghComp == null)
            {
                return null;
            }
            
            // If we failed, return null otherwise create a replacement component
            var newComp = new Component_ListItemVariable();

            // Copy all over stuff
            GH_UpgradeUtil.SwapComponents(ghComp, newComp);

            // Return newly constructed replacement
            return newComp;
        }
    }
}
