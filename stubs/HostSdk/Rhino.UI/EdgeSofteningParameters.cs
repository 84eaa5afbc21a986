// Stand-in for the host SDK's EdgeSofteningParameters: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class EdgeSofteningParameters
  {
    public bool IsEnabledForceSoftening() => default;
    public bool? GetForceSoftening() => default;
    public bool IsVariesForceSoftening() => default;
    public bool IsEnabledEdgeAngleThreshold() => default;
    public double GetEdgeAngleThreshold() => default;
    public bool IsVariesEdgeAngleThreshold() => default;
    public bool IsEnabledFaceted() => default;
    public bool? GetFaceted() => default;
    public bool IsVariesFaceted() => default;
    public bool IsEnabledChamfer() => default;
    public bool? GetChamfer() => default;
    public bool IsVariesChamfer() => default;
    public bool IsEnabledSoftening() => default;
    public double GetSoftening() => default;
    public bool IsVariesSoftening() => default;
    public bool GetOn() => default;
    public bool IsVariesOn() => default;

    public void SetOn(bool value) { }

    public void SetFaceted(bool value) { }

    public void SetChamfer(bool value) { }

    public void SetForceSoftening(bool value) { }

    public void SetEdgeAngleThreshold(double value) { }

    public void SetSoftening(double value) { }
  }
}
