// Stand-in for the host SDK's EdgeSofteningParameters: the selected objects' values (see MeshModifierParameters).
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class EdgeSofteningParameters : MeshModifierParameters
  {
    public EdgeSofteningParameters(RhinoDoc doc) : base(doc) { }

    public bool IsEnabledForceSoftening() => Enabled();
    public bool? GetForceSoftening() => Get<bool?>("ForceSoftening");
    public bool IsVariesForceSoftening() => Varies("ForceSoftening");
    public bool IsEnabledEdgeAngleThreshold() => Enabled();
    public double GetEdgeAngleThreshold() => Get<double>("EdgeAngleThreshold");
    public bool IsVariesEdgeAngleThreshold() => Varies("EdgeAngleThreshold");
    public bool IsEnabledFaceted() => Enabled();
    public bool? GetFaceted() => Get<bool?>("Faceted");
    public bool IsVariesFaceted() => Varies("Faceted");
    public bool IsEnabledChamfer() => Enabled();
    public bool? GetChamfer() => Get<bool?>("Chamfer");
    public bool IsVariesChamfer() => Varies("Chamfer");
    public bool IsEnabledSoftening() => Enabled();
    public double GetSoftening() => Get<double>("Softening");
    public bool IsVariesSoftening() => Varies("Softening");
    public bool GetOn() => Get<bool>("On");
    public bool IsVariesOn() => Varies("On");
    public void SetOn(bool value) => Set("On", value);
    public void SetFaceted(bool value) => Set("Faceted", value);
    public void SetChamfer(bool value) => Set("Chamfer", value);
    public void SetForceSoftening(bool value) => Set("ForceSoftening", value);
    public void SetEdgeAngleThreshold(double value) => Set("EdgeAngleThreshold", value);
    public void SetSoftening(double value) => Set("Softening", value);
  }
}
