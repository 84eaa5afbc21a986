// Stand-in for the host SDK's ThickeningParameters: the selected objects' values (see MeshModifierParameters).
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class ThickeningParameters : MeshModifierParameters
  {
    public ThickeningParameters(RhinoDoc doc) : base(doc) { }

    public bool IsEnabledBothSides() => Enabled();
    public bool? GetBothSides() => Get<bool?>("BothSides");
    public bool IsVariesBothSides() => Varies("BothSides");
    public bool IsEnabledSolid() => Enabled();
    public bool? GetSolid() => Get<bool?>("Solid");
    public bool IsVariesSolid() => Varies("Solid");
    public bool IsEnabledOffsetOnly() => Enabled();
    public bool? GetOffsetOnly() => Get<bool?>("OffsetOnly");
    public bool IsVariesOffsetOnly() => Varies("OffsetOnly");
    public bool IsEnabledDistance() => Enabled();
    public double GetDistance() => Get<double>("Distance");
    public bool IsVariesDistance() => Varies("Distance");
    public bool GetOn() => Get<bool>("On");
    public bool IsVariesOn() => Varies("On");

    public void SetOn(bool on) => Set("On", on);

    public void SetDistance(double value) => Set("Distance", value);

    public void SetOffsetOnly(bool on) => Set("OffsetOnly", on);

    public void SetSolid(bool on) => Set("Solid", on);

    public void SetBothSides(bool on) => Set("BothSides", on);
  }
}
