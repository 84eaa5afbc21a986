// Stand-in for the host SDK's CurvePipingParameters: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class CurvePipingParameters
  {
    public void SetOn(bool on) { }
    public void SetRadius(double radius) { }
    public void SetSegments(int segments) { }
    public void SetFaceted(bool on) { }
    public void SetCapType(string selectedKey) { }
    public void SetAccuracy(int value) { }
    public bool IsEnabledAccuracy() => default;
    public int GetAccuracy() => default;
    public bool IsEnabledCapType() => default;
    public bool IsVariesCapType() => default;
    public string GetCapType() => default;
    public bool IsEnabledFaceted() => default;
    public bool? GetFaceted() => default;
    public bool IsVariesFaceted() => default;
    public bool IsEnabledSegments() => default;
    public double GetSegments() => default;
    public bool IsVariesSegments() => default;
    public bool IsEnabledRadius() => default;
    public double GetRadius() => default;
    public bool IsVariesRadius() => default;
    public bool GetOn() => default;
    public bool IsVariesOn() => default;

    public void SetAccuracy(double? value) { }
  }
}
