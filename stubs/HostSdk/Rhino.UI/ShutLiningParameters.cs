// Stand-in for the host SDK's ShutLiningParameters: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class ShutLiningParameters
  {
    public bool SetCurve(object id, bool enabled, double radius, int profile, bool pull, bool isBump) => default;
    public void RemoveCurve(object id) { }
    public void SetForceUpdate(bool arg0) { }
    public bool? AutoUpdate() => default;
    public bool VariesAutoUpdate() => default;
    public bool? Faceted() => default;
    public bool VariesFaceted() => default;
    public bool GetCurve(ref Guid cutter_id, ref bool enabled, ref double radius, ref int profile, ref bool pull, ref bool is_bump) => default;
    public void GetCurves(Rhino.Runtime.InteropWrappers.SimpleArrayGuid aug, bool arg1) { }
    public bool VariesCurves() => default;
    public bool GetOn() => default;
    public bool VariesOn() => default;

    public void SetOn(bool on) { }

    public void SetAutoUpdate(bool on) { }

    public void SetFaceted(bool on) { }
  }
}
