/*
 * Upgrade rule that replaces the component declared by Component_InterpCurve_OBSOLETE, which has
 * inputs V, D and P, with Component_InterpCurve. It then appends a K input so the swapped
 * component has the same four inputs.
 */
using System;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace CurveComponents
{
  public class Component_InterpCurveUpgrader : IGH_UpgradeObject
  {
    public DateTime Version => new DateTime(2012, 4, 2, 16, 0, 0);

    public Guid UpgradeFrom => new Guid("{F5EA9D41-F062-487e-8DBF-7666CA53FBCD}");

    public Guid UpgradeTo => new Guid("{2B2A4145-3DFF-41d4-A8DE-1EA9D29EEF33}");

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
      // K is preset to 0 (uniform spacing), the only spacing the replaced component used, rather
      // than the target's default of 1 (chord).
      newParam.SetPersistentData(0);
      comp.Params.RegisterInputParam(newParam);

      return comp;
    }
  }
}
