// Stand-in for the host SDK's ThickeningParameters: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class ThickeningParameters
  {
    public bool IsEnabledBothSides() => default;
    public bool? GetBothSides() => default;
    public bool IsVariesBothSides() => default;
    public bool IsEnabledSolid() => default;
    public bool? GetSolid() => default;
    public bool IsVariesSolid() => default;
    public bool IsEnabledOffsetOnly() => default;
    public bool? GetOffsetOnly() => default;
    public bool IsVariesOffsetOnly() => default;
    public bool IsEnabledDistance() => default;
    public double GetDistance() => default;
    public bool IsVariesDistance() => default;
    public bool GetOn() => default;
    public bool IsVariesOn() => default;

    public void SetOn(bool on) { }

    public void SetDistance(double value) { }

    public void SetOffsetOnly(bool on) { }

    public void SetSolid(bool on) { }

    public void SetBothSides(bool on) { }
  }
}
