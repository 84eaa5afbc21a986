// Stand-in for the host SDK's CurvePipingParameters: the selected curves' values (see MeshModifierParameters).
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class CurvePipingParameters : MeshModifierParameters
  {
    public CurvePipingParameters(RhinoDoc doc) : base(doc, DocObjects.ObjectType.Curve) { }

    public void SetOn(bool on) => Set("On", on);
    public void SetRadius(double radius) => Set("Radius", radius);
    public void SetSegments(int segments) => Set("Segments", segments);
    public void SetFaceted(bool on) => Set("Faceted", on);
    public void SetCapType(string selectedKey) => Set("CapType", selectedKey);
    public void SetAccuracy(int value) => Set("Accuracy", value);
    public bool IsEnabledAccuracy() => Enabled();
    public int GetAccuracy() => Get<int>("Accuracy");
    public bool IsVariesAccuracy() => Varies("Accuracy");
    public bool IsEnabledCapType() => Enabled();
    public bool IsVariesCapType() => Varies("CapType");
    public string GetCapType() => Get<string>("CapType");
    public bool IsEnabledFaceted() => Enabled();
    public bool? GetFaceted() => Get<bool?>("Faceted");
    public bool IsVariesFaceted() => Varies("Faceted");
    public bool IsEnabledSegments() => Enabled();
    public double GetSegments() => Get<double>("Segments");
    public bool IsVariesSegments() => Varies("Segments");
    public bool IsEnabledRadius() => Enabled();
    public double GetRadius() => Get<double>("Radius");
    public bool IsVariesRadius() => Varies("Radius");
    public bool GetOn() => Get<bool>("On");
    public bool IsVariesOn() => Varies("On");

    public void SetAccuracy(double? value) => Set("Accuracy", value);
  }
}
