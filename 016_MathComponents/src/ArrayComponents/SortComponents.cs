/*
 * Declares two upgrade rules that replace instances of the two hidden sort components with the
 * current Component_SortList. Each rule names the GUID to replace and the GUID to put in its
 * place. Upgrade swaps only component targets and returns null for any other object.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;

using Grasshopper.Kernel;

namespace MathComponents.ArrayComponents
{
    public class Upgrade_SortList : IGH_UpgradeObject
    {

        public Guid UpgradeFrom
        {
            get
            {
                // GUID of Component_SortList_OBSOLETE.
                return new Guid("{2B2628EA-3F43-4ce9-8435-9A045D54B5C6}");
            }
        }

        public Guid UpgradeTo
        {
            get
            {
                // GUID of Component_SortList, the replacement component.
                return new Guid("{6F93D366-919F-4dda-A35E-BA03DD62799B}");
            }
        }
        public DateTime Version
        {
            get
            {
                return new DateTime(2011, 12, 3, 23, 0, 0);
            }
        }

        public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            // Only components can be swapped, so any other document object returns null.
            return (target is IGH_Component) ? GH_UpgradeUtil.SwapComponents((IGH_Component)target, UpgradeTo) : null;
        }
    }
}








namespace MathComponents.ArrayComponents
{
    public class Upgrade_SortList2 : IGH_UpgradeObject
    {

        public Guid UpgradeFrom
        {
            get
            {
                // GUID of Component_SortList_OBSOLETE2.
                return new Guid("{CACB2C64-61B5-46db-825D-C61D5D09CC08}");
            }
        }

        public Guid UpgradeTo
        {
            get
            {
                // Both rules replace with the same current component.
                return new Guid("{6F93D366-919F-4dda-A35E-BA03DD62799B}");
            }
        }
        public DateTime Version
        {
            get
            {
                return new DateTime(2011, 12, 2, 21, 0, 0);
            }
        }

        public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            return (target is IGH_Component) ? GH_UpgradeUtil.SwapComponents((IGH_Component)target, UpgradeTo) : null;
        }
    }
}
