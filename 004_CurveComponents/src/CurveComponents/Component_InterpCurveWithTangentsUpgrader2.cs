/*
 * Upgrade rule that replaces the component declared by
 * Component_InterpCurveWithTangents_OBSOLETEASWELL with Component_InterpCurveWithTangents by
 * removing one input.
 */
using System;

using Grasshopper;
using Grasshopper.Kernel;

namespace CurveComponents
{
  public class Component_InterpCurveWithTangentsUpgrader2 : IGH_UpgradeObject
  {
    public DateTime Version => new DateTime(2017, 1, 30, 13, 48,0);

    public Guid UpgradeFrom => new Guid("{50870118-BE51-4872-AB3C-410D79F2356E}");

    public Guid UpgradeTo => new Guid("{75EB156D-D023-42F9-A85E-2F2456B8BCCE}");

    public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
    {
      var comp = GH_UpgradeUtil.SwapComponents((IGH_Component)target, UpgradeTo);
      if (null == comp)
      {
        return null;
      }
      
      // Input 1 of the replaced component is Degree. Removing it leaves V, Ts, Te and K, the four
      // inputs the target declares, and OnParametersChanged then signals the change to the
      // parameter list.
      var tangentParameter = comp.Params.Input[1];
      comp.Params.UnregisterInputParameter(tangentParameter);
      comp.Params.OnParametersChanged();
      return comp;
    }
  }
}
