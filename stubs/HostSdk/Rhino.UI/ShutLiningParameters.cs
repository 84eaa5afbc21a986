// Stand-in for the host SDK's ShutLiningParameters: the selected objects' values (see MeshModifierParameters).
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class ShutLiningParameters : MeshModifierParameters
  {
    public ShutLiningParameters(RhinoDoc doc) : base(doc) { }

    /// <summary>Adds the curve to the objects' shut lining, or changes its values; each value is kept per curve.</summary>
    public bool SetCurve(Guid id, bool enabled, double radius, int profile, bool pull, bool isBump)
    {
      Set("Curve." + id, (enabled, radius, profile, pull, isBump));
      return Enabled();
    }

    public void RemoveCurve(Guid id) => Remove("Curve." + id);
    public void SetForceUpdate(bool on) => Set("ForceUpdate", on);
    public bool? AutoUpdate() => Get<bool?>("AutoUpdate");
    public bool VariesAutoUpdate() => Varies("AutoUpdate");
    public bool? Faceted() => Get<bool?>("Faceted");
    public bool VariesFaceted() => Varies("Faceted");
    /// <summary>The values of the curve with that id; false, with the values left as they are, when the objects have no such curve.</summary>
    public bool GetCurve(ref Guid cutter_id, ref bool enabled, ref double radius, ref int profile, ref bool pull, ref bool is_bump)
    {
      var curve = Get<(bool, double, int, bool, bool)?>("Curve." + cutter_id);
      if (curve == null)
        return false;
      (enabled, radius, profile, pull, is_bump) = curve.Value;
      return true;
    }

    /// <summary>Appends the ids of the first object's curves.</summary>
    public void GetCurves(Rhino.Runtime.InteropWrappers.SimpleArrayGuid aug, bool arg1)
    {
      foreach (var id in Names("Curve."))
        aug.Append(new Guid(id));
    }
    public bool VariesCurves() => VariesNames("Curve.");
    public bool GetOn() => Get<bool>("On");
    public bool VariesOn() => Varies("On");

    public void SetOn(bool on) => Set("On", on);

    public void SetAutoUpdate(bool on) => Set("AutoUpdate", on);

    public void SetFaceted(bool on) => Set("Faceted", on);
  }
}
