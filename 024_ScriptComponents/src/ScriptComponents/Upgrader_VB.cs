/*
 * Replaces an obsolete VB script component with a Component_VBNET_Script, copying a duplicate of
 * its script source. Null is returned when the target is not the obsolete type or the swap fails.
 */
using System;
using Grasshopper.Kernel;

namespace ScriptComponents
{
  public class Upgrader_VB : IGH_UpgradeObject
  {
    public DateTime Version => new DateTime(2011, 11, 30, 21, 0, 0);
    public Guid UpgradeFrom => new Guid("{1E9E08FC-C31E-49eb-A36C-90DE5E62E5F5}");
    public Guid UpgradeTo => new Guid("{079BD9BD-54A0-41d4-98AF-DB999015F63D}");

    public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
    {
      Component_VBNET_Script_OBSOLETE obsolete = target as Component_VBNET_Script_OBSOLETE;
      if (obsolete == null)
        return null;

      Component_VBNET_Script new_comp = new Component_VBNET_Script();
      new_comp.ScriptSource = obsolete.m_script.Duplicate();

      // The new component is returned only if the swap into the document succeeds.
      if (GH_UpgradeUtil.SwapComponents(obsolete, new_comp))
        return new_comp;

      return null;
    }
  }
}
