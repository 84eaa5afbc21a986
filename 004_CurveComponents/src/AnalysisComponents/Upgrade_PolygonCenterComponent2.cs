/*
 * Defines the second polygon-center upgrade. It replaces a component with the UpgradeFrom GUID,
 * which is the target of the first upgrade, by the current Polygon Center component, whose
 * ComponentGuid equals UpgradeTo. It then appends a point output named Center(A) for the area
 * centroid.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace AnalysisComponents
{
  public class Upgrade_PolygonCenterComponent2 : IGH_UpgradeObject
  {

    public Guid UpgradeFrom
    {
      get { return new Guid("{87E7F480-14DC-4478-B1E6-2B8B035D9EDC}"); }
    }
    public Guid UpgradeTo
    {
      get { return new Guid("{59E94548-CEFD-4774-B3DE-48142FC783FB}"); }
    }
    public DateTime Version
    {
      get { return new System.DateTime(2013, 09, 23, 10, 45, 0); }
    }

    public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
    {
      IGH_Component component = target as IGH_Component;
      // A target that is not a component is not upgraded, and null is returned.
      if (component == null)
        return null;

      IGH_Component upgrade = GH_UpgradeUtil.SwapComponents(component, UpgradeTo);
      Param_Point outp = new Param_Point();
      // The name, nickname and description match those that Component_PolygonCenterPoint registers
      // for its third output, Center(A).
      outp.Name = "Center(A)";
      outp.NickName = "Ca";
      outp.Description = "Area centroid of polyline shape";
      upgrade.Params.RegisterOutputParam(outp);

      return upgrade;
    }

  }
}
