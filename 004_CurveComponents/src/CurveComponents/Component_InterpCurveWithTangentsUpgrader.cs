/*
 * Upgrade rule that replaces the component declared by Component_InterpCurveWithTangents_OBSOLETE
 * (inputs V, D, Ts and Te) with the one declared by
 * Component_InterpCurveWithTangents_OBSOLETEASWELL. It appends that target's fifth input, K.
 */
using System;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace CurveComponents
{
  public class Component_InterpCurveWithTangentsUpgrader : IGH_UpgradeObject
  {
    public DateTime Version => new DateTime(2012, 4, 2, 16, 20, 0);

    public Guid UpgradeFrom => new Guid("{E8E00FBB-9710-4cfa-A60F-2AAE50B79D06}");

    public Guid UpgradeTo => new Guid("{50870118-BE51-4872-AB3C-410D79F2356E}");

    public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
    {
      IGH_Component comp = GH_UpgradeUtil.SwapComponents((IGH_Component)target, UpgradeTo);
      if (null == comp)
      {
        return null;
      }

      Param_Integer newParam = new Param_Integer();
      newParam.NickName = "K";
      newParam.Name = "KnotStyle";
      newParam.Description = "Knot spacing (0=uniform, 1=chord, 2=sqrtchord)";
      // K starts at 0 (uniform spacing), matching the fixed Uniform style of the replaced
      // component instead of the target's default of 1.
      newParam.SetPersistentData(0);
      comp.Params.RegisterInputParam(newParam);

      return comp;
    }
  }
}
