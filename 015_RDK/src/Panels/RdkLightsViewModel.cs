// The Lights panel's view model: the lights of the document it shows, and what the panel does to them.
using System;
using System.Collections.Generic;

namespace RDK.Panels
{
  internal class RdkLightsViewModel
  {
    public enum SizeKind
    {
      Length,
      Width,
      Radius,
    }

    public void HookListeners() { }

    public void UnHookListeners() { }

    public void Dispose() { }

    public void RhinoDocClosed() { }

    public void DeleteLights(List<LightElement> data) { }

    public float SunAzimuth { get; set; }

    public float SunAltitude { get; set; }

    public double SkylightIntensity { get; set; }

    public double SunIntensity { get; set; }

    public bool? SunManualControlOn { get; set; }

    public SortableTreeGridItemCollection Collection { get; set; }

    public event EventHandler<global::RDK.Panels.LightModifiedEventArgs> OnLightItemModified;

    public event EventHandler<System.ComponentModel.PropertyChangedEventArgs> PropertyChanged;

    public RdkLightsViewModel(Rhino.RhinoDoc doc) { }

    public Rhino.Geometry.Vector3d GetLightFallOff(Eto.Forms.GridItem light_gelement) => default;

    public bool IsRadiusTypeLight(Guid id) => default;

    public bool IsDirectionalLight(Guid id) => default;

    public bool LightIsSpotlight(Eto.Forms.GridItem element) => default;

    public void SelectLights(List<Guid> ids) { }

    public bool CheckLightName(Eto.Forms.GridItem light_gelement, string arg1) => default;

    public void GroupLights(List<LightElement> light_gelements, bool arg1) { }

    public void UnSoloAll(List<LightElement> light_gelements) { }

    public void DeleteLight(Eto.Forms.GridItem light_gelement) { }

    public void SelectLightsInstant(List<Guid> ids) { }

    public void SetSkylightOnOff() { }

    public void SetSunOnOff() { }

    public void SetSunManualControlOn(bool value) { }

    public void SetSkylightIntensity(object value, string propertyName) { }

    public void SetSunIntensity(object value, string propertyName) { }

    public void SetSunAzimuth(float angle) { }

    public void SetSunAltitude(float angle) { }

    public void SetSkylightRotation(double arg0) { }

    public double? SkylightRotation { get; set; }

    public void SetSunDateTime(DateTime arg0) { }

    public void SetSunDateTime(object dateTime) { }

    public void SetLocationTimeZone(double lat, double lon, double timezone) { }

    public Eto.Drawing.Color GetSunColor() => default;

    public DateTime DateTimeValue { get; set; }

    public void SetSizeLights(List<LightElement> arg0, object radius, object value, string propertyName) { }

    public void SetSpotlightHardnessLights(List<LightElement> light_gelements, object arg1, string propertyName) { }

    public void SetShadowIntensityLights(List<LightElement> light_gelements, object arg1, string propertyName) { }

    public void SetIntensityLights(List<LightElement> light_gelements, object value, string propertyName) { }

    public void SetFallOffLights(List<LightElement> light_gelements, int selectedIndex) { }

    public void EnableLights(List<LightElement> light_gelements, object arg1) { }

    public void EnableLights(List<LightElement> light_gelements, bool arg1) { }

    public void SetColorLights(List<LightElement> light_gelements, Eto.Drawing.Color value) { }

    public bool? SkylightOn { get; set; }

    public bool SunOn { get; set; }

    public void DisplayData() { }

    public void ShowLightsProperties(List<LightElement> properties_lights) { }

    public bool SelectionToViewport { get; set; }

    public bool ShowGroups { get; set; }

    public bool ShowLightsOnLayersOff { get; set; }

    public void SetSpotlightHardnessLights(List<LightElement> light_gelements, double arg1, string propertyName) { }

    public void SetShadowIntensityLights(List<LightElement> light_gelements, double arg1, string propertyName) { }

    public void SetIntensityLights(List<LightElement> light_gelements, double value, string propertyName) { }
  }
}
