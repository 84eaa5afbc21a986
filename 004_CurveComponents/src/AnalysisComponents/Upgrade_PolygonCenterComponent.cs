/*
 * Defines a document upgrade that replaces a component whose GUID is UpgradeFrom with a new
 * instance of the UpgradeTo component, then adds a point output named Center(E) for the
 * edge-average center. This UpgradeTo GUID is the UpgradeFrom of the second polygon-center
 * upgrade, so the two upgrades chain.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace AnalysisComponents
{
  public class Upgrade_PolygonCenterComponent : IGH_UpgradeObject
  {

    public Guid UpgradeFrom
    {
      get { return new Guid("{7BD7B551-CA79-4f01-B95A-7E9AB876F24D}"); }
    }
    public Guid UpgradeTo
    {
      get { return new Guid("{87E7F480-14DC-4478-B1E6-2B8B035D9EDC}"); }
    }
    public DateTime Version
    {
      get { return new System.DateTime(2011, 12, 07, 16, 30, 0); }
    }

    public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
    {
      IGH_Component component = target as IGH_Component;
      // A target that is not a component is not upgraded, and null is returned.
      if (component == null)
        return null;

      IGH_Component upgrade = GH_UpgradeUtil.SwapComponents(component, UpgradeTo);
      Param_Point outp = new Param_Point();
      outp.Name = "Center(E)";
      outp.NickName = "Ce";
      outp.Description = "Average of polyline edges";
      // The edge-center output is registered on the replacement after SwapComponents returns, and
      // the replacement is what this method hands back.
      upgrade.Params.RegisterOutputParam(outp);

      return upgrade;
    }

  }
}
